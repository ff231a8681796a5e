<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%-- Stand-in host page: the site's home, listing its lists. --%>
<html><head><title>Team Site</title></head>
<body>
<h1>Team Site</h1>
<p>Signed in as <%= HttpUtility.HtmlEncode(SPContext.Current.Web.CurrentUser.LoginName) %></p>
<ul>
<% foreach (SPList list in SPContext.Current.Web.Lists) { %>
  <li><a href="view.aspx?List=<%= list.ID.ToString("B") %>"><%= HttpUtility.HtmlEncode(list.Title) %></a></li>
<% } %>
</ul>
<p><a href="_layouts/ManageFeatures.aspx">Site features</a></p>
</body></html>
