/*
 * These tests drive the product's pages over HTTP in the shared site, as the admin and as a
 * visitor. They follow the list menu link to the admin page, check access and buttons, and switch
 * content types or reset them through postbacks. StoredConfiguration reads the list's
 * ContentTypeCollection.xml back so that each change can be checked in the stored file as well as
 * in the page. Tests that switch Employee on turn it off again, or reset it, so the other tests
 * start from protection off.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Sysabex.SharePointColumnProtector.Tests
{
    /// <summary>
    /// The list menu item, the admin page and the column page, in the started site.
    /// </summary>
    [Collection("Site")]
    public class PageTests
    {
        /// <summary>
        /// This is the default account set, the same string ConfigurationTests expects after a load
        /// or a reset.
        /// </summary>
        const string AllMembers = "contoso\\admin,Team Members,Team Visitors";
        readonly SiteFixture site;

        public PageTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// The file is fetched as the admin straight from the list's folder.
        /// </summary>
        string StoredConfiguration()
        {
            return site.Get(Sites.Admin, "/Lists/Employees/ContentTypeCollection.xml");
        }

        static bool Available(string configuration, string contentTypeId)
        {
            // The pattern matches only when Available="true" directly follows the Id attribute, so
            // the attribute order in the file matters.
            return Regex.IsMatch(configuration, "<ContentType Id=\"" + contentTypeId + "\" Available=\"true\"");
        }

        string ColumnPage
        {
            // This is the Employee type's column page, with Source "/" escaped as %2F.
            get { return "/_layouts/Sysabex.SharePointColumnProtector/ContentType.aspx?List=" + site.EmployeesId + "&ctId=0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B&Source=%2F"; }
        }

        [Fact]
        public void MenuItem_OpensTheAdminPageForListManagersOnly()
        {
            string view = "/view.aspx?List=" + site.EmployeesId;

            // The link text is captured raw and decoded below, because the page encodes "&" in the
            // href.
            Match link = Regex.Match(site.Get(Sites.Admin, view), "<a href=\"(/_layouts/Sysabex.SharePointColumnProtector/admin.aspx[^\"]*)\"[^>]*><img src=\"_layouts/Sysabex.SharePointColumnProtector/img/scpmenuaction.gif\"");

            // The list id appears upper-cased in braces, and Source holds the full view URL
            // escaped with Uri.EscapeDataString.
            Assert.Equal("/_layouts/Sysabex.SharePointColumnProtector/admin.aspx?List={" + site.EmployeesId.ToUpper() + "}&Source=" + Uri.EscapeDataString(site.Url + view),
                HttpUtility.HtmlDecode(link.Groups[1].Value));
            Assert.DoesNotContain("admin.aspx", site.Get(Sites.Visitor, view));
        }

        [Fact]
        public void AdminPage_ListsTheContentTypesForListManagersOnly()
        {
            string page = site.Get(Sites.Admin, site.AdminPage);

            Assert.Matches("<a href=\"/_layouts/Sysabex.SharePointColumnProtector/ContentType.aspx\\?List=" + site.EmployeesId + "&amp;ctId=0x01&amp;Source=[^\"]*\">Item</a></td><td>(On|Off)</td>", page);
            Assert.Contains("ctId=0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B", page);
            Assert.Contains("<ContentType Id=\"0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B\"", StoredConfiguration());
            // The page begins with a licence alert script, and both switch-all links are then
            // unusable: one is disabled and the other has no href.
            Assert.StartsWith("<script type=\"text/javascript\" > alert('This product has no valid licence", page);
            Assert.Matches("<a id=\"lbnTurnOnAll\"[^>]*class=\"aspNetDisabled\">", page);
            Assert.DoesNotMatch("<a id=\"lbnTurnOffAll\"[^>]*href", page);

            // A visitor gets a redirect to AccessDenied.aspx instead of the page.
            HttpResponseMessage visitor = site.Send(Sites.Visitor, HttpMethod.Get, site.AdminPage, null);
            Assert.Equal(HttpStatusCode.Redirect, visitor.StatusCode);
            Assert.Equal("/_layouts/AccessDenied.aspx", visitor.Headers.Location.OriginalString);
        }

        [Fact]
        public void SwitchingAContentType_ChangesItsStatusAndTheStoredFile()
        {
            try
            {
                // SwitchContentType returns the admin page after the switch, so the status cell
                // can be checked in the same response.
                Assert.Contains(">Employee</a></td><td>On</td><td><a", site.SwitchContentType("Employee", true));
                Assert.True(Available(StoredConfiguration(), "0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B"));
                Assert.False(Available(StoredConfiguration(), "0x01"));
            }
            finally
            {
                // The switch back sits in finally, so Employee ends off even when the checks above
                // fail. The final assertion then confirms that the file was saved as off.
                Assert.Contains(">Employee</a></td><td>Off</td>", site.SwitchContentType("Employee", false));
            }
            Assert.False(Available(StoredConfiguration(), "0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B"));
        }

        [Fact]
        public void ResetSettings_MakesTheStoredFileAnewWithProtectionOff()
        {
            site.SwitchContentType("Employee", true);
            string page = site.Get(Sites.Admin, site.AdminPage);

            // The postback sends the reset button's name and value. The test needs no finally,
            // because the reset itself turns Employee off again.
            string reset = site.PostBack(Sites.Admin, site.AdminPage, page, "BtnResetSettings", "Reset settings").Content.ReadAsStringAsync().Result;

            Assert.Contains(">Employee</a></td><td>Off</td>", reset);
            Assert.DoesNotContain("Available=\"true\"", StoredConfiguration());
        }

        [Fact]
        public void Ok_ReturnsToTheSource()
        {
            HttpResponseMessage ok = site.PostBack(Sites.Admin, site.AdminPage, site.Get(Sites.Admin, site.AdminPage), "BtnOk", "OK");

            Assert.Equal(HttpStatusCode.Redirect, ok.StatusCode);
            // OK redirects to the page's Source, which here is the site root.
            Assert.Equal(site.Url + "/", ok.Headers.Location.OriginalString);
        }

        [Fact]
        public void ColumnPage_ShowsEachColumnsAccountsWithOkDisabled()
        {
            string page = site.Get(Sites.Admin, ColumnPage);

            Assert.Contains("<title>Column Permissions: Employee</title>", page);
            // Each match holds a column name and the rest of its row. Singleline lets ".*?" span
            // the line breaks inside a row.
            MatchCollection rows = Regex.Matches(page, "<tr class=\"ms-(?:item|alternating)\">\\s*<td>([^<]*)</td>(.*?)</tr>", RegexOptions.Singleline);
            Assert.Equal(new string[] { "Title", "Department", "Salary", "Notes", "Created and Modified Information" },
                new string[] { rows[0].Groups[1].Value, rows[1].Groups[1].Value, rows[2].Groups[1].Value, rows[3].Groups[1].Value, rows[4].Groups[1].Value });
            Assert.Matches("(?s)^\\s*<td>\\s*<span[^>]*perAllowEdit[^>]*>.*upLevelDiv[^>]*>" + Regex.Escape(AllMembers) + "<", rows[0].Groups[2].Value);
            // The created-and-modified row has an empty edit cell first, then a display editor
            // filled with the default accounts.
            Assert.Matches("(?s)^\\s*<td></td>\\s*<td><span[^>]*perAllowDisp[^>]*>.*upLevelDiv[^>]*>" + Regex.Escape(AllMembers) + "<", rows[4].Groups[2].Value);
            Assert.Equal(3, Regex.Matches(page, "ColumnPermissionItemHeader_per\\w+Header_linkSetAll\"").Count);
            // Three set-all links appear in the headers, and OK starts disabled.
            Assert.Matches("<input type=\"submit\" name=\"btnOk\" value=\"OK\" disabled=\"disabled\"", page);
        }

        [Fact]
        public void PeopleEditor_CopiesTheListsPermissionsAndCarriesItsScripts()
        {
            string page = site.Get(Sites.Admin, ColumnPage);
            string editor = "repColumns$ctl00$ColumnPermissionItemHeader$perAllowEditHeader$linkCopyPermissions";

            // An image button posts its click as "name.x" and "name.y" coordinates, so both fields
            // are sent to trigger the copy.
            string copied = site.PostBack(Sites.Admin, ColumnPage, page, editor + ".x", "1", editor + ".y", "1").Content.ReadAsStringAsync().Result;

            // After the copy, the edit header's editor holds the list's accounts and the display
            // header's editor is still empty.
            Assert.Contains("id=\"repColumns_ctl00_ColumnPermissionItemHeader_perAllowEditHeader_upLevelDiv\" contentEditable=\"true\">" + AllMembers + "<", copied);
            Assert.Contains("id=\"repColumns_ctl00_ColumnPermissionItemHeader_perAllowDispHeader_upLevelDiv\" contentEditable=\"true\"><", copied);
            Assert.Contains("onclick=\"SetAll(&#39;repColumns_ctl00_ColumnPermissionItemHeader_perAllowEditHeader_upLevelDiv&#39;, &#39;hidEditorClientIDItems&#39;)\"", page);
            Assert.Contains("onclick=\"AddAuthenticatedUsers(&#39;repColumns_ctl00_ColumnPermissionItemHeader_perDisAllowHeader_upLevelDiv&#39;, &#39;NT AUTHORITY\\\\Authenticated Users&#39;);\"", page);
            // The hidden field holds the row editors' client ids, each followed by ";#", starting
            // with the edit editor of row ctl01.
            string editors = HttpUtility.HtmlDecode(Regex.Match(page, "id=\"hidEditorClientIDItems\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);
            Assert.Matches("^;#repColumns_ctl01_ColumnPermissionItem\\w*_perAllowEdit\\w*_upLevelDiv\\w*;#", editors);
            Assert.Contains("function SetAll(sourceClientID, destinationClientIDList){", page);
            Assert.Contains("function AddAuthenticatedUsers(controlId, value){", page);
        }
    }
}
