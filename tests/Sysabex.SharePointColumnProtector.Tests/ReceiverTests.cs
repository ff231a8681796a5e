/*
 * Checks that the feature receiver rewrites the lists web service directive in a temporary setup
 * folder, found through SP_SETUP_PATH, so that it names the product's Lists class, and keeps the
 * standard directive in a backup. It also checks that uninstalling puts the standard directive
 * back and removes the backup.
 */
using System;
using System.IO;
using Sysabex.SharePointColumnProtector.Features;
using Xunit;

namespace Sysabex.SharePointColumnProtector.Tests
{
    public class ReceiverTests
    {
        const string StandardDirective = "<%@ WebService Language=\"c#\" Class=\"Microsoft.SharePoint.SoapServer.Lists,stssoap\" %>";

        [Fact]
        public void InstallingAndUninstalling_PointTheListsServiceAtTheProductAndBack()
        {
            // Each run gets its own folder, named with a fresh GUID, so runs never share files;
            // the finally block deletes the whole tree.
            string setup = Path.Combine(Path.GetTempPath(), "scp-setup-" + Guid.NewGuid().ToString("N"));
            string services = Path.Combine(setup, "_vti_bin");
            Directory.CreateDirectory(services);
            File.WriteAllText(Path.Combine(services, "Lists.asmx"), StandardDirective);
            // The receiver finds the setup folder through this variable, so it is set before the
            // receiver runs and cleared in finally so later tests see no setup path.
            Environment.SetEnvironmentVariable("SP_SETUP_PATH", setup);
            try
            {
                SCPReceiver receiver = new SCPReceiver();
                receiver.FeatureInstalled(null);
                // A second install must leave the backup holding the standard directive, not the
                // already rewritten one, as the assert on the backup below checks.
                receiver.FeatureInstalled(null);

                Assert.Contains("Class=\"Sysabex.SharePointColumnProtector.Business.Lists, Sysabex.SharePointColumnProtector,", File.ReadAllText(Path.Combine(services, "Lists.asmx")));
                Assert.Equal(StandardDirective, File.ReadAllText(Path.Combine(services, "Lists.asmx.backup")));

                receiver.FeatureUninstalling(null);

                Assert.Equal(StandardDirective, File.ReadAllText(Path.Combine(services, "Lists.asmx")));
                Assert.False(File.Exists(Path.Combine(services, "Lists.asmx.backup")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SP_SETUP_PATH", null);
                Directory.Delete(setup, true);
            }
        }
    }
}
