/*
 * Static entry point over a single ItemFactory for registration data, created on first use. Loaded
 * records are wrapped as WsrpWebPartRegistration or WebPartRegistration according to their WSRP
 * flag. The Save overloads that take a name look up an existing record and update it, or create a
 * new one. The WSRP variant also replaces all stored parameters with two string parameters,
 * ProducerId and PortletHandle.
 */
using System;

namespace EPiServer.WebParts.UI.Admin
{
	public static class WebPartRegistrationFactory
	{
		private static ItemFactory<WebPartRegistrationData> _factory;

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
			if(registrationData.IsWsrpWebPart)
				return new WsrpWebPartRegistration(registrationData);

			return new WebPartRegistration(registrationData);
	    }

		public static WebPartRegistration[] LoadAll()
		{
			WebPartRegistrationData[] registrationData = Factory.LoadAll();
			WebPartRegistration[] registrations = new WebPartRegistration[registrationData.Length];
			for(int i=0; i < registrationData.Length; i++)
			{
				registrations[i] = Create(registrationData[i]);
			}
			return registrations;
		}

		public static WebPartRegistration Load(string name)
		{
			// An empty name gives a new, unsaved plain registration rather than null.
			if(String.IsNullOrEmpty(name))
				return new WebPartRegistration();
			// A name with no stored registration gives null.
			WebPartRegistrationData data = Factory.Load(name);
			// A name with no stored record gives null rather than an empty registration.
			return data == null ? null : Create(data);
		}

		public static bool Exists(string name)
		{
			return Factory.Exists(name);
		}

		public static void Delete(string name)
		{
			WebPartRegistration registration = new WebPartRegistration(Factory.Load(name));
			Delete(registration);
		}
		
		public static void Delete(WebPartRegistration registration)
		{
			WebPartRegistrationData data = registration.RegistrationData;
			// Data without an Id is reloaded by name, so the delete uses the stored item's Id.
			if((Guid)data.Id == Guid.Empty)
				data = Factory.Load(data.Name);
			Factory.Delete(data);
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
			WebPartRegistrationData data = Factory.Load(name);

			// The name lookup decides between insert and update; a new record gets its Guid later,
			// in ItemFactory.Save.
			if (data == null)
			{
				data = new WebPartRegistrationData();
				data.Name = name;
			}
			data.Description = description;
			data.ControlPath = controlPath;
			// This clears the WSRP flag, so saving a former WSRP registration this way makes it a
			// plain one; its stored parameters stay as they are.
			data.IsWsrpWebPart = false;
			Save(data);
		}

		public static void SaveWsrpWebPart(string name, string description, string producerId, string portletHandle)
		{
			WebPartRegistrationData data = Factory.Load(name);

			if (data == null)
			{
				data = new WebPartRegistrationData();
				data.Name = name;
			}
			else
			{
				// Reading Parameters loads the stored parameters if they are not loaded yet. Each
				// is deleted from storage, and only then is the in-memory dictionary cleared.
				foreach (string key in data.Parameters.Keys)
				{
					WebPartRegistrationParameterFactory.Delete(data.Name, key);
				}
				data.Parameters.Clear();
			}
			data.Description = description;
			data.IsWsrpWebPart = true;
			// The registration is saved before its parameters are written; ControlPath is left
			// unchanged here.
			Factory.Save(data);

			WebPartRegistrationParameter parameter = new WebPartRegistrationParameter();
			parameter.Name = "ProducerId";
			parameter.Type = typeof(string);
			parameter.Value = producerId;
			// Parameters are stored under the name argument, which matches data.Name in both
			// branches.
			WebPartRegistrationParameterFactory.Save(name, parameter);

			parameter = new WebPartRegistrationParameter();
			parameter.Name = "PortletHandle";
			parameter.Type = typeof(string);
			parameter.Value = portletHandle;
			WebPartRegistrationParameterFactory.Save(name, parameter);
		}
	}
}
