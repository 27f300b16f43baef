/*
 * Tests SetupRegistry on three things. It stores the file and product versions of a file, and
 * falls back to a default text when the file is missing. It decides whether a stored report server
 * URL points at this machine. It works out the setup type, either from registry values under a
 * test key or from the static ProductInfo fields. Each registry test gets its own fresh key, and a
 * second host name is built so it can never match this machine.
 */
using System;
using System.IO;
using Xunit;
using static Installer.InstallTools.Tests.TestSupport;

namespace Installer.InstallTools.Tests
{
    /// <summary>
    /// File and product versions, report server locality and the setup type.
    /// </summary>
    public class WinUtilitiesTests
    {
        /// <summary>
        /// The "not-" prefix makes this name differ from Environment.MachineName, so any URL or
        /// server built from it is treated as remote.
        /// </summary>
        private static readonly string OtherHost = "not-" + Environment.MachineName;

        /// <summary>
        /// The test assembly's own file serves as a real versioned file. "missing.dll" exercises
        /// the fallback, which still returns 0 and writes the default text instead of failing.
        /// </summary>
        [Fact]
        public void FileAndProductVersionsAreStoredOrTheDefaultText()
        {
            string key = NewKey();
            string assembly = typeof(SetupRegistry).Assembly.Location;
            string folder = Path.GetDirectoryName(assembly);
            string file = Path.GetFileName(assembly);
            var reg = new SetupRegistry();

            Assert.Equal(0, reg.SetFileVersionReg(key, "FileVersion", folder, file, "none"));
            Assert.Equal(0, reg.SetFileVersionReg(key, "MissingVersion", folder, "missing.dll", "none"));
            Assert.Equal(0, reg.SetProductVersionReg(key, "ProductVersion", folder, file, "none"));
            Assert.Equal(0, reg.SetProductVersionReg(key, "MissingProduct", folder, "missing.dll", "none"));

            Assert.Equal(typeof(SetupRegistry).Assembly.GetName().Version.ToString(), Value(key, "FileVersion"));
            Assert.Equal("none", Value(key, "MissingVersion"));
            // The product version is expected to start with "1.0.0" and to differ from the
            // assembly file version. This shows the two setters read different version fields.
            Assert.StartsWith("1.0.0", (string)Value(key, "ProductVersion"));
            Assert.NotEqual(Value(key, "FileVersion"), Value(key, "ProductVersion"));
            Assert.Equal("none", Value(key, "MissingProduct"));
        }

        [Fact]
        public void AReportServerIsLocalWhenItsUrlNamesThisMachine()
        {
            string key = NewKey();
            // The first constructor argument is the key that IsReportServerLocal later reads. The
            // calls pass only a value name, not a key.
            var reg = new SetupRegistry(key, "", 0, "");
            reg.AddToRegistry(key, "Local", "http://" + Environment.MachineName.ToLowerInvariant() + "/ReportServer");
            reg.AddToRegistry(key, "Loopback", "http://localhost:8080/ReportServer");
            reg.AddToRegistry(key, "Remote", "http://" + OtherHost + "/ReportServer");

            // A URL naming this machine in lower case still counts as local, so the host
            // comparison ignores case. "localhost" with a port also counts as local.
            Assert.True(reg.IsReportServerLocal("Local"));
            Assert.True(reg.IsReportServerLocal("Loopback"));
            Assert.False(reg.IsReportServerLocal("Remote"));
            // A value name that was never written gives false rather than an error.
            Assert.False(reg.IsReportServerLocal("Missing"));
        }

        [Fact]
        public void CheckSetupTypeMakesAStandaloneWithARemoteDatabaseAnApplicationServer()
        {
            string key = NewKey();
            var reg = new SetupRegistry(key, NewFolder(), 0, "WebRoot");
            // Setup is given a database server on another host, so the following check reports the
            // '|'-joined application server types instead of "Standalone".
            reg.Setup("Standalone", "PC1", "share", "A", "B", "C", "D", "E", "F", "G", "NOM", OtherHost + @"\SQLEXPRESS", "vdir", "P");
            Assert.Equal("AppServer|ApplicationServer|WebApp", reg.CheckSetupType());

            // Pointing the ION_Network server at this machine's SQLEXPRESS instance is enough to
            // turn the result back into "Standalone".
            reg.AddToRegistry(key + @"\Databases\ION_Network", "Server", Environment.MachineName + @"\SQLEXPRESS");
            Assert.Equal("Standalone", reg.CheckSetupType());

            reg.DeleteRegPath(key + @"\Databases\ION_Network");
            // With ION_Network deleted, a NOMServer of "." is read as this machine. Once SetupType
            // says "EngClient", a remote NOMServer no longer changes the answer.
            reg.AddToRegistry(key + @"\Databases", "NOMServer", ".");
            Assert.Equal("Standalone", reg.CheckSetupType());
            reg.AddToRegistry(key, "SetupType", "EngClient");
            reg.AddToRegistry(key + @"\Databases", "NOMServer", OtherHost);
            Assert.Equal("EngClient", reg.CheckSetupType());
        }

        [Fact]
        public void DetectExistingSetupTypeReadsTheInstalledProductInfo()
        {
            var reg = new SetupRegistry();
            // These static fields persist after this test ends. A "Standalone" install with a
            // database on another host is reported as "AppServer", while one on this machine stays
            // "Standalone".
            ProductInfo.ProductInfo.InstalledSetupType = "Standalone";
            ProductInfo.ProductInfo.InstalledMachineName = OtherHost + @"\SQLEXPRESS";
            Assert.Equal("AppServer", reg.DetectExistingSetupType());

            ProductInfo.ProductInfo.InstalledMachineName = Environment.MachineName + @"\SQLEXPRESS";
            Assert.Equal("Standalone", reg.DetectExistingSetupType());

            ProductInfo.ProductInfo.InstalledSetupType = "EngClient";
            ProductInfo.ProductInfo.InstalledMachineName = OtherHost;
            // "EngClient" is returned unchanged even though the installed machine name is remote.
            Assert.Equal("EngClient", reg.DetectExistingSetupType());
        }
    }
}
