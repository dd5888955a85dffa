using System;
using System.Collections.Generic;
using System.Data;
using EPiServer.BaseLibrary;

namespace EPiServer.WebParts.UI.Admin
{
    /// <summary>
    /// Class representing a parameter in a web part registration.
    /// </summary>
    public class WebPartRegistrationParameter : IItem, IPersistable
    {
        private string _name;
        private Guid _id;
        private string _value;
        private Type _type;

        /// <summary>
        /// The string form of the value of the parameter
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// The type of the parameter.
        /// </summary>
        public Type Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// The value of the parameter casted to it's proper type.
        /// </summary>
        /// <returns>The value of the parameter casted to it's proper type</returns>
        public object GetParsedValue()
        {
            // Only the four types listed by GetSupportedTypes are parsed; any other Type,
            // including null, yields null rather than an exception.
            if(Type == typeof(string))
            {
                return Value;
            }
            else if(Type == typeof(int))
            {
                // Throws FormatException or OverflowException when Value is not a valid Int32, so
                // values should pass ValidateValue before being saved.
                return int.Parse(Value);
            }
            else if(Type == typeof(DateTime))
            {
                // DateTime.Parse uses the current culture, so a value stored under one culture may
                // fail or differ when read under another.
                return DateTime.Parse(Value);
            }
            else if(Type == typeof(Uri))
            {
                return new Uri(Value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a data table that contains all the supported parameter types.
        /// </summary>
        /// <returns>A datatable</returns>
        public static DataTable GetSupportedTypes()
        {
            // This list must stay in step with GetParsedValue and ValidateValue, or a type offered
            // here would parse to null or throw on validation.
            List<Type> supportedTypes = new List<Type>();
            supportedTypes.Add(typeof(string));
            supportedTypes.Add(typeof(int));
            supportedTypes.Add(typeof(DateTime));
            supportedTypes.Add(typeof(Uri));
            DataTable typeTable = new DataTable("Types");
            typeTable.Columns.Add("Name", typeof(string));
            typeTable.Columns.Add("AssemblyQualifiedName", typeof(string));
            foreach(Type type in supportedTypes)
            {
                DataRow row = typeTable.NewRow();
                row["Name"] = type.Name;
                // The assembly-qualified name is what Save later resolves with Type.GetType, so
                // this column is the stored form of the type.
                row["AssemblyQualifiedName"] = type.AssemblyQualifiedName;
                typeTable.Rows.Add(row);
            }
            return typeTable;
        }

        #region IItem Members

        /// <summary>
        /// The name of the parameter.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The id of the parameter.
        /// </summary>
        public object Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Sets the id of the item.
        /// </summary>
        /// <param name="id">The id to set.</param>
        public void SetId(object id)
        {
            // Rejects a boxed null as well as any non-Guid, since "is" is false for null.
            if(!(id is Guid))
            {
                throw new ArgumentException("Argument id must be of type System.Guid");
            }
            _id = (Guid)id;
        }

        #endregion
    }
}
