/*
 * These tests fetch form.aspx and view.aspx pages from the shared site as different users and
 * parse the HTML of each answer. Fields reduces a form to the ordered labels of its ms-formlabel
 * cells, and each test compares those labels with the fields that each user, item and mode should
 * show. One test switches the Employee type on and restores it in finally, so the other tests in
 * the collection are not affected.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Sysabex.SharePointColumnProtector.Tests
{
    /// <summary>
    /// The item and folder forms and the list views, in the started site with the feature active.
    /// </summary>
    [Collection("Site")]
    public class FormAndViewTests
    {
        readonly SiteFixture site;

        public FormAndViewTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// The query is appended after the list id, for example "ID=2&amp;Mode=Edit".
        /// </summary>
        string Form(string login, string list, string query)
        {
            return site.Get(login, "/form.aspx?List=" + list + "&" + query);
        }

        static string[] Fields(string form)
        {
            // The pattern captures a label only when its text has no '<'. Labels come back in page
            // order, so the field order is part of every comparison.
            MatchCollection labels = Regex.Matches(form, "<td class=\"ms-formlabel\">([^<]*)</td>");
            string[] fields = new string[labels.Count];
            for (int i = 0; i < labels.Count; i++)
            {
                fields[i] = labels[i].Groups[1].Value;
            }
            return fields;
        }

        [Fact]
        public void ItemForms_ShowTheFieldsThatTheWorkBoxStateAllows()
        {
            string[] employee = new string[] { "Title", "Department", "Salary", "Notes" };
            // Item 1 shows every Employee field to the visitor, and the new form shows only Title.
            Assert.Equal(employee, Fields(Form(Sites.Visitor, site.EmployeesId, "ID=1&Mode=Display")));
            Assert.Contains("<input type=\"text\" value=\"Alice Smith\" name=\"Title\"", Form(Sites.Member, site.EmployeesId, "ID=1&Mode=Edit"));
            Assert.Equal(new string[] { "Title" }, Fields(Form(Sites.Member, site.EmployeesId, "Mode=New")));

            // On item 2 the outcome depends on the user and the mode. The visitor loses Salary
            // when displaying and the member loses Notes when editing, yet the member's display
            // form and the visitor's edit form both show all four fields.
            Assert.Equal(new string[] { "Title", "Department", "Notes" }, Fields(Form(Sites.Visitor, site.EmployeesId, "ID=2&Mode=Display")));
            Assert.Equal(employee, Fields(Form(Sites.Member, site.EmployeesId, "ID=2&Mode=Display")));
            Assert.Equal(new string[] { "Title", "Department", "Salary" }, Fields(Form(Sites.Member, site.EmployeesId, "ID=2&Mode=Edit")));
            Assert.Equal(employee, Fields(Form(Sites.Visitor, site.EmployeesId, "ID=2&Mode=Edit")));
        }

        [Fact]
        public void ItemForms_FallBackFromAContentTypeIdThatIsMalformedOrNotInTheList()
        {
            string[] employee = new string[] { "Title", "Department", "Salary" };
            // A listed type id, a malformed id and "0x0107" all give the same three fields as item
            // 2's plain edit form. A new form with "0x0107" still gives only Title.
            Assert.Equal(employee, Fields(Form(Sites.Member, site.EmployeesId, "ID=2&Mode=Edit&ContentTypeID=0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B")));
            Assert.Equal(employee, Fields(Form(Sites.Member, site.EmployeesId, "ID=2&Mode=Edit&ContentTypeID=not-an-id")));
            Assert.Equal(employee, Fields(Form(Sites.Member, site.EmployeesId, "ID=2&Mode=Edit&ContentTypeID=0x0107")));
            Assert.Equal(new string[] { "Title" }, Fields(Form(Sites.Member, site.EmployeesId, "Mode=New&ContentTypeID=0x0107")));
        }

        [Fact]
        public void FolderForm_HidesTheNameFromTheUserTheWorkBoxStateDenies()
        {
            // For folder item 2 the member sees its name, the visitor's display form loses the
            // whole div, and the visitor's edit form still gets the name input.
            Assert.Contains("<div class=\"ms-folderformfields\">Name: Contracts</div>", Form(Sites.Member, site.DocumentsId, "ID=2&Mode=Display"));
            Assert.DoesNotContain("ms-folderformfields", Form(Sites.Visitor, site.DocumentsId, "ID=2&Mode=Display"));
            Assert.Contains("<input name=\"FolderName\" value=\"Contracts\" />", Form(Sites.Visitor, site.DocumentsId, "ID=2&Mode=Edit"));
        }

        [Fact]
        public void CreatedInfo_ShowsToTheUsersTheCreatedFieldsRuleAllows()
        {
            Assert.Contains("<div class=\"ms-createdmodified\">Created at ", Form(Sites.Visitor, site.EmployeesId, "ID=1&Mode=Display"));
            try
            {
                // With Employee switched on, the created line still appears for the visitor, for
                // an edit form and for the Documents list.
                site.SwitchContentType("Employee", true);

                Assert.Contains("<div class=\"ms-createdmodified\">Created at ", Form(Sites.Visitor, site.EmployeesId, "ID=1&Mode=Display"));
                Assert.Contains("<div class=\"ms-createdmodified\">Created at ", Form(Sites.Member, site.EmployeesId, "ID=3&Mode=Edit"));
                Assert.Contains("<div class=\"ms-createdmodified\">Created at ", Form(Sites.Visitor, site.DocumentsId, "ID=1&Mode=Display"));
            }
            finally
            {
                site.SwitchContentType("Employee", false);
            }
        }

        [Fact]
        public void Views_RenderWithTheViewSelector()
        {
            string allItems = site.Get(Sites.Visitor, "/view.aspx?List=" + site.EmployeesId);
            // The link must carry both ids in braces and an encoded "&amp;", as ViewSelectorMenu
            // writes them, and the captured group keeps the braces for the next request.
            Match datasheet = Regex.Match(allItems, "<a href=\"\\?List=\\{" + site.EmployeesId + "\\}&amp;View=(\\{[^}]*\\})\">Datasheet</a>");
            Assert.True(datasheet.Success);
            Assert.Contains("<table class=\"ms-listviewtable\"><tr><th>Title</th><th>Department</th><th>Salary</th><th>Notes</th></tr><tr><td>Alice Smith</td>", allItems);

            string sheet = site.Get(Sites.Visitor, "/view.aspx?List=" + site.EmployeesId + "&View=" + datasheet.Groups[1].Value);
            Assert.Contains("<div class=\"ms-viewselector\">", sheet);
            Assert.Contains("<table class=\"ms-datasheet\"><tr><th>Title</th>", sheet);
            // Four rows are expected: one header row plus the three items of Employees.
            Assert.Equal(4, Regex.Matches(sheet, "<tr>").Count);
        }
    }
}
