<%@ Page Language="C#" %>
<%@ Register Tagprefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register Tagprefix="SCP" Namespace="Sysabex.SharePointColumnProtector.WebControls" Assembly="Sysabex.SharePointColumnProtector" %>
<%-- Stand-in host page: a list view (List and View in the query). SharePoint's toolbar holds the
     view selector eight parents below the list view web part, and the list's menu items. --%>
<html><head><title>List View</title></head>
<body><form runat="server">
<WebPartPages:ListViewWebPart runat="server" ID="ListView">
  <SCP:AdminAction runat="server" ID="AdminAction" />
  <asp:PlaceHolder runat="server"><asp:PlaceHolder runat="server"><asp:PlaceHolder runat="server"><asp:PlaceHolder runat="server"><asp:PlaceHolder runat="server"><asp:PlaceHolder runat="server"><asp:PlaceHolder runat="server">
    <SCP:ViewSelector runat="server" ID="ViewSelector" />
  </asp:PlaceHolder></asp:PlaceHolder></asp:PlaceHolder></asp:PlaceHolder></asp:PlaceHolder></asp:PlaceHolder></asp:PlaceHolder>
</WebPartPages:ListViewWebPart>
</form></body></html>
