/*
 * Extends the standard web part zone with Maximize and Solo verbs and translated verb labels, and
 * can also fill itself with a part named on the current page. The constructor builds the two
 * custom verbs and sets every verb label from the language manager. On each request, OnCreateVerbs
 * decides which verbs are visible and appends the custom ones. Maximize and Solo hand the clicked
 * part to the ExtendedWebPartManager's MaximizedZone or SoloZone. The overridden restore,
 * minimize, edit, delete, close and connect methods raise this zone's matching event before
 * running the base behaviour.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using EPiServer.WebParts.WebControls.Wsrp;
using EPiServer.WebParts.UI.Admin;
using System.Web.UI.WebControls;
using System.Runtime.CompilerServices;

namespace EPiServer.WebParts.WebControls
{
    /// <summary>
	/// Web part zone with defined verbs.
	/// Allow for maximizing the zone.
	/// </summary>
    [System.Web.UI.ParseChildren(ChildrenAsProperties = true)]
    public class ExtendedWebPartZone : WebPartZone, System.Web.UI.INamingContainer
    {
        /// <summary>
        /// The verb IDs double as each verb's first Text until the constructor replaces it with a
        /// translation.
        /// </summary>
        internal const string VERB_ID_MAXIMIZE = "Maximize";
        internal const string VERB_ID_SOLO = "Solo";

        /// <summary>
        /// Holds the Maximize and Solo verbs in that order; OnCreateVerbs appends this list to the
        /// verbs created for each request.
        /// </summary>
        private List<WebPartVerb> _customVerbs;
        private WebPartVerb _maximizeVerb;
        private WebPartVerb _soloVerb;

        #region Constructor and properties

        public ExtendedWebPartZone()
        {
            // This must run before the translations below, because MaximizeVerb and SoloVerb
            // return the fields this call fills, and setting their Text earlier would dereference
            // null.
            CreateCustomVerbs();
            //Set texts on verbs from language file.
            EmptyZoneText = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/extendedwebpartzone/emptyzonetext");
            CloseVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/close");
            ConnectVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/connect");
            DeleteVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/delete");
            EditVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/edit");
            ExportVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/export");
            HelpVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/help");
            MinimizeVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/minimize");
            RestoreVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/restore");
            MaximizeVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/maximize");
            SoloVerb.Text = EPiServer.Core.LanguageManager.Instance.Translate("/episerver.webparts/verbs/solo");
        }

        /// <summary>
        /// Visibility is recomputed on every call. Maximize and Solo show only when the manager has
        /// a zone to send the part to, because their click handlers call MaximizeWebPart on that
        /// zone. Close, Edit and Connect are hidden whenever WebPartProperty is non-null, even an
        /// empty string.
        /// </summary>
        protected override void OnCreateVerbs(WebPartVerbsEventArgs e)
        {
            //Add custom verbs
            if (ExtendedWebPartManager.MaximizedZone == null)
            {
                MaximizeVerb.Visible = false;
            }
            else
            {
                MaximizeVerb.Visible = true;
            }
            if (ExtendedWebPartManager.SoloZone == null)
            {
                SoloVerb.Visible = false;
            }
            else
            {
                SoloVerb.Visible = true;
            }
            #region Remove verbs if zone is initialized with a WebPart
            if (WebPartProperty != null)
            {
                CloseVerb.Visible = false;
                EditVerb.Visible = false;
                ConnectVerb.Visible = false;
            }
            else
            {
                CloseVerb.Visible = true;
                EditVerb.Visible = true;
                ConnectVerb.Visible = true;
            }

            #endregion

            // The custom verbs are merged into e.Verbs before the base call, so the base zone
            // works with the combined set.
            e.Verbs = new WebPartVerbCollection(e.Verbs, _customVerbs);

            base.OnCreateVerbs(e);

        }

        /// <summary>
        /// Returns current page of the hosting page
        /// </summary>
        internal PageData CurrentPage
        {
            get
            {
                // Only a SimplePage host exposes CurrentPage; any other page makes this getter
                // throw InvalidOperationException.
                SimplePage page = Page as SimplePage;

                if (page == null)
                {
                    throw new System.InvalidOperationException("Control must be put in an EPiServer page.");
                }

                return page.CurrentPage;
            }
        }

        /// <summary>
        /// Display contents of property in control
        /// </summary>
        protected override WebPartCollection GetInitialWebParts()
        {
            // The zone is filled from the page only when WebPartProperty names a property and that
            // property on the current page holds a non-empty registration name; otherwise the base
            // list is returned unchanged.
            if ((WebPartProperty != null) && (WebPartProperty != string.Empty))
            {
                SimplePage page = Page as SimplePage;
                string wpName = (string) page.CurrentPage[WebPartProperty];
                if ((wpName != null) && (wpName != string.Empty))
                {
                    List<WebPart> resultList = new List<WebPart>();

                    // Parts the base already supplies are copied first, so a newly created
                    // registered part is appended after them.
                    foreach (WebPart wp in base.GetInitialWebParts())
                    {
                        resultList.Add(wp);
                    }

                    WebPartRegistration reg = WebPartRegistrationFactory.Load(wpName);
                    if (reg == null)
                    {
                        // A name with no registration stops the request with ApplicationException
                        // instead of leaving the zone empty.
                        throw new System.ApplicationException("WebPartRegistration could not be found");
                    }

                    // Make sure to not add same webpart again if we've done so already after deserialization.
                    if (!(resultList.Count == 1 && reg.IsInstanceOf(resultList[0].Controls[0])))
                    {
                        // Creation is skipped only when the base returned exactly one part whose
                        // first child control is already an instance of this registration; with
                        // zero, or two or more, parts a new one is added. The ID joins zone and
                        // page: zone "LeftZone" on page 42 gives "LeftZone_42".
                        resultList.Add(reg.CreateWebPartControl(this.ID + "_" + CurrentPage.PageLink.ID.ToString()));
                    }
                    
                    return new WebPartCollection(resultList);
                }
            }

            return base.GetInitialWebParts();
        }

        protected ExtendedWebPartManager ExtendedWebPartManager
        {
            // This is a direct cast, so a page whose manager is not an ExtendedWebPartManager
            // throws InvalidCastException as soon as the verb code reads MaximizedZone or
            // SoloZone.
            get { return (ExtendedWebPartManager)WebPartManager; }
        }

        /// <summary>
        /// Maximize verb.
        /// </summary>
        public WebPartVerb MaximizeVerb
        {
            get
            {
                return _maximizeVerb;
            }
        }

        /// <summary>
        /// Solo verb.
        /// </summary>
        public WebPartVerb SoloVerb
        {
            get
            {
                return _soloVerb;
            }
        }

        #endregion

        #region Create verbs

        private void CreateCustomVerbs()
        {
            // Called once from the constructor; the list order, Maximize then Solo, is the order
            // the verbs are appended in OnCreateVerbs.
            _customVerbs = new List<WebPartVerb>();

            // Maximize
            _maximizeVerb = new WebPartVerb(VERB_ID_MAXIMIZE, Maximize_Click);
            _maximizeVerb.Text = VERB_ID_MAXIMIZE;
            _customVerbs.Add(_maximizeVerb);

            // Solo
            _soloVerb = new WebPartVerb(VERB_ID_SOLO, Solo_Click);
            _soloVerb.Text = VERB_ID_SOLO;
            _customVerbs.Add(_soloVerb);
        }

        #endregion

        #region Maximize

        /// <summary>
        /// Maximize moves the part into the manager's MaximizedZone and Solo into its SoloZone; the
        /// chrome is reset first so that a minimized part shows its content there.
        /// </summary>
        void Maximize_Click(object sender, WebPartEventArgs e)
        {
            // WebPartMaximize listeners run before the chrome reset and the move, so they still
            // see the part in its original zone and state.
            if (_webPartMaximize != null)
            {
                _webPartMaximize(this, e);
            }
            e.WebPart.ChromeState = PartChromeState.Normal;
            ExtendedWebPartManager.MaximizedZone.MaximizeWebPart(e.WebPart);
        }

        /// <summary>
        /// Unlike Maximize, Solo raises no event before moving the part.
        /// </summary>
        void Solo_Click(object sender, WebPartEventArgs e)
        {
            e.WebPart.ChromeState = PartChromeState.Normal;
            ExtendedWebPartManager.SoloZone.MaximizeWebPart(e.WebPart);
        }

        #endregion

        private WebPartEventHandler _webPartMaximize;
        public event WebPartEventHandler WebPartMaximize
        {
            // Synchronized accessors lock on this instance while combining delegates; every event
            // in this class uses the same pattern.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _webPartMaximize += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _webPartMaximize -= value;
            }
        }

        private WebPartEventHandler _webPartRestore;
        public event WebPartEventHandler WebPartRestore
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _webPartRestore += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _webPartRestore -= value;
            }
        }

        private WebPartEventHandler _webPartMinimize;
        public event WebPartEventHandler WebPartMinimize
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _webPartMinimize += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _webPartMinimize -= value;
            }
        }

        private WebPartEventHandler _webPartEdit;
        public event WebPartEventHandler WebPartEdit
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _webPartEdit += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _webPartEdit -= value;
            }
        }

        private WebPartEventHandler _webPartDelete;
        public event WebPartEventHandler WebPartDelete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _webPartDelete += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _webPartDelete -= value;
            }
        }

        private WebPartEventHandler _webPartClose;
        public event WebPartEventHandler WebPartClose
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _webPartClose += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _webPartClose -= value;
            }
        }

        private WebPartEventHandler _webPartConnect;
        public event WebPartEventHandler WebPartConnect
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _webPartConnect += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _webPartConnect -= value;
            }
        }

        /// <summary>
        /// Each override from here on raises its event before the base action, so handlers see the
        /// part as it was before the change; with no subscribers, only the base action runs.
        /// </summary>
        protected override void RestoreWebPart(WebPart webPart)
        {
            if (_webPartRestore != null)
            {
                _webPartRestore(this, new WebPartEventArgs(webPart));
            }
            base.RestoreWebPart(webPart);
        }


        protected override void MinimizeWebPart(WebPart webPart)
        {
            if (_webPartMinimize != null)
            {
                _webPartMinimize(this, new WebPartEventArgs(webPart));
            }
            base.MinimizeWebPart(webPart);
        }

        protected override void EditWebPart(WebPart webPart)
        {
            if (_webPartEdit != null)
            {
                _webPartEdit(this, new WebPartEventArgs(webPart));
            }
            base.EditWebPart(webPart);
        }

        protected override void DeleteWebPart(WebPart webPart)
        {
            if (_webPartDelete != null)
            {
                _webPartDelete(this, new WebPartEventArgs(webPart));
            }
            base.DeleteWebPart(webPart);
        }

        protected override void CloseWebPart(WebPart webPart)
        {
            if (_webPartClose != null)
            {
                _webPartClose(this, new WebPartEventArgs(webPart));
            }
            base.CloseWebPart(webPart);
        }

        protected override void ConnectWebPart(WebPart webPart)
        {
            if (_webPartConnect != null)
            {
                _webPartConnect(this, new WebPartEventArgs(webPart));
            }
            base.ConnectWebPart(webPart);
        }

        private string _webPartProperty = null;

        /// <summary>Property allowing defining control by property name on a pagetype</summary>
        public string WebPartProperty
        {
            // The value is cached in a field, with ViewState as the backing store so it survives
            // postbacks; ViewState is read only while the field is still null.
            get
            {
                if (_webPartProperty == null)
                {
                    _webPartProperty = (string)ViewState["_webPartProperty"];
                }

                return _webPartProperty;
            }
            set
            {
                ViewState["_webPartProperty"] = value;
                _webPartProperty = value;
            }
        }
    }
}
