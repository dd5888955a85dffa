using System.Web.UI;
using EPiServer.Wsrp.Consumer;

namespace EPiServer.WebParts.WebControls.Wsrp
{
    /// <summary>
    /// Renders the markup that the consumer gives for one portlet window of the client page.
    /// </summary>
    public class PortletDataControl : Control
    {
        private string _windowId;

        public string WindowId
        {
            get { return _windowId; }
            set { _windowId = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Throws if the window id is not in the client page's portlets; a portlet that its
            // producer no longer offers renders nothing.
            IWsrpPortlet portlet = ConsumerContext.ConsumerEnvironment.PortletRegistry[ConsumerContext.ClientPage.Portlets[WindowId]];
            if (portlet != null)
            {
                writer.Write(portlet.GetMarkup());
            }
        }
    }
}
