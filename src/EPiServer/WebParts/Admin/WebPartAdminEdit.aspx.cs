/*
 * Admin page that inserts or edits one web part registration through two FormViews: one for a
 * locally hosted control and one for a consumed WSRP portlet. OnLoad picks the mode from the
 * "name" query value, which means edit when present and insert otherwise. It then shows exactly
 * one form: in edit mode by the stored registration's class, in insert mode by type=consume. That
 * form visibility then serves as the IsWsrpForm flag read by every handler. The save and
 * add-parameter handlers validate by adding validators already marked invalid to Page.Validators,
 * so Page.IsValid turns false, and only call Update or Insert on the data sources when it stays
 * true. Missing fields are gathered into one MissingFieldsValidator whose message lists them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer;
using EPiServer.PlugIn;
using EPiServer.SystemControls;
using EPiServer.Web;
using EPiServer.WebParts.WebControls.Wsrp;

namespace EPiServer.WebParts.Admin
{
    /// <summary>
    /// supports creating and/or editing a WebPartRegistration
    /// </summary>
    public class WebPartAdminEdit : SystemPage
    {
        /// <summary>
        /// Filled from the query string on first read by RegistrationName; an absent value stays
        /// null, so the query string is read again on each access.
        /// </summary>
        private string _registrationName = null;
        /// <summary>
        /// Filled from the "type" query value on first read by RegistrationType, with the same null
        /// behaviour as the name cache.
        /// </summary>
        private string _registrationType = null;
        /// <summary>
        /// Created by the first AddMissingField call in a request and reused, so every missing
        /// field ends up in one message; stays null when no field is missing.
        /// </summary>
        private MissingFieldsValidator _missingValidator = null;

        protected SystemPrefix pagePrefix;
        protected EPiServer.SystemControls.ValidationSummary Summary;
        protected PortletManager PortletManager;
        protected ObjectDataSource WebPartRegistrationSource;
        protected ObjectDataSource WsrpWebPartRegistrationSource;
        protected ObjectDataSource Parameters;
        protected ObjectDataSource ParameterTypes;
        protected HtmlForm form1;
        protected FormView WsrpWebPartRegistrationForm;
        protected FormView WebPartRegistrationForm;
        protected Panel ParameterPanel;
        protected Repeater ParameterRepeater;

        #region Properties
        /// <summary>
        /// A non-null value selects edit mode in OnLoad and skips the duplicate-name check in
        /// UpdateRegistration; null means a new registration is being installed or consumed.
        /// </summary>
        public string RegistrationName
        {
            get
            {
                if (_registrationName == null)
                {
                    _registrationName = Request.QueryString["name"];
                }
                return _registrationName;
            }
        }

        /// <summary>
        /// Only the value "consume" is ever tested, and only in insert mode, where it selects the
        /// WSRP form.
        /// </summary>
        public string RegistrationType
        {
            get
            {
                if (_registrationType == null)
                {
                    _registrationType = Request.QueryString["type"];
                }
                return _registrationType;
            }
        }
        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            // Makes sure the child control tree, including the FormView templates, has been built
            // before rendering.
            EnsureChildControls();
            base.OnPreRender(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (RegistrationName != null)
            {
                WebPartRegistrationForm.ChangeMode(FormViewMode.Edit);
                WsrpWebPartRegistrationForm.ChangeMode(FormViewMode.Edit);

                //as it's edit we must determine what type it is.
                WebPartRegistration registration = WebPartRegistrationFactory.Load(RegistrationName);

                // The form follows the stored class: a WsrpWebPartRegistration shows the WSRP
                // form, anything else the plain one; a name with no stored registration gives
                // null, which shows the plain form.
                PrepareForm(true, registration is WsrpWebPartRegistration);
            }
            else
            {
                WebPartRegistrationForm.ChangeMode(FormViewMode.Insert);
                WsrpWebPartRegistrationForm.ChangeMode(FormViewMode.Insert);

                // Insert mode: type=consume shows the WSRP form, while any other or missing value,
                // such as type=install, shows the plain form.
                PrepareForm(true, RegistrationType == "consume");
            }

            // Parameters can only be edited for an existing plain registration; WSRP registrations
            // get their two parameters written by SaveWsrpWebPart instead.
            ParameterPanel.Visible = RegistrationName != null && !IsWsrpForm;
            if (RegistrationName == null)
            {
                pagePrefix.Heading = Global.EPLang.Translate(IsWsrpForm ? "#headingconsume" : "#headinginstall");
            }
            else
            {
                // The translated "#heading" text is a format string that receives the registration
                // name as {0}.
                pagePrefix.Heading = string.Format(Global.EPLang.Translate("#heading"), RegistrationName);
            }
            pagePrefix.Description = Global.EPLang.Translate(IsWsrpForm ? "#infoconsume" : "#info");

            // Called last, so Load handlers raised by the base class already see the forms' modes
            // and visibility.
            base.OnLoad(e);
        }

        protected void DeleteParameter(object sender, CommandEventArgs e)
        {
            // The command argument carries the parameter name, handed to the Parameters data
            // source as its delete argument "name".
            Parameters.DeleteParameters["name"].DefaultValue = (string)e.CommandArgument;
            Parameters.Delete();
        }

        protected void UpdateRegistration(object sender, EventArgs e)
        {
            TextBox name;//as it differs for wsrp/non-wsrp registrations
            // Stays null for the WSRP form, which has no ControlText box; the control check below
            // is skipped for that form, so it is never read.
            TextBox control = null;
            if (IsWsrpForm)
            {
                name = (TextBox)FindControlById(WsrpWebPartRegistrationForm, "NameText");
            }
            else
            {
                name = (TextBox)FindControlById(WebPartRegistrationForm, "NameText");
                control = (TextBox)FindControlById(WebPartRegistrationForm, "ControlText");
            }

            string nameText = name.Text.Trim();
            // Duplicate names are only rejected when inserting; in edit mode RegistrationName is
            // set and the name check is skipped.
            if (RegistrationName == null && WebPartRegistrationFactory.Exists(nameText))
            {
                AddFailedValidator(null, string.Format(Translate("#nameexists"), nameText));
            }
            if (nameText.Length == 0)
            {
                AddMissingField(Translate("#name"));
            }
            if (!IsWsrpForm && control.Text.Trim().Length == 0)
            {
                AddMissingField(Translate("#control"));
            }
            
            // False when any validator added above is invalid, and then nothing is saved and the
            // page is shown again with the errors.
            if (Page.IsValid)
            {
                if (IsWsrpForm)
                {
                    WsrpWebPartRegistrationSource.Update();
                }
                else
                {
                    WebPartRegistrationSource.Update();
                }
                // Returns to the list page only after a successful update.
                Response.Redirect("webpartadmin.aspx");
            }
            else if (_missingValidator != null)
            {
                // The combined message is built only now, after every missing field has been
                // added, so the list shows all of them.
                _missingValidator.SetErrorMessage();
            }

        }

        protected void CancelRegistration_Click(object sender, EventArgs e)
        {
            Response.Redirect("webpartadmin.aspx");
        }

        protected void ResolveName_Click(object sender, EventArgs e)
        {
            // Rewrites the ControlText value into a form that loads: a .ascx path is kept only if
            // LoadControl succeeds, and a type name is replaced by its assembly-qualified name;
            // every outcome is reported through pagePrefix.Message.
            TextBox control = (TextBox)FindControlById(WebPartRegistrationForm, "ControlText");
            string text = control.Text.Trim();
            if (text.Length == 0)
            {
                pagePrefix.Message = Translate("#typenameblank");
            }
            else 
            {
                // Set first as the success text; each failure branch below overwrites it.
                pagePrefix.Message = Translate("#typenameresolved");
                // Case-insensitive suffix test, so "~/Parts/News.ASCX" also counts as a virtual
                // path.
                if (text.ToLower().EndsWith(".ascx"))
                {
                    //It's a virtual path
                    try
                    {
                        LoadControl(text);
                    }
                    catch 
                    {
                        pagePrefix.Message = Translate("#virtualpathloadfailed");
                        return;
                    }
                    control.Text = text;
                }
                else
                {
                    //Is it a type
                    Type t = null;
                    try
                    {
                        // With a name that is not assembly-qualified, Type.GetType only looks in
                        // the calling assembly and mscorlib and returns null when nothing is
                        // found; it throws FileLoadException when a named assembly is found but
                        // cannot be loaded.
                        t = Type.GetType(text);
                    }
                    catch (FileLoadException)
                    {
                        pagePrefix.Message = Translate("#assemblyloadfailed");
                        return;
                    }
                    if (t != null)
                    {
                        // A resolved type that does not derive from Control is reported as not
                        // found, not as a wrong type.
                        if (!IsControl(t))
                        {
                            pagePrefix.Message = Translate("#typenamenotfound");
                        }
                        else
                            control.Text = t.AssemblyQualifiedName;
                    }
                    else
                    {
                        //search for the type
                        List<Type> alternatives = GetControlTypes(text);
                        // Zero matches reports not found; several matches list each
                        // assembly-qualified name so one can be pasted back; exactly one is
                        // written into the box. Example: "Widgets.Clock" defined in two loaded
                        // assemblies gives a two-item list.
                        if (alternatives.Count == 0)
                        {
                            pagePrefix.Message = Translate("#typenamenotfound");
                        }
                        else if (alternatives.Count > 1)
                        {
                            StringBuilder message = new StringBuilder(Translate("#ambiguoustypename")).Append("<br /><br /><ul>");
                            foreach (Type type in alternatives)
                            {
                                message.Append("<li>").Append(type.AssemblyQualifiedName).Append("</li>");
                            }
                            message.Append("</ul>");
                            pagePrefix.Message = message.ToString();
                        }
                        else
                            control.Text = alternatives[0].AssemblyQualifiedName;
                    }
                }
            }
        }

        private List<Type> GetControlTypes(string controlName)
        {
            // Looks up controlName as a full type name, namespace included, in each assembly
            // loaded in the current AppDomain. The lookup ignores case and does not throw when the
            // name is absent. Only Control-derived types are kept. Each assembly adds at most one
            // match, so a count above one means the name exists in several assemblies.
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            List<Type> matches = new List<Type>();
            foreach(Assembly assembly in assemblies)
            {
                Type type = assembly.GetType(controlName, false, true);
                if (type != null && IsControl(type))
                {
                    matches.Add(type);
                }
            }
            return matches;
        }

        private bool IsControl(Type t)
        {
            // True for Control itself and any subclass, so both WebPart classes and plain server
            // or user controls qualify.
            return typeof(Control).IsAssignableFrom(t);
        }

        protected void ValidateControl(object sender, ServerValidateEventArgs e)
        {
            // Server-side check for the control field. The value is valid when it is a .ascx path
            // that LoadControl loads, or a name that Type.GetType resolves to a Control type. Any
            // exception from either load marks it invalid. A bare type name outside the calling
            // assembly and mscorlib resolves to null and fails, so such a name passes only after
            // ResolveName_Click has written its assembly-qualified form.
            Type t = null;
            Object o = null;
            try
            {
                if (e.Value.ToLower().EndsWith(".ascx"))
                {
                    //It's a virtual path
                    o = LoadControl(e.Value);
                }
                else
                {
                    t = Type.GetType(e.Value);
                }
            }
            catch
            {
                e.IsValid = false;
                return;
            }
            e.IsValid = (t != null && IsControl(t)) || o != null;
        }

        protected void AddParameter(object sender, EventArgs e)
        {
            // FindControlById returns the first control with each ID anywhere in the repeater,
            // searched depth-first.
            TextBox name = (TextBox)FindControlById(ParameterRepeater, "ParameterNameText");
            TextBox value = (TextBox)FindControlById(ParameterRepeater, "ParameterValueText");
            DropDownList type = (DropDownList)FindControlById(ParameterRepeater, "ParameterTypeList");

            // The insert arguments are filled before validation; they only take effect if Insert
            // runs below.
            Parameters.InsertParameters["name"].DefaultValue = name.Text;
            Parameters.InsertParameters["value"].DefaultValue = value.Text;
            Parameters.InsertParameters["type"].DefaultValue = type.SelectedValue;

            if (name.Text.Trim().Length == 0)
            {
                AddMissingField(Translate("#parametername"));
            }
            if (value.Text.Trim().Length == 0)
            {
                AddMissingField(Translate("#parametervalue"));
            }
            // ValidateValue throws ArgumentException, rather than returning false, when the
            // selected type is not string, int, DateTime or Uri, including an empty or
            // unresolvable selection.
            if (!WebPartRegistrationParameterFactory.ValidateValue(value.Text, type.SelectedValue))
            {
                // Ties the error to the value box, giving the validator the ID
                // "ParseValidator-ParameterValueText".
                AddFailedValidator(value.ID, Translate("#typeconversionerror"));
            }
            if (Page.IsValid)
            {
                Parameters.Insert();
            }
            else
            {
                if (_missingValidator != null)
                {
                    _missingValidator.SetErrorMessage();
                }
            }
        }

        #region utilities
        private bool IsWsrpForm
        {
            // Form visibility set by PrepareForm in OnLoad doubles as the current mode, so this is
            // only meaningful once OnLoad has run.
            get { return WsrpWebPartRegistrationForm.Visible; }
        }

        private void PrepareForm(bool visible, bool wsrpPart)
        {
            // With visible true exactly one form is shown, chosen by wsrpPart; with visible false
            // both forms are hidden whatever wsrpPart is.
            WebPartRegistrationForm.Visible = visible && !wsrpPart;
            WsrpWebPartRegistrationForm.Visible = visible ? wsrpPart : false;
        }

        private void HideForms()
        {
            PrepareForm(false, false);
        }

        /// <summary>
        /// A hack to enable me to locate controls from a template.
        /// </summary>
        /// <param name="parent">the parent containing the control decendants.</param>
        /// <param name="id">the id to locate</param>
        private Control FindControlById(Control parent, string id)
        {
            // Depth-first: each child is checked, then its own subtree, before the next sibling,
            // so the first match in tree order wins; null when there is none. Unlike
            // Control.FindControl, it also looks inside naming containers such as template items.
            foreach (Control c in parent.Controls)
            {
                if (c.ID == id)
                    return c;
                if (c.Controls.Count > 0)
                {
                    Control result = FindControlById(c, id);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        protected virtual void AddFailedValidator(string controlToValidate, string errorMessage)
        {
            // Registers a validator that is already invalid, so Page.IsValid turns false and the
            // summary shows errorMessage. Client script is off, so it acts only on the server.
            // With a null controlToValidate the ID becomes "ParseValidator-" and no input is
            // attached.
            CustomValidator validator = new CustomValidator();
            validator.ID = "ParseValidator-" + controlToValidate;
            validator.Text = "*";
            if (controlToValidate != null)
                validator.ControlToValidate = controlToValidate;
            validator.IsValid = false;
            validator.EnableClientScript = false;
            validator.ErrorMessage = errorMessage;
            Page.Validators.Add(validator);
        }

        protected void AddMissingField(string fieldName)
        {
            // The first call creates and registers one invalid validator; later calls only append
            // names. For example, a blank parameter name and value give one message that lists
            // both.
            if (_missingValidator == null)
            {
                _missingValidator = new MissingFieldsValidator();
                _missingValidator.ID = "MissingFieldsValidator";
                _missingValidator.Text = "*";
                _missingValidator.IsValid = false;
                _missingValidator.EnableClientScript = false;
                _missingValidator.ErrorTitle = Translate("#requiredfield");
                Page.Validators.Add(_missingValidator);
            }
            _missingValidator.Fields.Add(fieldName);
        }
        #endregion
    }

    class MissingFieldsValidator : System.Web.UI.WebControls.CustomValidator
    {
        /// <summary>
        /// Combines ErrorTitle with an HTML list of the entries in Fields. The message is only
        /// built when SetErrorMessage is called, so fields added after that call are not shown.
        /// </summary>
        private string _errorTitle;
        private List<string> _fields;

        public MissingFieldsValidator()
        {
            _fields = new List<string>();
        }

        public List<string> Fields
        {
            get { return _fields; }
        }

        public string ErrorTitle
        {
            get { return _errorTitle; }
            set { _errorTitle = value; }
        }

        public void SetErrorMessage()
        {
            // Example: a title "Required" with fields Name and Control gives
            // "Required<ul><li>Name</li><li>Control</li></ul>".
            StringBuilder message = new StringBuilder(ErrorTitle);
            message.Append("<ul>");
            foreach (string field in Fields)
            {
                message.AppendFormat("<li>{0}</li>", field);
            }
            message.Append("</ul>");

            this.ErrorMessage = message.ToString();

        }
    }
}//eof namespace
