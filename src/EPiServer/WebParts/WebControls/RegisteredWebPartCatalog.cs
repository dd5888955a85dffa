/*
 * Offers every registered web part as a catalog entry and builds a new instance of the one a user
 * picks, matching them by registration name.
 */
using System;
using System.Collections.Generic;
using EPiServer.WebParts.UI.Admin;
using System.Web.UI.WebControls.WebParts;

namespace EPiServer.WebParts.WebControls
{
    public class RegisteredWebPartCatalog : CatalogPart
    {
        private WebPartDescriptionCollection _descriptions;

        public override WebPartDescriptionCollection GetAvailableWebPartDescriptions()
        {
            if (_descriptions == null)
            {
                // The list is built once per instance and cached. Keys run Part0, Part1 and so on
                // in LoadAll order, and each title is the registration name that GetWebPart later
                // looks up.
                string partKeyPrefix = "Part";
                int iCounter = 0;

                List<WebPartDescription> list = new List<WebPartDescription>();

                WebPartRegistration[] regsList = WebPartRegistrationFactory.LoadAll();

                foreach (WebPartRegistration reg in regsList)
                {
                    list.Add(new WebPartDescription(partKeyPrefix + (iCounter++), reg.Name, reg.Description, null));
                }

                _descriptions = new WebPartDescriptionCollection(list);
            }
            return _descriptions;
        }

        public override WebPart GetWebPart(WebPartDescription description)
        {
            // The registration is found by the description's title, which holds the registration
            // name.
            WebPartRegistration reg = WebPartRegistrationFactory.Load(description.Title);
            return reg.CreateWebPartControl(GenerateUniqueId());
        }

        static string GenerateUniqueId()
        {
            // A fresh GUID gives each added part an ID of "Part_" followed by 36 characters.
            return "Part_" + System.Guid.NewGuid().ToString();
        }

    }
}
