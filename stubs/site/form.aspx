<%@ Page Language="C#" %>
<%@ Register Tagprefix="SCP" Namespace="Sysabex.SharePointColumnProtector.WebControls" Assembly="Sysabex.SharePointColumnProtector" %>
<%-- Stand-in host page: the display, edit and new forms of an item (List, ID and Mode in the query),
     with the form controls in the places SharePoint gives them. --%>
<html><head><title>Item Form</title></head>
<body><form runat="server">
<SCP:DPFolderFormFields runat="server" ID="FolderFormFields" />
<SCP:ListFormIterator runat="server" ID="ListFormIterator" />
<SCP:DPCreatedModifiedInfo runat="server" ID="CreatedModifiedInfo" />
</form></body></html>
