/*
 * A string page property that stores a web part registration name. In edit mode it shows a
 * dropdown of every registered web part with the stored name preselected, and other render types
 * fall back to plain string rendering.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer;
using EPiServer.PlugIn;
using EPiServer.Core;
using EPiServer.BaseLibrary;

using EPiServer.WebParts.UI.Admin;

[PageDefinitionTypePlugIn]
[Serializable]
public class PropertyWebPart : PropertyString
{
	/// <summary>
	/// Constructor
	/// </summary>
	public PropertyWebPart() : base()
	{
		
	}

	public override void CreateChildControls(string renderType, Control container)
	{
		switch (renderType)
		{
			case "edit":
				// Create dropdownlist
				WebPartRegistration[] registrations = WebPartRegistrationFactory.LoadAll();

				DropDownList dropDown = new DropDownList();

				dropDown.ID = this.Name;

				dropDown.CssClass = "EPEdit-inputPageType";
				
				CopyWebAttributes(container, dropDown);

				string selectedValue = this.ToString();

				// The empty first item lets the editor clear the value.
				dropDown.Items.Add(new ListItem(string.Empty, string.Empty));
				for (int i = 0; i < registrations.Length; i++)
				{
					string name = registrations[i].Name;
					ListItem li = new ListItem(name, name);
					// Matches on exact name, so a stored name with no registration leaves the
					// empty item selected.
					if (name == selectedValue)
					{
						li.Selected = true;
					}
					dropDown.Items.Add(li);
				}
				container.Controls.Add(dropDown);

				// Adds the base property's parse validator bound to the dropdown.
				container.Controls.Add(CreateParseValidator(dropDown));
				break;

			default:
				base.CreateChildControls(renderType, container);
				break;
		}
	}
}
