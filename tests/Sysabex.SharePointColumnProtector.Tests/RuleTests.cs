/*
 * Checks the column rules through ContentTypeManager and WBFieldPermissions on lists built by
 * Sites. ContentTypeManager tests write rules for the Employee content type through Protected,
 * then sign in each user and assert what the manager answers. WorkBox tests store a workflow state
 * file for an item and read the rules back as each user. Every user lookup goes through User,
 * which signs that login in first, so the request identity matches the user asked about.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using Sysabex.SharePointColumnProtector.Business;
using Xunit;

namespace Sysabex.SharePointColumnProtector.Tests
{
    /// <summary>
    /// The column rules that the forms, the views and the lists web service apply.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Employee switched on, with Salary edited by contoso\member and displayed by Team
        /// Visitors, and Department edited by contoso\admin alone; the manager reads Employee.
        /// </summary>
        static ContentTypeManager Protected(SPList list)
        {
            // Rules are written through a manager bound to the list alone, which loads the
            // configuration, makes Employee available and switches protection on before Update
            // stores the two column rules.
            ContentTypeManager setup = new ContentTypeManager(list.ParentWeb, list.ID);
            setup.LoadConfiguration();
            setup.UpdateAvailablity(Sites.EmployeeType, true);
            setup.SetEnabled(true);
            setup.Update(new List<ColumnPermission>
            {
                new ColumnPermission("Salary", Field(list, "Salary").Id, Sites.Member, "Team Visitors", string.Empty, false, -1),
                new ColumnPermission("Department", Field(list, "Department").Id, Sites.Admin, string.Empty, string.Empty, false, -1)
            }, Sites.EmployeeType);
            // The returned manager is bound to Employee, so the tests query rules through a
            // manager that was not used to write them.
            return new ContentTypeManager(list.ParentWeb, list.ID, Sites.EmployeeType);
        }

        static SPField Field(SPList list, string internalName)
        {
            return list.Fields.GetFieldByInternalName(internalName);
        }

        static SPUser User(SPList list, string login)
        {
            Sites.SignIn(login);
            return list.ParentWeb.SiteUsers[login];
        }

        /// <summary>
        /// Adds a view holding exactly the given fields, as an HTML view or a grid, so
        /// ViewDisallowed can be tested against the columns it shows.
        /// </summary>
        static SPView View(SPList list, SPViewCollection.SPViewType type, params string[] fields)
        {
            StringCollection viewFields = new StringCollection();
            viewFields.AddRange(fields);
            return list.Views.Add("View", viewFields, string.Empty, 100, true, false, type, false);
        }

        [Fact]
        public void DisplayAndEdit_AllowListManagersAndTheNamedUsersAndGroupsOnly()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            ContentTypeManager manager = Protected(list);
            list.Fields.Add("Notes", SPFieldType.Note, false);

            SPUser member = User(list, Sites.Member);
            // Sites.Member is named as the editor of Salary but not as a displayer, so the member
            // may edit Salary yet is refused its display.
            Assert.True(manager.Edit(Field(list, "Salary"), member));
            Assert.False(manager.Display(Field(list, "Salary"), member));
            Assert.False(manager.Edit(Field(list, "Department"), member));
            // Notes carries no rule and is not linked to Employee, yet the member is refused it,
            // while Sites.Admin, who holds full control on the list, gets both Department and
            // Notes.
            Assert.False(manager.Display(Field(list, "Notes"), member));

            SPUser visitor = User(list, Sites.Visitor);
            Assert.True(manager.Display(Field(list, "Salary"), visitor));
            Assert.False(manager.Edit(Field(list, "Salary"), visitor));

            SPUser admin = User(list, Sites.Admin);
            Assert.True(manager.Display(Field(list, "Department"), admin));
            Assert.True(manager.Edit(Field(list, "Notes"), admin));
        }

        [Fact]
        public void ViewDisallowed_BlocksAViewWithAColumnTheUserMayNeitherDisplayNorEdit()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            ContentTypeManager manager = Protected(list);
            // The Employee-bound manager loads the stored rules before the view checks.
            manager.LoadConfiguration();
            SPView salaries = View(list, SPViewCollection.SPViewType.Html, "LinkTitle", "Salary", "Created");
            SPView departments = View(list, SPViewCollection.SPViewType.Html, "LinkTitle", "Department");
            SPView salarySheet = View(list, SPViewCollection.SPViewType.Grid, "Title", "Salary");

            SPUser visitor = User(list, Sites.Visitor);
            Assert.False(manager.ViewDisallowed(salaries, visitor, false));
            // The visitor may display Salary but not edit it, so the HTML view passes with the
            // flag false and is refused with it true.
            Assert.True(manager.ViewDisallowed(salaries, visitor, true));
            // The grid view is refused to the visitor even with the flag false.
            Assert.True(manager.ViewDisallowed(salarySheet, visitor, false));

            SPUser member = User(list, Sites.Member);
            Assert.False(manager.ViewDisallowed(salarySheet, member, false));
            // The member may neither display nor edit Department, so any view with that column is
            // refused; the grid with Salary passes because the member may edit Salary.
            Assert.True(manager.ViewDisallowed(departments, member, false));
            manager.UpdateAvailablity("0x01", true);
            // Making the Item content type available as well leaves the member's grid allowed.
            Assert.False(manager.ViewDisallowed(salarySheet, member, false));

            Assert.False(manager.ViewDisallowed(departments, User(list, Sites.Admin), true));
        }

        [Fact]
        public void GetDeniedFields_NamesTheGroupedColumnsWithThePrefixOnce()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            SPContentType employee = list.ContentTypes[new SPContentTypeId(Sites.EmployeeType)];
            // FileRef is added to the list and linked to Employee, so a rule on it counts for that
            // content type.
            employee.FieldLinks.Add(new SPFieldLink(Field(list, list.Fields.Add("FileRef", SPFieldType.Text, false))));
            ContentTypeManager manager = Protected(list);
            manager.Update(new List<ColumnPermission>
            {
                new ColumnPermission("Title", Field(list, "Title").Id, Sites.Admin, string.Empty, string.Empty, false, -1),
                new ColumnPermission("FileRef", Field(list, "FileRef").Id, Sites.Admin, string.Empty, string.Empty, false, -1),
                new ColumnPermission("Created", Field(list, "Created").Id, string.Empty, Sites.Admin, string.Empty, true, -1)
            }, Sites.EmployeeType);

            SPUser visitor = User(list, Sites.Visitor);
            // For the visitor in display mode, each denied column comes back under the prefix with
            // its related internal names: Created brings Modified, Author, Editor,
            // _UIVersionString and the Created By, Modified By and Created Date names, FileRef
            // brings LinkFilename and LinkFilenameNoMenu, and Title brings LinkTitleNoMenu and
            // LinkTitle, each listed once.
            List<string> denied = manager.GetDeniedFields(visitor, SCPPermissionMode.Display, "ows_");

            Assert.Equal(new string[] { "ows_Created", "ows_Modified", "ows_Author", "ows_Editor", "ows__UIVersionString", "ows_Created_x0020_By", "ows_Modified_x0020_By", "ows_Created_x0020_Date",
                "ows_FileRef", "ows_LinkFilename", "ows_LinkFilenameNoMenu", "ows_Title", "ows_LinkTitleNoMenu", "ows_LinkTitle", "ows_Department" }, denied);
            // A second call gives the same list, so repeated calls neither duplicate names nor add
            // the prefix twice.
            Assert.Equal(denied, manager.GetDeniedFields(visitor, SCPPermissionMode.Display, "ows_"));
            // Salary is denied to the visitor in edit mode, though not in display mode.
            Assert.Contains("ows_Salary", manager.GetDeniedFields(visitor, SCPPermissionMode.Edit, "ows_"));

            Assert.DoesNotContain("ows_Salary", manager.GetDeniedFields(User(list, Sites.Member), SCPPermissionMode.Display, "ows_"));
            // Sites.Admin gets null rather than an empty list when nothing is denied.
            Assert.Null(manager.GetDeniedFields(User(list, Sites.Admin), SCPPermissionMode.Display, "ows_"));

            // After the list's first content type is removed, a new manager bound to Employee
            // still gives the same denied names.
            list.ContentTypes.RemoveAt(0);
            // The visitor is signed in again so that the current request matches the user being
            // asked about.
            visitor = User(list, Sites.Visitor);
            Assert.Equal(denied, new ContentTypeManager(list.ParentWeb, list.ID, Sites.EmployeeType).GetDeniedFields(visitor, SCPPermissionMode.Display, "ows_"));
        }

        /// <summary>
        /// An Employee item under a WorkBox workflow whose state file holds the list field rules,
        /// in the request's context.
        /// </summary>
        static SPListItem WorkBoxItem(SPList list, string listFields)
        {
            // The item is saved as an Employee before a workflow is started on it, because the
            // workflow instance id names the state file.
            SPListItem item = list.Items.Add();
            item["ContentTypeId"] = Sites.EmployeeType;
            item.Update();
            Guid instanceId = item.Workflows.Add(Guid.NewGuid()).InstanceId;
            if (listFields != null)
            {
                // The state file holds the text WorkBox: followed by the XML of the rules, encoded
                // with WBHtmlEncode; with null rules no file is written.
                string state = "WorkBox:" + WBFieldPermissions.WBHtmlEncode("<State><ListFields>" + listFields + "</ListFields></State>");
                list.ParentWeb.Folders.Add("WorkBoxWorkflows").Files.Add(instanceId.ToString(), Encoding.UTF8.GetBytes(state));
            }
            return item;
        }

        static WBFieldPermissions WorkBoxAs(SPListItem item, string login)
        {
            Sites.SignIn(login);
            // The SharePoint context is built for this item only after the sign-in, because SignIn
            // replaces the current request that the context is built on.
            SPContext.GetContext(HttpContext.Current, item.ID, item.ParentList.ID, item.ParentList.ParentWeb);
            return new WBFieldPermissions(item);
        }

        [Fact]
        public void WBFieldPermissions_AllowAndDisallowFieldsOnTheDisplayAndEditForms()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            // Each ListField gives Allow and Disallow lists, separated by semicolons, for the
            // display form and the edit form; an empty Allow leaves the field open to everyone not
            // disallowed.
            SPListItem item = WorkBoxItem(list,
                "<ListField Name=\"Salary\"><DispForm><Allow /><Disallow>contoso\\visitor</Disallow></DispForm><EditForm><Allow /><Disallow /></EditForm></ListField>" +
                "<ListField Name=\"Department\"><DispForm><Allow>Team Members</Allow><Disallow /></DispForm><EditForm><Allow /><Disallow>Team Members</Disallow></EditForm></ListField>" +
                "<ListField Name=\"Notes\"><DispForm><Allow>Team Members Leads;contoso\\visitor</Allow><Disallow /></DispForm><EditForm><Allow /><Disallow>contoso\\visitors</Disallow></EditForm></ListField>");

            WBFieldPermissions visitor = WorkBoxAs(item, Sites.Visitor);
            Assert.True(visitor.IsWorkBox);
            Assert.False(visitor.IsListFieldDisplayAllowed("Salary"));
            Assert.True(visitor.IsListFieldEditAllowed("Salary"));
            // The visitor is not in the Department display Allow list, which names Team Members
            // only, but nothing disallows the visitor's edits.
            Assert.False(visitor.IsListFieldDisplayAllowed("Department"));
            Assert.True(visitor.IsListFieldEditAllowed("Department"));
            // Title has no ListField, so it is allowed.
            Assert.True(visitor.IsListFieldDisplayAllowed("Title"));
            Assert.True(visitor.IsListFieldDisplayAllowed("Notes"));
            // The visitor is allowed to display Notes by the second entry of the Allow list, and
            // to edit it because the Disallow entry ends in visitors, which does not match the
            // visitor's login.
            Assert.True(visitor.IsListFieldEditAllowed("Notes"));

            WBFieldPermissions member = WorkBoxAs(item, Sites.Member);
            Assert.True(member.IsListFieldDisplayAllowed("Salary"));
            Assert.True(member.IsListFieldDisplayAllowed("Department"));
            Assert.False(member.IsListFieldEditAllowed("Department"));
            // Team Members Leads is not Team Members, so the member is refused display of Notes:
            // group names are matched whole.
            Assert.False(member.IsListFieldDisplayAllowed("Notes"));
        }

        [Fact]
        public void WBFieldPermissions_AllowEveryFieldWithoutAStateFile()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);

            WBFieldPermissions visitor = WorkBoxAs(WorkBoxItem(list, null), Sites.Visitor);

            // Without a state file the item is not treated as a WorkBox item, and every field is
            // allowed on both forms.
            Assert.False(visitor.IsWorkBox);
            Assert.True(visitor.IsListFieldDisplayAllowed("Salary"));
            Assert.True(visitor.IsListFieldEditAllowed("Salary"));
        }

        [Fact]
        public void Trial_IsExpiredWithoutAValidLicence()
        {
            // These tests set up no licence, so the trial reports that it has expired.
            Assert.True(Trial.Expired());
        }
    }
}
