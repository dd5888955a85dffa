// Stand-in for the CMS host's Property control (EPiServer.Web.WebControls), written from the
// add-on's calls: it renders one property value of a page.
using System.Web;
using System.Web.UI;
using EPiServer.Core;

namespace EPiServer.Web.WebControls
{
    /// <summary>
    /// Renders the value of the property PropertyName of the page given by PageLink, else by the
    /// current page's property PageLinkProperty, else of the current page of the nearest
    /// IPageSource among its parents.
    /// </summary>
    public class Property : Control
    {
        private string _propertyName;
        private PageReference _pageLink;
        private string _pageLinkProperty;
        private bool _displayMissingMessage;
        private bool _editMode;
        private bool _editable;
        private string _cssClass;

        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }

        public PageReference PageLink
        {
            get { return _pageLink; }
            set { _pageLink = value; }
        }

        public string PageLinkProperty
        {
            get { return _pageLinkProperty; }
            set { _pageLinkProperty = value; }
        }

        public bool DisplayMissingMessage
        {
            get { return _displayMissingMessage; }
            set { _displayMissingMessage = value; }
        }

        /// <summary>
        /// The host's on-page editing; the stand-in renders the value either way.
        /// </summary>
        public bool EditMode
        {
            get { return _editMode; }
            set { _editMode = value; }
        }

        public bool Editable
        {
            get { return _editable; }
            set { _editable = value; }
        }

        public string CssClass
        {
            get { return _cssClass; }
            set { _cssClass = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            PageData page = FindPage();
            object value = page != null && PropertyName != null ? page[PropertyName] : null;
            if (value == null && !DisplayMissingMessage)
            {
                return;
            }
            if (!string.IsNullOrEmpty(CssClass))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write(value != null ? value.ToString() : HttpUtility.HtmlEncode(string.Format("[The property {0} is missing]", PropertyName)));
            writer.RenderEndTag();
        }

        private PageData FindPage()
        {
            if (PageLink != null)
            {
                return DataFactory.Instance.GetPage(PageLink);
            }
            IPageSource source = null;
            for (Control parent = Parent; parent != null && source == null; parent = parent.Parent)
            {
                source = parent as IPageSource;
            }
            if (source == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(PageLinkProperty))
            {
                PageReference link = source.CurrentPage != null ? source.CurrentPage[PageLinkProperty] as PageReference : null;
                return link != null ? source.GetPage(link) : null;
            }
            return source.CurrentPage;
        }
    }
}
