<%@ Page Language="C#" Inherits="Sysabex.SharePointColumnProtector.Pages.Admin" %>
<%@ Register Tagprefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<html>
<head><title><SharePoint:EncodedLiteral runat="server" ID="litPageTitle" /></title></head>
<body>
<form runat="server">
<h1><SharePoint:EncodedLiteral runat="server" ID="litPageTopTitle" /></h1>
<p><SharePoint:EncodedLiteral runat="server" ID="litPageShortDesc" /></p>
<h2><SharePoint:EncodedLiteral runat="server" ID="litPageSectionTitle" /></h2>
<p><SharePoint:EncodedLiteral runat="server" ID="litPageDesc" /></p>
<SharePoint:SPGridView runat="server" ID="sgvContentTypeList" AutoGenerateColumns="false" OnRowCommand="sgvContentTypeList_OnRowCommand">
  <Columns>
    <asp:TemplateField>
      <ItemTemplate><asp:HyperLink runat="server" NavigateUrl='<%# GetNavigateUrl((string)Eval("Id")) %>' Text='<%# HttpUtility.HtmlEncode((string)Eval("Name")) %>' /></ItemTemplate>
    </asp:TemplateField>
    <asp:BoundField DataField="AvailableDesc" />
    <asp:TemplateField>
      <ItemTemplate><asp:LinkButton runat="server" ID="lbnSwitchPermissions" CommandName="SwitchPermissions" CommandArgument='<%# Eval("Id") %>' Text='<%# Eval("AvailableActionText") %>' /></ItemTemplate>
    </asp:TemplateField>
  </Columns>
</SharePoint:SPGridView>
<p>
  <asp:LinkButton runat="server" ID="lbnTurnOnAll" CommandArgument="true" OnClick="lbnTurnAll_Click" />
  <asp:LinkButton runat="server" ID="lbnTurnOffAll" CommandArgument="false" OnClick="lbnTurnAll_Click" />
</p>
<p>
  <asp:Button runat="server" ID="BtnResetSettings" OnClick="BtnResetSettings_Click" />
  <asp:Button runat="server" ID="BtnOk" Text="OK" OnClick="BtnOk_Click" />
</p>
</form>
</body>
</html>
