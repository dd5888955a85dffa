/*
 * Static entry point for storing and loading registrations through one lazily created ItemFactory
 * rooted at the registrations storage path. Create picks the wrapper class from the stored
 * IsWsrpWebPart flag, so each load returns either a plain or a WSRP registration. The two kinds
 * are saved differently. A plain save sets the control path, clears the flag and leaves stored
 * parameters alone. A WSRP save replaces all stored parameters with ProducerId and PortletHandle.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EPiServer.BaseLibrary;
using EPiServer.WebParts;


using EPiServer.PlugIn;
using EPiServer.Implementation.Serialization;
using log4net;

namespace EPiServer.WebParts.Admin
{
    public static class WebPartRegistrationFactory
    {
        /// <summary>
        /// Shared by every member; created on first use.
        /// </summary>
        static ItemFactory<WebPartRegistrationData> _factory;

        public static ItemFactory<WebPartRegistrationData> Factory
        {
            get
            {
                if (_factory == null)
                {
                    _factory = new ItemFactory<WebPartRegistrationData>(WebPartRegistrationData.StoragePath);
                }
                return _factory;
            }
        }

        public static WebPartRegistration Create(WebPartRegistrationData registrationData)
        {
            // The stored flag alone decides which class wraps the data.
            if (registrationData.IsWsrpWebPart)
            {
                return new WsrpWebPartRegistration(registrationData);
            }
            return new WebPartRegistration(registrationData);
        }

        /// <summary>
        /// The returned array has the same length and order as the stored items under the root.
        /// </summary>
        public static WebPartRegistration[] LoadAll()
        {
            WebPartRegistrationData[] registrationData = Factory.LoadAll();
            WebPartRegistration[] registrations = new WebPartRegistration[registrationData.Length];
            for (int i = 0; i < registrationData.Length; i++)
            {
                registrations[i] = Create(registrationData[i]);
            }
            return registrations;
        }

        public static WebPartRegistration Load(string name)
        {
            // A null or empty name yields a fresh, unsaved registration instead of a repository
            // lookup, and a name with no stored registration yields null.
            if (name == null || name == string.Empty)
                return new WebPartRegistration();
            WebPartRegistrationData registrationData = Factory.Load(name);
            return registrationData == null ? null : Create(registrationData);
        }

        public static bool Exists(string name)
        {
            return Factory.Exists(name);
        }

        public static void Delete(string name)
        {
            // Wraps the loaded data in a plain registration just to reuse Delete(registration);
            // the wrapper class makes no difference to deletion.
            WebPartRegistration registration = new WebPartRegistration(Factory.Load(name));
            Delete(registration);
        }

        public static void Delete(WebPartRegistration registration)
        {
            WebPartRegistrationData registrationData = registration.RegistrationData;
            // An unsaved registration with Guid.Empty, such as one built with the public
            // constructor and given a Name, is first looked up by name, so the stored item with
            // its real id is deleted.
            if ((Guid)registrationData.Id == Guid.Empty)
            {
                registrationData = Factory.Load(registrationData.Name);
            }
            Factory.Delete(registrationData);
        }

        public static void Save(WebPartRegistrationData registrationData)
        {
            Factory.Save(registrationData);
        }

        public static void Save(WebPartRegistration registration)
        {
            Save(registration.RegistrationData);
        }

        public static void Save(string name, string description, string controlPath)
        {
            // Works as an upsert by name: it loads the existing record or creates one, then
            // overwrites description and control path and clears the WSRP flag.
            WebPartRegistrationData registrationData = Factory.Load(name);
            if (registrationData == null)
            {
                registrationData = new WebPartRegistrationData();
                registrationData.Name = name;
            }
            registrationData.Description = description;
            registrationData.ControlPath = controlPath;
            registrationData.IsWsrpWebPart = false;
            Save(registrationData);
        }

        public static void SaveWsrpWebPart(string name, string description, string producerId, string portletHandle)
        {
            // ControlPath is not touched here; the portlet is described only by the two parameters
            // written below.
            WebPartRegistrationData registrationData = Factory.Load(name);
            if (registrationData == null)
            {
                registrationData = new WebPartRegistrationData();
                registrationData.Name = name;
            }
            else
            {
                // Reading Parameters loads them from the store if needed; each one is deleted
                // there, and the cached dictionary is cleared afterwards, not during the loop.
                foreach (string key in registrationData.Parameters.Keys)
                {
                    WebPartRegistrationParameterFactory.Delete(registrationData.Name, key);
                }
                registrationData.Parameters.Clear();
            }

            registrationData.Description = description;
            registrationData.IsWsrpWebPart = true;
            // The record is saved before its parameters; each parameter save creates the
            // registration's child path through GetRoot if it is missing.
            Factory.Save(registrationData);

            WebPartRegistrationParameter param = new WebPartRegistrationParameter();
            param.Name = "ProducerId";
            param.Type = typeof(string);
            param.Value = producerId;

            WebPartRegistrationParameterFactory.Save(name, param);
            param = new WebPartRegistrationParameter();
            param.Name = "PortletHandle";
            param.Type = typeof(string);
            param.Value = portletHandle;

            WebPartRegistrationParameterFactory.Save(name, param);
        }

    }
}
