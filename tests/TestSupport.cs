using System;
using System.IO;
using Installer.InstallerUtil;
using Microsoft.Win32;
using Xunit;

// The registry and the stand-in's values are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Installer.InstallTools.Tests
{
    /// <summary>
    /// Fresh registry keys and folders for each test, reading back from the registry, and what a
    /// call wrote to the log.
    /// </summary>
    internal static class TestSupport
    {
        public static string NewKey()
        {
            return @"SOFTWARE\InstallToolsTests\" + Guid.NewGuid().ToString("N");
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static object Value(string key, string name)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
            {
                return regKey == null ? null : regKey.GetValue(name);
            }
        }

        public static RegistryValueKind Kind(string key, string name)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
            {
                return regKey.GetValueKind(name);
            }
        }

        public static bool KeyExists(string key)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
            {
                return regKey != null;
            }
        }

        /// <summary>
        /// Runs the action with a new, empty log file and returns what it logged.
        /// </summary>
        public static string Logged(Action action)
        {
            SetupLog.LogFilePath = Path.Combine(NewFolder(), "setup.log");
            action();
            return File.Exists(SetupLog.LogFilePath) ? File.ReadAllText(SetupLog.LogFilePath) : string.Empty;
        }
    }
}
