/*
 * Persisted record of one web part registration: name, description, control path or type, a WSRP
 * flag, and a Guid id given on first save. Parameters are not stored with the record. The
 * Parameters property loads them on first read from a child store at StoragePath + "/" + Name and
 * keys them by parameter name.
 */
using System;
using System.Collections.Generic;
using EPiServer.BaseLibrary;

namespace EPiServer.WebParts.Admin
{
    public class WebPartRegistrationData : IItem, IPersistable
    {
        /// <summary>
        /// Root of all registration items; each registration's parameters sit below it at this path
        /// plus "/" plus the registration name, for example ".../webparts/News".
        /// </summary>
        internal const string STORAGE_PATH = "/episerver/portal/webparts";

        private bool _isWsrpWebPart;
        private Guid _id;
        private string _name;
        private string _description;
        private string _controlPath;

        /// <summary>
        /// The constructor starts this as an empty dictionary; the Parameters getter loads from the
        /// store only when it is null.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, WebPartRegistrationParameter> _parameters;

        public WebPartRegistrationData()
        {
            IsWsrpWebPart = false;
            _parameters = new Dictionary<string, WebPartRegistrationParameter>();
        }

        public string ControlPath
        {
            get { return _controlPath; }
            set { _controlPath = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public bool IsWsrpWebPart
        {
            get { return _isWsrpWebPart; }
            set { _isWsrpWebPart = value; }
        }

        public Dictionary<string, WebPartRegistrationParameter> Parameters
        {
            get
            {
                // Name must be set before the first read, since it forms the child path; duplicate
                // parameter names from the store make Dictionary.Add throw ArgumentException.
                if (_parameters == null)
                {
                    _parameters = new Dictionary<string, WebPartRegistrationParameter>();
                    ItemFactory<WebPartRegistrationParameter> factory = new ItemFactory<WebPartRegistrationParameter>(StoragePath + "/" + Name);
                    WebPartRegistrationParameter[] parameters = factory.LoadAll();
                    foreach (WebPartRegistrationParameter parameter in parameters)
                    {
                        _parameters.Add(parameter.Name, parameter);
                    }
                }
                return _parameters;
            }
            protected set { _parameters = value; }
        }

        #region IItem Members

        public static string StoragePath
        {
            get { return STORAGE_PATH; }
        }

        /// <summary>
        /// A boxed Guid, where Guid.Empty marks an item ItemFactory.Save has not stored yet. The
        /// setter throws InvalidCastException for a non-Guid value, while SetId throws
        /// ArgumentException.
        /// </summary>
        public object Id
        {
            get { return _id; }
            set { _id = (Guid)value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public void SetId(object id)
        {
            if (!(id is Guid)) throw new ArgumentException("Argument id must be of type System.Guid");
            _id = (Guid)id;
        }

        #endregion
    }
}
