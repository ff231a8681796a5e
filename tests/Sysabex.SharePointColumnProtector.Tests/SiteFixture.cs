/*
 * Starts the site once for the Site test collection by running stubs/start on a free loopback
 * port, waits until it prints its Serving line, reads the Employees and Shared Documents list IDs
 * from the home page and activates the product's feature. Tests then drive the site over HTTP as a
 * given login through Send, Get and PostBack, which replays an ASP.NET page's hidden fields with
 * extra values; SwitchContentType and SetFeature build on these. Dispose signals the script to
 * stop, waits for it, then releases the HTTP client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Sysabex.SharePointColumnProtector.Tests
{
    /// <summary>
    /// The stand-in site started with stubs/start on a spare port, with the product's feature
    /// activated; stopped at the end.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        /// <summary>
        /// The feature is switched on and off by posting this id to ManageFeatures.aspx.
        /// </summary>
        internal const string FeatureId = "b5367bea-0e97-4743-9216-19b90240f105";
        readonly Process start;
        /// <summary>
        /// Redirects are not followed, so tests see a redirect status and its target themselves.
        /// </summary>
        readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public SiteFixture()
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped again
            // so the script can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until a folder holding stubs/start is found.
            while (!File.Exists(Path.Combine(root, "stubs/start")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            ProcessStartInfo info = new ProcessStartInfo("/bin/sh", Path.Combine(root, "stubs/start") + " " + port);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // The site process does not inherit a setup path from the test process.
            info.EnvironmentVariables.Remove("SP_SETUP_PATH");
            start = Process.Start(info);
            string line;
            // Output is read until a line starts with Serving; a null line means the script closed
            // its output first, and construction fails.
            while ((line = start.StandardOutput.ReadLine()) != null && !line.StartsWith("Serving"))
            {
            }
            if (line == null)
                throw new InvalidOperationException("stubs/start did not serve the site");
            Url = "http://127.0.0.1:" + port;
            SiteFolder = Path.Combine(Path.GetTempPath(), "scp-site-" + port, "site");
            string home = Get(Sites.Admin, "/");
            // Captures the GUID between the braces of the link whose text is Employees; with no
            // such link the value is an empty string.
            EmployeesId = Regex.Match(home, "List=\\{([^}]*)\\}\">Employees").Groups[1].Value;
            DocumentsId = Regex.Match(home, "List=\\{([^}]*)\\}\">Shared Documents").Groups[1].Value;
            SetFeature(true);
        }

        public string Url { get; private set; }
        public string SiteFolder { get; private set; }
        public string EmployeesId { get; private set; }
        public string DocumentsId { get; private set; }

        public HttpResponseMessage Send(string login, HttpMethod method, string path, HttpContent content)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, Url + path);
            // Basic authentication with the login and a fixed password of x; the login alone picks
            // the user.
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":x")));
            request.Content = content;
            // Blocks until the response arrives.
            return client.SendAsync(request).Result;
        }

        /// <summary>
        /// The page's text; fails on an answer other than 200.
        /// </summary>
        public string Get(string login, string path)
        {
            HttpResponseMessage response = Send(login, HttpMethod.Get, path, null);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Posts the page back with its hidden fields and the given name, value pairs.
        /// </summary>
        public HttpResponseMessage PostBack(string login, string path, string page, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Every hidden input's name and HTML-decoded value is copied into the form, then the
            // pairs in fields overwrite or add entries, so a field given as __EVENTTARGET replaces
            // the page's own value.
            foreach (Match input in Regex.Matches(page, "<input type=\"hidden\"[^>]*>"))
            {
                string name = Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                form[name] = HttpUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            // fields is read as name, value pairs, so an odd count throws on the last name.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            return Send(login, HttpMethod.Post, path, new FormUrlEncodedContent(form));
        }

        public string AdminPage
        {
            get { return "/_layouts/Sysabex.SharePointColumnProtector/admin.aspx?List=" + EmployeesId + "&Source=" + Uri.EscapeDataString(Url + "/"); }
        }

        /// <summary>
        /// Switches the content type on or off from its row of the admin page, as contoso\admin;
        /// answers the page that follows.
        /// </summary>
        public string SwitchContentType(string name, bool on)
        {
            string page = Get(Sites.Admin, AdminPage);
            // Matches the content type's row: its link text, the On or Off cell, then the postback
            // target inside the __doPostBack call, whose quotes appear as &#39;.
            Match row = Regex.Match(page, ">" + name + "</a></td><td>(On|Off)</td><td><a [^>]*__doPostBack\\(&#39;([^&]*)&#39;");
            // Nothing is posted when the row already shows the wanted state; if no row matches,
            // the state is empty and the post goes out with an empty target.
            if (row.Groups[1].Value == (on ? "On" : "Off"))
                return page;
            return PostBack(Sites.Admin, AdminPage, page, "__EVENTTARGET", row.Groups[2].Value).Content.ReadAsStringAsync().Result;
        }

        public void SetFeature(bool active)
        {
            // The response is not checked.
            Send(Sites.Admin, HttpMethod.Post, "/_layouts/ManageFeatures.aspx", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "FeatureId", FeatureId }, { "Action", active ? "Activate" : "Deactivate" }
            }));
        }

        public void Dispose()
        {
            // Sends SIGTERM to the script and waits for kill itself, then waits up to 30 seconds
            // for the script to exit.
            Process.Start("kill", "-TERM " + start.Id).WaitForExit();
            start.WaitForExit(30000);
            client.Dispose();
        }
    }

    /// <summary>
    /// Test classes marked with the Site collection share this one fixture instance.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
