/*
 * A full-size zone that temporarily holds one part taken from another zone and later puts it back.
 * MaximizeWebPart records the part's zone, position and size in Session, moves it to index 0 here
 * and stretches it to 100%. The restore verb calls RestoreWebPart, which reads that data back and
 * returns the part before raising RestoreMaximized. The restore properties write only to Session
 * and read through EnsureRestoreData, which copies the values into fields once per instance.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Web.UI;
using EPiServer.Core;
using EPiServer.WebParts.WebControls.Wsrp;
using EPiServer.Web.WebControls;
using EPiServer.WebParts.UI.Admin;

namespace EPiServer.WebParts.WebControls
{
    /// <summary>
    /// Zone that acts as a maximized webpart zone - replacing other zones in page layout while contains maximized webpart
    /// </summary>
    public class MaximizedWebPartZone : WebPartZone
    {
        /// <summary>
        /// Restore data lives in Session, so one maximized part per zone and page is remembered
        /// across requests.
        /// </summary>
        private WebPartZoneBase _restoreZone;
        private WebPartVerb _restoreMaximizedVerb;
        private List<WebPartVerb> _customVerbs;

        private PortletManager _portletManager;

        public event WebPartEventHandler RestoreMaximized;

        /// <summary>
        /// These defaults stand until EnsureRestoreData loads saved or fallback values.
        /// </summary>
        private int _restoreZoneIndex = -1;
        private Unit _restoreHeight = Unit.Empty;
        private Unit _restoreWidth = Unit.Empty;

        public MaximizedWebPartZone()
        {
            CreateCustomVerbs();
            RestoreMaximizedVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/restore");
            // Users cannot change this zone's layout; parts arrive here only through
            // MaximizeWebPart.
            AllowLayoutChange = false;
        }

        protected override void OnCreateVerbs(WebPartVerbsEventArgs e)
        {
            // Only the restore verb is added, appended to whatever verbs the base created.
            e.Verbs = new WebPartVerbCollection(e.Verbs, new WebPartVerb[] { RestoreMaximizedVerb });
            base.OnCreateVerbs(e);
        }

        void RestoreMaximized_Click(object sender, WebPartEventArgs e)
        {
            RestoreWebPart(e.WebPart);
        }

        protected virtual void OnRestoreMaximized(WebPartEventArgs e)
        {
            if (RestoreMaximized != null)
            {
                RestoreMaximized(this, e);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The zone is forced to full width and height on every load; the private Height and
            // Width setters below keep outside code from resizing it.
            Width = Unit.Percentage(100);
            Height = Unit.Percentage(100);

            base.OnLoad(e);
        }

        protected internal virtual void MaximizeWebPart(WebPart webPart)
        {
            // The state is recorded before the move because MoveWebPart changes Zone and
            // ZoneIndex, and the lines after it overwrite Height and Width.
            SetRestoreState(webPart);
            WebPartManager.MoveWebPart(webPart, this, 0);
            webPart.Width = Unit.Percentage(100);
            webPart.Height = Unit.Percentage(100);
        }
        
        protected void SetRestoreState(WebPart part)
        {	
            RestoreZone = part.Zone;
            RestoreZoneIndex = part.ZoneIndex;
            RestoreHeight = part.Height;
            RestoreWidth = part.Width;
        }

        /// <summary>
        /// The part goes back to the recorded zone, index and size before the base restore runs and
        /// before listeners are told.
        /// </summary>
        protected override void RestoreWebPart(WebPart webPart)
        {
            // When no Session data exists, RestoreZone is the first ordinary zone and the index is
            // 0.
            WebPartManager.MoveWebPart(webPart, RestoreZone, RestoreZoneIndex);
            webPart.Height = RestoreHeight;
            webPart.Width = RestoreWidth;
            base.RestoreWebPart(webPart);

            OnRestoreMaximized(new WebPartEventArgs(webPart));
        }

        #region Create verbs

        private void CreateCustomVerbs()
        {
            _customVerbs = new List<WebPartVerb>();

            // Restore
            RestoreMaximizedVerb = new WebPartVerb("restoreMaximized", RestoreMaximized_Click);
            // The constructor replaces this label with the translated text right after this method
            // returns.
            RestoreMaximizedVerb.Text = "Restore";
            _customVerbs.Add(RestoreMaximizedVerb);
        }

        #endregion

        #region Restore state

        private void EnsureRestoreData()
        {
            // Values load only while _restoreZone is null. After that, the fields are reused for
            // the rest of this instance, and Session writes later in the same request do not
            // refresh them.
            if(_restoreZone==null)
            {
                // Only the zone key is checked; the index and size keys are read as if
                // SetRestoreState wrote all four together.
                if(Page.Session[SessionKey + "restoreZone"] != null)
                {
                    _restoreZone = WebPartManager.Zones[(string)Page.Session[SessionKey + "restoreZone"]];
                    _restoreZoneIndex = (int)Page.Session[SessionKey + "restoreZoneIndex"];

                    // Height and width are saved here and applied again by RestoreWebPart.
                    _restoreHeight = (Unit) Page.Session[SessionKey + "restoreHeight"];
                    _restoreWidth = (Unit) Page.Session[SessionKey + "restoreWidth"];
                }
                else
                {
                    // Without saved data, the part goes to the first ordinary zone at index 0 with
                    // empty sizes; GetFirstZone returns null when the page has no such zone.
                    _restoreZone = GetFirstZone();
                    _restoreZoneIndex = 0;

                    _restoreWidth = Unit.Empty;
                    _restoreHeight = Unit.Empty;
                }
            }
            
        }

        /// <summary>
        /// Prefixes the session keys with this zone and page, so restore data recorded on another
        /// page or by another zone is not used here.
        /// </summary>
        private string SessionKey
        {
            // For UniqueID "Main$Max" on raw URL "/page.aspx?id=7", the zone key is
            // "Main$Max|/page.aspx?id=7|restoreZone"; a different query string gives a separate
            // set of keys.
            get { return UniqueID + "|" + Page.Request.RawUrl + "|"; }
        }

        private WebPartZone GetFirstZone()
        {
            // MaximizedWebPartZone instances are skipped, so the fallback never sends a part back
            // into a maximized zone.
            foreach (WebPartZone zone in WebPartManager.Zones)
            {
                if (!(zone is MaximizedWebPartZone))
                    return zone;
            }

            return null;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets restore verb for maximize & restore
        /// </summary>
        public WebPartVerb RestoreMaximizedVerb
        {
            get { return _restoreMaximizedVerb; }
            private set { _restoreMaximizedVerb = value; }
        }

        public PortletManager PortletManager
        {
            get
            {
                if (_portletManager == null)
                {
                    // The manager is fetched on first access and cached for the life of this
                    // control.
                    _portletManager = PortletManager.GetCurrentPortletManager();
                }
                return _portletManager;
            }
        }

        public int RestoreZoneIndex
        {
            get
            {
                EnsureRestoreData();
                return _restoreZoneIndex;
            }
            private set
            {
                Page.Session[SessionKey + "restoreZoneIndex"] = value;
            }
        }

        public WebPartZoneBase RestoreZone
        {
            get
            {
                EnsureRestoreData();
                return _restoreZone;
            }
            private set
            {
                // Only the zone ID is stored; EnsureRestoreData resolves it again through
                // WebPartManager.Zones.
                Page.Session[SessionKey + "restoreZone"] = value.ID;
            }
        }

        public Unit RestoreHeight
        {
            get
            {
                EnsureRestoreData();
                return _restoreHeight;
            }
            private set
            {
                Page.Session[SessionKey + "restoreHeight"] = value;
            }
        }

        public Unit RestoreWidth
        {
            get
            {
                EnsureRestoreData();
                return _restoreWidth;
            }
            private set
            {
                Page.Session[SessionKey + "restoreWidth"] = value;
            }
        }

        /// <summary>
        /// This hides the base Height behind a private setter so only this class sizes the zone;
        /// code holding a WebPartZone reference still reaches the base setter.
        /// </summary>
        public new Unit Height
        {
            get
            {
                return base.Height;
            }
            private set
            {
                base.Height = value;
            }
        }

        public new Unit Width
        {
            get
            {
                return base.Width;
            }
            private set
            {
                base.Width = value;
            }
        }

        #endregion
    }
}
