/*
 * Checks what SetupRegistry.Setup writes under the product key for a standalone and a client
 * setup, and the guard errors with their log text. It also checks the WebReach values, reading one
 * product value back, the Programs and Features display name, and the uninstall of the folder and
 * key.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using static Installer.InstallTools.Tests.TestSupport;

namespace Installer.InstallTools.Tests
{
    /// <summary>
    /// Setup, the WebReach keys, reading a product value, the Programs and Features name and the
    /// uninstall.
    /// </summary>
    public class SetupTests
    {
        /// <summary>
        /// The padding shows which arguments get trimmed. The seventh argument becomes InstallRoot,
        /// the twelfth each database's Server, and the thirteenth the product key's
        /// VirtualDirectory.
        /// </summary>
        private static int RunSetup(SetupRegistry reg, string setupType)
        {
            return reg.Setup(setupType, " PC1 ", "share", "  ACME  ", "  Acme Corp  ", " Acme ", @"C:\src", "User",
                "Org", "(c) Acme", "NOM", @"DB1\SQLEXPRESS", "vdir", "  The Product  ");
        }

        [Fact]
        public void SetupForAStandaloneWritesTrimmedProductValuesDatabasesAndWebReach()
        {
            string key = NewKey();
            string folder = NewFolder();
            // The install dir ends in a backslash, yet Location is expected without it, with Root1
            // and Root2 adding system and config. Only Standalone, the first '|' part of the setup
            // type, is stored as SetupType, and 0 means success.
            Assert.Equal(0, RunSetup(new SetupRegistry(key, folder + @"\", 3, "WebRoot"), "Standalone|DbServer"));

            var expected = new[]
            {
                "InstallRoot", @"C:\src", "CompanyFormal", "Acme Corp", "CompanyInformal", "Acme",
                "CompanyAcronym", "ACME", "FormalName", "The Product", "Copyright", "(c) Acme",
                "LicensedUser", "User", "LicensedOrganization", "Org", "Location", folder,
                "Root1", folder + @"\system", "Root2", folder + @"\config", "SetupType", "Standalone",
                "PrimaryMachine", "PC1", "VirtualDirectory", "vdir",
            };
            // expected holds name and value pairs, so i steps by two.
            for (int i = 0; i < expected.Length; i += 2)
            {
                Assert.Equal(expected[i + 1], Value(key, expected[i]));
            }
            // 6000 must be stored as a DWORD. ServicePack 3 comes from the constructor, and a
            // standalone gets no NetmanMachine.
            Assert.Equal(6000, Value(key, "DiagnosticsPortBase"));
            Assert.Equal(RegistryValueKind.DWord, Kind(key, "DiagnosticsPortBase"));
            Assert.Equal(3, Value(key, "ServicePack"));
            Assert.Null(Value(key, "NetmanMachine"));

            string databases = key + @"\Databases";
            Assert.Equal(0, Value(databases, "UseEncryption"));
            foreach (string database in new[] { "ION_Network", "ION_Data", "ION_SystemLog", "ApplicationModules" })
            {
                Assert.Equal(@"DB1\SQLEXPRESS", Value(databases + @"\" + database, "Server"));
                Assert.Equal(database, Value(databases + @"\" + database, "InitialCatalog"));
                // Every database gets a 60-second timeout except ION_SystemLog, which gets 15.
                Assert.Equal(database == "ION_SystemLog" ? 15 : 60, Value(databases + @"\" + database, "ConnectionTimeout"));
            }
            Assert.Equal("AMUser", Value(databases + @"\ApplicationModules", "UserId"));
            Assert.Equal("ION_Data", Value(databases + @"\ION_DataReader", "MasterDb"));
            // The WebReach subkey holds the root name from the constructor, not the "vdir"
            // argument that goes to the product key.
            Assert.Equal("WebRoot", Value(key + @"\WebReach", "VirtualDirectory"));
        }

        [Fact]
        public void SetupForAClientPointsRoot2AtThePrimarysShareAndWritesNoDatabases()
        {
            string key = NewKey();
            // The setters replace the constructor arguments here, and no service pack is given.
            var reg = new SetupRegistry();
            reg.SetProductRegKey(key);
            reg.SetInstallDir(NewFolder());
            reg.SetWebReachRootName("WebRoot");

            Assert.Equal(0, RunSetup(reg, "EngClient"));

            // For a client, Root2 is a UNC path built from the trimmed primary machine and the
            // share name, plus config.
            Assert.Equal(@"\\PC1\share\config", Value(key, "Root2"));
            Assert.Equal("PC1", Value(key, "NetmanMachine"));
            Assert.Equal("Polling", Value(key + @"\IONServices", "ScheduledReadMode"));
            // No ServicePack or product-key VirtualDirectory value is expected here, and no
            // Databases subkey.
            Assert.Null(Value(key, "ServicePack"));
            Assert.Null(Value(key, "VirtualDirectory"));
            Assert.False(KeyExists(key + @"\Databases"));
        }

        [Fact]
        public void GuardsReturnTheirErrorAndLogTheirOwnText()
        {
            // Each guard returns -1, or empty text, and logs its own sentence. A null product key
            // or a null install dir stops Setup.
            string log = Logged(() => Assert.Equal(-1, RunSetup(new SetupRegistry(null, NewFolder(), 0, null), "Standalone")));
            Assert.Contains("Setup was called before the product registry key was set.", log);

            log = Logged(() => Assert.Equal(-1, RunSetup(new SetupRegistry(NewKey(), null, 0, "WebRoot"), "Standalone")));
            Assert.Contains("Setup was called before the install directory was set.", log);

            // An empty WebReach root name counts as unset, just as null does.
            log = Logged(() => Assert.Equal(-1, new SetupRegistry(NewKey(), "", 0, "").AddWebReachRegistryKeys()));
            Assert.Contains("AddWebReachRegistryKeys was called before the WebReach root name was set.", log);

            log = Logged(() => Assert.Equal(string.Empty, new SetupRegistry().GetProductRegistryValue("", "SetupType")));
            Assert.Contains("GetProductRegistryValue was called before the product registry key was set.", log);
            // The log must hold the resolved sentences, not resource keys such as
            // LOG_SetupCalledBeforeInitProductReg.
            Assert.DoesNotContain("LOG_", log);
        }

        [Fact]
        public void AddWebReachRegistryKeysWritesTheWebReachValues()
        {
            string key = NewKey();
            // An empty install dir is enough here: the method writes under the WebReach subkey and
            // returns 0.
            Assert.Equal(0, new SetupRegistry(key, "", 0, "WebRoot").AddWebReachRegistryKeys());

            Assert.Equal(10, Value(key + @"\WebReach", "HTTPRefreshInterval"));
            Assert.Equal(3000, Value(key + @"\WebReach", "XMLRefreshInterval"));
            Assert.Equal(20, Value(key + @"\WebReach", "ExpireTimeLimit"));
            Assert.Equal(20000, Value(key + @"\WebReach", "AutoDiagramTimeout"));
            Assert.Equal("WebRoot", Value(key + @"\WebReach", "VirtualDirectory"));
            Assert.Equal("pmlitem:webreachstore:", Value(key + @"\WebReach", "SubscriptionObject"));
        }

        [Fact]
        public void GetProductRegistryValueReadsTheProductKeyOrASubkeyTrimmed()
        {
            string key = NewKey();
            Registry.LocalMachine.CreateSubKey(key).SetValue("SetupType", " Standalone ");
            Registry.LocalMachine.CreateSubKey(key + @"\Databases").SetValue("NOMServer", "DB1");
            var reg = new SetupRegistry(key, "", 0, "");

            // Both an empty and a null subkey read the product key itself, and the stored value
            // comes back trimmed.
            Assert.Equal("Standalone", reg.GetProductRegistryValue("", "SetupType"));
            Assert.Equal("Standalone", reg.GetProductRegistryValue(null, "SetupType"));
            // Subkey and value names are trimmed before the lookup.
            Assert.Equal("DB1", reg.GetProductRegistryValue(" Databases ", " NOMServer "));
            Assert.Equal(string.Empty, reg.GetProductRegistryValue("Databases", "Missing"));
        }

        [Fact]
        public void UpdateAddRemoveSetsTheDisplayNameOnlyWithAServicePack()
        {
            // "B" formats the GUID in braces, the form that follows InstallShield_ in the
            // Uninstall key name.
            string prodCode = Guid.NewGuid().ToString("B");
            string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_" + prodCode;

            // With service pack 0 nothing is written, so the Uninstall key is never created.
            new SetupRegistry(NewKey(), "", 0, "").UpdateAddRemove(prodCode, "Prod", "7.0");
            Assert.False(KeyExists(uninstall));

            string log = Logged(() => new SetupRegistry(NewKey(), "", 2, "").UpdateAddRemove(" " + prodCode, " Prod {x} ", "7.0"));

            // The name is built as the trimmed name, the version, then "Service Pack" and the
            // number. The leading space on the product code is trimmed away, and the braces in
            // "{x}" come through unchanged in both DisplayName and the INFO log line.
            Assert.Equal("Prod {x} 7.0 Service Pack 2", Value(uninstall, "DisplayName"));
            Assert.Contains("INFO Programs and Features display name: Prod {x} 7.0 Service Pack 2", log);
        }

        [Fact]
        public void UninstallRegistryRemovesTheTreesFolderAndTheProductKey()
        {
            string key = NewKey();
            string folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "config", "trees", "a"));
            var reg = new SetupRegistry(key, folder, 0, "WebRoot");
            RunSetup(reg, "Standalone");

            // Uninstall deletes config\trees with its contents but keeps config, deletes the
            // product key and returns 0.
            Assert.Equal(0, reg.UninstallRegistry());

            Assert.False(Directory.Exists(Path.Combine(folder, "config", "trees")));
            Assert.True(Directory.Exists(Path.Combine(folder, "config")));
            Assert.False(KeyExists(key));

            // Installed again, the trees folder is already gone: the key still goes.
            RunSetup(reg, "Standalone");
            Assert.Equal(0, reg.UninstallRegistry());
            Assert.False(KeyExists(key));
        }

        [Fact]
        public void UninstallRegistryRemovesTheProductKeyEvenWithoutALocation()
        {
            string key = NewKey();
            Registry.LocalMachine.CreateSubKey(key + @"\Sub");

            // Without a Location value the method logs that and still deletes the key, its Sub
            // subkey included.
            string log = Logged(() => new SetupRegistry(key, "", 0, "").UninstallRegistry());

            Assert.False(KeyExists(key));
            Assert.Contains("UninstallRegistry could not get location for product key " + key, log);
        }
    }
}
