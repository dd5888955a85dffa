/*
 * Gives the standard ASP.NET catalog zone localized verb labels and texts, looked up through
 * LanguageManager when an instance is constructed.
 */
namespace EPiServer.WebParts.WebControls
{
    using EPiServer.Core;

    /// <summary>
    /// CatalogZone
    /// </summary>
    public class CatalogZone : System.Web.UI.WebControls.WebParts.CatalogZone
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogZone"/> class.
        /// </summary>
        public CatalogZone()
            : base()
        {
            // Verb keys sit under the shared /episerver.webparts/verbs/ branch, so the connections
            // and editor zones reuse the same entries.
            this.AddVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/add");
            this.CloseVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/close");
            // The header close button reads the same key as CloseVerb, so both close labels always
            // match.
            this.HeaderCloseVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/close");
            // Zone texts use keys under this zone's own catalogzone branch.
            this.EmptyZoneText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/catalogzone/emptyzonetext");
            this.HeaderText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/catalogzone/headertext");
            this.InstructionText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/catalogzone/instructiontext");
            this.SelectTargetZoneText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/catalogzone/selecttargetzonetext");
        }
    }
}
