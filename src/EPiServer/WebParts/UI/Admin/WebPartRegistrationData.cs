/*
 * Persisted record of one web part registration (name, description, control path or type name,
 * WSRP flag and Guid Id), stored as an item under STORAGE_PATH. Its parameters are stored
 * separately under StoragePath/Name. The parameter dictionary is marked NonSerialized; when it is
 * null, the Parameters getter rebuilds it from storage on first access.
 */
using EPiServer.BaseLibrary;
using log4net;
using System;
using System.Collections.Generic;

namespace EPiServer.WebParts.UI.Admin
{
	public class WebPartRegistrationData : IItem, IPersistable
	{
		internal const string STORAGE_PATH = "/episerver/portal/webparts";

		Guid _id;
		string _name;
		string _description;
		[NonSerialized]
		Dictionary<string, WebPartRegistrationParameter> _parameters;
		string _controlPath;
		bool _isWsrpWebPart;

		public WebPartRegistrationData()
		{
			IsWsrpWebPart = false;
			// A freshly constructed record starts with an empty dictionary, so only a null field
			// triggers the load from storage.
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
				if (_parameters == null)
				{
					_parameters = new Dictionary<string, WebPartRegistrationParameter>();

					// For a registration named News the path is "/episerver/portal/webparts/News".
					ItemFactory<WebPartRegistrationParameter> f = new ItemFactory<WebPartRegistrationParameter>(StoragePath + "/" + this.Name);
					WebPartRegistrationParameter[] parameters = f.LoadAll();
					foreach (WebPartRegistrationParameter p in parameters)
					{
						// Dictionary.Add throws if two stored parameters have the same name.
						_parameters.Add(p.Name, p);
					}
				}
				return _parameters;
			}
			protected set { _parameters = value; }
		}

		public static string StoragePath
		{
			get { return STORAGE_PATH; }
		}

		#region IItem Members

		public object Id
		{
			get { return _id; }
			// The setter casts, so a non-Guid value throws InvalidCastException, while SetId
			// throws ArgumentException instead.
			set { _id = (Guid) value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public void SetId(object id)
		{
			if (!(id is Guid))
			{
				throw new ArgumentException("Argument id must be of type System.Guid");
			}
			_id = (Guid)id;
		}

		#endregion

	}
}
