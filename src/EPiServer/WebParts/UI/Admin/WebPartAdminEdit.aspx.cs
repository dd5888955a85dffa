/*
 * Edit page for a single web part registration, used to create one when the query string has no
 * name and to edit one when it does. OnLoad chooses Insert or Edit mode and shows either the plain
 * form or the WSRP form. It then points the form parameters of the matching ObjectDataSource at
 * the UniqueIDs of the nested fields, so the data source can read the posted values.
 * UpdateRegistration and AddParameter record failures by adding validators already marked invalid
 * to Page.Validators, then call Update or Insert only if the page is valid. ResolveName_Click
 * turns what the user typed into an .ascx path or an assembly-qualified Control type name.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using EPiServer.UI;
using EPiServer.UI.WebControls;
using EPiServer;
using EPiServer.WebParts.WebControls.Wsrp;
using EPiServer.Core;
using System.IO;
using EPiServer.Web.PageExtensions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace EPiServer.WebParts.UI.Admin
{
	public class WebPartAdminEdit : SystemPageBase
	{
		protected ToolButton SaveWebPartRegistration;
		protected ToolButton CancelWebPartRegistration;
		protected FormView WsrpWebPartRegistrationForm;
		protected FormView WebPartRegistrationForm;
		protected Panel ParameterPanel;
		protected Repeater ParameterRepeater;
		protected PortletManager PortletManager;
		protected ObjectDataSource WebPartRegistrationSource;
		protected ObjectDataSource WsrpWebPartRegistrationSource;
		protected ObjectDataSource Parameters;
		protected ObjectDataSource ParameterTypes;

		/// <summary>
		/// Both values are cached on first read; an absent query key leaves the field null, so it
		/// is read again on every access.
		/// </summary>
		string _registrationName;
		string _registrationType;
		/// <summary>
		/// Created on the first missing field in a request and reused, so all missing fields end up
		/// in one validator.
		/// </summary>
		MissingFieldsValidator _missingValidator;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebPartAdminEdit"/> class.
		/// </summary>
		public WebPartAdminEdit()
			: base(0, LoadCurrentPage.OptionFlag)
		{
		}

		/// <summary>
		/// Gets the name of the registration.
		/// </summary>
		/// <value>The name of the registration.</value>
		public string RegistrationName
		{
			get
			{
				if (_registrationName == null)
				{
					_registrationName = this.Request.QueryString["name"];
				}
				return _registrationName;
			}
		}

		/// <summary>
		/// Gets the type of the registration.
		/// </summary>
		/// <value>The type of the registration.</value>
		public string RegistrationType
		{
			get
			{
				if (_registrationType == null)
				{
					_registrationType = this.Request.QueryString["type"];
				}
				return _registrationType;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			this.EnsureChildControls();
			base.OnPreRender(e);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Hooked up in OnInit so the handler is in place before the repeater binds; it makes
			// the footer's add button the form's default button.
			ParameterRepeater.ItemDataBound += new RepeaterItemEventHandler(SetupDefaultButton);
		}

		protected override void OnLoad(EventArgs e)
		{
			this.IsPageLeaveCheckEnabled = true;
			// Hidden by default; only the edit branch for a plain registration shows it again.
			this.ParameterPanel.Visible = false;

			// Prepare form for install/consume
			if (string.IsNullOrEmpty(RegistrationName))
			{
				WebPartRegistrationForm.ChangeMode(FormViewMode.Insert);
				WsrpWebPartRegistrationForm.ChangeMode(FormViewMode.Insert);

				// In insert mode the type value "consume" selects the WSRP form; any other value,
				// or none, selects the plain form.
				PrepareForm(true, RegistrationType == "consume");

				// IsWsrpForm reads the visibility that PrepareForm has just set.
				SystemMessageContainer.Heading = LanguageManager.Instance.Translate(IsWsrpForm ? "#headingconsume" : "#headinginstall");
			}

				// Prepare form for edit
			else
			{
				WebPartRegistrationForm.ChangeMode(FormViewMode.Edit);
				WsrpWebPartRegistrationForm.ChangeMode(FormViewMode.Edit);

				WebPartRegistration registration = WebPartRegistrationFactory.Load(RegistrationName);
				// Load returns null for an unknown name, and the type test treats null as not
				// WSRP, so the plain form is shown.
				PrepareForm(true, registration is WsrpWebPartRegistration);

				SystemMessageContainer.Heading = string.Format(LanguageManager.Instance.Translate("#heading"), RegistrationName);
				ParameterPanel.Visible = !IsWsrpForm;
			}

			// Find parameter fields
			if (IsWsrpForm)
			{
				ResolveParameters(WsrpWebPartRegistrationSource);
			}
			else
			{
				ResolveParameters(WebPartRegistrationSource);
			}

			SystemMessageContainer.Description = LanguageManager.Instance.Translate(IsWsrpForm ? "#infoconsume" : "#info");
			
			base.OnLoad(e);
		}

		private void SetupDefaultButton(object sender, RepeaterItemEventArgs e)
		{
			// Only the footer item holds ButtonAdd; once it is the default button, pressing Enter
			// in the form triggers it.
			if (e.Item.ItemType == ListItemType.Footer)
			{
				Control buttonAdd = e.Item.FindControl("ButtonAdd");
				if (buttonAdd != null)
				{
					this.Form.DefaultButton = buttonAdd.UniqueID;
				}
			}
		}

		protected void DeleteParameter(object sender, CommandEventArgs e)
		{
			this.Parameters.DeleteParameters["name"].DefaultValue = (string)e.CommandArgument;
			this.Parameters.Delete();
		}

		protected void UpdateRegistration(object sender, EventArgs e)
		{
			// Page.Validate runs the declared validators first. The validators added below are
			// already invalid, so IsValid reflects both sets.
			Page.Validate();
			TextBox nameTextBox;
			TextBox controlTextBox=null;

			if (IsWsrpForm)
			{
				nameTextBox = (TextBox)FindControlById(WsrpWebPartRegistrationForm, "NameText");
			}
			else
			{
				nameTextBox = (TextBox)FindControlById(WebPartRegistrationForm, "NameText");
				// controlTextBox stays null for the WSRP form, and it is only dereferenced when
				// the form is not WSRP.
				controlTextBox = (TextBox)FindControlById(WebPartRegistrationForm, "ControlText");
			}

			string name = nameTextBox.Text.Trim();

			// The duplicate check applies only when inserting, which OnLoad chooses by the same test;
			// when editing, the name already exists by definition.
			if (string.IsNullOrEmpty(RegistrationName) && WebPartRegistrationFactory.Exists(name))
			{
				AddFailedValidator(null, string.Format(Translate("#nameexists"), name));
			}
			if(name.Length == 0)
				AddMissingField(Translate("#name"));
			if(!IsWsrpForm && controlTextBox.Text.Trim().Length == 0)
				AddMissingField(Translate("#control"));

			// On success the data source reads the field values through the form parameters
			// rewired in OnLoad, and the browser then returns to the list page.
			if(IsValid)
			{

				// Do update
				if (IsWsrpForm)
				{
					WsrpWebPartRegistrationSource.Update();
				}
				else
				{
					WebPartRegistrationSource.Update();
				}
				Response.Redirect("webpartadmin.aspx");
			}
			else if (_missingValidator != null)
			{
				// The message listing the missing fields is built only on failure, after every
				// field has been added.
				_missingValidator.SetErrorMessage();
			}
		}

		protected void CancelRegistration_Click(object sender, EventArgs e)
		{
			Response.Redirect("webpartadmin.aspx");
		}

		protected void ResolveName_Click(object sender, EventArgs e)
		{
			TextBox controlTextBox = (TextBox)FindControlById(WebPartRegistrationForm, "ControlText");
			string controlString = controlTextBox.Text.Trim();

			// Inputs are tried in this order: blank input, an .ascx virtual path, an exact type
			// name, and finally a case-insensitive search across all loaded assemblies.
			if (controlString.Length == 0)
			{
				SystemMessageContainer.Message = Translate("#typenameblank");
				return;
			}

			// The success message is set up front and is overwritten by every failure path below.
			SystemMessageContainer.Message = Translate("#typenameresolved");
			 
			// Check if it's virtual path
			if (controlString.ToLower().EndsWith(".ascx"))
			{
				try
				{
					// The loaded control is discarded; loading it only proves that the path can be
					// loaded.
					this.LoadControl(controlString);
				}
				catch
				{
					SystemMessageContainer.Message = Translate("#virtualpathloadfailed");
					return;
				}

				controlTextBox.Text = controlString;
				return;
			}
			
			// Try to find type from control string
			Type controlType = null;
			try
			{
				// Only FileLoadException is caught here; an unknown name simply returns null.
				controlType = Type.GetType(controlString);
			}
			catch(FileLoadException)
			{
				SystemMessageContainer.Message = Translate("#assemblyloadfailed");
				return;
			}
			

			// Type found
			if (controlType != null)
			{
				
				// Not a control type
				if (!IsControl(controlType))
				{
					SystemMessageContainer.Message = Translate("#typenamenotfound");
					return;
				}

				// The box gets the assembly-qualified name, so later Type.GetType calls resolve it
				// without the assembly search.
				controlTextBox.Text = controlType.AssemblyQualifiedName;
				return;
			}
			
			// Control type not found so search for similar name in all assemblies
			List<Type> controlTypes = GetControlTypes(controlString);


			if (controlTypes.Count == 0)
			{
				SystemMessageContainer.Message = Translate("#typenamenotfound");
			}
			else if (controlTypes.Count > 1)
			{
				// With several matches, each full name is listed in HTML and the text box keeps
				// what was typed.
				StringBuilder sb = new StringBuilder(Translate("#ambiguoustypename")).Append("<br /><br /><ul>");
				foreach (Type t in controlTypes)
				{
					sb.Append("<li>").Append(t.AssemblyQualifiedName).Append("</li>");
				}
				sb.Append("</ul>");
				SystemMessageContainer.Message = sb.ToString();
			}
			else
			{
				controlTextBox.Text = controlTypes[0].AssemblyQualifiedName;
			}
		}

		private List<Type> GetControlTypes(string controlName)
		{
			Assembly[] asms = System.AppDomain.CurrentDomain.GetAssemblies();
			List<Type> types = new List<Type>();

			// Iterate assemblies to find types
			foreach (Assembly asm in asms)
			{
				// Lookup per assembly ignores case and does not throw, but it needs the
				// namespace-qualified name, so a bare class name matches nothing.
				Type t = asm.GetType(controlName, false, true);
				if (t != null && IsControl(t))
				{
					types.Add(t);
				}
			}
			return types;
		}

		private bool IsControl(Type t)
		{
			// True for Control itself and for any type derived from it.
			return typeof (Control).IsAssignableFrom(t);
		}

		protected void ValidateControl(object sender, ServerValidateEventArgs e)
		{
			Type controlType = null;
			object loadedControl = null;

			// Any exception while loading the path or resolving the type makes the value invalid.
			try
			{
				// Is Virtual path
				if (e.Value.ToLower().EndsWith(".ascx"))
					loadedControl = LoadControl(e.Value);

					// Control type
				else
					controlType = Type.GetType(e.Value);
			}
			catch
			{
				e.IsValid = false;
				return;
			}
			// valid when type (IsControl) or loaded virtual path
			e.IsValid = controlType != null && IsControl(controlType) || loadedControl != null;
		}

		protected void AddParameter(object sender, EventArgs e)
		{
			TextBox name = (TextBox)FindControlById(ParameterRepeater, "ParameterNameText");
			TextBox value = (TextBox)FindControlById(ParameterRepeater, "ParameterValueText");
			DropDownList type = (DropDownList)FindControlById(ParameterRepeater, "ParameterTypeList");

			// The insert defaults are set before validation; they take effect only if Insert runs.
			Parameters.InsertParameters["name"].DefaultValue = name.Text;
			Parameters.InsertParameters["value"].DefaultValue = value.Text;
			Parameters.InsertParameters["type"].DefaultValue = type.SelectedValue;

			if(name.Text.Trim().Length == 0)
				AddMissingField(Translate("#parametername"));
			if(value.Text.Trim().Length == 0)
				AddMissingField(Translate("#parametervalue"));

			// The value must also convert to the selected type; a failure adds a validator tied to
			// the value text box.
			if(!WebPartRegistrationParameterFactory.ValidateValue(value.Text, type.SelectedValue))
				AddFailedValidator(value.ID, Translate("#typeconversionerror"));

			if(IsValid)
				Parameters.Insert();
			else if (_missingValidator != null)
			{
				_missingValidator.SetErrorMessage();
			}
		}

		private bool IsWsrpForm
		{
			// Which form is active is derived from visibility rather than stored, so it only has
			// meaning after OnLoad has called PrepareForm.
			get { return WsrpWebPartRegistrationForm.Visible; }
		}

		private void PrepareForm(bool visible, bool wsrpPart)
		{
			// When visible is true exactly one form is shown; when it is false both are hidden.
			WebPartRegistrationForm.Visible = (visible && !wsrpPart);
			WsrpWebPartRegistrationForm.Visible = (visible && wsrpPart);
		}

		private void HideForms()
		{
			PrepareForm(false, false);			
		}

		private void ResolveParameters(ObjectDataSource source)
		{
			// Finds the FormView bound to this data source; if there is none, nothing is rewired.
			Control formView = FindControlByDataSourceId(Page, source.ID);

			if (formView == null)
				return;

			ResolveParameterFields(formView, source.SelectParameters);
			ResolveParameterFields(formView, source.DeleteParameters);
			ResolveParameterFields(formView, source.InsertParameters);
			ResolveParameterFields(formView, source.UpdateParameters);
		}

		private void ResolveParameterFields(Control parent, ParameterCollection parameters)
		{
			FormParameter parameter;
			Control field;

			// Each FormParameter's field name is replaced by the UniqueID of the nested control
			// with that ID, which is the key the posted form uses; names with no matching control
			// are left unchanged.
			foreach (Parameter p in parameters)
			{
				parameter = p as FormParameter;
				if (parameter != null)
				{
					field = FindControlById(parent, parameter.FormField);
					if (field != null)
						parameter.FormField = field.UniqueID;
				}
			}
		}

		private Control FindControlById(Control parent, string id)
		{
			// Depth-first search that returns the first control with the ID, and it goes into
			// nested naming containers as well.
			foreach (Control control in parent.Controls)
			{
				if (control.ID == id)
					return control;

				if (control.Controls.Count > 0)
				{
					Control c = FindControlById(control, id);
					if (c != null)
						return c;
				}
			}
			return null;
		}

		private Control FindControlByDataSourceId(Control parent, string sourceId)
		{
			foreach (Control control in parent.Controls)
			{
				// A FormView bound to a different data source is skipped without searching its
				// children.
				FormView formView = control as FormView;
				if (formView != null)
				{
					if (formView.DataSourceID == sourceId)
						return formView;

					continue;
				}

				if (control.Controls.Count > 0)
				{
					Control c = FindControlByDataSourceId(control, sourceId);
					if (c != null)
						return c;
				}
			}
			return null;
		}


		protected virtual void AddFailedValidator(string controlToValidate, string errorMessage)
		{
			CustomValidator validator = new CustomValidator();
			// A null control ID gives the validator the ID "ParseValidator-".
			validator.ID = "ParseValidator-" + controlToValidate;
			validator.Text = "*";
			if (controlToValidate != null)
			{
				validator.ControlToValidate = controlToValidate;
			}
			// Marked invalid from the start and server-only, so adding it alone makes Page.IsValid
			// false.
			validator.IsValid = false;
			validator.EnableClientScript = false;
			validator.ErrorMessage = errorMessage;
			Page.Validators.Add(validator);
		}
		
		protected void AddMissingField(string fieldName)
		{
			if(_missingValidator == null)
			{
				_missingValidator = new MissingFieldsValidator();
				_missingValidator.ID = "MissingFieldsValidator";
				_missingValidator.Text = "*";
				_missingValidator.IsValid = false;
				_missingValidator.EnableClientScript = false;
				_missingValidator.ErrorTitle = Translate("#requiredfield");
				Page.Validators.Add(_missingValidator);
			}
			// For example, missing name and value fields produce a single validator listing both.
			_missingValidator.Fields.Add(fieldName);
		}
	}

	/// <summary>
	/// CustomValidator whose error message is a title followed by an HTML list of field names.
	/// SetErrorMessage must be called after the fields are added, because ErrorMessage is not
	/// rebuilt automatically.
	/// </summary>
	internal class MissingFieldsValidator : CustomValidator	
	{
		private string _errorTitle;
		private List<string> _fields;

		public MissingFieldsValidator()
		{
			_fields = new List<string>();
		}

		public List<string> Fields
		{
			get {return _fields;}
		}

		public string ErrorTitle
		{
			get { return _errorTitle; }
			set { _errorTitle = value; }
		}

		public void SetErrorMessage()
		{
			// With title "Required" and fields Name and Control, the message is
			// "Required<ul><li>Name</li><li>Control</li></ul>".
			StringBuilder sb = new StringBuilder(this.ErrorTitle);
			sb.Append("<ul>");
			foreach(string field  in this.Fields)
				sb.AppendFormat("<li>{0}</li>", field);
			sb.Append("</ul>");

			this.ErrorMessage = sb.ToString();
		}
	}
}
