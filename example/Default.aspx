<%@ Page Language="C#" AutoEventWireup="false" Inherits="EPiServer.SimplePage" %>
<%@ Register TagPrefix="WebParts" Namespace="EPiServer.WebParts.WebControls" Assembly="EPiServer.WebParts" %>
<%@ Register TagPrefix="Example" TagName="PageInfo" Src="~/PageInfo.ascx" %>
<script runat="server">
    // Mono's WebPart cannot render its own frame, and Mono has no zones; so, as a zone's chrome
    // does, the place holder renders the contents of the parts in it.
    protected override void OnLoad(EventArgs e)
    {
        Parts.SetRenderMethodDelegate(RenderPartContents);
        base.OnLoad(e);
    }

    static void RenderPartContents(HtmlTextWriter writer, Control zone)
    {
        foreach (Control child in zone.Controls)
        {
            if (!(child is System.Web.UI.WebControls.WebParts.WebPart))
            {
                child.RenderControl(writer);
                continue;
            }
            foreach (Control content in child.Controls)
            {
                content.RenderControl(writer);
            }
        }
    }
</script>
<!DOCTYPE html>
<html>
<body>
    <asp:PlaceHolder ID="Parts" runat="server">
        <h2>This page</h2>
        <WebParts:PropertyPart ID="CurrentBody" runat="server" UseCurrentPageId="true" PropertyName="MainBody" CssClass="current" />
        <h2>News</h2>
        <WebParts:PropertyPart ID="NewsBody" runat="server" PageId="2" PropertyName="MainBody" CssClass="news" />
    </asp:PlaceHolder>
    <Example:PageInfo ID="Events" runat="server" PageId="3" />
</body>
</html>
