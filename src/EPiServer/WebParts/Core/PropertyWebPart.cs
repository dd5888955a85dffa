/*
 * Defines a string page property whose edit control is a drop-down of every stored web part
 * registration name, with the entry equal to the property's current string value preselected.
 */
using System;
using EPiServer.BaseLibrary;
using EPiServer.PlugIn;
using EPiServer.Web.PropertyControls;
using EPiServer.Core;
using EPiServer.WebParts.UI.Admin;

namespace EPiServer.WebParts.Core
{
	[Serializable, PageDefinitionTypePlugIn]
	public class PropertyWebPart : PropertyString
	{		
		#region IPropertyBase members

		/// <summary>
		/// Creates the property control.
		/// </summary>
		public override IPropertyControl CreatePropertyControl()
		{
			return new EPiServer.WebParts.Core.PropertyWebPartControl();
		}

		#endregion
	}

	public class PropertyWebPartControl : PropertySelectControlBase
	{
		protected override void SetupEditControls()
		{
			WebPartRegistration[] registrations = WebPartRegistrationFactory.LoadAll();
			string currentValue = ToString();

			for (int i = 0; i < registrations.Length; i++)
			{
				string item = registrations[i].Name;
				System.Web.UI.WebControls.ListItem listItem = new System.Web.UI.WebControls.ListItem(item, item);
				// The comparison is exact and case-sensitive, so a stored value differing only in
				// case leaves no entry selected.
				listItem.Selected = (item == currentValue);
				EditControl.Items.Add(listItem);
			}
		}
	}
}
