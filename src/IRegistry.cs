/*
 * Declares the registry and install-setup operations that types in this assembly must provide,
 * without any implementation, and turns off warning 1591 (missing XML comment) until the file's
 * end. Most operations return an Int32 result whose meaning is left to implementers, while the
 * properties hold state for those operations.
 */
#pragma warning disable 1591

namespace Installer.InstallTools {
    using Microsoft.Win32;
    using System;

    
    internal interface IRegistry {
        
        System.Int32 AddToRegistry(string key, string name, string value);
        
        System.Int32 AddToRegistry(string key, string name, System.Int32 value);
        
        /// <summary>
        /// Has the same parameters as the integer AddToRegistry overload, so callers pick it by
        /// name, not by overload resolution.
        /// </summary>
        System.Int32 AddDWORDToRegistry(string key, string name, System.Int32 value);
        
        /// <summary>
        /// All fourteen parameters are strings, so arguments must follow the declared order; a
        /// swapped pair still compiles.
        /// </summary>
        System.Int32 Setup(
                    string setupType, 
                    string primaryMachineName, 
                    string networkShareName, 
                    string companyAcronym, 
                    string companyFormal, 
                    string companyInformal, 
                    string sourceDirectory, 
                    string registeredUser, 
                    string registeredCompany, 
                    string copyright, 
                    string nomDbName, 
                    string serverName, 
                    string appVDir, 
                    string productFormal);
        
        System.Int32 AddWebReachRegistryKeys();
        
        System.String GetProductRegistryValue(string subkey, string valueName);
        
        void UpdateAddRemove(string prodCode, string productName, string productVersion);
        
        string ProductRegKey { get; set; }
        
        System.String InstallDirectory { get; set; }
        
        System.String WebReachRootName { get; set; }
        
        int ServicePack { get; set; }
        
        int UninstallRegistry();

        /// <summary>
        /// Sits alongside the ProductRegKey setter; nothing here requires both to behave alike.
        /// </summary>
        void SetProductRegKey(System.String value);

        void SetInstallDir(System.String value);

    }
}

#pragma warning restore 1591
