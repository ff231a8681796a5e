<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.Administration" %>
<%@ Import Namespace="Microsoft.SharePoint.Utilities" %>
<%-- Stand-in host page: site administrators activate and deactivate the installed features. --%>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        if (!SPContext.Current.Web.CurrentUser.IsSiteAdmin)
            SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.RelativeToLayoutsPage, Context);
        if (Request.HttpMethod != "POST")
            return;
        Guid featureId = new Guid(Request.Form["FeatureId"]);
        if (Request.Form["Action"] == "Activate")
            SPContext.Current.Site.Features.Add(featureId);
        else
            SPContext.Current.Site.Features.Remove(featureId);
    }
</script>
<html><head><title>Site Features</title></head>
<body>
<h1>Site Features</h1>
<table>
<% foreach (SPFeatureDefinition definition in SPFarm.Local.FeatureDefinitions) {
       bool active = SPContext.Current.Site.Features[definition.Id] != null; %>
  <tr><td><%= HttpUtility.HtmlEncode(definition.DisplayName) %></td>
    <td class="status"><%= active ? "Active" : "Inactive" %></td>
    <td><form method="post"><input type="hidden" name="FeatureId" value="<%= definition.Id %>" />
      <button type="submit" name="Action" value="<%= active ? "Deactivate" : "Activate" %>"><%= active ? "Deactivate" : "Activate" %></button></form></td></tr>
<% } %>
</table>
</body></html>
