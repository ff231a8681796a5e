/*
 * Each test builds a fresh list with Sites.NewList, loads a ContentTypeManager over it, and
 * changes either the list or the stored settings. Most tests then call ReadBack, which calls
 * Sites.ForgetCachedConfiguration before it loads a new manager. Their assertions therefore check
 * what a second manager reads, not the state of the manager that made the change. Content type ids
 * and field names are compared as ordered arrays, so the order of ContentTypes and of their Fields
 * is part of what is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Sysabex.SharePointColumnProtector.Business;
using Xunit;

namespace Sysabex.SharePointColumnProtector.Tests
{
    /// <summary>
    /// The stored configuration that the admin page and the column page rest on.
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// The manager is built from the list's parent web and list ID, and LoadConfiguration is
        /// called before it is returned. The first test shows that this call writes
        /// ContentTypeCollection.xml when the file is absent.
        /// </summary>
        static ContentTypeManager Loaded(SPList list)
        {
            ContentTypeManager manager = new ContentTypeManager(list.ParentWeb, list.ID);
            manager.LoadConfiguration();
            return manager;
        }

        /// <summary>
        /// Loading again without the forget step could let the assertions see settings that were
        /// never written.
        /// </summary>
        static ContentTypeManager ReadBack(SPList list)
        {
            Sites.ForgetCachedConfiguration(list);
            return Loaded(list);
        }

        /// <summary>
        /// Ids keep the order of ContentTypes, because the tests expect, for example, "0x01" before
        /// the Employee id.
        /// </summary>
        static string[] Ids(ContentTypeManager manager)
        {
            return manager.ContentTypes.Select(delegate(ContentType c) { return c.Id; }).ToArray();
        }

        /// <summary>
        /// Single throws when no content type, or more than one, has contentTypeId, so the test
        /// fails there rather than comparing an empty array.
        /// </summary>
        static string[] FieldNames(ContentTypeManager manager, string contentTypeId)
        {
            return manager.ContentTypes.Single(delegate(ContentType c) { return c.Id == contentTypeId; })
                .Fields.Select(delegate(Field f) { return f.InternalName; }).ToArray();
        }

        [Fact]
        public void LoadConfiguration_CreatesTheFileFromTheListAndASecondManagerReadsItBack()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            // Salary is hidden before the first load, and the expected field names for Employee
            // lack it, so a hidden field is left out of the file that gets created.
            list.Fields.GetFieldByInternalName("Salary").Hidden = true;
            Assert.False(list.ParentWeb.GetFile(list.RootFolder.Url + "/ContentTypeCollection.xml").Exists);

            Loaded(list);

            Assert.True(list.ParentWeb.GetFile(list.RootFolder.Url + "/ContentTypeCollection.xml").Exists);
            ContentTypeManager second = ReadBack(list);
            Assert.Equal(new string[] { "0x01", Sites.EmployeeType }, Ids(second));
            Assert.Equal(new string[] { "Title", "Department", "Created" }, FieldNames(second, Sites.EmployeeType));
            Assert.Equal("Employee", second.ContentTypes[1].Name);
        }

        [Fact]
        public void LoadConfiguration_KeepsListsOfOneTitleOnTwoSitesApart()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            Loaded(list);
            SPWeb otherWeb = SPSite.Add().RootWeb;
            SPList other = otherWeb.Lists[otherWeb.Lists.Add(list.Title, string.Empty, SPListTemplateType.GenericList)];
            Sites.AddContentType(other, "0x01", "Item", "Title");

            Assert.Equal(new string[] { "0x01" }, Ids(Loaded(other)));
        }

        [Fact]
        public void LoadConfiguration_KeepsALibrarysFileInItsFormsFolder()
        {
            SPList library = Sites.NewList(SPListTemplateType.DocumentLibrary);

            Loaded(library);

            // A document library keeps its file under Forms, and nothing is written at the root
            // folder.
            Assert.True(library.ParentWeb.GetFile(library.RootFolder.Url + "/Forms/ContentTypeCollection.xml").Exists);
            Assert.False(library.ParentWeb.GetFile(library.RootFolder.Url + "/ContentTypeCollection.xml").Exists);
        }

        [Fact]
        public void Synchronize_DropsWhatTheListLostAndAddsWhatItGained()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            Loaded(list);
            SPContentType employee = list.ContentTypes[new SPContentTypeId(Sites.EmployeeType)];
            SPField salary = list.Fields.GetFieldByInternalName("Salary");
            // The Salary link, the Salary field and the first content type (0x01) are all removed
            // before Synchronize. The stored file must then hold only Employee, and its fields
            // must no longer include Salary.
            employee.FieldLinks.RemoveAll(delegate(SPFieldLink link) { return link.Id == salary.Id; });
            list.Fields.Remove(salary);
            list.ContentTypes.RemoveAt(0);

            Loaded(list).Synchronize();

            ContentTypeManager synchronized = ReadBack(list);
            Assert.Equal(new string[] { Sites.EmployeeType }, Ids(synchronized));
            Assert.Equal(new string[] { "Title", "Department", "Created" }, FieldNames(synchronized, Sites.EmployeeType));

            // The second round adds a Notes field to Employee and a new "0x0100BB" type.
            // Synchronize appends both: Notes follows Created, and the new type follows Employee.
            employee.FieldLinks.Add(new SPFieldLink(list.Fields.GetFieldByInternalName(list.Fields.Add("Notes", SPFieldType.Note, false))));
            Sites.AddContentType(list, "0x0100BB", "Manager", "Title");

            Loaded(list).Synchronize();

            synchronized = ReadBack(list);
            Assert.Equal(new string[] { Sites.EmployeeType, "0x0100BB" }, Ids(synchronized));
            Assert.Equal(new string[] { "Title", "Department", "Created", "Notes" }, FieldNames(synchronized, Sites.EmployeeType));
        }

        [Fact]
        public void UpdateAvailablity_SwitchesOneContentTypeOrAllAndSavesThem()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);

            // Switching a single id on leaves the other type off, and the stored AvailableDesc of
            // the switched type reads "On".
            Loaded(list).UpdateAvailablity(Sites.EmployeeType, true);

            ContentTypeManager stored = ReadBack(list);
            Assert.False(stored.ContentTypes[0].Available);
            Assert.True(stored.ContentTypes[1].Available);
            Assert.Equal("On", stored.ContentTypes[1].AvailableDesc);

            // stored comes from ReadBack, so switching all on and off here also proves that a
            // reloaded manager can save.
            stored.UpdateAvailablity(true);
            Assert.True(ReadBack(list).ContentTypes.All(delegate(ContentType c) { return c.Available; }));
            ReadBack(list).UpdateAvailablity(false);
            Assert.False(ReadBack(list).ContentTypes.Any(delegate(ContentType c) { return c.Available; }));
        }

        [Fact]
        public void SetEnabled_KeepsTheWebsFlagOnWhileAnyContentTypeIsOn()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            ContentTypeManager manager = Loaded(list);
            // A new list starts with Enabled false.
            Assert.False(manager.Enabled);

            manager.UpdateAvailablity(Sites.EmployeeType, true);
            manager.SetEnabled(true);
            // A manager built without LoadConfiguration already reports the flag, so Enabled is
            // read from the web rather than from the list's file.
            Assert.True(new ContentTypeManager(list.ParentWeb, list.ID).Enabled);

            manager.SetEnabled(false);
            // SetEnabled(false) has no effect while Employee is on. The flag clears only after
            // every content type has been switched off.
            Assert.True(new ContentTypeManager(list.ParentWeb, list.ID).Enabled);

            manager.UpdateAvailablity(Sites.EmployeeType, false);
            manager.SetEnabled(false);
            Assert.False(new ContentTypeManager(list.ParentWeb, list.ID).Enabled);
        }

        [Fact]
        public void ResetSettings_MakesTheFileAnewFromTheListAsItIsNow()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            ContentTypeManager manager = Loaded(list);
            manager.UpdateAvailablity(true);
            Guid title = list.Fields.GetFieldByInternalName("Title").Id;
            // Here the edit accounts of Title are narrowed to Sites.Admin and all types are
            // switched on. This gives ResetSettings something to undo.
            manager.Update(new List<ColumnPermission> { new ColumnPermission("Title", title, Sites.Admin, string.Empty, string.Empty, false, -1) }, Sites.EmployeeType);
            Sites.AddContentType(list, "0x0100BB", "Manager", "Title");

            manager.ResetSettings();

            ContentTypeManager reset = ReadBack(list);
            Assert.Equal(new string[] { "0x01", Sites.EmployeeType, "0x0100BB" }, Ids(reset));
            Assert.False(reset.ContentTypes.Any(delegate(ContentType c) { return c.Available; }));
            // After the reset, the file again follows the list, including the later Manager type.
            // Every type is off, and Title's edit accounts are back to the all-members default.
            Assert.Equal("contoso\\admin,Team Members,Team Visitors", reset.Get(Sites.EmployeeType)[0].EditCommaSeparatedAccounts);
        }

        [Fact]
        public void Get_ListsTheRowsInFieldOrderWithReadOnlyOnesLast()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            // Created By gets the internal name Created_x0020_By, and Reviewed is made read-only.
            list.Fields.Add("Created By", SPFieldType.User, false);
            list.Fields.GetFieldByInternalName(list.Fields.Add("Reviewed", SPFieldType.DateTime, false)).ReadOnlyField = true;
            Sites.AddContentType(list, "0x0100CC", "Review", "Reviewed", "Title", "Created_x0020_By", "Department");

            List<ColumnPermission> rows = Loaded(list).Get("0x0100CC");

            // Title and Department come first even though the content type lists Reviewed first.
            // The read-only Reviewed follows them, Created_x0020_By gets no row of its own, and a
            // final "Created and Modified Information" row closes the list.
            Assert.Equal(new string[] { "Title", "Department", "Reviewed", "Created and Modified Information" },
                rows.Select(delegate(ColumnPermission row) { return row.ColumnName; }).ToArray());
            // The last row can't be edited by anyone, but everyone in the default set can see it.
            Assert.Equal(string.Empty, rows[3].EditCommaSeparatedAccounts);
            Assert.Equal("contoso\\admin,Team Members,Team Visitors", rows[3].DisplayCommaSeparatedAccounts);
        }

        [Fact]
        public void Update_StoresTheCommaSeparatedAccountsOfEachFieldAsMembers()
        {
            SPList list = Sites.NewList(SPListTemplateType.GenericList);
            Guid salary = list.Fields.GetFieldByInternalName("Salary").Id;

            // The constructor's third argument is stored as the edit accounts, the fourth as the
            // display accounts and the fifth as the deny accounts. The empty entry in "Team
            // Visitors,,..." is dropped when the display accounts are read back.
            Loaded(list).Update(new List<ColumnPermission> { new ColumnPermission("Salary", salary, Sites.Member, "Team Visitors,,contoso\\admin", string.Empty, false, -1) }, Sites.EmployeeType);

            List<ColumnPermission> rows = ReadBack(list).Get(Sites.EmployeeType);
            Assert.Equal(Sites.Member, rows[2].EditCommaSeparatedAccounts);
            Assert.Equal("Team Visitors,contoso\\admin", rows[2].DisplayCommaSeparatedAccounts);
            Assert.Equal(string.Empty, rows[2].DenyCommaSeparatedAccounts);
            // rows[2] is Salary, after Title and Department. Department, at rows[1], was not in
            // the update and keeps the default accounts.
            Assert.Equal("contoso\\admin,Team Members,Team Visitors", rows[1].EditCommaSeparatedAccounts);
        }
    }
}
