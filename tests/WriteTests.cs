/*
 * Tests the SetupRegistry write, edit and delete methods against the live registry. Every write
 * goes under a new GUID key and is read straight back, so the stored data and its
 * RegistryValueKind can be checked. Failure paths run inside Logged, which points the setup log at
 * a fresh file, and the test then checks both the return code and the logged text. The Base
 * variants are tested under HKEY_CURRENT_USER and cleaned up afterwards.
 */
using System;
using Microsoft.Win32;
using Xunit;
using static Installer.InstallTools.Tests.TestSupport;

namespace Installer.InstallTools.Tests
{
    /// <summary>
    /// Writing values, the language, editing a ';' list and deleting.
    /// </summary>
    public class WriteTests
    {
        /// <summary>
        /// xUnit creates a new test class instance for each test, so every test gets its own
        /// SetupRegistry.
        /// </summary>
        private readonly SetupRegistry _mRegistry = new SetupRegistry();

        [Fact]
        public void ValuesLandWithTheirKinds()
        {
            string key = NewKey();

            // AddToRegistry trims the key, the name and the value: " Text " is stored as "Text"
            // with "a b". AddStringToRegistry keeps " x " as it is.
            Assert.Equal(0, _mRegistry.AddToRegistry(" " + key + " ", " Text ", " a b "));
            Assert.Equal(0, _mRegistry.AddToRegistry(key, "Number", 7));
            Assert.Equal(0, _mRegistry.AddStringToRegistry(key, "Plain", " x "));
            // AddBytesToRegistry takes the bytes as a Base64 string and stores the decoded bytes {
            // 1, 2, 255 } as Binary.
            Assert.Equal(0, _mRegistry.AddBytesToRegistry(key, "Bytes", Convert.ToBase64String(new byte[] { 1, 2, 255 })));
            Assert.Equal(0, _mRegistry.AddDWORDToRegistry(key, "Dword", 42));
            // The DWORD value arrives as text ("17") and is stored as a DWord of 17 under the root
            // named by the fourth argument.
            Assert.Equal(0, _mRegistry.AddDWORDToRegistryBase(key, "Parsed", "17", "HKEY_LOCAL_MACHINE", null));
            // A true flag is stored as the DWORD 1.
            Assert.Equal(0, _mRegistry.AddBooleanDWORDToRegistry(key, "Flag", true));

            Assert.Equal("a b", Value(key, "Text"));
            Assert.Equal(RegistryValueKind.String, Kind(key, "Text"));
            Assert.Equal(7, Value(key, "Number"));
            Assert.Equal(RegistryValueKind.DWord, Kind(key, "Number"));
            Assert.Equal(" x ", Value(key, "Plain"));
            Assert.Equal(new byte[] { 1, 2, 255 }, Value(key, "Bytes"));
            Assert.Equal(RegistryValueKind.Binary, Kind(key, "Bytes"));
            Assert.Equal(42, Value(key, "Dword"));
            Assert.Equal(17, Value(key, "Parsed"));
            Assert.Equal(RegistryValueKind.DWord, Kind(key, "Parsed"));
            Assert.Equal(1, Value(key, "Flag"));
        }

        [Fact]
        public void TheBaseMethodsWriteUnderTheNamedRoot()
        {
            string key = NewKey();
            try
            {
                _mRegistry.AddStringToRegistryBase(key, "Text", "user", "HKEY_CURRENT_USER");
                _mRegistry.AddBytesToRegistryBase(key, "Bytes", new byte[] { 9 }, "HKEY_CURRENT_USER");
                // The root name is matched regardless of case: "hkey_current_user" reaches the
                // same hive as "HKEY_CURRENT_USER".
                _mRegistry.AddDWORDToRegistryBase(key, "Dword", "5", "hkey_current_user", "false");
                _mRegistry.AddStringToRegistryBase(key, "Text", "machine", "hkey_current_user");

                using (RegistryKey user = Registry.CurrentUser.OpenSubKey(key))
                {
                    Assert.Equal("user", user.GetValue("Text"));
                    Assert.Equal(new byte[] { 9 }, user.GetValue("Bytes"));
                    Assert.Equal(5, user.GetValue("Dword"));
                }
                Assert.Equal("machine", Value(key, "Text"));
            }
            finally
            {
                // The HKEY_CURRENT_USER copy is removed with a false flag, so the test does not
                // throw if the key was never created.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void FailedWritesReturnTheirErrorAndLogTheException()
        {
            string key = NewKey();
            // Text that is not Base64 makes the call return -1 and log an ERROR line naming
            // System.FormatException.
            string log = Logged(() => Assert.Equal(-1, _mRegistry.AddBytesToRegistry(key, "Bytes", "not base64!")));
            Assert.Contains("ERROR System.FormatException", log);

            // With "no" as the last argument, a value that cannot be parsed returns -1 and logs an
            // ERROR line that includes the full key, the name and the value.
            log = Logged(() => Assert.Equal(-1, _mRegistry.AddDWORDToRegistryBase(key, "Dword", "abc", "HKEY_LOCAL_MACHINE", "no")));
            Assert.Contains(@"ERROR AddDWORDToRegistryBase Key: [HKEY_LOCAL_MACHINE\" + key + "] Name: [Dword] Value: [abc] was not added correctly.", log);
            Assert.Contains("FormatException", log);

            // With "TRUE" the same bad value only logs a WARN line and returns 0, and no value is
            // written.
            log = Logged(() => Assert.Equal(0, _mRegistry.AddDWORDToRegistryBase(key, "Dword", "abc", "HKEY_LOCAL_MACHINE", "TRUE")));
            Assert.Contains("WARN AddDWORDToRegistryBase", log);
            Assert.Null(Value(key, "Dword"));
        }

        [Fact]
        public void IfNotExistKeepsAnExistingValue()
        {
            string key = NewKey();
            Assert.Equal(0, _mRegistry.AddDWORDToRegistryIfNotExist(key, "New", 4));
            _mRegistry.AddDWORDToRegistry(key, "Zero", 0);

            // A stored 0 still counts as existing, so neither the DWORD nor the boolean IfNotExist
            // call overwrites it.
            Assert.Equal(0, _mRegistry.AddDWORDToRegistryIfNotExist(key, "Zero", 8));
            Assert.Equal(0, _mRegistry.AddBooleanDWORDToRegistryIfNotExist(key, "Zero", true));
            Assert.Equal(0, _mRegistry.AddBooleanDWORDToRegistryIfNotExist(key, "Flag", true));

            Assert.Equal(4, Value(key, "New"));
            Assert.Equal(0, Value(key, "Zero"));
            Assert.Equal(1, Value(key, "Flag"));
        }

        [Fact]
        public void AddCutureToRegistryStoresTheLanguagesLcidAndName()
        {
            string key = NewKey();
            // The culture name is stored twice: its LCID goes under a fixed "LCID" value, and its
            // display name goes under the given value name.
            Assert.Equal(0, _mRegistry.AddCutureToRegistry(key, "Language", "pt-PT"));
            Assert.Equal(1046, Value(key, "LCID"));
            Assert.Equal(new System.Globalization.CultureInfo(1046).DisplayName, Value(key, "Language"));

            Assert.Equal(0, _mRegistry.AddCutureToRegistry(key, "Language", "en-GB"));
            Assert.Equal(1033, Value(key, "LCID"));

            // An empty value name fails with -1, and the LCID written by the earlier call is left
            // as it was.
            Assert.Equal(-1, _mRegistry.AddCutureToRegistry(key, "", "de-DE"));
            Assert.Equal(1033, Value(key, "LCID"));
        }

        [Fact]
        public void AListValueIsAppendedToAndRemovedFrom()
        {
            string key = NewKey();
            // The value holds a ';'-separated list. Appending "c" gives "a;b;c", and removing "b"
            // from the middle leaves "a;c".
            _mRegistry.AddToRegistry(key, "List", "a;b");

            // Both list edits return an empty string on success and the error text on failure.
            Assert.Equal(string.Empty, _mRegistry.AppendToRegistry(key, "List", "c"));
            Assert.Equal("a;b;c", Value(key, "List"));
            Assert.Equal(string.Empty, _mRegistry.RemoveFromRegKey(key, "List", "b"));
            Assert.Equal("a;c", Value(key, "List"));
        }

        [Fact]
        public void EditingAMissingListReturnsAndLogsTheError()
        {
            // This key is never created, so both list edits fail. The exception text is returned
            // to the caller and is also logged under an ERROR line.
            string missing = NewKey();
            string result = null;
            string log = Logged(() => result = _mRegistry.AppendToRegistry(missing, "List", "c"));

            Assert.Contains("NullReferenceException", result);
            Assert.Contains("ERROR AppendToRegistry encountered a problem.", log);
            Assert.Contains("NullReferenceException", log);
            Assert.Contains("NullReferenceException", _mRegistry.RemoveFromRegKey(missing, "List", "c"));
        }

        [Fact]
        public void DeletesRemoveValuesAndTrees()
        {
            string key = NewKey();
            foreach (string name in new[] { "A", "B", "C" })
            {
                _mRegistry.AddToRegistry(key, name, name);
            }
            _mRegistry.AddToRegistry(key + @"\Sub1", "X", "x");
            _mRegistry.AddToRegistry(key + @"\Sub2\Deep", "X", "x");

            _mRegistry.DeleteFromRegistry(key, "A");
            Assert.True(_mRegistry.DeleteRegValue(key, "B"));
            Assert.True(_mRegistry.DeleteRegValueIfExists(key, "C"));
            // Deleting a value name that does not exist still returns true, with or without
            // IfExists.
            Assert.True(_mRegistry.DeleteRegValue(key, "Missing"));
            Assert.True(_mRegistry.DeleteRegValueIfExists(key, "Missing"));
            Assert.Empty(Registry.LocalMachine.OpenSubKey(key).GetValueNames());

            Assert.True(_mRegistry.DeleteRegPath(key + @"\Sub1"));
            // DeleteRegPathIfExists removes Sub2 along with its Deep child, and deleting a missing
            // path returns true from both methods.
            Assert.True(_mRegistry.DeleteRegPathIfExists(key + @"\Sub2"));
            Assert.True(_mRegistry.DeleteRegPathIfExists(key + @"\Missing"));
            Assert.True(_mRegistry.DeleteRegPath(key + @"\Missing"));
            Assert.Empty(Registry.LocalMachine.OpenSubKey(key).GetSubKeyNames());
        }

        [Fact]
        public void TheBaseDeletesWorkUnderTheNamedRoot()
        {
            string key = NewKey();
            Registry.CurrentUser.CreateSubKey(key + @"\A\Deep");
            Registry.CurrentUser.CreateSubKey(key + @"\B");
            Registry.LocalMachine.CreateSubKey(key + @"\A");

            // Deleting A under HKEY_CURRENT_USER removes its Deep child too, while the A created
            // under HKEY_LOCAL_MACHINE is left in place.
            Assert.True(_mRegistry.DeleteRegPathBase(key + @"\A", "HKEY_CURRENT_USER"));
            Assert.True(_mRegistry.DeleteRegPathIfExistsBase(key + @"\B", "HKEY_CURRENT_USER"));

            Assert.Empty(Registry.CurrentUser.OpenSubKey(key).GetSubKeyNames());
            Assert.True(KeyExists(key + @"\A"));
            // Removes the HKEY_CURRENT_USER test tree. This line is not in a finally block, so a
            // failed assertion above skips it.
            Registry.CurrentUser.DeleteSubKeyTree(key);
        }
    }
}
