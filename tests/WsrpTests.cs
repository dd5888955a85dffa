/*
 * Runs one portlet end to end in memory. A producer that offers one portlet is registered with the
 * consumer, and a PortletManager maps a window id to that portlet. A WsrpWebPart built for the
 * same window id then renders the producer's markup unchanged.
 */
using System.IO;
using System.Web;
using System.Web.UI;
using EPiServer.WebParts.WebControls.Wsrp;
using EPiServer.Wsrp.Consumer;
using Xunit;

namespace EPiServer.WebParts.Tests
{
    public class WsrpTests
    {
        [Fact]
        public void PortletWindowAddedByManagerRendersProducerMarkupInWsrpWebPart()
        {
            // A request context is set first, so ConsumerContext.ClientPage keeps its windows in
            // this request's Items instead of the single page shared outside requests.
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", "http://localhost/Default.aspx", ""), new HttpResponse(new StringWriter()));
            Producer producer = new Producer("weather-producer", "Weather");
            producer.Offer("forecast", "Forecast", "<p>Sunny</p>");
            ConsumerContext.ConsumerEnvironment.ProducerRegistry.Add(producer);

            PortletManager manager = new PortletManager();
            // Constructing the manager makes it the one GetCurrentPortletManager returns.
            Assert.Same(manager, PortletManager.GetCurrentPortletManager());
            manager.AddPortlet("weather-producer", "forecast", "wp1_7");
            Assert.True(manager.ContainsWindowId("wp1_7"));

            WsrpWebPart part = new WsrpWebPart("wp1_7");
            StringWriter markup = new StringWriter();
            // The part's first child renders exactly the producer's markup, with no wrapper around
            // it.
            part.Controls[0].RenderControl(new HtmlTextWriter(markup));
            Assert.Equal("<p>Sunny</p>", markup.ToString());
        }
    }
}
