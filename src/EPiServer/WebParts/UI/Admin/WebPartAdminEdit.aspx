<%@ Page Language="C#" AutoEventWireup="false" Inherits="EPiServer.WebParts.UI.Admin.WebPartAdminEdit" %>
<%@ Register TagPrefix="EPiServerUI" Namespace="EPiServer.UI.WebControls" Assembly="EPiServer" %>
<%@ Register TagPrefix="WebParts" Namespace="EPiServer.WebParts.WebControls.Wsrp" Assembly="EPiServer.WebParts" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>WebParts</title>
</head>
<body>
    <form id="WebPartAdminEditForm" runat="server">
        <WebParts:PortletManager ID="PortletManager" runat="server" />
        <asp:ValidationSummary ID="Summary" runat="server" />

        <%-- Local control: Load and Save(name, description, controlPath) --%>
        <asp:ObjectDataSource ID="WebPartRegistrationSource" runat="server"
            TypeName="EPiServer.WebParts.UI.Admin.WebPartRegistrationFactory"
            SelectMethod="Load" UpdateMethod="Save">
            <SelectParameters>
                <asp:QueryStringParameter Name="name" QueryStringField="name" Type="String" />
            </SelectParameters>
            <UpdateParameters>
                <asp:FormParameter Name="name" FormField="NameText" Type="String" />
                <asp:FormParameter Name="description" FormField="DescriptionText" Type="String" />
                <asp:FormParameter Name="controlPath" FormField="ControlText" Type="String" />
            </UpdateParameters>
        </asp:ObjectDataSource>

        <asp:FormView ID="WebPartRegistrationForm" runat="server" DataSourceID="WebPartRegistrationSource">
            <InsertItemTemplate>
                <table>
                    <tr><td>Name</td><td><asp:TextBox ID="NameText" runat="server" /></td></tr>
                    <tr><td>Description</td><td><asp:TextBox ID="DescriptionText" runat="server" TextMode="MultiLine" /></td></tr>
                    <tr><td>Control</td><td><asp:TextBox ID="ControlText" runat="server" />
                        <asp:Button ID="ResolveName" runat="server" Text="Resolve" CausesValidation="false" OnClick="ResolveName_Click" />
                        <asp:CustomValidator ID="ControlValidator" runat="server" ControlToValidate="ControlText" Text="*"
                            ErrorMessage="The control is neither a user control path nor a control type" OnServerValidate="ValidateControl" /></td></tr>
                </table>
            </InsertItemTemplate>
            <EditItemTemplate>
                <table>
                    <tr><td>Name</td><td><asp:TextBox ID="NameText" runat="server" ReadOnly="true" Text='<%# Eval("Name") %>' /></td></tr>
                    <tr><td>Description</td><td><asp:TextBox ID="DescriptionText" runat="server" TextMode="MultiLine" Text='<%# Eval("Description") %>' /></td></tr>
                    <tr><td>Control</td><td><asp:TextBox ID="ControlText" runat="server" Text='<%# Eval("ControlPath") %>' />
                        <asp:Button ID="ResolveName" runat="server" Text="Resolve" CausesValidation="false" OnClick="ResolveName_Click" />
                        <asp:CustomValidator ID="ControlValidator" runat="server" ControlToValidate="ControlText" Text="*"
                            ErrorMessage="The control is neither a user control path nor a control type" OnServerValidate="ValidateControl" /></td></tr>
                </table>
            </EditItemTemplate>
        </asp:FormView>

        <%-- Remote portlet: Load and SaveWsrpWebPart(name, description, producerId, portletHandle) --%>
        <asp:ObjectDataSource ID="WsrpWebPartRegistrationSource" runat="server"
            TypeName="EPiServer.WebParts.UI.Admin.WebPartRegistrationFactory"
            SelectMethod="Load" UpdateMethod="SaveWsrpWebPart">
            <SelectParameters>
                <asp:QueryStringParameter Name="name" QueryStringField="name" Type="String" />
            </SelectParameters>
            <UpdateParameters>
                <asp:FormParameter Name="name" FormField="NameText" Type="String" />
                <asp:FormParameter Name="description" FormField="DescriptionText" Type="String" />
                <asp:FormParameter Name="producerId" FormField="ProducerList" Type="String" />
                <asp:FormParameter Name="portletHandle" FormField="PortletList" Type="String" />
            </UpdateParameters>
        </asp:ObjectDataSource>

        <asp:FormView ID="WsrpWebPartRegistrationForm" runat="server" DataSourceID="WsrpWebPartRegistrationSource">
            <InsertItemTemplate>
                <asp:ObjectDataSource ID="Producers" runat="server"
                    TypeName="EPiServer.WebParts.UI.Admin.WsrpWebPartRegistration" SelectMethod="GetProducers" />
                <asp:ObjectDataSource ID="Portlets" runat="server"
                    TypeName="EPiServer.WebParts.UI.Admin.WsrpWebPartRegistration" SelectMethod="GetPortlets">
                    <SelectParameters>
                        <asp:ControlParameter Name="producerId" ControlID="ProducerList" PropertyName="SelectedValue" Type="String" />
                    </SelectParameters>
                </asp:ObjectDataSource>
                <table>
                    <tr><td>Name</td><td><asp:TextBox ID="NameText" runat="server" /></td></tr>
                    <tr><td>Description</td><td><asp:TextBox ID="DescriptionText" runat="server" TextMode="MultiLine" /></td></tr>
                    <tr><td>Producer</td><td><asp:DropDownList ID="ProducerList" runat="server" AutoPostBack="true"
                        DataSourceID="Producers" DataTextField="Name" DataValueField="ProducerId" /></td></tr>
                    <tr><td>Portlet</td><td><asp:DropDownList ID="PortletList" runat="server"
                        DataSourceID="Portlets" DataTextField="Name" DataValueField="PortletHandle" /></td></tr>
                </table>
            </InsertItemTemplate>
            <EditItemTemplate>
                <asp:ObjectDataSource ID="Producers" runat="server"
                    TypeName="EPiServer.WebParts.UI.Admin.WsrpWebPartRegistration" SelectMethod="GetProducers" />
                <asp:ObjectDataSource ID="Portlets" runat="server"
                    TypeName="EPiServer.WebParts.UI.Admin.WsrpWebPartRegistration" SelectMethod="GetPortlets">
                    <SelectParameters>
                        <asp:ControlParameter Name="producerId" ControlID="ProducerList" PropertyName="SelectedValue" Type="String" />
                    </SelectParameters>
                </asp:ObjectDataSource>
                <table>
                    <tr><td>Name</td><td><asp:TextBox ID="NameText" runat="server" ReadOnly="true" Text='<%# Eval("Name") %>' /></td></tr>
                    <tr><td>Description</td><td><asp:TextBox ID="DescriptionText" runat="server" TextMode="MultiLine" Text='<%# Eval("Description") %>' /></td></tr>
                    <tr><td>Producer</td><td><asp:DropDownList ID="ProducerList" runat="server" AutoPostBack="true"
                        DataSourceID="Producers" DataTextField="Name" DataValueField="ProducerId" SelectedValue='<%# Eval("ProducerId") %>' /></td></tr>
                    <tr><td>Portlet</td><td><asp:DropDownList ID="PortletList" runat="server"
                        DataSourceID="Portlets" DataTextField="Name" DataValueField="PortletHandle" SelectedValue='<%# Eval("PortletHandle") %>' /></td></tr>
                </table>
            </EditItemTemplate>
        </asp:FormView>

        <%-- Typed parameters of a local control, stored under the registration named in the query string --%>
        <asp:ObjectDataSource ID="Parameters" runat="server"
            TypeName="EPiServer.WebParts.UI.Admin.WebPartRegistrationParameterFactory"
            SelectMethod="LoadAll" InsertMethod="Save" DeleteMethod="Delete">
            <SelectParameters>
                <asp:QueryStringParameter Name="registrationName" QueryStringField="name" Type="String" />
            </SelectParameters>
            <InsertParameters>
                <asp:QueryStringParameter Name="registrationName" QueryStringField="name" Type="String" />
                <asp:Parameter Name="name" Type="String" />
                <asp:Parameter Name="value" Type="String" />
                <asp:Parameter Name="type" Type="String" />
            </InsertParameters>
            <DeleteParameters>
                <asp:QueryStringParameter Name="registrationName" QueryStringField="name" Type="String" />
                <asp:Parameter Name="name" Type="String" />
            </DeleteParameters>
        </asp:ObjectDataSource>
        <asp:ObjectDataSource ID="ParameterTypes" runat="server"
            TypeName="EPiServer.WebParts.UI.Admin.WebPartRegistrationParameter" SelectMethod="GetSupportedTypes" />

        <asp:Panel ID="ParameterPanel" runat="server">
            <asp:Repeater ID="ParameterRepeater" runat="server" DataSourceID="Parameters">
                <HeaderTemplate>
                    <table>
                        <tr><th>Parameter</th><th>Value</th><th>Type</th><th></th></tr>
                </HeaderTemplate>
                <ItemTemplate>
                        <tr>
                            <td><%# Server.HtmlEncode((string)Eval("Name")) %></td>
                            <td><%# Server.HtmlEncode((string)Eval("Value")) %></td>
                            <td><%# Eval("Type.Name") %></td>
                            <td><asp:LinkButton ID="DeleteButton" runat="server" Text="Delete" CausesValidation="false"
                                CommandArgument='<%# Eval("Name") %>' OnCommand="DeleteParameter" /></td>
                        </tr>
                </ItemTemplate>
                <FooterTemplate>
                        <tr>
                            <td><asp:TextBox ID="ParameterNameText" runat="server" /></td>
                            <td><asp:TextBox ID="ParameterValueText" runat="server" /></td>
                            <td><asp:DropDownList ID="ParameterTypeList" runat="server"
                                DataSourceID="ParameterTypes" DataTextField="Name" DataValueField="AssemblyQualifiedName" /></td>
                            <td><asp:Button ID="ButtonAdd" runat="server" Text="Add" ValidationGroup="Parameters" OnClick="AddParameter" /></td>
                        </tr>
                    </table>
                </FooterTemplate>
            </asp:Repeater>
        </asp:Panel>

        <EPiServerUI:ToolButton ID="SaveWebPartRegistration" runat="server" Text="Save" OnClick="UpdateRegistration" />
        <EPiServerUI:ToolButton ID="CancelWebPartRegistration" runat="server" Text="Cancel" CausesValidation="false" OnClick="CancelRegistration_Click" />
    </form>
</body>
</html>
