using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using Microsoft.SharePoint;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Sysabex.SharePointColumnProtector.Tests
{
    /// <summary>
    /// Small sites built through the SharePoint stand-in, and the signed-in request the product reads.
    /// </summary>
    internal static class Sites
    {
        internal const string Admin = @"contoso\admin";
        internal const string Member = @"contoso\member";
        internal const string Visitor = @"contoso\visitor";
        internal const string EmployeeType = "0x0100AA";

        /// <summary>
        /// Mono's System.Web reads its configuration for the request's application, which needs
        /// the application's paths outside a host.
        /// </summary>
        static Sites()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        /// <summary>
        /// A list open to contoso\admin (full control), Team Members (contoso\member, contribute)
        /// and Team Visitors (contoso\visitor, read), with the content types Item (Title) and
        /// Employee (Title, Department, Salary), and contoso\admin signed in.
        /// </summary>
        internal static SPList NewList(SPListTemplateType template)
        {
            SPWeb web = SPSite.Add().RootWeb;
            foreach (string login in new string[] { Admin, Member, Visitor })
            {
                web.SiteUsers.Add(login, string.Empty, login, string.Empty);
            }
            web.SiteGroups.Add("Team Members", web.SiteUsers[Admin], web.SiteUsers[Member], string.Empty);
            web.SiteGroups.Add("Team Visitors", web.SiteUsers[Admin], web.SiteUsers[Visitor], string.Empty);
            SPList list = web.Lists[web.Lists.Add("List " + Guid.NewGuid().ToString("N"), string.Empty, template)];
            list.Fields.Add("Department", SPFieldType.Text, false);
            list.Fields.Add("Salary", SPFieldType.Currency, false);
            list.RoleAssignments.Add(new SPRoleAssignment(web.SiteUsers[Admin], SPBasePermissions.FullMask));
            list.RoleAssignments.Add(new SPRoleAssignment(web.SiteGroups["Team Members"], SPBasePermissions.ViewListItems | SPBasePermissions.EditListItems));
            list.RoleAssignments.Add(new SPRoleAssignment(web.SiteGroups["Team Visitors"], SPBasePermissions.ViewListItems));
            AddContentType(list, "0x01", "Item", "Title");
            AddContentType(list, EmployeeType, "Employee", "Title", "Department", "Salary");
            SignIn(Admin);
            return list;
        }

        internal static SPContentType AddContentType(SPList list, string id, string name, params string[] fields)
        {
            SPContentType contentType = list.ContentTypes.Add(new SPContentType(new SPContentTypeId(id), list.ContentTypes, name));
            foreach (string field in fields)
            {
                contentType.FieldLinks.Add(new SPFieldLink(list.Fields.GetFieldByInternalName(field)));
            }
            return contentType;
        }

        /// <summary>
        /// A request signed in as the user, as the stand-in's request module signs one in.
        /// </summary>
        internal static void SignIn(string login)
        {
            HttpContext context = new HttpContext(new HttpRequest(string.Empty, "http://localhost/", string.Empty), new HttpResponse(TextWriter.Null));
            context.User = new GenericPrincipal(new GenericIdentity(login), new string[] { @"NT AUTHORITY\Authenticated Users" });
            HttpContext.Current = context;
        }

        /// <summary>
        /// Drops the cached configuration, so that the next load reads the stored file.
        /// </summary>
        internal static void ForgetCachedConfiguration(SPList list)
        {
            HttpRuntime.Cache.Remove("ContentTypeConfigurationCacheKey" + list.ID);
        }
    }
}
