/*
 * Wraps one stored WebPartRegistrationData and turns it into live controls. ControlPath names
 * either a Control type or a user-control virtual path. CreateWebPartControl instantiates it,
 * copies stored parameters onto matching public properties by reflection, and wraps a control that
 * is not a WebPart through the current page's WebPartManager. IsInstanceOf checks an existing
 * control's ID, exact type and parameter-backed property values against the registration. Both go
 * through IterateParameters. Loading a user control or wrapping a control needs
 * HttpContext.Current.Handler to be the executing Page.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls.WebParts;



using System.Web.UI;

namespace EPiServer.WebParts.Admin
{
    public class WebPartRegistration
    {
        /// <summary>
        /// Looked up once per instance from the current page and then reused.
        /// </summary>
        [NonSerialized]
        private WebPartManager _currentWebPartManager;

        /// <summary>
        /// Holds every persisted value; Name, Description and ControlPath read and write straight
        /// through it.
        /// </summary>
        private WebPartRegistrationData _registrationData;
        /// <summary>
        /// Cache for ControlType; it is not cleared when ControlPath changes.
        /// </summary>
        private Type _controlType;

        /// <summary>
        /// Starts with empty data that is not linked to any stored item; its Id stays Guid.Empty
        /// until it is saved.
        /// </summary>
        public WebPartRegistration() : this( new WebPartRegistrationData()) {}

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

        /// <summary>
        /// Used by the factory to wrap data loaded from the store.
        /// </summary>
        internal WebPartRegistration(WebPartRegistrationData registrationData)
        {
            _registrationData = registrationData;
        }

        #region Protected properties

        internal WebPartRegistrationData RegistrationData
        {
            get { return _registrationData; }
            set { _registrationData = value;  }
        }

        protected WebPartManager CurrentWebPartManager
        {
            get
            {
                if (_currentWebPartManager == null)
                {
                    _currentWebPartManager = WebPartManager.GetCurrentWebPartManager(HttpContext.Current.Handler as Page);
                }
                return _currentWebPartManager;
            }
        }

        protected Page Page
        {
            get
            {
                // The current handler as a Page, or null when the request is not handled by a
                // page.
                return HttpContext.Current.Handler as Page;
            }
        }
        #endregion

        /// <summary>
        /// ControlPath is tried first as a type name, as in CreateWebPartControl, and then loaded
        /// once as a user-control path. The type is cached.
        /// </summary>
        public Type ControlType
        {
            get
            {
                if (_controlType == null)
                {
                    _controlType = Type.GetType(ControlPath);
                    // Only when ControlPath is not a type, a user control is loaded once just to
                    // read its compiled type.
                    if (_controlType == null)
                        _controlType = Page.LoadControl(ControlPath).GetType();
                }
                return _controlType;
            }
        }

        public virtual WebPart CreateWebPartControl(string id)
        {
            Control control = null;
            //Load the control as it hasn't been done so already

            Type type = Type.GetType(ControlPath);
            // A ControlPath that resolves as a type wins over the user-control route; such a type
            // needs a public parameterless constructor for Activator.CreateInstance.
            if (type != null)
            {
                control = (Control)Activator.CreateInstance(type);
            }
            else
            {
                control = Page.LoadControl(ControlPath);
            }

            if (control == null)
            {
                throw new ApplicationException(string.Format("Cannot create a control instance based on '{0}'", ControlPath));
            }

            // The ID is set before parameters are applied and before any wrapping.
            control.ID = id;
            SetProperties(control);

            // A control that already is a WebPart is returned as it is; any other control is
            // wrapped by WebPartManager.CreateWebPart in a GenericWebPart.
            return control is WebPart ? (WebPart)control : CurrentWebPartManager.CreateWebPart(control);
        }

        /// <summary>
        /// Each stored parameter whose name equals a public instance property is parsed and
        /// assigned. Parameters with no matching property, or no public setter, are ignored.
        /// </summary>
        protected void SetProperties(Control control)
        {
            Type controlType = control.GetType();
            IterateParameters(controlType, delegate(WebPartRegistrationParameter parameter, PropertyInfo property)
                              {
                                  MethodInfo method = property.GetSetMethod();
                                  if (method != null)
                                      method.Invoke(control, new object[] { parameter.GetParsedValue() });
                                  // Returning true keeps the iteration going, so every matching
                                  // parameter is applied.
                                  return true;
                              });
        }

        public virtual bool IsInstanceOf(Control instance)
        {
            // The ID must equal Name and the runtime type must equal ControlType exactly, so a
            // subclass fails. Then each parameter that matches a public property must compare
            // equal by object.Equals. Example: an int parameter "Count" with value "5" matches
            // only when the control's Count getter returns 5.
            if (instance.ID != Name)
                return false;
            if (instance.GetType() != ControlType)
                return false;
            IterateParametersHandler matchValues = delegate(WebPartRegistrationParameter parameter, PropertyInfo property)
                             {
                                 MethodInfo method = property.GetGetMethod();
                                 object val = method.Invoke(instance, new object[] {});
                                 return object.Equals(val, parameter.GetParsedValue());
                             };

            if (!IterateParameters(ControlType, matchValues))
            {
                return false;
            }
            return true;
        }

        protected bool IterateParameters(Type controlType, IterateParametersHandler handler)
        {

            // For each stored parameter, every public instance property with the same
            // case-sensitive name is passed to handler. The loop stops with false at the first
            // handler that returns false; otherwise it returns true, also when no parameter
            // matches. The first read of RegistrationData.Parameters may load them from the store.
            PropertyInfo[] properties = controlType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (string key in RegistrationData.Parameters.Keys)
            {
                foreach (PropertyInfo property in properties)
                {
                    if (key == property.Name)
                    {
                        if (!handler(RegistrationData.Parameters[key], property))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Return false to stop IterateParameters.
        /// </summary>
        protected delegate bool IterateParametersHandler(WebPartRegistrationParameter parameter, PropertyInfo property);
    }
}
