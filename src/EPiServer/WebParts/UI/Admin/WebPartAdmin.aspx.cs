/*
 * Admin-menu page that lists the web part registrations. A delete command uses its command
 * argument as the data source's "name" delete parameter and then deletes. The install and consume
 * buttons redirect to the edit page with type=install or type=consume, and that page uses the
 * value to choose between the plain form and the WSRP form.
 */
using System;
using EPiServer.UI;
using EPiServer.PlugIn;
using EPiServer.Web.PageExtensions;
using EPiServer.UI.WebControls;
using EPiServer.Core;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer;

namespace EPiServer.WebParts.UI.Admin
{
	[GuiPlugIn(DisplayName="WebParts", Description="Manage WebParts available from EPiServer", 
		Area=PlugInArea.AdminMenu, UrlFromUi="admin/webpartadmin.aspx", LanguagePath="/admin/webpartadmin")]
	public class WebPartAdmin : SystemPageBase
	{		
		protected ToolButton Install;
		protected ToolButton Consume;
		protected Repeater WebPartsRepeater;
		protected ObjectDataSource WebPartRegistrations;

		public WebPartAdmin()
			: base(0, LoadCurrentPage.OptionFlag)
		{
		}
		
		/// <summary>
		/// Delete registration
		/// </summary>
		protected void DeleteRegistration(object sender, CommandEventArgs e)
		{
			// The command argument must hold the registration name; it is cast straight to string.
			WebPartRegistrations.DeleteParameters["name"].DefaultValue = (string)e.CommandArgument;
			WebPartRegistrations.Delete();			
		}

		protected void Install_Click(object sender, EventArgs e)
		{
			this.Response.Redirect("WebPartAdminEdit.aspx?type=install");
		}

		protected void Consume_Click(object sender, EventArgs e)
		{
			this.Response.Redirect("WebPartAdminEdit.aspx?type=consume");
		}
	}	
}
