// Stand-in for the CMS host's string property type and its edit controls (EPiServer.Core,
// EPiServer.Web.PropertyControls). The host's edit mode builds them; nothing here runs that UI.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;

namespace EPiServer.Core
{
    /// <summary>
    /// The control that a property type gives the host's edit mode.
    /// </summary>
    public interface IPropertyControl
    {
    }

    [Serializable]
    public class PropertyString
    {
        private string _name;
        private string _value;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override string ToString()
        {
            return _value ?? string.Empty;
        }

        public virtual IPropertyControl CreatePropertyControl()
        {
            return null;
        }

        /// <summary>
        /// The plain string editor: a text box in edit mode, else the value.
        /// </summary>
        public virtual void CreateChildControls(string renderType, Control container)
        {
            if (renderType == "edit")
            {
                TextBox textBox = new TextBox();
                textBox.ID = Name;
                textBox.Text = ToString();
                CopyWebAttributes(container, textBox);
                container.Controls.Add(textBox);
                container.Controls.Add(CreateParseValidator(textBox));
            }
            else
            {
                container.Controls.Add(new LiteralControl(ToString()));
            }
        }

        /// <summary>
        /// Copies the container's CSS class onto the edit control.
        /// </summary>
        protected void CopyWebAttributes(Control container, WebControl control)
        {
            WebControl webContainer = container as WebControl;
            if (webContainer != null && webContainer.CssClass.Length > 0)
            {
                control.CssClass = webContainer.CssClass;
            }
        }

        /// <summary>
        /// A validator that refuses the edited text when it is no valid value of this property.
        /// </summary>
        protected BaseValidator CreateParseValidator(Control control)
        {
            CustomValidator validator = new CustomValidator();
            validator.ControlToValidate = control.ID;
            validator.Text = "*";
            return validator;
        }
    }
}

namespace EPiServer.Web.PropertyControls
{
    /// <summary>
    /// An edit control that picks the property value from a drop-down list.
    /// </summary>
    public abstract class PropertySelectControlBase : Control, IPropertyControl
    {
        private PropertyString _propertyData;
        private DropDownList _editControl;

        public PropertyString PropertyData
        {
            get { return _propertyData; }
            set { _propertyData = value; }
        }

        protected DropDownList EditControl
        {
            get { return _editControl; }
        }

        protected abstract void SetupEditControls();

        protected override void CreateChildControls()
        {
            _editControl = new DropDownList();
            Controls.Add(_editControl);
            SetupEditControls();
        }

        public override string ToString()
        {
            return _propertyData != null ? _propertyData.ToString() : string.Empty;
        }
    }
}
