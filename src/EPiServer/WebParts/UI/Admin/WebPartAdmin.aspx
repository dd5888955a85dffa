<%@ Page Language="C#" AutoEventWireup="false" Inherits="EPiServer.WebParts.UI.Admin.WebPartAdmin" %>
<%@ Register TagPrefix="EPiServerUI" Namespace="EPiServer.UI.WebControls" Assembly="EPiServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>WebParts</title>
</head>
<body>
    <form id="WebPartAdminForm" runat="server">
        <asp:ObjectDataSource ID="WebPartRegistrations" runat="server"
            TypeName="EPiServer.WebParts.UI.Admin.WebPartRegistrationFactory"
            SelectMethod="LoadAll" DeleteMethod="Delete">
            <DeleteParameters>
                <asp:Parameter Name="name" Type="String" />
            </DeleteParameters>
        </asp:ObjectDataSource>

        <asp:Repeater ID="WebPartsRepeater" runat="server" DataSourceID="WebPartRegistrations">
            <HeaderTemplate>
                <table>
                    <tr><th>Name</th><th>Description</th><th></th></tr>
            </HeaderTemplate>
            <ItemTemplate>
                    <tr>
                        <td><a href='WebPartAdminEdit.aspx?name=<%# Server.UrlEncode((string)Eval("Name")) %>'><%# Server.HtmlEncode((string)Eval("Name")) %></a></td>
                        <td><%# Server.HtmlEncode((string)Eval("Description")) %></td>
                        <td><asp:LinkButton ID="DeleteButton" runat="server" Text="Delete"
                            CommandArgument='<%# Eval("Name") %>' OnCommand="DeleteRegistration" /></td>
                    </tr>
            </ItemTemplate>
            <FooterTemplate>
                </table>
            </FooterTemplate>
        </asp:Repeater>

        <EPiServerUI:ToolButton ID="Install" runat="server" Text="Install" OnClick="Install_Click" />
        <EPiServerUI:ToolButton ID="Consume" runat="server" Text="Consume" OnClick="Consume_Click" />
    </form>
</body>
</html>
