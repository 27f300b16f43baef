/*
 * Checks how SetupRegistry finds installed products and supported versions. Keys and GUIDs come as
 * ';'-separated lists paired by position. A product counts only when its key and its Uninstall
 * entry, named by the braced GUID, both exist. Version and service pack lists use '|' and are also
 * paired by position.
 */
using System;
using Microsoft.Win32;
using Xunit;
using static Installer.InstallTools.Tests.TestSupport;

namespace Installer.InstallTools.Tests
{
    /// <summary>
    /// Finding an installed product, the supported version check and previous versions.
    /// </summary>
    public class ProductDetectionTests
    {
        private readonly SetupRegistry _mRegistry = new SetupRegistry();

        [Fact]
        public void TheFirstProductWithItsKeyAndItsUninstallEntryIsFound()
        {
            string keyOnly = NewKey();
            string installed = NewKey();
            string uninstalledGuid = Guid.NewGuid().ToString();
            string installedGuid = Guid.NewGuid().ToString();
            // keyOnly has no Uninstall entry, so the first pair fails and the second pair is the
            // one found.
            Registry.LocalMachine.CreateSubKey(keyOnly);
            Registry.LocalMachine.CreateSubKey(installed);
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + installedGuid + "}");
            string keys = keyOnly + ";" + installed;
            string guids = uninstalledGuid + ";" + installedGuid;

            // The flag picks what comes back: true gives the GUID, false gives the key.
            Assert.Equal(installedGuid, _mRegistry.CheckForExistingProduct(keys, guids, true));
            Assert.Equal(installed, _mRegistry.CheckForExistingProduct(keys, guids, false));
            // The service pack list is paired by position too, so the second pair's product gives
            // SP2.
            Assert.Equal("SP2", _mRegistry.CheckForValidProductServicePack(keys, guids, "SP1;SP2"));
            Assert.Equal(installed, _mRegistry.CheckForInvalidProduct(keys, guids));
        }

        [Fact]
        public void ListsOfDifferentLengthsFindNothing()
        {
            string installed = NewKey();
            string guid = Guid.NewGuid().ToString();
            Registry.LocalMachine.CreateSubKey(installed);
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + guid + "}");

            // Two keys against one GUID: the lengths differ, so nothing is found even though the
            // pair exists.
            Assert.Equal(string.Empty, _mRegistry.CheckForExistingProduct(installed + ";" + installed, guid, true));
            Assert.Equal(string.Empty, _mRegistry.CheckForValidProductServicePack(installed, guid, "1;2"));
            Assert.Equal(string.Empty, _mRegistry.CheckForInvalidProduct(installed, guid + ";" + guid));
        }

        [Fact]
        public void CheckForValidExistingProductNeedsTheSupportedServicePackOfThatVersion()
        {
            // 7.0 pairs with 2 and 8.0 with 0. "3" meets 2 and "1" does not, an unlisted version
            // fails, and lists of different length fail.
            Assert.True(_mRegistry.CheckForValidExistingProduct("7.0|8.0", "2|0", "7.0", "3"));
            Assert.True(_mRegistry.CheckForValidExistingProduct("7.0|8.0", "2|0", "8.0", "0"));
            Assert.False(_mRegistry.CheckForValidExistingProduct("7.0|8.0", "2|0", "7.0", "1"));
            Assert.False(_mRegistry.CheckForValidExistingProduct("7.0|8.0", "2|0", "9.0", "5"));
            Assert.False(_mRegistry.CheckForValidExistingProduct("7.0|8.0", "2", "8.0", "5"));
        }

        [Fact]
        public void PreviousVersionsAreFoundInListOrderAndReadFrom()
        {
            string key = NewKey();
            Registry.LocalMachine.CreateSubKey(key + @"\7.0").SetValue("InstallLocation", @"C:\Old");
            // This verbatim string ends in two backslashes, and the install location read below
            // expects them stripped, giving C:\App.
            Registry.LocalMachine.CreateSubKey(key + @"\8.0").SetValue("InstallLocation", @"C:\App\\");
            Registry.LocalMachine.CreateSubKey(key + @"\8.0\Setup").SetValue("Type", "Standalone");

            // The list is searched in its own order: 9.0 is missing, so 8.0 wins although 7.0 also
            // exists.
            Assert.Equal("8.0", _mRegistry.FindPreviousProductVersion(key, "9.0|8.0|7.0"));
            Assert.Equal(string.Empty, _mRegistry.FindPreviousProductVersion(key, "9.0|10.0"));
            Assert.True(_mRegistry.IsPreviousIonInstalled(key, "7.0"));
            Assert.False(_mRegistry.IsPreviousIonInstalled(key, "9.0"));
            // 7.0 comes first in this list, so its value is returned although 8.0 has one too.
            Assert.Equal(@"C:\Old", _mRegistry.GetPreviousProductGenericValue(key, "7.0|8.0", "InstallLocation"));
            Assert.Equal(@"C:\App", _mRegistry.GetPreviousIonInstallLocation(key, "9.0|8.0", "InstallLocation"));
            // The third argument names a subkey of the version key, and an empty one reads the
            // version key itself.
            Assert.Equal("Standalone", _mRegistry.GetGenericRegistryValue(key, "9.0|8.0", "Setup", "Type"));
            Assert.Equal(@"C:\Old", _mRegistry.GetGenericRegistryValue(key, "7.0", "", "InstallLocation"));
        }
    }
}
