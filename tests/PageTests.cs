/*
 * Checks the parts that show page data. The example template served for page 3 must show
 * properties of a fixed page, the current page and that page's children. A part connected to an
 * IPageList must take its page id from the provider, and its title from that page's name until a
 * title is set.
 */
using System.IO;
using EPiServer.Core;
using EPiServer.WebParts.WebControls;
using Xunit;

namespace EPiServer.WebParts.Tests
{
    public class PageTests
    {
        /// <summary>
        /// A minimal IPageList that only reports a fixed current page id, so the connection test
        /// decides which page the part follows.
        /// </summary>
        private class PageListProvider : IPageList
        {
            private int _currentPageId;

            public PageListProvider(int currentPageId)
            {
                _currentPageId = currentPageId;
            }

            public int CurrentPageId
            {
                get { return _currentPageId; }
            }
        }

        [Fact]
        public void ExampleTemplateShowsPropertiesOfFixedAndCurrentPagesAndChildren()
        {
            // Finds the example site four folders above the test assembly, so the test depends on
            // the build output layout.
            string site = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(PageTests).Assembly.Location), "../../../../example"));

            string html = Host.Serve(site, "Default.aspx", "id=3");

            Assert.Contains("<span class=\"current\">What is coming up</span>", html);
            Assert.Contains("<span class=\"news\">What happened this week</span>", html);
            Assert.Contains("<li>Concert</li>", html);
            Assert.Contains("<li>Market</li>", html);
        }

        [Fact]
        public void ConnectedPageListWinsOverPageIdAndTitleFallsBackToPageName()
        {
            // Pages 601 and 602 are saved to the shared DataFactory first, so the part can take
            // its title from either page name.
            foreach (int id in new int[] { 601, 602 })
            {
                PageData page = new PageData();
                page.PageLink = new PageReference(id);
                page.PageName = "Page " + id;
                DataFactory.Instance.Save(page);
            }
            PageWebPartBase part = new PageWebPartBase();
            part.PageId = 601;
            Assert.Equal("Page 601", part.Title);

            // PageId now reads 602 although 601 was set, so the connected provider's id wins over
            // the part's own.
            part.SetConnectionInterface(new PageListProvider(602));
            Assert.Equal(602, part.PageId);
            Assert.Equal("Page 602", part.Title);

            // A title set explicitly replaces the page-name fallback.
            part.Title = "Own title";
            Assert.Equal("Own title", part.Title);
        }
    }
}
