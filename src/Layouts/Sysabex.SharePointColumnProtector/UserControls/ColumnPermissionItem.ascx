<%@ Control Language="C#" Inherits="Sysabex.SharePointColumnProtector.UserControls.ColumnPermissionItem" %>
<%@ Register Tagprefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register Tagprefix="SCP" Namespace="Sysabex.SharePointColumnProtector.WebControls" Assembly="Sysabex.SharePointColumnProtector" %>
<asp:HiddenField runat="server" ID="hidColumnId" />
<asp:HiddenField runat="server" ID="hidMode" />
<asp:HiddenField runat="server" ID="hidReadOnly" />
<asp:PlaceHolder runat="server" ID="phHeader">
<tr>
  <th><SharePoint:EncodedLiteral runat="server" ID="litSetAllHeader" /><SCP:FMPeopleEditor runat="server" ID="FMPeopleEditor1" Visible="false" /><br /><SharePoint:EncodedLiteral runat="server" ID="litColumnNameHeader" /></th>
  <th><asp:PlaceHolder runat="server" ID="phEditHeader"><SharePoint:EncodedLiteral runat="server" ID="litEditHeader" /><SCP:FMPeopleEditor runat="server" ID="perAllowEditHeader" ShowHeader="true" /><SharePoint:EncodedLiteral runat="server" ID="litEditBottomHeader" /></asp:PlaceHolder></th>
  <th><SharePoint:EncodedLiteral runat="server" ID="litDispHeader" /><SCP:FMPeopleEditor runat="server" ID="perAllowDispHeader" ShowHeader="true" /><SharePoint:EncodedLiteral runat="server" ID="litDispBottomHeader" /></th>
  <th><SharePoint:EncodedLiteral runat="server" ID="litDisAllowHeader" /><SCP:FMPeopleEditor runat="server" ID="perDisAllowHeader" ShowHeader="true" /><SharePoint:EncodedLiteral runat="server" ID="litDisAllowBottomHeader" /></th>
</tr>
</asp:PlaceHolder>
<asp:PlaceHolder runat="server" ID="phItem">
<tr class="ms-item">
  <td><SharePoint:EncodedLiteral runat="server" ID="litColumnName" /></td>
  <td><asp:PlaceHolder runat="server" ID="phEditItem"><SCP:FMPeopleEditor runat="server" ID="perAllowEdit" /></asp:PlaceHolder></td>
  <td><SCP:FMPeopleEditor runat="server" ID="perAllowDisp" /></td>
  <td><asp:Panel runat="server" ID="Panel1"><SCP:FMPeopleEditor runat="server" ID="perDisAllow" /></asp:Panel></td>
</tr>
</asp:PlaceHolder>
<asp:PlaceHolder runat="server" ID="phAlternatingItem">
<tr class="ms-alternating">
  <td><SharePoint:EncodedLiteral runat="server" ID="litAlternatingColumnName" /></td>
  <td><asp:PlaceHolder runat="server" ID="phEditAlternatingItem"><SCP:FMPeopleEditor runat="server" ID="perAlternatingAllowEdit" /></asp:PlaceHolder></td>
  <td><SCP:FMPeopleEditor runat="server" ID="perAlternatingAllowDisp" /></td>
  <td><asp:Panel runat="server" ID="Panel2"><SCP:FMPeopleEditor runat="server" ID="perAlternatingDisAllow" /></asp:Panel></td>
</tr>
</asp:PlaceHolder>
