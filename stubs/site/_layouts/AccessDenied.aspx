<%@ Page Language="C#" %>
<%-- Stand-in host page: where SharePoint sends users without the right to a page. --%>
<html><head><title>Access Denied</title></head>
<body><h1>Access Denied</h1><p>You do not have permission to use this page.</p><p><a href="/">Home</a></p></body></html>
