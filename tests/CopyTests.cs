/*
 * Checks that SetupRegistry copies an HKLM key with its values, their kinds and its nested
 * subkeys, and that it deletes the source only when asked. FillDonor builds the same source each
 * time, and AssertCopied checks a copy of it.
 */
using Microsoft.Win32;
using Xunit;
using static Installer.InstallTools.Tests.TestSupport;

namespace Installer.InstallTools.Tests
{
    /// <summary>
    /// Copying or moving keys.
    /// </summary>
    public class CopyTests
    {
        private readonly SetupRegistry _mRegistry = new SetupRegistry();

        private static void FillDonor(string donor)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(donor);
            key.SetValue("Text", "t");
            key.SetValue("Number", 5);
            key.SetValue("Bytes", new byte[] { 1, 2 }, RegistryValueKind.Binary);
            // The two-level Sub\Deep subkey shows whether copying goes deeper than one level.
            Registry.LocalMachine.CreateSubKey(donor + @"\Sub\Deep").SetValue("Leaf", "l");
        }

        private static void AssertCopied(string copy)
        {
            Assert.Equal("t", Value(copy, "Text"));
            // Checking the kind, and not just the value, catches a DWORD that came back as text.
            Assert.Equal(RegistryValueKind.DWord, Kind(copy, "Number"));
            Assert.Equal(5, Value(copy, "Number"));
            Assert.Equal(new byte[] { 1, 2 }, Value(copy, "Bytes"));
            Assert.Equal("l", Value(copy + @"\Sub\Deep", "Leaf"));
        }

        [Fact]
        public void CopyRegistryTreeCopiesASiblingAndRemovesTheDonorOnlyWhenAsked()
        {
            string start = NewKey();
            FillDonor(start + @"\Old");

            Assert.True(_mRegistry.CopyRegistryTree(start, "Old", "Kept", "False"));
            AssertCopied(start + @"\Kept");
            Assert.True(KeyExists(start + @"\Old"));

            Assert.True(_mRegistry.CopyRegistryTree(start, "Old", "Moved", "True"));
            AssertCopied(start + @"\Moved");
            Assert.False(KeyExists(start + @"\Old"));
            // The move above already removed the donor, so this copy reports success yet creates
            // nothing.
            Assert.True(_mRegistry.CopyRegistryTree(start, "Old", "Again", "True"));
            Assert.False(KeyExists(start + @"\Again"));
        }

        [Fact]
        public void CopyRegistryKeyCopiesSubkeysOnlyWhenRecursing()
        {
            string donor = NewKey();
            string flat = NewKey();
            string deep = NewKey();
            FillDonor(donor);

            // With both flags false only the donor's own values arrive, and Sub stays behind.
            Assert.True(_mRegistry.CopyRegistryKey(donor, flat, "False", "False"));
            Assert.Equal(5, Value(flat, "Number"));
            Assert.False(KeyExists(flat + @"\Sub"));

            // The flags are read without regard to case. Set true, they copy the whole tree and
            // delete the donor.
            Assert.True(_mRegistry.CopyRegistryKey(donor, deep, "true", "TRUE"));
            AssertCopied(deep);
            Assert.False(KeyExists(donor));
        }

        [Fact]
        public void ImportOldRegistryCopiesTheOldVersionUnderVersionSix()
        {
            string product = NewKey();
            FillDonor(product + @"\5.2");

            // The 6.0 key is placed beside 5.2 under the same parent, and the 5.2 key stays.
            _mRegistry.ImportOldRegistry(product + @"\5.2");

            AssertCopied(product + @"\6.0");
            Assert.True(KeyExists(product + @"\5.2"));
        }
    }
}
