/*
 * Checks how SetupRegistry reads HKLM keys and values. A missing key or value gives empty text or
 * false rather than an exception. '|' lists are either compared against one value or pair keys
 * with value names by position. View checks take the name of a RegistryView member.
 */
using Microsoft.Win32;
using Xunit;
using static Installer.InstallTools.Tests.TestSupport;

namespace Installer.InstallTools.Tests
{
    /// <summary>
    /// Reading and comparing values, and the registry view checks.
    /// </summary>
    public class ReadTests
    {
        private readonly SetupRegistry _mRegistry = new SetupRegistry();

        [Fact]
        public void ValuesAreReadAndComparedOrGiveEmptyText()
        {
            string key = NewKey();
            _mRegistry.AddToRegistry(key, "Server", @"PC1\SQLEXPRESS");
            _mRegistry.AddToRegistry(key, "Type", "EngClient");
            // The hive is given by name here, and the three bytes read back below as "0A,FF,00":
            // two upper-case hex digits per byte, joined by commas.
            _mRegistry.AddBytesToRegistryBase(key, "Bytes", new byte[] { 0x0A, 0xFF, 0 }, "HKEY_LOCAL_MACHINE");

            Assert.True(_mRegistry.CheckRegistryExistence(key));
            Assert.False(_mRegistry.CheckRegistryExistence(key + @"\Missing"));
            Assert.Equal(@"PC1\SQLEXPRESS", _mRegistry.GetRegistryValue(key, "Server"));
            Assert.Equal(string.Empty, _mRegistry.GetRegistryValue(key, "Missing"));
            Assert.Equal(string.Empty, _mRegistry.GetRegistryValue(key + @"\Missing", "Server"));
            // The hive name matches in any case. The same key under HKEY_CURRENT_USER does not
            // exist, so that read is empty.
            Assert.Equal("EngClient", _mRegistry.GetRegistryValueEx("hkey_local_machine", key, "Type"));
            Assert.Equal(string.Empty, _mRegistry.GetRegistryValueEx("HKEY_CURRENT_USER", key, "Type"));
            // Only the part after the backslash is returned, and a value with no backslash gives
            // empty text.
            Assert.Equal("SQLEXPRESS", _mRegistry.GetSQLInstancePartFromRegistry(key, "Server"));
            Assert.Equal(string.Empty, _mRegistry.GetSQLInstancePartFromRegistry(key, "Type"));
            Assert.Equal("0A,FF,00", _mRegistry.GetStringRepresentationOfByteArray(key, "Bytes"));

            // The value is matched against each '|' entry ignoring case, so "engclient" matches
            // the stored EngClient.
            Assert.True(_mRegistry.CompareRegistryValue("HKEY_LOCAL_MACHINE", key, "Type", "Standalone|engclient"));
            Assert.False(_mRegistry.CompareRegistryValue("HKEY_LOCAL_MACHINE", key, "Type", "Client|Standalone"));
            // A missing value reads as empty text, which matches the empty entry between the two
            // bars.
            Assert.True(_mRegistry.CompareRegistryValue("HKEY_LOCAL_MACHINE", key, "Missing", "A||B"));
        }

        [Fact]
        public void AValueThatIsNotBinaryGivesEmptyTextAndALogLine()
        {
            string key = NewKey();
            _mRegistry.AddToRegistry(key, "Type", "EngClient");

            string log = Logged(() => Assert.Equal(string.Empty, _mRegistry.GetStringRepresentationOfByteArray(key, "Type")));

            // The "ERROR SetupRegistry: " prefix is the form GlobalLog.Log(object, level, message)
            // writes: the level, then the source's type name and a colon.
            Assert.Contains("ERROR SetupRegistry: Could not convert key " + key + " to a byte[]", log);
        }

        [Fact]
        public void ExistenceChecksLookAtTheKeyAndTheOptionalValue()
        {
            string key = NewKey();
            _mRegistry.AddToRegistry(key, "Id", " Yes ");

            // A null value name checks only that the key exists.
            Assert.True(_mRegistry.CheckHKLMRegistyExisting(key, null));
            Assert.True(_mRegistry.CheckHKLMRegistyExisting(key, "Id"));
            Assert.False(_mRegistry.CheckHKLMRegistyExisting(key, "Missing"));
            Assert.False(_mRegistry.CheckHKLMRegistyExisting(key + @"\Missing", null));
            Assert.False(_mRegistry.CheckHKLMRegistyNOTExisting(key, null));
            Assert.False(_mRegistry.CheckHKLMRegistyNOTExisting(key, "Id"));
            Assert.True(_mRegistry.CheckHKLMRegistyNOTExisting(key, "Missing"));
            Assert.True(_mRegistry.CheckHKLMRegistyNOTExisting(key + @"\Missing", "Id"));

            // Key, value name and expected text are trimmed, and the text is compared ignoring
            // case, so "yes " matches the stored " Yes ". The last check expects "id" not to find
            // Id.
            Assert.True(_mRegistry.IsRegistryKeyValueSet(" " + key + " ", " Id ", "yes "));
            Assert.False(_mRegistry.IsRegistryKeyValueSet(key, "Id", "no"));
            Assert.False(_mRegistry.IsRegistryKeyValueSet(key, "id", "yes"));
        }

        [Fact]
        public void ViewChecksFindKeysAndValuesInANamedView()
        {
            string key = NewKey();
            string missing = key + @"\Missing";
            _mRegistry.AddToRegistry(key, "Id", "1");

            // View names must match a RegistryView member exactly. A later test shows a lower-case
            // one rejected and logged.
            Assert.True(_mRegistry.CheckRegistryKeyExistenceInView(key, "Registry64"));
            Assert.False(_mRegistry.CheckRegistryKeyExistenceInView(missing, "Registry64"));
            // True when any key in the '|' list exists in the named view.
            Assert.True(_mRegistry.CheckOneOfTheseRegistryKeysExistsInView(missing + "|" + key, "Registry32"));
            Assert.False(_mRegistry.CheckOneOfTheseRegistryKeysExistsInView(missing + "|" + missing, "Default"));

            Assert.True(_mRegistry.CheckRegistryValueExistenceInView(key, "Id", "Default"));
            Assert.True(_mRegistry.CheckRegistryValueExistenceInView(key, null, "Default"));
            Assert.False(_mRegistry.CheckRegistryValueExistenceInView(key, "Missing", "Default"));
            // Keys and value names pair by position, and the second pair, key with Id, exists.
            Assert.True(_mRegistry.CheckOneOfTheseRegistryValuesExistsInView(key + "|" + key, "Missing|Id", "Default"));
            // Neither pair exists here: key lacks Missing, and the missing key has no Id. The next
            // line fails because the lists differ in length.
            Assert.False(_mRegistry.CheckOneOfTheseRegistryValuesExistsInView(key + "|" + missing, "Missing|Id", "Default"));
            Assert.False(_mRegistry.CheckOneOfTheseRegistryValuesExistsInView(key + "|" + key, "Id", "Default"));

            Assert.True(_mRegistry.CheckRegistryValueNOTExistingInView(key, "Missing", "Default"));
            // A missing key with a null value name counts as not existing.
            Assert.True(_mRegistry.CheckRegistryValueNOTExistingInView(missing, null, "Default"));
            Assert.False(_mRegistry.CheckRegistryValueNOTExistingInView(key, "Id", "Default"));
        }

        [Fact]
        public void AnUnknownViewFindsNothingAndIsLogged()
        {
            string key = NewKey();
            _mRegistry.AddToRegistry(key, "Id", "1");

            string log = Logged(() => Assert.False(_mRegistry.CheckRegistryKeyExistenceInView(key, "registry64")));

            Assert.Contains("RegistryView 'registry64' not recognized", log);
            // An unknown view finds nothing, so the NOT-existing check is true although Id is
            // there.
            Assert.True(_mRegistry.CheckRegistryValueNOTExistingInView(key, "Id", "Registry128"));
        }
    }
}
