// Stand-in for SharePoint's request context, the request module that signs users in and sets it,
// and the utilities the product calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        SPContext(SPWeb web, SPList list, SPListItem item)
        {
            Web = web;
            List = list;
            ListItem = item;
            FormContext = new SPFormContext();
        }

        public static SPContext Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context == null ? null : (SPContext)context.Items[typeof(SPContext)];
            }
        }

        /// <summary>
        /// Makes the context of the item (a new one when itemId is 0) of the list (none when
        /// listId is empty) of the web the current one for the request.
        /// </summary>
        public static SPContext GetContext(HttpContext context, int itemId, Guid listId, SPWeb web)
        {
            SPList list = listId == Guid.Empty ? null : web.Lists[listId];
            SPListItem item = list == null ? null : itemId > 0 ? list.GetItemById(itemId) : list.Items.Add();
            SPContext spContext = new SPContext(web, list, item);
            if (list != null)
                spContext.View = list.DefaultView;
            context.Items[typeof(SPContext)] = spContext;
            return spContext;
        }

        public SPSite Site { get { return Web.Site; } }
        public SPWeb Web { get; private set; }
        public SPList List { get; private set; }
        public SPListItem ListItem { get; private set; }
        public SPView View { get; set; }
        public SPFormContext FormContext { get; private set; }
    }

    public class SPFormContext
    {
        public SPControlMode FormMode { get; set; }
    }

    /// <summary>
    /// SharePoint's own strings that the product reads.
    /// </summary>
    public static class SPResource
    {
        static readonly Dictionary<string, string> strings = new Dictionary<string, string> { { "PickerSpace", "&#160;" } };

        public static string GetString(string name, params object[] values)
        {
            return string.Format(strings[name], values);
        }
    }
}

namespace Microsoft.SharePoint.ApplicationRuntime
{
    /// <summary>
    /// Signs the request in with HTTP Basic (a user of the site; the password is not checked),
    /// sets SPContext.Current from the List, ID, View and Mode query values, and serves the
    /// site's stored files at their URLs.
    /// </summary>
    public class SPRequestModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += Authenticate;
            application.PostAuthenticateRequest += SetContext;
        }

        public void Dispose()
        {
        }

        static void Authenticate(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            string header = context.Request.Headers["Authorization"];
            string login = null;
            if (header != null && header.StartsWith("Basic "))
            {
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
                login = credentials.Split(':')[0];
            }
            if (login == null || !SPSite.FirstWeb.SiteUsers.Exists(delegate(SPUser u) { return string.Compare(u.LoginName, login, true) == 0; }))
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"SharePoint\"");
                context.ApplicationInstance.CompleteRequest();
                return;
            }
            context.User = new GenericPrincipal(new GenericIdentity(login, "Basic"), new string[] { @"NT AUTHORITY\Authenticated Users" });
        }

        static void SetContext(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            if (context.User == null)
                return;
            HttpRequest request = context.Request;
            SPWeb web = SPSite.FirstWeb;
            Guid listId;
            Guid.TryParse(request.QueryString["List"], out listId);
            int itemId;
            int.TryParse(request.QueryString["ID"], out itemId);
            SPContext spContext = SPContext.GetContext(context, itemId, listId, web);
            Guid viewId;
            if (spContext.List != null && Guid.TryParse(request.QueryString["View"], out viewId))
                spContext.View = spContext.List.Views[viewId];
            if (request.QueryString["Mode"] != null)
                spContext.FormContext.FormMode = (SPControlMode)Enum.Parse(typeof(SPControlMode), request.QueryString["Mode"], true);

            SPFile file = web.GetFile(HttpUtility.UrlDecode(request.Path));
            if (file.Exists)
            {
                context.Response.BinaryWrite(file.OpenBinary());
                context.ApplicationInstance.CompleteRequest();
            }
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPRedirectFlags { Default = 0, CheckUrl = 1, RelativeToLayoutsPage = 2, UseSource = 4 }

    public static class SPUtility
    {
        /// <summary>
        /// The setup folder is the site folder, or the folder that SP_SETUP_PATH names; its ISAPI
        /// folder is what the site serves as /_vti_bin.
        /// </summary>
        public static string GetGenericSetupPath(string subDir)
        {
            string root = Environment.GetEnvironmentVariable("SP_SETUP_PATH") ?? HostingEnvironment.ApplicationPhysicalPath;
            return Path.Combine(root, subDir == "ISAPI" ? "_vti_bin" : subDir);
        }

        /// <summary>
        /// Redirects to the Source query value for UseSource, and resolves the url against
        /// /_layouts/ for RelativeToLayoutsPage.
        /// </summary>
        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            string source = context.Request.QueryString["Source"];
            if ((flags & SPRedirectFlags.UseSource) != 0 && !string.IsNullOrEmpty(source))
                url = source;
            else if ((flags & SPRedirectFlags.RelativeToLayoutsPage) != 0)
                url = "/_layouts/" + url;
            context.Response.Redirect(url);
            return true;
        }
    }

    public static class SPEncode
    {
        public static string UrlEncode(string urlToEncode)
        {
            return Uri.EscapeDataString(urlToEncode);
        }
    }

    public static class SPHttpUtility
    {
        public static string NoEncode(string str)
        {
            return str;
        }
    }
}

namespace Microsoft.SharePoint.Workflow
{
    public class SPWorkflow
    {
        internal SPWorkflow(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        public Guid InstanceId { get; private set; }
    }

    public class SPWorkflowCollection : List<SPWorkflow>
    {
        /// <summary>
        /// Stand-in: a workflow instance running on the item.
        /// </summary>
        public SPWorkflow Add(Guid instanceId)
        {
            SPWorkflow workflow = new SPWorkflow(instanceId);
            Add(workflow);
            return workflow;
        }
    }
}
