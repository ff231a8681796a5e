/*
 * These tests run against the started site shared through the "Site" collection fixture, with the
 * product's feature active. One test switches the feature off and checks how Lists.asmx, its
 * backup file and a visitor's form change, then switches it back on. The other test posts a SOAP
 * GetListItems call to Lists.asmx and checks the rows in the answer. Because the site is shared,
 * each test must leave the feature active when it ends.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Sysabex.SharePointColumnProtector.Tests
{
    /// <summary>
    /// The feature and the lists web service, in the started site.
    /// </summary>
    [Collection("Site")]
    public class FeatureAndServiceTests
    {
        /// <summary>
        /// This is the text Lists.asmx must hold while the feature is off, and the content of the
        /// backup while it is on.
        /// </summary>
        const string StandardDirective = "<%@ WebService Language=\"c#\" Class=\"Microsoft.SharePoint.SoapServer.Lists,stssoap\" %>";
        readonly SiteFixture site;

        public FeatureAndServiceTests(SiteFixture site)
        {
            this.site = site;
        }

        string ListsService
        {
            get { return File.ReadAllText(Path.Combine(site.SiteFolder, "_vti_bin/Lists.asmx")); }
        }

        bool BackupKept
        {
            get { return File.Exists(Path.Combine(site.SiteFolder, "_vti_bin/Lists.asmx.backup")); }
        }

        string SalaryOfBobAsVisitor()
        {
            // The visitor's display form for item 2 hides Salary while the feature is active, so
            // the presence of ">Salary<" shows whether the product's rules apply.
            return site.Get(Sites.Visitor, "/form.aspx?List=" + site.EmployeesId + "&ID=2&Mode=Display");
        }

        [Fact]
        public void Feature_PointsTheListsServiceAtTheProductAndAppliesItsRulesWhileActive()
        {
            Assert.Contains("Class=\"Sysabex.SharePointColumnProtector.Business.Lists, Sysabex.SharePointColumnProtector,", ListsService);
            Assert.Equal(StandardDirective, File.ReadAllText(Path.Combine(site.SiteFolder, "_vti_bin/Lists.asmx.backup")));
            Assert.DoesNotContain(">Salary<", SalaryOfBobAsVisitor());
            try
            {
                // Deactivation writes the standard directive back into Lists.asmx and deletes the
                // backup.
                site.SetFeature(false);

                Assert.Equal(StandardDirective, ListsService);
                Assert.False(BackupKept);
                Assert.Contains(">Salary<", SalaryOfBobAsVisitor());
            }
            finally
            {
                // Reactivation runs in finally, so the other tests in the shared site still find
                // the feature on even when an assertion above fails.
                site.SetFeature(true);
            }
            Assert.Contains("Sysabex.SharePointColumnProtector.Business.Lists", ListsService);
            Assert.True(BackupKept);
            Assert.DoesNotContain(">Salary<", SalaryOfBobAsVisitor());
        }

        [Fact]
        public void ListsService_AnswersTheListsRowsThroughTheProduct()
        {
            // Every optional GetListItems parameter is sent empty, so the answer should cover all
            // items of Employees.
            string call = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<GetListItems xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><listName>Employees</listName><viewName /><query /><viewFields /><rowLimit /><queryOptions /><webID /></GetListItems>" +
                "</soap:Body></soap:Envelope>";
            StringContent content = new StringContent(call, Encoding.UTF8, "text/xml");
            content.Headers.Add("SOAPAction", "\"http://schemas.microsoft.com/sharepoint/soap/GetListItems\"");

            string answer = site.Send(Sites.Visitor, HttpMethod.Post, "/_vti_bin/Lists.asmx", content).Content.ReadAsStringAsync().Result;

            Assert.Contains("Sysabex.SharePointColumnProtector.Business.Lists", ListsService);
            Assert.Contains("<rs:data ItemCount=\"3\">", answer);
            Assert.Equal(3, Regex.Matches(answer, "<z:row ").Count);
            // The attribute order is checked exactly, and Salary's value is present in the
            // service's answer to the visitor.
            Assert.Contains("ows_LinkTitle=\"Bob Jones\" ows_Department=\"Engineering\" ows_Salary=\"61000\" ows_Notes=\"Under review\"", answer);
        }
    }
}
