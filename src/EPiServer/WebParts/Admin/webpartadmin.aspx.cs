/*
 * Admin list page for registrations, registered as a plug-in in the configuration menu. Delete
 * hands the row's command argument to the WebPartRegistrations data source as the registration
 * name. The two buttons open the edit page in insert mode, where type=install shows the plain form
 * and type=consume the WSRP form.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EPiServer.Web;

using EPiServer.PlugIn;

namespace EPiServer.WebParts.Admin
{
    /// <summary>
    /// support for webpart management.
    /// </summary>
    [GuiPlugIn(DisplayName="WebParts", Area=PlugInArea.ConfigurationMenu, Description="Manage WebParts available from EPiServer", 
		Url="~/admin/webpartadmin.aspx", LanguagePath="/admin/webpartadmin")]
    public class WebPartAdmin : SystemPage
    {
        protected HtmlForm form1;
        protected EPiServer.SystemControls.SystemPrefix pagePrefix;
        protected Repeater WebPartsRepeater;
        protected Button Install;
        protected Button Consume;
        protected ObjectDataSource WebPartRegistrations;

        protected void DeleteRegistration(object sender, CommandEventArgs e)
        {
            // The command argument carries the registration name, passed to the data source's
            // delete as "name".
            WebPartRegistrations.DeleteParameters["name"].DefaultValue = (string) e.CommandArgument;
            WebPartRegistrations.Delete();
        }

        protected void Install_Click(object sender, EventArgs e)
        {
            Response.Redirect("WebPartAdminEdit.aspx?type=install");
        }

        protected void Consume_Click(object sender, EventArgs e)
        {
            Response.Redirect("WebPartAdminEdit.aspx?type=consume");
        }
    }
}//eof namespace
