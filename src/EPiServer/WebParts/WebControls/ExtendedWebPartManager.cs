namespace EPiServer.WebParts.WebControls
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;


    /// <summary>
    /// ExtendedWebPartManager
    /// </summary>
    public class ExtendedWebPartManager : WebPartManager
    {
        private string _maximizedZoneId;
        private MaximizedWebPartZone _maximizedZone;
        private string _soloZoneId;
        private MaximizedWebPartZone _soloZone;

        /// <summary>
        /// Gets or sets the maximized zone id.
        /// </summary>
        /// <value>The maximized zone id.</value>
        public string MaximizedZoneId
        {
            get { return this._maximizedZoneId; }
            // Changing the id clears the cached zone so the next read looks it up again.
            set { this._maximizedZoneId = value; this._maximizedZone = null; }
        }

        /// <summary>
        /// Gets or sets the solo zone id.
        /// </summary>
        /// <value>The solo zone id.</value>
        public string SoloZoneId
        {
            get { return this._soloZoneId; }
            set { this._soloZoneId = value; this._soloZone = null; }
        }

        /// <summary>
        /// Gets the maximized zone.
        /// </summary>
        /// <value>The maximized zone.</value>
        public MaximizedWebPartZone MaximizedZone
        {
            get
            {
                if (this._maximizedZone == null)
                {
                    // The cast throws if the zone with this id is not a MaximizedWebPartZone; a
                    // null or unknown id gives null, which is not cached and is searched again on
                    // each read.
                    this._maximizedZone = (MaximizedWebPartZone)this.FindZoneById(this.MaximizedZoneId);
                }
                return this._maximizedZone;
            }
        }

        /// <summary>
        /// Gets the solo zone.
        /// </summary>
        /// <value>The solo zone.</value>
        public MaximizedWebPartZone SoloZone
        {
            get
            {
                if (this._soloZone == null)
                {
                    this._soloZone = (MaximizedWebPartZone)this.FindZoneById(this.SoloZoneId);
                }
                return this._soloZone;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // A maximized or solo zone counts as active only when it holds at least one web part.
            bool isMaximized = this.MaximizedZone != null && this.MaximizedZone.WebParts.Count > 0;
            bool isSolo = this.SoloZone != null && this.SoloZone.WebParts.Count > 0;

            foreach (WebPartZone zone in this.Zones)
            {
                // The maximized and solo zones are hidden unless active, and while either is
                // active every other zone is hidden. If both are active, both stay visible.
                bool isHiddenByExtension = zone == this.MaximizedZone || zone == this.SoloZone;
                zone.Visible = !(isMaximized || isSolo || isHiddenByExtension) ||
                    (zone == this.MaximizedZone && isMaximized) || (zone == this.SoloZone && isSolo);
            }

            // Visibility is set before the base pre-render so hidden zones are excluded from
            // rendering.
            base.OnPreRender(e);
        }

        private WebPartZone FindZoneById(string zoneId)
        {
            foreach (WebPartZone zone in this.Zones)
            {
                // Compares the control ID, not ClientID, so zone ids must be unique among the
                // manager's zones; the first match wins.
                if (zone.ID == zoneId)
                {
                    return zone;
                }
            }
            return null;
        }
    }
}
