/*
 * One named, typed setting of a registration, stored as a string Value plus its Type.
 * GetParsedValue converts the string for the four supported types. GetSupportedTypes offers the
 * same four as a table for a type selector.
 */
using System;
using System.Collections.Generic;
using EPiServer.BaseLibrary;
using System.Data;

namespace EPiServer.WebParts.Admin
{
    public class WebPartRegistrationParameter : IItem, IPersistable
    {
        private string _name;
        private Guid _id;
        private string _value;
        private Type _type;

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public Type Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public object GetParsedValue()
        {
            // A string is returned as stored. int and DateTime are parsed with the current culture
            // and throw FormatException on bad text. A Uri must be absolute. Any other or null
            // Type gives null. Example: Type int with Value "42" gives a boxed 42.
            if (Type == typeof(string))
            {
                return Value;
            }
            else if (Type == typeof(int))
            {
                return int.Parse(Value);
            }
            else if (Type == typeof(DateTime))
            {
                return DateTime.Parse(Value);
            }
            else if (Type == typeof(Uri))
            {
                return new Uri(Value);
            }

            return null;
        }

        public static DataTable GetSupportedTypes()
        {
            List<Type> supportedTypes = new List<Type>();
            supportedTypes.Add(typeof(string));
            supportedTypes.Add(typeof(int));
            supportedTypes.Add(typeof(DateTime));
            supportedTypes.Add(typeof(Uri));

            // Rows carry the short Name for display and the AssemblyQualifiedName, which is the
            // form Type.GetType resolves in ValidateValue and in the parameter factory's Save.
            DataTable table = new DataTable("Types");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("AssemblyQualifiedName", typeof(string));

            foreach (Type type in supportedTypes)
            {
                DataRow row = table.NewRow();
                row["Name"] = type.Name;
                row["AssemblyQualifiedName"] = type.AssemblyQualifiedName;
                table.Rows.Add(row);
            }
            return table;
        }

        #region IItem Members


        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Read-only here; only SetId changes it, and the Guid.Empty of an unsaved item is what
        /// ItemFactory.Save checks.
        /// </summary>
        public object Id
        {
            get { return _id; }
        }

        public void SetId(object id)
        {
            if (!(id is Guid)) throw new ArgumentException("Argument id must be of type System.Guid");
            _id = (Guid)id;
        }

        #endregion
    }
}
