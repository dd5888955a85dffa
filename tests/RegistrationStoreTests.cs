/*
 * Exercises the registration and parameter factories against the object store. Saving a
 * registration under a known name updates it in place, and it can switch between a local control
 * and a WSRP portlet. Consuming a portlet replaces the stored parameters. Parameters are keyed by
 * name within their registration. The item factory loads nothing for an empty name and wraps a
 * failed delete.
 */
using System;
using System.Collections.Generic;
using EPiServer.BaseLibrary;
using EPiServer.WebParts.UI.Admin;
using Xunit;

namespace EPiServer.WebParts.Tests
{
    /// <summary>
    /// Registrations and their parameters, stored and read back through the object store as the
    /// admin pages, the catalog and the page property do. The store lives as long as the process,
    /// so each test uses names of its own.
    /// </summary>
    public class RegistrationStoreTests
    {
        /// <summary>
        /// Counts the stored registrations with the given name by filtering LoadAll, which shows
        /// whether a second save added a duplicate.
        /// </summary>
        private static int CountNamed(string name)
        {
            return Array.FindAll(WebPartRegistrationFactory.Factory.LoadAll(), delegate(WebPartRegistrationData data) { return data.Name == name; }).Length;
        }

        [Fact]
        public void SavedRegistrationIsListedLoadedAndUpdatedInPlace()
        {
            // A new name creates a registration; the later saves under the same name must update
            // that record.
            WebPartRegistrationFactory.Save("Calendar", "Shows dates", "~/Parts/Calendar.ascx");

            Assert.True(WebPartRegistrationFactory.Exists("Calendar"));
            Assert.Equal(1, CountNamed("Calendar"));
            WebPartRegistrationData loaded = WebPartRegistrationFactory.Factory.Load("Calendar");
            Assert.Equal("Shows dates", loaded.Description);
            Assert.Equal("~/Parts/Calendar.ascx", loaded.ControlPath);
            Assert.False(loaded.IsWsrpWebPart);

            // Switching to WSRP and back to a local control under the same name must change one
            // record each time, not add new ones.
            WebPartRegistrationFactory.SaveWsrpWebPart("Calendar", "Remote dates", "producer", "calendar");
            Assert.True(WebPartRegistrationFactory.Factory.Load("Calendar").IsWsrpWebPart);
            WebPartRegistrationFactory.Save("Calendar", "Local dates", "~/Parts/Dates.ascx");

            Assert.Equal(1, CountNamed("Calendar"));
            loaded = WebPartRegistrationFactory.Factory.Load("Calendar");
            // Two loads of the same name report the same Id.
            Assert.Equal(loaded.Id, WebPartRegistrationFactory.Factory.Load("Calendar").Id);
            Assert.Equal("Local dates", loaded.Description);
            Assert.Equal("~/Parts/Dates.ascx", loaded.ControlPath);
            Assert.False(loaded.IsWsrpWebPart);
        }

        [Fact]
        public void ConsumingReplacesParametersWithProducerIdAndPortletHandle()
        {
            WebPartRegistrationFactory.Save("News", "Local news", "~/Parts/News.ascx");
            WebPartRegistrationParameterFactory.Save("News", "Count", "5", typeof(int).AssemblyQualifiedName);
            WebPartRegistrationParameterFactory.Save("News", "Region", "North", typeof(string).AssemblyQualifiedName);

            // Consuming the portlet removes Count and Region. Exactly two string parameters
            // remain: ProducerId and PortletHandle.
            WebPartRegistrationFactory.SaveWsrpWebPart("News", "Remote news", "news-producer", "headlines");

            WebPartRegistrationParameter[] stored = WebPartRegistrationParameterFactory.LoadAll("News");
            Dictionary<string, WebPartRegistrationParameter> fresh = WebPartRegistrationFactory.Factory.Load("News").Parameters;
            Assert.Equal(2, stored.Length);
            // SortedSet puts the keys in order, so the assertion does not depend on dictionary
            // order.
            Assert.Equal(new string[] { "PortletHandle", "ProducerId" }, new SortedSet<string>(fresh.Keys));
            foreach (WebPartRegistrationParameter parameter in stored)
            {
                Assert.Equal(typeof(string), parameter.Type);
                // Name by name, the parameters from LoadAll and the registration's own Parameters
                // map must hold the same values.
                Assert.Equal(parameter.Value, fresh[parameter.Name].GetParsedValue());
            }
            Assert.Equal("news-producer", fresh["ProducerId"].Value);
            Assert.Equal("headlines", fresh["PortletHandle"].Value);
        }

        [Fact]
        public void ParameterIsCreatedUpdatedByNameAndDeleted()
        {
            WebPartRegistrationFactory.Save("Weather", "Forecast", "~/Parts/Weather.ascx");

            WebPartRegistrationParameterFactory.Save("Weather", "Days", "3", typeof(int).AssemblyQualifiedName);
            // A second save under the same parameter name replaces both value and type, so one
            // parameter remains, now a Uri.
            WebPartRegistrationParameterFactory.Save("Weather", "Days", "http://example.org/days", typeof(Uri).AssemblyQualifiedName);

            WebPartRegistrationParameter[] stored = WebPartRegistrationParameterFactory.LoadAll("Weather");
            Assert.Single(stored);
            Assert.Equal(typeof(Uri), stored[0].Type);
            Assert.Equal(new Uri("http://example.org/days"), WebPartRegistrationParameterFactory.Load("Weather", "Days").GetParsedValue());

            // After Delete, LoadAll is empty and loading that name returns null instead of
            // throwing.
            WebPartRegistrationParameterFactory.Delete("Weather", "Days");
            Assert.Empty(WebPartRegistrationParameterFactory.LoadAll("Weather"));
            Assert.Null(WebPartRegistrationParameterFactory.Load("Weather", "Days"));
        }

        [Fact]
        public void ItemFactoryLoadsNoEmptyNameAndWrapsAFailedDeleteLeavingTheStore()
        {
            WebPartRegistrationFactory.Save("Links", "Link list", "~/Parts/Links.ascx");
            // Counted before the failed delete, so the test can show that nothing was removed.
            int before = WebPartRegistrationFactory.Factory.LoadAll().Length;

            // A null name and an empty name both load as null.
            Assert.Null(WebPartRegistrationFactory.Factory.Load(null));
            Assert.Null(WebPartRegistrationFactory.Factory.Load(string.Empty));

            // This registration has a fresh id and was never saved, but it shares its name with
            // the stored Links registration. Deleting it must fail and leave Links in place.
            WebPartRegistrationData neverStored = new WebPartRegistrationData();
            neverStored.SetId(Guid.NewGuid());
            neverStored.Name = "Links";
            // The factory wraps the store's ObjectStoreException in an ApplicationException and
            // keeps the original as InnerException.
            ApplicationException error = Assert.Throws<ApplicationException>(delegate { WebPartRegistrationFactory.Factory.Delete(neverStored); });
            Assert.IsType<ObjectStoreException>(error.InnerException);

            Assert.Equal(before, WebPartRegistrationFactory.Factory.LoadAll().Length);
            Assert.Equal("Link list", WebPartRegistrationFactory.Factory.Load("Links").Description);
        }
    }
}
