using EPiServer.WebParts.UI.Admin;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using System;

namespace EPiServer.WebParts.UI.Admin
{
	/// <summary>
	/// Wraps stored registration data and creates the control for it at runtime; depends on the
	/// current HTTP handler being a Page.
	/// </summary>
	public class WebPartRegistration
	{
		WebPartRegistrationData _registrationData;
		[NonSerialized]
		WebPartManager _currentWebPartManager;
		Type _controlType;

		public WebPartRegistration() : this(new WebPartRegistrationData())
		{
		}

		public string ControlPath
		{
			get { return RegistrationData.ControlPath; }
			set { RegistrationData.ControlPath = value; }
		}

		public string Name
		{
			get { return RegistrationData.Name; }
			set { RegistrationData.Name = value; }
		}

		public string Description
		{
			get { return RegistrationData.Description; }
			set { RegistrationData.Description = value; }
		}

		internal WebPartRegistration(WebPartRegistrationData registrationData)
		{
			_registrationData = registrationData;
		}

		internal WebPartRegistrationData RegistrationData
		{
			get { return _registrationData; }
			set { _registrationData = value; }
		}

		protected WebPartManager CurrentWebPartManager
		{
			get
			{
				if(_currentWebPartManager == null)
				{
					// Resolved once per instance and cached; a registration kept across requests
					// would hold the manager of an earlier page.
					_currentWebPartManager = WebPartManager.GetCurrentWebPartManager((Page)HttpContext.Current.Handler);
				}
				return _currentWebPartManager;
			}
		}

		protected Page Page
		{
			get { return (Page) HttpContext.Current.Handler; }
		}

		/// <summary>
		/// Resolves the control path as a type name, as CreateWebPartControl does, or else loads it
		/// once as a user control to find its type.
		/// </summary>
		public Type ControlType
		{
			get
			{
				if(_controlType == null)
				{
					// Resolve type name or load control, and cache the type
					_controlType = Type.GetType(this.ControlPath);
					if(_controlType == null)
						_controlType = Page.LoadControl(this.ControlPath).GetType();
				}
				return _controlType;
			}
		}

		public virtual WebPart CreateWebPartControl(string id)
		{
			// Create instance from assembly qualified name
			Control control = null;
			// A resolvable type name is instantiated directly; anything else is treated as a
			// virtual path.
			Type type = Type.GetType(ControlPath);
			if(type != null)
				control = (Control) Activator.CreateInstance(type);
			else // Load control from virtual path
				control = Page.LoadControl(ControlPath);

			if(control == null)
				throw new ApplicationException(string.Format("Cannot create a control instance based on '{0}'", this.ControlPath));

			// Set id and all properties
			control.ID = id;
			SetProperties(control);

			// Create webpart if control is not of type webpart
			if (!(control is WebPart))
			{
				// Plain controls are wrapped by the web part manager, so callers always receive a
				// WebPart.
				return CurrentWebPartManager.CreateWebPart(control);
			}
			return (WebPart) control;
		}

		protected void SetProperties(Control control)
		{
			Type type = control.GetType();
			IterateParameters(type,
				delegate(WebPartRegistrationParameter parameter, PropertyInfo property)
					{
						// Get setter method and set property value
						MethodInfo mi = property.GetSetMethod();
						// Parameters that match no public instance property, or one without a public
						// setter, are skipped without error.
						if(mi != null)
							mi.Invoke(control, new object[] {parameter.GetParsedValue()});
						return true;
					}
				);
		}

		/// <summary>
		/// Matches when the id equals the registration name, the type equals ControlType and every
		/// matching parameter property equals its parsed value.
		/// </summary>
		public virtual bool IsInstanceOf(Control instance)
		{
			// Do fields match
			if(instance.ID != this.Name)
				return false;

			// Do dynamic parts match
			if(instance.GetType() != ControlType)
				return false;

			// Do properties match (name and value)
			IterateParametersHandler verifyPropertyValue = 
				delegate(WebPartRegistrationParameter parameter, PropertyInfo property)
					{
						MethodInfo mi = property.GetGetMethod();
						object value = mi.Invoke(instance, new object[] {});
						// A property returning null matches only a null parsed value.
						return object.Equals(value, parameter.GetParsedValue());
					};

			if(!IterateParameters(this.ControlType, verifyPropertyValue))
				return false;

			return true;
		}

		/// <summary>
		/// Stops at the first handler that returns false; keys are matched to property names
		/// case-sensitively.
		/// </summary>
		protected bool IterateParameters(Type controlType, IterateParametersHandler handler)
		{
			PropertyInfo[] pis = controlType.GetProperties(
				BindingFlags.Instance | BindingFlags.Public);
			foreach (string key in RegistrationData.Parameters.Keys)
			{
				foreach (PropertyInfo pi in pis)
				{
					if (key == pi.Name && !handler(RegistrationData.Parameters[key], pi))
					{
						return false;
					}
				}
			}
			return true;
		}

		protected delegate bool IterateParametersHandler(
			WebPartRegistrationParameter parameter, PropertyInfo property); 
	}
}
