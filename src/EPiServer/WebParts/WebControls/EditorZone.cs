/*
 * Sets localized verb labels and texts on the standard ASP.NET editor zone when it is constructed,
 * using the same LanguageManager lookup as the other zones.
 */
namespace EPiServer.WebParts.WebControls
{
    using EPiServer.Core;

    /// <summary>
    /// EditorZone
    /// </summary>
    public class EditorZone : System.Web.UI.WebControls.WebParts.EditorZone
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditorZone"/> class.
        /// </summary>
        public EditorZone()
            : base()
        {
            // Apply, Cancel and OK share the common verbs keys, and HeaderCloseVerb reads the
            // close key as in the catalog and connections zones.
            this.ApplyVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/apply");
            this.CancelVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/cancel");
            this.HeaderCloseVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/close");
            this.OKVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/ok");

            // Zone texts come from the editorzone branch of keys.
            this.EmptyZoneText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/editorzone/emptyzonetext");
            this.ErrorText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/editorzone/errortext");
            this.HeaderText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/editorzone/headertext");
            this.InstructionText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/editorzone/instructiontext");

        }
    }
}
