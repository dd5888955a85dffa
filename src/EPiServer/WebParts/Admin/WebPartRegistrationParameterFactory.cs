/*
 * Stores each registration's parameters in a child store at the registrations storage path plus
 * "/" plus the registration name, building a fresh ItemFactory for every call. Saving by name and
 * value is an upsert. ValidateValue checks that text parses as one of the four supported parameter
 * types, so GetParsedValue can convert it later.
 */
using System;

namespace EPiServer.WebParts.Admin
{
    public static class WebPartRegistrationParameterFactory
    {
        #region Interface
        public static ItemFactory<WebPartRegistrationParameter> GetFactory(string registrationName)
        {
            return new ItemFactory<WebPartRegistrationParameter>(WebPartRegistrationData.StoragePath + "/" + registrationName);
        }

        public static WebPartRegistrationParameter[] LoadAll(string registrationName)
        {
            return GetFactory(registrationName).LoadAll();
        }

        public static WebPartRegistrationParameter Load(string registrationName, string name)
        {
            return GetFactory(registrationName).Load(name);
        }

        public static void Delete(string registrationName, string name)
        {
            ItemFactory<WebPartRegistrationParameter> factory = GetFactory(registrationName);
            // Loaded by name first so the delete uses the stored item and its id.
            WebPartRegistrationParameter item = factory.Load(name);
            factory.Delete(item);
        }

        public static void Save(string registrationName, WebPartRegistrationParameter item)
        {
            GetFactory(registrationName).Save(item);
        }

        public static void Save(string registrationName, string name, string value, string type)
        {
            ItemFactory<WebPartRegistrationParameter> factory = GetFactory(registrationName);
            // An existing parameter with this name is updated in place, keeping its id; otherwise
            // a new one is created and gets its id on save.
            WebPartRegistrationParameter item = factory.Load(name);

            if (item == null)
                item = new WebPartRegistrationParameter();

            item.Name = name;
            item.Value = value;
            // The type is expected as an assembly-qualified name, as GetSupportedTypes gives; an
            // unresolved name stores a null Type, for which GetParsedValue returns null.
            item.Type = Type.GetType(type);
            Save(registrationName, item);
        }
        #endregion

        #region Utilities

        internal static bool ValidateValue(string input, string typeName)
        {
            return ValidateValue(input, Type.GetType(typeName));
        }

        internal static bool ValidateValue(string input, Type type)
        {
            // Dispatches on the exact type; any other type, including null from an unresolved
            // name, throws ArgumentException instead of returning false.
            if (type == typeof(string))
            {
                return ValidateString(input);
            }
            else if (type == typeof(int))
            {
                return ValidateInteger(input);
            }
            else if (type == typeof(DateTime))
            {
                return ValidateDateTime(input);
            }
            else if (type == typeof(Uri))
            {
                return ValidateUri(input);
            }
            throw new ArgumentException(string.Format("Type '{0}' is not supported", type == null ? null : type.Name));
        }

        internal static bool ValidateString(string input)
        {
            // Every string is accepted, including an empty one.
            return true;
        }

        internal static bool ValidateInteger(string input)
        {
            // Example: "12" passes, while "12.5" and "99999999999" fail, the latter being outside
            // Int32 range.
            int output;
            return int.TryParse(input, out output);
        }

        internal static bool ValidateDateTime(string input)
        {
            DateTime output;
            // Parsed with the current culture, the same way DateTime.Parse converts it later.
            return DateTime.TryParse(input, out output);
        }

        internal static bool ValidateUri(string input)
        {
            Uri output;
            // Only absolute URIs pass; a relative value such as "docs/page" fails because it has
            // no scheme.
            return Uri.TryCreate(input, UriKind.Absolute, out output);
        }
        #endregion
    }
}
