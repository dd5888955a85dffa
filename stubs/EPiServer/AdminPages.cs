// Stand-in for the CMS host's admin page bases and their controls (EPiServer, EPiServer.Web,
// EPiServer.Web.PageExtensions, EPiServer.UI, EPiServer.UI.WebControls, EPiServer.SystemControls).
// Written from the add-on's calls; the host's menus, access checks and layout are not rebuilt.
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.UI.WebControls;

namespace EPiServer
{
    public static class Global
    {
        public static LanguageManager EPLang
        {
            get { return LanguageManager.Instance; }
        }
    }
}

namespace EPiServer.Web.PageExtensions
{
    /// <summary>
    /// The page extension that loads the current page for a system page.
    /// </summary>
    public static class LoadCurrentPage
    {
        public const int OptionFlag = 1;
    }
}

namespace EPiServer.Web
{
    /// <summary>
    /// The older versions' base of admin pages.
    /// </summary>
    public class SystemPage : Page
    {
        public string Translate(string key)
        {
            return LanguageManager.Instance.Translate(key);
        }
    }
}

namespace EPiServer.UI
{
    /// <summary>
    /// The base of admin pages: a heading, description and message above the page's form.
    /// </summary>
    public class SystemPageBase : Page
    {
        private bool _isPageLeaveCheckEnabled;
        private SystemMessageContainer _systemMessageContainer;

        /// <summary>
        /// The host checks the access and runs the page extensions that these flags name; the
        /// stand-in does neither.
        /// </summary>
        public SystemPageBase(int requiredAccess, int options)
        {
        }

        /// <summary>
        /// Asks the user before leaving a page with unsaved changes.
        /// </summary>
        public bool IsPageLeaveCheckEnabled
        {
            get { return _isPageLeaveCheckEnabled; }
            set { _isPageLeaveCheckEnabled = value; }
        }

        public SystemMessageContainer SystemMessageContainer
        {
            get
            {
                if (_systemMessageContainer == null)
                {
                    _systemMessageContainer = new SystemMessageContainer();
                    (Form != null ? (Control)Form : this).Controls.AddAt(0, _systemMessageContainer);
                }
                return _systemMessageContainer;
            }
        }

        public string Translate(string key)
        {
            return LanguageManager.Instance.Translate(key);
        }
    }
}

namespace EPiServer.UI.WebControls
{
    public class ToolButton : Button
    {
    }

    /// <summary>
    /// Shows a heading, a description and a message.
    /// </summary>
    public class SystemMessageContainer : Control
    {
        private string _heading;
        private string _description;
        private string _message;

        public string Heading
        {
            get { return _heading; }
            set { _heading = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<h1>{0}</h1><p>{1}</p>", Heading, Description);
            if (!string.IsNullOrEmpty(Message))
            {
                writer.Write("<div class=\"message\">{0}</div>", Message);
            }
        }
    }
}

namespace EPiServer.SystemControls
{
    /// <summary>
    /// The older versions' heading, description and message of an admin page.
    /// </summary>
    public class SystemPrefix : SystemMessageContainer
    {
    }

    public class ValidationSummary : System.Web.UI.WebControls.ValidationSummary
    {
    }
}
