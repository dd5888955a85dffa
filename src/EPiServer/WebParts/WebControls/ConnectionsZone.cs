/*
 * Localizes the standard ASP.NET connections zone by giving every verb and text it sets a
 * translated value in the constructor. Each string comes from LanguageManager.Instance.Translate
 * with a fixed key, so the labels follow the translation in effect when the control is created.
 * Attributes set in page markup are applied after construction and replace these values.
 */
namespace EPiServer.WebParts.WebControls
{
    using EPiServer.Core;

    /// <summary>
    /// ConnectionsZone
    /// </summary>
    public class ConnectionsZone : System.Web.UI.WebControls.WebParts.ConnectionsZone
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionsZone"/> class.
        /// </summary>
        public ConnectionsZone()
            : base()
        {
            // Verb labels come from the common verbs branch shared with the catalog and editor
            // zones.
            this.CancelVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/cancel");
            // CloseVerb and HeaderCloseVerb both read the close key, so the body and header close
            // buttons get one label.
            this.CloseVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/close");
            this.ConfigureVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/configure");
            this.ConnectVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/connect");
            this.DisconnectVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/disconnect");
            this.HeaderCloseVerb.Text = LanguageManager.Instance.Translate("/episerver.webparts/verbs/close");

            // From here on, keys sit under the connectionszone branch and are mostly the lowercase
            // property name. The translation lookup must find the key string as written, not the
            // property name.
            this.ConfigureConnectionTitle = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/configureconnectiontitle");
            // The three ConnectToConsumer texts and the three ConnectToProvider texts form
            // parallel sets, each with an instruction, a link text and a title key.
            this.ConnectToConsumerInstructionText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/connecttoconsumerinstructiontext");
            this.ConnectToConsumerText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/connecttoconsumertext");
            this.ConnectToConsumerTitle = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/connecttoconsumertitle");
            this.ConnectToProviderInstructionText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/connecttoproviderinstructiontext");
            this.ConnectToProviderText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/connecttoprovidertext");
            this.ConnectToProviderTitle = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/connecttoprovidertitle");
            this.ConsumersInstructionText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/consumersinstructiontext");
            this.ConsumersTitle = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/consumertitle");
            // The error messages for existing and new connections are fixed at construction, like
            // the rest.
            this.ExistingConnectionErrorMessage = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/existingconnectionerrormessage");
            this.GetFromText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/getfromtext");
            this.GetText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/gettext");
            this.HeaderText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/headertext");
            this.InstructionText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/instructiontext");
            this.InstructionTitle = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/instructiontitle");
            this.NewConnectionErrorMessage = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/newconnectionerrormessage");
            this.NoExistingConnectionInstructionText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/noexistingconnectioninstructiontext");
            this.NoExistingConnectionTitle = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/noexistingcinnectiontitle");
            this.ProvidersInstructionText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/providersinstructiontext");
            this.ProvidersTitle = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/providerstitle");
            // SendText and SendToText pair with the GetText and GetFromText labels set above.
            this.SendText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/sendtext");
            this.SendToText = LanguageManager.Instance.Translate("/episerver.webparts/webcontrols/connectionszone/sendtotext");
        }
    }
}
