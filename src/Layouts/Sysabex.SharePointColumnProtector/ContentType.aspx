<%@ Page Language="C#" Inherits="Sysabex.SharePointColumnProtector.Pages.ContentType" %>
<%@ Register Tagprefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register Tagprefix="SCP" TagName="ColumnPermissionItem" Src="UserControls/ColumnPermissionItem.ascx" %>
<html>
<head><title><SharePoint:EncodedLiteral runat="server" ID="litPageTitle" /></title></head>
<body>
<form runat="server">
<h1><SharePoint:EncodedLiteral runat="server" ID="litPageTopTitle" /></h1>
<p><SharePoint:EncodedLiteral runat="server" ID="litPageShortDesc" /></p>
<h2><SharePoint:EncodedLiteral runat="server" ID="litPageSectionTitle" /></h2>
<p><SharePoint:EncodedLiteral runat="server" ID="litPageDesc" /></p>
<asp:HiddenField runat="server" ID="hidEditorClientIDItems" />
<asp:HiddenField runat="server" ID="hidDisplayClientIDItems" />
<asp:HiddenField runat="server" ID="hidDenyClientIDItems" />
<table>
<asp:Repeater runat="server" ID="repColumns">
  <HeaderTemplate><SCP:ColumnPermissionItem runat="server" ID="ColumnPermissionItemHeader" Mode="Header" /></HeaderTemplate>
  <ItemTemplate><SCP:ColumnPermissionItem runat="server" ID="ColumnPermissionItem" Mode="Item" /></ItemTemplate>
  <AlternatingItemTemplate><SCP:ColumnPermissionItem runat="server" ID="ColumnPermissionAlternatingItem" Mode="AlternatingItem" /></AlternatingItemTemplate>
</asp:Repeater>
</table>
<asp:Button runat="server" ID="btnOk" Text="OK" OnClick="BtnOk_Click" />
</form>
</body>
</html>
