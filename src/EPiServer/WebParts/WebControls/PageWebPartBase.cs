using EPiServer.Core;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace EPiServer.WebParts.WebControls
{
    /// <summary>
    /// Base class for webparts that shows information about a page. Contains a connection point
    /// for consuming a pagelist and a number of properties (described by IWebpart) that are used to
    /// personalize the webparts appearance.
    /// </summary>
    public class PageWebPartBase : UserControl, IPageSource, IWebPart
    {
        private IPageList _provider;
        /// <summary>
        /// Defaults to the start page until it is personalized or a provider is connected.
        /// </summary>
        private int _pageId = PageReference.StartPage.ID;
        private string _catalogIconImageUrl;
        private string _description;
        private string _subTitle;
        private string _title;
        private string _titleIconImageUrl;
        private string _titleUrl;

        /// <summary>
        /// Page to be displayed in this webpart
        /// </summary>
        [WebBrowsable, Personalizable]
        public int PageId
        {
            // A connected page list provider overrides the personalized page id.
            get
            {
                if (_provider != null)
                    return _provider.CurrentPageId;

                return _pageId;
            }
            set
            {
                _pageId = value;
            }
        }

        /// <summary>Connection point to receive a pagelink</summary>
        [ConnectionConsumer("PageId")]
        public void SetConnectionInterface(IPageList provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Provider supplying the pageid from a connected pagelinkprovider.
        /// </summary>
        /// <value>The page list provider.</value>
        public IPageList PageListProvider
        {
            get 
            { 
                return _provider;
            }
        }

        /// <summary>
        /// Returns the page for the supplied reference
        /// </summary>
        public PageData GetPage(PageReference pageLink)
        {
            return DataFactory.Instance.GetPage(pageLink);
        }

        /// <summary>
        /// Returns a collection with children from the supplied reference
        /// </summary>
        public PageDataCollection GetChildren(PageReference pageLink)
        {
            return DataFactory.Instance.GetChildren(pageLink);
        }

        /// <summary>
        /// Returns a the current page located by the PageLinkId property
        /// </summary>
        public PageData CurrentPage
        {
            // The page is fetched again on every read; nothing is cached here.
            get { return DataFactory.Instance.GetPage(new PageReference(PageId)); }
        }

        #region IWebPart

        /// <summary>Reference to an icon</summary>
        public string CatalogIconImageUrl
        {
            get { return _catalogIconImageUrl; }
            set { _catalogIconImageUrl = value; }
        }

        /// <summary>Declared in the interface <see cref="IWebPart"/></summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>Declared in the interface <see cref="IWebPart"/></summary>
        public string Subtitle
        {
            get { return _subTitle; }
            set { _subTitle = value;  }
        }

        /// <summary>Declared in the interface <see cref="IWebPart"/></summary>
        public string Title
        {
            get
            {
                // No title is given, use the current page as title
                if (_title == null)
                    return CurrentPage.PageName;

                return _title; 
            }
            set
            {
                _title = value;
            }
        }
        
        /// <summary>Declared in the interface <see cref="IWebPart"/></summary>
        public string TitleIconImageUrl
        {
            get { return _titleIconImageUrl; }
            set { _titleIconImageUrl = value; }
        }

        /// <summary>Declared in the interface <see cref="IWebPart"/></summary>
        public string TitleUrl
        {
            get { return _titleUrl; }
            set { _titleUrl = value; }
        }
        #endregion
    }
}
