using EPiServer.Web.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using System.Web.UI;
using EPiServer.Configuration;

namespace EPiServer.WebParts.WebControls
{
    /// <summary>
    /// Webpart that shows the content of a property.
    /// </summary>
    public class PropertyPart : WebPart, IPageSource
    {
        private bool _displaymissingmessage;
        private string _propertyname;
        private bool _editmode;
        private bool _editable;
        /// <summary>
        /// Defaults to the configured start page.
        /// </summary>
        private int _pageId = Settings.Instance.PageStartId;
        private PageReference _pagelink;
        private string _pagelinkproperty;
        private string _cssClass;

        /// <summary>
        /// Returns the page for the supplied reference
        /// </summary>
        public virtual PageData GetPage(PageReference pageLink)
        {
            return DataFactory.Instance.GetPage(pageLink);
        }

        /// <summary>
        /// Returns a collection with children from the supplied reference
        /// </summary>
        /// <param name="pageLink">Link of the parent page.</param>
        public virtual PageDataCollection GetChildren(PageReference pageLink)
        {
            return DataFactory.Instance.GetChildren(pageLink);
        }

        /// <summary>
        /// Returns a the current page located by the PageLinkId property
        /// </summary>
        public virtual PageData CurrentPage
        {
            get { return DataFactory.Instance.GetPage(new PageReference(PageId)); }
        }

        /// <summary>
        /// Define pageId for object
        /// </summary>
        [WebBrowsable, Personalizable]
        public virtual int PageId
        {
            // UseCurrentPageId makes the part follow the hosting page and ignore the stored id.
            get
            {
                if (UseCurrentPageId)
                    return CurrentPageId;
                return _pageId;
            }
            set { this._pageId = value; }
        }

        /// <summary>
        /// Display the message about a property missing on the page
        /// </summary>
        [Personalizable, WebBrowsable()]
        public virtual bool DisplayMissingMessage
        {
            get { return _displaymissingmessage; }
            set { _displaymissingmessage = value; }
        }

        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        [WebBrowsable(), Personalizable]
        public virtual string PropertyName
        {
            get { return _propertyname; }
            set { _propertyname = value; }
        }

        /// <summary>Toogleable Edit mode for the property</summary>
        [WebBrowsable(), Personalizable]
        public virtual bool EditMode
        {
            get { return _editmode; }
            set { _editmode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PropertyPart"/> is editable.
        /// </summary>
        /// <value><c>true</c> if editable; otherwise, <c>false</c>.</value>
        [Personalizable, WebBrowsable()]
        public virtual bool Editable
        {
            get { return _editable; }
            set { _editable = value; }
        }

        /// <summary>
        /// Gets or sets a PageReference that will override the PageLinkId property
        /// </summary>
        /// <value>The page link.</value>
        [WebBrowsable(), Personalizable]
        public virtual PageReference PageLink
        {
            get { return _pagelink; }
            set { _pagelink = value; }
        }

        /// <summary>
        /// Gets or sets the PageLinkProperty that will be used to look up the page to fetch the property value from.
        /// </summary>
        [WebBrowsable(), Personalizable]
        public virtual string PageLinkProperty
        {
            get { return _pagelinkproperty; }
            set { _pagelinkproperty = value; }
        }

        [Personalizable]
        public string CssClass
        {
            get
            {
                return _cssClass;
            }
            set
            {
                _cssClass = value;
            }
        }

        private bool _useCurrentPageId;

        [Personalizable]
        public bool UseCurrentPageId
        {
            get 
            {
                return _useCurrentPageId;
            }
            set
            {
                _useCurrentPageId = value;
            }
        }

        public int CurrentPageId
        {
            get
            {
                // This cast throws on any page that is not a SimplePage; without a page or a page
                // link it falls back to the start page.
                if (Page != null && ((SimplePage)Page).CurrentPageLink != null)
                    return ((SimplePage)Page).CurrentPageLink.ID;
                return Settings.Instance.PageStartId;
            }
        }

        /// <summary>
        /// A single Property control is reused, and its settings are copied in PreRender so that
        /// changes from personalization or editing made earlier in the request show.
        /// </summary>
        Property _control = new Property();

        protected override void OnPreRender(System.EventArgs e)
        {
            // The control is added on each PreRender, so its settings are assigned after it joins
            // the tree.
            Controls.Add(_control);

            _control.DisplayMissingMessage = DisplayMissingMessage;
            _control.PropertyName = PropertyName;
            _control.EditMode = EditMode;
            _control.Editable = Editable;
            _control.PageLink = PageLink;
            _control.PageLinkProperty = PageLinkProperty;
            _control.CssClass = CssClass;
            base.OnPreRender(e);
        }
    }
}
