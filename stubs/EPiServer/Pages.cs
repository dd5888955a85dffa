// Stand-in for the CMS host's pages (EPiServer, EPiServer.Core, EPiServer.Configuration): pages
// held in memory, put in by Save as the host's editors would. Written from the add-on's calls.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web.UI;
using EPiServer.Configuration;
using EPiServer.Core;

namespace EPiServer.Configuration
{
    public class Settings
    {
        private static readonly Settings _instance = new Settings();
        private int _pageStartId;

        private Settings()
        {
            string startId = ConfigurationManager.AppSettings["PageStartId"];
            _pageStartId = startId != null ? int.Parse(startId) : 1;
        }

        public static Settings Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The id of the site's start page: the appSettings value "PageStartId", else 1.
        /// </summary>
        public int PageStartId
        {
            get { return _pageStartId; }
            set { _pageStartId = value; }
        }
    }
}

namespace EPiServer.Core
{
    [Serializable]
    public class PageReference
    {
        private int _id;

        public PageReference(int id)
        {
            _id = id;
        }

        public int ID
        {
            get { return _id; }
        }

        public static PageReference StartPage
        {
            get { return new PageReference(Settings.Instance.PageStartId); }
        }

        public override string ToString()
        {
            return _id.ToString();
        }
    }

    /// <summary>
    /// A page: its link, its parent's link and its property values by name.
    /// </summary>
    [Serializable]
    public class PageData
    {
        private PageReference _pageLink;
        private PageReference _parentLink;
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        public PageReference PageLink
        {
            get { return _pageLink; }
            set { _pageLink = value; }
        }

        public PageReference ParentLink
        {
            get { return _parentLink; }
            set { _parentLink = value; }
        }

        public string PageName
        {
            get { return (string)this["PageName"]; }
            set { this["PageName"] = value; }
        }

        /// <summary>
        /// The value of the named property, or null when the page has none.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                return _properties.TryGetValue(name, out value) ? value : null;
            }
            set { _properties[name] = value; }
        }
    }

    public class PageDataCollection : List<PageData>
    {
    }

    /// <summary>
    /// A control that gives pages to the controls inside it.
    /// </summary>
    public interface IPageSource
    {
        PageData GetPage(PageReference pageLink);
        PageDataCollection GetChildren(PageReference pageLink);
        PageData CurrentPage { get; }
    }
}

namespace EPiServer
{
    public class DataFactory
    {
        private static readonly DataFactory _instance = new DataFactory();
        private readonly List<PageData> _pages = new List<PageData>();

        public static DataFactory Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The page of that link, or null when none is held.
        /// </summary>
        public PageData GetPage(PageReference pageLink)
        {
            lock (_pages)
            {
                return _pages.Find(delegate(PageData page) { return page.PageLink.ID == pageLink.ID; });
            }
        }

        public PageDataCollection GetChildren(PageReference pageLink)
        {
            PageDataCollection children = new PageDataCollection();
            lock (_pages)
            {
                children.AddRange(_pages.FindAll(delegate(PageData page) { return page.ParentLink != null && page.ParentLink.ID == pageLink.ID; }));
            }
            return children;
        }

        /// <summary>
        /// Puts a page in, or replaces the one of the same link; a page with no link gets the next
        /// free id.
        /// </summary>
        public PageReference Save(PageData page)
        {
            lock (_pages)
            {
                if (page.PageLink == null)
                {
                    int last = 0;
                    foreach (PageData held in _pages)
                    {
                        last = Math.Max(last, held.PageLink.ID);
                    }
                    page.PageLink = new PageReference(last + 1);
                }
                _pages.RemoveAll(delegate(PageData held) { return held.PageLink.ID == page.PageLink.ID; });
                _pages.Add(page);
                return page.PageLink;
            }
        }
    }

    /// <summary>
    /// A template page: its page is the one of the "id" query value (text before a '_' version
    /// part), else the start page.
    /// </summary>
    public class SimplePage : Page
    {
        public virtual PageReference CurrentPageLink
        {
            get
            {
                string id = Request.QueryString["id"];
                if (string.IsNullOrEmpty(id))
                {
                    return PageReference.StartPage;
                }
                return new PageReference(int.Parse(id.Split('_')[0]));
            }
        }

        public virtual PageData CurrentPage
        {
            get { return DataFactory.Instance.GetPage(CurrentPageLink); }
        }
    }
}
