using System;
using EPiServer.BaseLibrary;

namespace EPiServer.WebParts.UI.Admin
{
    /// <summary>
    /// Factory class used to work with parameters for web part registrations.
    /// </summary>
    public static class WebPartRegistrationParameterFactory
    {
        /// <summary>
        /// Gets a web part registration parameter factory for the parameters for the specified
        /// web part registration.
        /// </summary>
        /// <param name="registrationName"></param>
        /// <returns></returns>
        public static ItemFactory<WebPartRegistrationParameter> GetFactory(string registrationName)
        {
            // Each registration's parameters live under a sub-path of the registration storage
            // path, so parameter names only need to be unique within one registration.
            return new ItemFactory<WebPartRegistrationParameter>(WebPartRegistrationData.StoragePath + "/" + registrationName);
        }

        /// <summary>
        /// Loads all the parameters for the specified web part registration.
        /// </summary>
        /// <param name="registrationName">The name of the web part registration</param>
        /// <returns>An array of web part registration parameters</returns>
        public static WebPartRegistrationParameter[] LoadAll(string registrationName)
        {
            return GetFactory(registrationName).LoadAll();
        }

        /// <summary>
        /// Loads the specified web part registration parameter.
        /// </summary>
        /// <param name="registrationName">The name of the web part registration</param>
        /// <param name="name">The name of the web part registration parameter to load</param>
        /// <returns>The specified web part registration parameter or null if it doesn't exist</returns>
        public static WebPartRegistrationParameter Load(string registrationName, string name)
        {
            return GetFactory(registrationName).Load(name);
        }

        /// <summary>
        /// Deletes the specified web part registration parameter.
        /// </summary>
        /// <param name="registrationName">The name of the web part registration</param>
        /// <param name="name">The name of the web part registration parameter to delete</param>
        public static void Delete(string registrationName, string name)
        {
            ItemFactory<WebPartRegistrationParameter> factory = GetFactory(registrationName);
            // Load returns null when the name does not exist, and that null is passed straight to
            // Delete.
            WebPartRegistrationParameter parameter = factory.Load(name);
            factory.Delete(parameter);
        }

        /// <summary>
        /// Persists a parameter for a web part registration.
        /// </summary>
        /// <param name="registrationName">The name of the web part registration</param>
        /// <param name="item">The web part registration parameter to save</param>
        public static void Save(string registrationName, WebPartRegistrationParameter item)
        {
            GetFactory(registrationName).Save(item);
        }

        /// <summary>
        /// Saves a web part registration parameter with the specified properties, creating it if it doesn't exist.
        /// </summary>
        /// <param name="registrationName">The name of the web part registration.</param>
        /// <param name="name">The name of the web part registration parameter.</param>
        /// <param name="value">The value of the web part registration parameter.</param>
        /// <param name="type">The type of the web part registration parameter. This is the type's <c>AssemblyQualifiedName</c>.</param>
        public static void Save(string registrationName, string name, string value, string type)
        {
            ItemFactory<WebPartRegistrationParameter> factory = GetFactory(registrationName);
            WebPartRegistrationParameter param = factory.Load(name);
            // Reusing a loaded parameter keeps its existing id, so saving an existing name updates
            // that parameter rather than adding a duplicate.
            if (param == null) { param = new WebPartRegistrationParameter(); }
            param.Name = name;
            param.Value = value;
            // Type.GetType returns null for an unresolved name, which makes GetParsedValue return
            // null and ValidateValue throw its ArgumentException.
            param.Type = Type.GetType(type);
            Save(registrationName, param);
        }

        /// <summary>
        /// Validates whether the provided <c>input</c> string is a valid value for the provided type name.
        /// </summary>
        /// <param name="input">The string that should be validated.</param>
        /// <param name="typeName">The name of the type as a string, loaded with <c>Type.GetType</c>.</param>
        /// <returns>True if the <c>input</c> is a valid value for the <c>type</c>, false otherwise.</returns>
        internal static bool ValidateValue(string input, string typeName)
        {
            return ValidateValue(input, Type.GetType(typeName));
        }

        /// <summary>
        /// Validates whether the provided <c>input</c> string is a valid value for the provided type.
        /// </summary>
        /// <param name="input">The string that should be validated.</param>
        /// <param name="type">The type to use for validation. The type must be one of <c>System.String</c>,
        /// <c>System.Int32</c>, <c>System.DateTime</c> and <c>System.Uri</c>.</param>
        /// <returns>True if the <c>input</c> is a valid value for the <c>type</c>, false otherwise.</returns>
        internal static bool ValidateValue(string input, Type type)
        {
            // Dispatch must cover the same types as GetSupportedTypes; anything else falls through
            // to the ArgumentException.
            if (type == typeof(string)) return ValidateString(input);
            if (type == typeof(int)) return ValidateInteger(input);
            if (type == typeof(DateTime)) return ValidateDateTime(input);
            if (type == typeof(Uri)) return ValidateUri(input);
            throw new ArgumentException(string.Format("Type '{0}' is not supported", type == null ? null : type.Name)); 
        }

        internal static bool ValidateString(string input)
        {
            // Any string, including null or empty, is accepted for string parameters.
            return true;
        }

        internal static bool ValidateInteger(string input)
        {
            int val; return int.TryParse(input, out val);
        }

        internal static bool ValidateDateTime(string input)
        {
            DateTime val; return DateTime.TryParse(input, out val);
        }

        internal static bool ValidateUri(string input)
        {
            // Only absolute URIs pass, matching the Uri(string) constructor in GetParsedValue,
            // which rejects relative ones.
            Uri val; return Uri.TryCreate(input, UriKind.Absolute, out val);
        }
    }
}
