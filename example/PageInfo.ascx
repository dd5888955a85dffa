<%@ Control Language="C#" AutoEventWireup="false" Inherits="EPiServer.WebParts.WebControls.PageWebPartBase" %>
<%@ Import Namespace="EPiServer.Core" %>
<h2><%= Server.HtmlEncode(Title) %></h2>
<ul>
<% foreach (PageData child in GetChildren(CurrentPage.PageLink)) { %>
    <li><%= Server.HtmlEncode(child.PageName) %></li>
<% } %>
</ul>
