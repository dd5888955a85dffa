using System;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Web.UI;
using EPiServer.Core;

namespace EPiServer.WebParts.WebControls
{
    /// <summary>
    /// A <c>DropDownList</c> that automatically loads all supported 
    /// display modes for the provided web part manager.
    /// </summary>
    public class DisplayModeDropDown : DropDownList
    {
        private WebPartManager _manager;

        /// <summary>
        /// The WebPartManager to work with.
        /// </summary>
        public WebPartManager Manager
        {
            get
            {
                if (_manager == null)
                {
                    _manager = WebPartManager.GetCurrentWebPartManager(this.Page);
                }
                return _manager;
            }
        }

        /// <summary>
        /// Loads all the supported display modes to the drop down list.
        /// </summary>
        /// <param name="e">An <c>EventArgs</c> object containing event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Items are only built on the first request; on postbacks the list relies on view
            // state to keep its items and selection.
            if (!this.Page.IsPostBack)
            {
                this.AutoPostBack = true;
                foreach (WebPartDisplayMode mode in Manager.SupportedDisplayModes)
                {
                    // Anonymous users only see modes that do not allow page design; authenticated
                    // users see every supported mode.
                    if (this.Page.User.Identity.IsAuthenticated || !mode.AllowPageDesign)
                    {
                        // The translation key is the lowercased mode name, while the item value
                        // keeps the original name used to look up DisplayModes.
                        this.Items.Add(new ListItem(LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/displaymodedropdown/" + mode.Name.ToLower()), mode.Name));
                    }
                }
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Updates the web part manager's display mode.
        /// </summary>
        /// <param name="e">An <c>EventArgs</c> object containing event data.</param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Assigning a mode the user may not enter makes WebPartManager throw.
            Manager.DisplayMode = Manager.DisplayModes[this.SelectedValue];
            base.OnSelectedIndexChanged(e);
        }
    }
}
