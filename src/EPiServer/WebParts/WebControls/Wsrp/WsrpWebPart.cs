using System.Web.UI.WebControls.WebParts;

namespace EPiServer.WebParts.WebControls.Wsrp
{
    /// <summary>
    /// Web part that shows one portlet window; its first child control is the window's
    /// PortletDataControl.
    /// </summary>
    public class WsrpWebPart : WebPart
    {
        public WsrpWebPart(string windowId)
        {
            PortletDataControl portlet = new PortletDataControl();
            portlet.WindowId = windowId;
            Controls.Add(portlet);
        }
    }
}
