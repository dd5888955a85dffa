using System.Web;
using System.Web.UI;
using EPiServer.Wsrp.Consumer;
using EPiServer.Wsrp.Consumer.Driver;

namespace EPiServer.WebParts.WebControls.Wsrp
{
    /// <summary>
    /// Placed once on a page; adds portlets of remote producers to the consumer's client page as
    /// portlet windows.
    /// </summary>
    public class PortletManager : Control
    {
        public PortletManager()
        {
            // The manager of the request is the last one created for it, as the page parser
            // builds it with the page.
            if (HttpContext.Current != null)
            {
                HttpContext.Current.Items[typeof(PortletManager)] = this;
            }
        }

        /// <summary>
        /// The portlet manager of the current request, or null when its page has none.
        /// </summary>
        public static PortletManager GetCurrentPortletManager()
        {
            return (PortletManager)HttpContext.Current.Items[typeof(PortletManager)];
        }

        public bool ContainsWindowId(string windowId)
        {
            return ConsumerContext.ClientPage.Portlets.ContainsKey(windowId);
        }

        /// <summary>
        /// Adds the producer's portlet to the client page under the window id.
        /// </summary>
        public void AddPortlet(string producerId, string portletHandle, string windowId)
        {
            ConsumerContext.ClientPage.Portlets.Add(windowId, new DefaultPortletKey(producerId, portletHandle));
        }
    }
}
