/*
 * Drives SetupRegistry from the command line. The product key, install directory, service pack and
 * WebReach root go to the constructor, while the setup type, primary machine and database server
 * go to Setup, and the Programs and Features name is set afterwards. It prints what Setup
 * returned, reads a few written values back, and returns Setup's result as the exit code.
 */
using System;
using Installer.InstallTools;

namespace Installer.Example
{
    /// <summary>
    /// The installer's part: configures the product's registry with SetupRegistry, sets the
    /// Programs and Features name and prints what was written.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Also forms the Uninstall key name that is read back below, so both uses must keep the
        /// same text.
        /// </summary>
        private const string ProductCode = "{00000000-0000-0000-0000-000000000001}";

        /// <summary>
        /// Runs the example with the arguments that the usage line names.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 7)
            {
                Console.WriteLine("usage: Example PRODUCT_KEY INSTALL_DIR SERVICE_PACK WEBREACH_ROOT SETUP_TYPE PRIMARY_MACHINE DATABASE_SERVER");
                return 1;
            }

            // int.Parse throws FormatException when SERVICE_PACK is not a whole number.
            var registry = new SetupRegistry(args[0], args[1], int.Parse(args[2]), args[3]);
            int result = registry.Setup(args[4], args[5], "share", "ACME", "Acme Corporation", "Acme", args[1],
                "Example User", "Example Organization", "Copyright Acme", "ION_Network", args[6], "ION", "Example Product");
            // With a service pack of 0 no display name is written, so the DisplayName line prints
            // empty.
            registry.UpdateAddRemove(ProductCode, "Example Product", "1.0");

            Console.WriteLine("Setup returned {0}", result);
            foreach (string name in new[] { "SetupType", "Location", "Root1", "Root2", "PrimaryMachine", "ServicePack" })
            {
                Console.WriteLine("{0} = {1}", name, registry.GetProductRegistryValue("", name));
            }
            Console.WriteLine(@"Databases\ION_Network\Server = {0}", registry.GetProductRegistryValue(@"Databases\ION_Network", "Server"));
            Console.WriteLine(@"WebReach\VirtualDirectory = {0}", registry.GetProductRegistryValue("WebReach", "VirtualDirectory"));
            Console.WriteLine("DisplayName = {0}", registry.GetRegistryValue(
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_" + ProductCode, "DisplayName"));
            Console.WriteLine("CheckSetupType() = {0}", registry.CheckSetupType());
            return result;
        }
    }
}
