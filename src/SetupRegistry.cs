using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Installer.InstallerUtil;
using Microsoft.Win32;

namespace Installer.InstallTools
{
    /// <summary>
    /// Encapsulates the operations required for Install for setting up, overwriting,
    /// removing, or modifying registry values to which we use to define the install
    /// of our product
    /// </summary>
    public class SetupRegistry : IRegistry
    {
        /// <summary>
        /// Supplies the localized log text used by the guard checks.
        /// </summary>
        private CommonClass _mCommonClassInst = new CommonClass();

        private const  string HkeyLocalMachine  = "HKEY_LOCAL_MACHINE";
        private const  string HkeyCurrentUser   = "HKEY_CURRENT_USER";
        private const  string HkeyClassesRoot   = "HKEY_CLASSES_ROOT";
        private const  string HkeyUsers         = "HKEY_USERS";
        private const  string HkeyCurrentConfig = "HKEY_CURRENT_CONFIG";

        private string _mProductRegKey;
        private string _mInstallDirectory;
        private int _mServicePack;
        private string _mWebReachRootName;

        /// <summary>
        /// Counts the failed writes, so Setup and AddWebReachRegistryKeys can report their own.
        /// </summary>
        private int _mFailedWrites;

        /// <summary>
        /// Null arguments are stored as "", so the guards that compare with string.Empty also catch
        /// unset values.
        /// </summary>
        public SetupRegistry(string productRegKey, string installDirectory, int servicePack, string webReachRootName)
        {
            if (productRegKey == null)
            {
                productRegKey = string.Empty;
            }

            if (installDirectory == null)
            {
                installDirectory = string.Empty;
            }

            if (webReachRootName == null)
            {
                webReachRootName = string.Empty;
            }

            _mProductRegKey = productRegKey;
            _mInstallDirectory = installDirectory;
            _mServicePack = servicePack;
            _mWebReachRootName = webReachRootName;
        }

        public SetupRegistry()
        {
            _mProductRegKey = string.Empty;
            _mInstallDirectory = string.Empty;
            _mWebReachRootName = string.Empty;
            _mServicePack = 0;
        }

        #region Properties

        /// <summary>
        /// The registry location for this products key
        /// </summary>
        public string ProductRegKey
        {
            get { return _mProductRegKey; }
            set { _mProductRegKey = value; }
        }

        /// <summary>
        /// The inital install directory for the source code.  The setup of
        /// the registry will use the information to set up the initial
        /// locations of Root1 and Root 2.  Setup expects the Root dirs to
        /// be in the original locations.
        /// </summary>
        public string InstallDirectory
        {
            get { return _mInstallDirectory; }
            set { _mInstallDirectory = value; }
        }

        public int ServicePack
        {
            get { return _mServicePack; }
            set { _mServicePack = value; }
        }

        public string WebReachRootName
        {
            get { return _mWebReachRootName; }
            set { _mWebReachRootName = value; }
        }

        #endregion

        /// <summary>
        /// Sets the product key for a specific reg key
        /// </summary>
        /// <param name="value">reg key</param>
        public void SetProductRegKey(string value)
        {
            _mProductRegKey = value;
        }

        /// <summary>
        /// Sets the initial install directory that is used for setup registry to
        /// derive Root1 and Root2 information.  Also used as informational.
        /// </summary>
        /// <param name="value"></param>
        public void SetInstallDir(string value)
        {
            _mInstallDirectory = value;
        }

        public void SetServicePack(int value)
        {
            _mServicePack = value;
        }

        public void SetWebReachRootName(string value)
        {
            _mWebReachRootName = value;
        }

        /// <summary>
        /// Walks the paired lists in order and returns the first product whose own key and whose
        /// uninstall entry under HKLM both exist. The two lists are split on ';' and paired by
        /// index, so "A;B" with "G1;G2" pairs A with G1. Lists of different lengths give "" without
        /// probing anything.
        /// </summary>
        public string CheckForExistingProduct(string productRegKeys, string productGuids, bool returnGuid)
        {
            if (!string.IsNullOrEmpty(productRegKeys) && !string.IsNullOrEmpty(productGuids))
            {
                string[] regKeys = productRegKeys.Split(';');
                string[] guids = productGuids.Split(';');
                // The lists are paired by position, so a count mismatch cannot be resolved.
                if (regKeys.Length != guids.Length)
                {
                    return string.Empty;
                }

                for (int i = 0; i < regKeys.Length; i++)
                {
                    //Check for Registry of the product 'XXX'
                    //and related uninstall information must be present.
                    if (CheckRegistryExistence(regKeys[i]) &&
                        CheckRegistryExistence(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{"+guids[i]+"}"))
                    {
                        // returnGuid chooses which half of the matched pair is returned: the GUID
                        // without braces, or the registry key.
                        if (returnGuid)
                        {
                            return guids[i];
                        }
                        
                        return regKeys[i];
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Same probe as CheckForExistingProduct, but it returns the service pack paired with the
        /// first product found. All three ';' lists must have the same count, otherwise the result
        /// is "".
        /// </summary>
        public string CheckForValidProductServicePack(string productRegKeys, string productGuids, string productServicePacks)
        {
            if (!string.IsNullOrEmpty(productRegKeys) && !string.IsNullOrEmpty(productGuids) && !string.IsNullOrEmpty(productServicePacks))
            {
                string[] regKeys = productRegKeys.Split(';');
                string[] guids = productGuids.Split(';');
                string[] servicePacks = productServicePacks.Split(';');
                if (regKeys.Length != guids.Length || regKeys.Length != servicePacks.Length)
                {
                    return string.Empty;
                }
                else
                {
                    for (int i = 0; i < regKeys.Length; i++)
                    {
                        //Check for Registry of the product 'XXX'
                        //and related uninstall information must be present.
                        if (CheckRegistryExistence(regKeys[i]) && CheckRegistryExistence(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{"+guids[i]+"}"))
                        {
                            return servicePacks[i];
                         }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Version independant.  Will look for a folder.
        /// as opposed to checkregkey, which looks specifically for what is passed
        /// in and then set for uninstall.
        /// </summary>
        /// <param name="productRegKeys">version independant folders, semicolon delimited</param>
        /// <param name="productGuids">product guids, semicolon delimited</param>
        /// <returns></returns>
        public string CheckForInvalidProduct(string productRegKeys, string productGuids)
        {
            if (!string.IsNullOrEmpty(productRegKeys) && !string.IsNullOrEmpty(productGuids))
            {
                string[] regKeys = productRegKeys.Split(';');
                string[] guids = productGuids.Split(';');
                if (regKeys.Length != guids.Length)
                {
                    return string.Empty;
                }

                for (int i = 0; i < regKeys.Length; i++)
                {
                    //Check for Registry of the product 'XXX'
                    //and related uninstall information must be present.
                    if (CheckRegistryExistence(regKeys[i]) && CheckRegistryExistence(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{"+guids[i]+"}"))
                    {
                        return regKeys[i];
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Adds a registry value to the path and key specified. string type
        /// </summary>
        /// <param name="key">reg key that we are working on</param>
        /// <param name="name">name of the key to be set</param>
        /// <param name="value">value of the key to be set</param>
        /// <returns>0 if success, non 0 if failed</returns>
        public int AddToRegistry(string key, string name, string value)
        {
            key = CommonClass.RemoveWhiteSpace(key);
            name = CommonClass.RemoveWhiteSpace(name);
            value = CommonClass.RemoveWhiteSpace(value);

            try
            {
                // CreateSubKey creates the missing path. A string value is stored as REG_SZ.
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
                {
                    regKey.SetValue(name, value);
                }
            }
            catch (Exception ex)
            {
                //setup logging must be enabled
                SetupLog.Write(ex.ToString(), true);
                _mFailedWrites++;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Removes a registry value 
        /// </summary>
        public void DeleteFromRegistry(string key, string valueName)
        {
            // CreateSubKey creates the key if it is absent. A missing value is ignored because of
            // false.
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
            {
                regKey.DeleteValue(valueName, false);
            }
        }

        /// <summary>
        /// Adds a binary entry to the registry
        /// </summary>
        /// <param name="key">registry path</param>
        /// <param name="name">key name</param>
        /// <param name="valueBase64">binary value encoded using Base64</param>
        /// <returns>0 is success, nonzero is error</returns>
        public int AddBytesToRegistry(string key, string name, string valueBase64)
        {
            try
            {
                // Invalid Base64 throws here and returns -1 after logging.
                byte[] decodedValue = Convert.FromBase64String(valueBase64);

                return AddBytesToRegistryBase(key, name, decodedValue, HkeyLocalMachine);

            }
            catch (Exception ex)
            {
                //setup logging must be enabled
                SetupLog.Write(ex.ToString(), true);
                return -1;
            }
        }


        /// <summary>
        /// Adds a string entry to the registry
        /// </summary>
        /// <param name="key">registry path</param>
        /// <param name="name">key name</param>
        /// <param name="value">string value</param>
        /// <returns>0 is success, nonzero is error</returns>
        public int AddStringToRegistry(string key, string name, string value)
        {
            try
            {
                return AddStringToRegistryBase(key, name, value, HkeyLocalMachine);
            }
            catch (Exception ex)
            {
                //setup logging must be enabled
                SetupLog.Write(ex.ToString(), true);
                return -1;
            }
        }

        /// <summary>
        /// Adds a registry value to the path and key specified. string type
        /// </summary>
        /// <param name="key">reg key that we are working on</param>
        /// <param name="name">name of the key to be set</param>
        /// <param name="value">value of the key to be set</param>
        /// <returns>0 if success, non 0 if failed</returns>
        public int AddStringToRegistryBase(string key, string name, string value, string rootkey)
        {
            try
            {
                RegistryKey reg;
                // The case match on the root name is exact and case-sensitive. Anything other than
                // the two names writes to HKLM.
                switch (rootkey)
                {
                    case HkeyLocalMachine:
                        reg = Registry.LocalMachine.CreateSubKey(key);
                        break;
                    case HkeyCurrentUser:
                        reg = Registry.CurrentUser.CreateSubKey(key);
                        break;
                    default:
                        reg = Registry.LocalMachine.CreateSubKey(key);
                        break;
                }
                reg.SetValue(name, value);
            }
            catch (Exception ex)
            {
                //setup logging must be enabled
                SetupLog.Write(ex.ToString(), true);
                return -1;
            }

            return 0;
        }


        /// <summary>
        /// Adds a binary value to the path and key specified.
        /// </summary>
        /// <param name="key">reg key that we are working on</param>
        /// <param name="name">name of the key to be set</param>
        /// <param name="value">binary value</param>
        /// <returns>0 if success, non 0 if failed</returns>
        public int AddBytesToRegistryBase(string key, string name, byte[] value, string rootkey)
        {
            try
            {
                RegistryKey reg;
                switch (rootkey)
                {
                    case HkeyLocalMachine:
                        reg = Registry.LocalMachine.CreateSubKey(key);
                        break;
                    case HkeyCurrentUser:
                        reg = Registry.CurrentUser.CreateSubKey(key);
                        break;
                    default:
                        reg = Registry.LocalMachine.CreateSubKey(key);
                        break;
                }
                reg.SetValue(name, value, RegistryValueKind.Binary);
            }
            catch (Exception ex)
            {
                //setup logging must be enabled
                SetupLog.Write(ex.ToString(), true);
                return -1;
            }

            return 0;
        }

        public int AddToRegistry(string key, string name, int value)
        {
            key = CommonClass.RemoveWhiteSpace(key);
            name = CommonClass.RemoveWhiteSpace(name);

            try
            {
                // An int stored without an explicit kind is written as a DWORD.
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
                {
                    regKey.SetValue(name, value);
                }
            }
            catch (Exception ex)
            {
                //setup logging must be enabled
                SetupLog.Write(ex.ToString(), true);
                _mFailedWrites++;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Add the four-digit language id (LCID) to the registry with a string description of the same
        /// </summary>
        /// <param name="key">registry key path</param>
        /// <param name="name">registry name</param>
        /// <param name="value">culture string</param>
        /// <returns>less than zero if error</returns>
        public int AddCutureToRegistry(string key, string name, string value)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
            {
                GlobalLog.Log(GlobalLog.LogLevel.ERROR, "AddCutureToRegistry was passed an empty argument.");
                return -1;
            }

            int lcid;
            try
            {
                //Example: zh-CN
                var culture = new CultureInfo(value);

                string cultureName;
                int delimeterIndex = culture.IetfLanguageTag.IndexOf('-');
                //Example: zh
                if (delimeterIndex >= 0)
                {
                    // Only the language part counts, so every region of a language maps to that
                    // language's single LCID. For example, "pt-PT" also gives 1046.
                    cultureName = culture.IetfLanguageTag.Substring(0, delimeterIndex).ToLower();
                }
                else
                {
                    cultureName = culture.IetfLanguageTag.ToLower();
                }

                switch (cultureName)
                {
                    case "de":
                        lcid = 1031;
                        break;
                    case "es":
                        lcid = 1034;
                        break;
                    case "fr":
                        lcid = 1036;
                        break;
                    case "it":
                        lcid = 1040;
                        break;
                    case "pt":
                        lcid = 1046;
                        break;
                    case "ja":
                        lcid = 1041;
                        break;
                    case "ru":
                        lcid = 1049;
                        break;
                    case "zh":
                        lcid = 2052;
                        break;
                    default:
                        lcid = 1033; //en-US
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "AddCutureToRegistry encountered a problem resolving culture '{0}'", value);
                lcid = 1033; //en-US
            }
            
            try
            {
                var culture = new CultureInfo(lcid);
                string desc = culture.DisplayName;
                // The result of the string write is not checked. The method's result reflects only
                // the LCID write.
                AddStringToRegistry(key, name, desc);
                return AddDWORDToRegistry(key, "LCID", lcid);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "SetupRegistry.AddCultureToRegistry encountered a problem");
                return -1;
            }
        }

        /// <summary>
        /// Adds a registry DWORD value to the path and key specified.
        /// </summary>
        /// <param name="key">reg key that we are working on</param>
        /// <param name="name">name of the key to be set</param>
        /// <param name="value">value of the key to be set</param>
        /// <returns>0 if success, non 0 if failed</returns>
        public int AddDWORDToRegistry(string key, string name, int value)
        {
            key = CommonClass.RemoveWhiteSpace(key);
            name = CommonClass.RemoveWhiteSpace(name);

            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
                {
                    regKey.SetValue(name, value, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "AddDWORDToRegistry encountered a problem.");
                _mFailedWrites++;
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Adds boolean to registry as 1 or zero based on boolean state.
        /// </summary>
        /// <param name="key">registry path</param>
        /// <param name="name">name to give the registry entry</param>
        /// <param name="value">true or false</param>
        /// <returns>0 if success, -1 if failure.</returns>
        public int AddBooleanDWORDToRegistry(string key, string name, bool value)
        {
            // Example: true is stored as 1 and false as 0.
            int returncode = AddDWORDToRegistry(key, name, value ? 1 : 0);
            if (returncode == -1)
            {
                GlobalLog.LogError("{0} encountered a problem. key='{1}', name='{2}', value='{3}'.", "AddBooleanDWORDToRegistry", key, name, value);
                return -1;
            }
            return returncode;
        }


        /// <summary>
        /// Adds boolean to registry as 1 or zero based on boolean state.  Only if the key
        /// value doesn't exist already.
        /// </summary>
        /// <param name="key">registry path</param>
        /// <param name="name">name to give the registry entry</param>
        /// <param name="value">true or false</param>
        /// <returns>0 if success, -1 if failure.</returns>
        public int AddBooleanDWORDToRegistryIfNotExist(string key, string name, bool value)
        {
            int returncode = AddDWORDToRegistryIfNotExist(key, name, value ? 1 : 0);
            if (returncode == -1)
            {
                GlobalLog.LogError("{0} encountered a problem. key='{1}', name='{2}', value='{3}'.", "AddBooleanDWORDToRegistryIfNotExist", key, name, value);
                return -1;
            }
            return returncode;
        }

        /// <summary>
        /// Adds a registry value to the path and key specified. DWORD type
        /// </summary>
        /// <param name="key">reg key that we are working on</param>
        /// <param name="name">name of the key to be set</param>
        /// <param name="value">value of the key to be set</param>
        /// <returns>0 if success, non 0 if failed</returns>
        public int AddDWORDToRegistryBase(string key, string name, string value, string rootkey, string bypassFailure)
        {
            // Boolean.TryParse ignores case, so "true" and "TRUE" both enable bypass. Null or any
            // other text means no bypass.
            bool bBypassFailure = false;
            if (!Boolean.TryParse(bypassFailure, out bBypassFailure))
            {
                bBypassFailure = false;
            }

            try
            {
                RegistryKey reg;
                // Unlike the other Base methods, the root name is upper-cased here, so
                // "hkey_current_user" still selects HKCU. A null rootkey throws and is handled by
                // the catch.
                switch (rootkey.ToUpperInvariant())
                {
                    case HkeyLocalMachine:
                        reg = Registry.LocalMachine.CreateSubKey(key);
                        break;
                    case HkeyCurrentUser:
                        reg = Registry.CurrentUser.CreateSubKey(key);
                        break;
                    default:
                        reg = Registry.LocalMachine.CreateSubKey(key);
                        break;
                }
                // The value comes in as a string. SetValue with DWord kind converts it, and a
                // non-numeric string fails into the catch.
                reg.SetValue(name, value, RegistryValueKind.DWord);
            }
            catch (Exception ex)
            {
                if (!bBypassFailure)
                {
                    GlobalLog.LogError(ex, "AddDWORDToRegistryBase Key: [{0}\\{1}] Name: [{2}] Value: [{3}] was not added correctly.", rootkey, key, name, value);
                    return -1;
                }
                // With bypass on, a failed write is only a warning and reports success (0).
                GlobalLog.Log(GlobalLog.LogLevel.WARN, ex, "AddDWORDToRegistryBase Key: [{0}\\{1}] Name: [{2}] Value: [{3}] was not added correctly.", rootkey, key, name, value);
                return 0;

            }

            return 0;
        }

        /// <summary>
        /// Adds a registry DWORD value to the path and key specified.  If
        /// the value has already been set elsewhere, it will leave the
        /// value as is.
        /// </summary>
        /// <param name="key">reg key that we are working on</param>
        /// <param name="name">name of the key to be set</param>
        /// <param name="value">value of the key to be set</param>
        /// <returns>0 if success, non 0 if failed</returns>
        public int AddDWORDToRegistryIfNotExist(string key, string name, int value)
        {
            try
            {
                RegistryKey regPath = Registry.LocalMachine.OpenSubKey(key);

                if (regPath == null)
                {
                    return AddDWORDToRegistry(key, name, value);
                }
                else
                {
                    // SetValue always overwrites existing values if found.
                    // We only want to create the value if it does not already
                    // exist.
                    // GetValue returns null only when the value is absent, so existing values,
                    // including 0, are kept.
                    if (regPath.GetValue(name) == null)
                    {
                        return AddDWORDToRegistry(key, name, value);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "AddDWORDToRegistryIfNotExist encountered a problem.");
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Given a reg key, string name of the entry, and the value to be appended
        /// will open the key and name, read the existing string if it exists and
        /// append the value to that string, perform a write.
        ///
        /// assumes that the string to append is semicolon delimited.
        /// </summary>
        /// <param name="regKey">reg key that we are working on</param>
        /// <param name="regName">name of the key to be set</param>
        /// <param name="appValue">value of the key to be set</param>
        /// <returns>"" if success, error string if failed</returns>
        public string AppendToRegistry(string regKey, string regName, string appValue)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey, writable: true);

                // A missing key makes the next line throw. The exception is caught and its text is
                // returned instead of "".
                object existing = key.GetValue(regName);

                // Example: "a;b" plus "c" gives "a;b;c". An empty existing value gives ";c", and a
                // missing one is created as "c".
                string tmpstr = existing == null ? appValue : existing + ";" + appValue;

                key.SetValue(regName, tmpstr);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "AppendToRegistry encountered a problem.");
                return ex.ToString();
            }

            return string.Empty;
        }


        public string RemoveFromRegKey(string regKey, string regName, string removeValue)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey, writable: true);

                string tmpstr = key.GetValue(regName).ToString();

                // Removes every entry equal to removeValue with its delimiter, and leaves longer
                // entries alone. Example: removing "b" from "a;ab;b;c" gives "a;ab;c".
                tmpstr = string.Join(";", tmpstr.Split(';').Where(entry => entry != removeValue));

                key.SetValue(regName, tmpstr);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "RemoveFromRegKey encountered a problem.");
                return ex.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Copies all values with their original kinds, so DWORD stays DWORD and binary stays
        /// binary. It then recreates every subkey under the destination, depth first. Existing
        /// destination values with the same names are overwritten.
        /// </summary>
        private static void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            // Copy Values 
            string[] valueNames = sourceKey.GetValueNames();
            foreach (string valueName in valueNames)
            {
                object objValue = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                destinationKey.SetValue(valueName, objValue, valKind);
            }
            // Copy SubKeys with recursion 
            string[] subkeyNames = sourceKey.GetSubKeyNames();
            foreach (string subkeyName in subkeyNames)
            {
                using (RegistryKey newSourceKey = sourceKey.OpenSubKey(subkeyName))
                using (RegistryKey newDestinationKey = destinationKey.CreateSubKey(subkeyName))
                {
                    RecurseCopyKey(newSourceKey, newDestinationKey);
                }
            }
        }

        /// <summary>
        /// With recurse false, only the values of the top key are copied and subkeys are ignored.
        /// </summary>
        private static void CopyRegistryKeyValuesWithRecursion(RegistryKey sourceKey, RegistryKey destinationKey, bool recurse)
        {

            // Copy Values 
            string[] valueNames = sourceKey.GetValueNames();
            foreach (string valueName in valueNames)
            {
                object objValue = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                destinationKey.SetValue(valueName, objValue, valKind);
            }

            if (recurse)
            {
                // Copy SubKeys with recursion 
                string[] subkeyNames = sourceKey.GetSubKeyNames();
                foreach (string subkeyName in subkeyNames)
                {
                    using (RegistryKey newSourceKey = sourceKey.OpenSubKey(subkeyName))
                    using (RegistryKey newDestinationKey = destinationKey.CreateSubKey(subkeyName))
                    {
                        CopyRegistryKeyValuesWithRecursion(newSourceKey, newDestinationKey, true);
                    }
                }
            }
        }

        /// <summary>
        /// Duplicates a registry tree and its values.  It can change the name of the top node
        /// and/or move the new tree into a different location at the same time.  Key path(s) may
        /// contain registry special characters.  
        /// 
        /// BE USED CAREFULLY.  This can potentially destroy operating system registry.
        /// </summary>
        /// <param name="startKey">Path to a key containg a target key. Required.</param>
        /// <param name="keyNameToCopy">Source key name. Required</param>
        /// <param name="newKeyName">New key name (not full path). Required</param>
        /// <param name="deleteDonorKey">"True" = delete donor key. All others treated as "False".  Required.</param>
        /// <returns>True (success) if key copied, False if exception.</returns>
        public bool CopyRegistryTree(string startKey, string keyNameToCopy, string newKeyName, string deleteDonorKey)
        {
            try
            {
                RegistryKey sourceStartKey = Registry.LocalMachine.OpenSubKey(startKey, true);
                if (sourceStartKey == null)
                {
                    GlobalLog.Log(GlobalLog.LogLevel.WARN, "CopyRegistryTree could not find start key.");
                    return true;
                }

                RegistryKey sourceKey = sourceStartKey.OpenSubKey(keyNameToCopy);
                if (sourceKey == null)
                {
                    GlobalLog.Log(GlobalLog.LogLevel.WARN, "CopyRegistryTree could not find key name to copy.");
                    return true;
                }

                // The copy is made as a sibling under the same start key, so only the last segment
                // of the name changes.
                RegistryKey destinationKey = sourceStartKey.CreateSubKey(newKeyName);
                RecurseCopyKey(sourceKey, destinationKey);

                // The donor is deleted only after the copy has finished without throwing.
                if (bool.TrueString == deleteDonorKey)
                {
                    sourceStartKey.DeleteSubKeyTree(keyNameToCopy);
                }

            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "CopyRegistryTree encountered a problem.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies a key.  Defaults to only the single key unless recurse is specified.  This
        /// also deletes the original key if specified.
        /// sourceKey and destinationKeys may contain special characters like:  :
        /// </summary>
        /// <param name="sourceKey">example:  "SOFTWARE\\Vendor:Product"</param>
        /// <param name="destinationKey">example:  "SOFTWARE\Vendor Product"</param>
        /// <param name="recurse">'True' , anything else and anything else is invalid</param>
        /// <param name="deleteSourceKey">'True' , anything else and anything else is iinvalid</param>
        /// <returns>True if key copied, False if exception.</returns>
        public bool CopyRegistryKey(string sourceKey, string destinationKey, string recurse, string deleteSourceKey)
        {
            try
            {
                RegistryKey source = Registry.LocalMachine.OpenSubKey(sourceKey);

                if (source == null)
                {
                    GlobalLog.Log(GlobalLog.LogLevel.WARN, "CopyRegistryKey could not find source key.");
                    return true;
                }

                RegistryKey destination = Registry.LocalMachine.CreateSubKey(destinationKey);

                if (string.Compare(recurse, bool.TrueString, CultureInfo.InvariantCulture, CompareOptions.OrdinalIgnoreCase) == 0)
                {
                    CopyRegistryKeyValuesWithRecursion(source, destination, true);
                }
                else
                {
                    CopyRegistryKeyValuesWithRecursion(source, destination, false);
                }

                if (string.Compare(deleteSourceKey, bool.TrueString, CultureInfo.InvariantCulture, CompareOptions.OrdinalIgnoreCase) == 0)
                {
                    // The source subtree is deleted only after the copy completed.
                    Registry.LocalMachine.DeleteSubKeyTree(sourceKey);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "CopyRegistryKey encountered a problem.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes a copy of the previous version of the registry and puts that under
        /// the new registry.
        /// </summary>
        /// <param name="OldRegRoot">Root of the old registry</param>
        public void ImportOldRegistry(string OldRegRoot)
        {
            
            try
            {

                RegistryKey OldReg = Registry.LocalMachine.OpenSubKey(OldRegRoot);

                // The last path segment is replaced with "6.0". Example: "SOFTWARE\A\5.2" gives
                // "SOFTWARE\A\6.0". A path without '\' throws in Substring, and the error is only
                // logged.
                int LastSlash = OldRegRoot.LastIndexOf("\\");

                string NewReg = OldRegRoot.Substring(0, LastSlash) + "\\" + "6.0";

                RegistryKey nkey = Registry.LocalMachine.CreateSubKey(NewReg, RegistryKeyPermissionCheck.ReadWriteSubTree);

                RecurseCopyKey(OldReg, nkey);

            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "ImportOldRegistry encountered a problem.");
            }
            
        }

        /// <summary>
        /// Uninstalls all our products registry entries and files.
        /// </summary>
        /// <returns></returns>
        public int UninstallRegistry()
        {
            GlobalLog.Log(GlobalLog.LogLevel.INFO, "UninstallRegistry for product {0}", _mProductRegKey);

            try
            {
                RegistryKey productKey = Registry.LocalMachine.OpenSubKey(_mProductRegKey);
                if (productKey != null)
                {
                    string folder = (string)productKey.GetValue("Location", null);
                    if (folder != null)
                    {
                        folder += @"\config\trees";
                        // A folder that is already gone is skipped. One that cannot be deleted is
                        // logged like a missing location, and the key is still removed.
                        if (Directory.Exists(folder))
                        {
                            try
                            {
                                Directory.Delete(folder, true);
                            }
                            catch (Exception ex)
                            {
                                GlobalLog.LogError(ex, "UninstallRegistry could not delete {0}", folder);
                            }
                        }
                    }
                    else
                    {
                        GlobalLog.LogError("UninstallRegistry could not get location for product key {0}", _mProductRegKey);
                    }
                }
                else
                {
                    GlobalLog.LogError("UninstallRegistry could open the regestry key {0}", _mProductRegKey);
                }
                // Reached even when Location was missing or its folder stayed, so the key is still
                // removed.
                Registry.LocalMachine.DeleteSubKeyTree(_mProductRegKey);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "UninstallRegistry encountered a problem uninstalling {0}", _mProductRegKey);
            }
            return 0;
        }

        /// <summary>
        /// This is the function that is called to setup install directories
        /// within the registry.  This needs to know the product, install directories,
        /// service packs, company names, etc.  this information will be added to
        /// all of our products registry keys.
        /// </summary>
        /// <param name="setupType">Standalone, DbServer, Secondary</param>
        /// <param name="primaryMachineName">Machine that is primary</param>
        /// <param name="networkShareName">Network share that is shared out to rest of systems</param>
        /// <param name="companyAcronym">Company acronym</param>
        /// <param name="companyFormal">Formal way of calling company</param>
        /// <param name="companyInformal">Informal/conversational way of calling company</param>
        /// <param name="sourceDirectory">Source directory for batch or lst files and such.</param>
        /// <param name="registeredUser">Registered user of our software</param>
        /// <param name="registeredCompany">Registered company</param>
        /// <param name="copyright">copyright info</param>
        /// <param name="nomDbName">Database name for noms default is ION_Network</param>
        /// <param name="serverName">server name</param>
        /// <param name="appVDir">application virtual directory</param>
        /// <param name="productFormal">Formal way of calling this program</param>
        /// <returns>0 for success, non-zero for failed</returns>
        public int Setup(string setupType, string primaryMachineName, string networkShareName,
              string companyAcronym, string companyFormal, string companyInformal, string sourceDirectory,
              string registeredUser, string registeredCompany, string copyright, string nomDbName,
              string serverName, string appVDir, string productFormal)
        {
            try
            {
                setupType = CommonClass.RemoveWhiteSpace(setupType);
                primaryMachineName = CommonClass.RemoveWhiteSpace(primaryMachineName);
                networkShareName = CommonClass.RemoveWhiteSpace(networkShareName);
                companyAcronym = CommonClass.RemoveWhiteSpace(companyAcronym);
                companyFormal = CommonClass.RemoveWhiteSpace(companyFormal);
                companyInformal = CommonClass.RemoveWhiteSpace(companyInformal);
                sourceDirectory = CommonClass.RemoveWhiteSpace(sourceDirectory);
                registeredUser = CommonClass.RemoveWhiteSpace(registeredUser);
                registeredCompany = CommonClass.RemoveWhiteSpace(registeredCompany);
                copyright = CommonClass.RemoveWhiteSpace(copyright);
                nomDbName = CommonClass.RemoveWhiteSpace(nomDbName);
                serverName = CommonClass.RemoveWhiteSpace(serverName);
                appVDir = CommonClass.RemoveWhiteSpace(appVDir);
                productFormal = CommonClass.RemoveWhiteSpace(productFormal);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "SetupRegistry.Setup encountered an error cleaning input.");
                return -1;
            }

            // These guards rely on the constructors mapping null to "", so an unset value compares
            // equal to string.Empty here.
            if (_mProductRegKey == string.Empty)
            {
                GlobalLog.LogError(_mCommonClassInst.GetLogString("LOG_SetupCalledBeforeInitProductReg"));
                return -1;
            }

            if (_mInstallDirectory == string.Empty)
            {
                GlobalLog.LogError(_mCommonClassInst.GetLogString("LOG_SetupCalledBeforeInitInstallDir"));
                return -1;
            }

            int failedWrites = _mFailedWrites;
            string configRoot;
            // Client-style setups read their config from the primary's share, so configRoot becomes
            // "\\primary\share". Every other type uses the local install directory. These are
            // substring tests, so "EngClientX" also matches.
            if (setupType.Contains("EngClient") || setupType.Contains("Secondary") || setupType.Contains("RepgenClient"))
            {
                //then we need the path from the primary system that shares out the config files.
                //this will be used later
                configRoot = AppendToPath(@"\\", primaryMachineName, networkShareName);
                //Secondary will use scheduled read
                AddToRegistry(AppendToPath(_mProductRegKey, @"IONServices"), @"ScheduledReadMode", "Polling");
            }
            else
            {
                configRoot = AppendToPath(InstallDirectory);
            }


            //we need to clean up some of the path information so that we don't see
            //silly things during the setup copy process.
            _mInstallDirectory = _mInstallDirectory.TrimEnd(new[] { '\\' });

            AddToRegistry(_mProductRegKey, @"InstallRoot", sourceDirectory);
            AddToRegistry(_mProductRegKey, @"CompanyFormal", companyFormal);
            AddToRegistry(_mProductRegKey, @"CompanyInformal", companyInformal);
            AddToRegistry(_mProductRegKey, @"CompanyAcronym", companyAcronym);
            AddToRegistry(_mProductRegKey, @"FormalName", productFormal);
            AddToRegistry(_mProductRegKey, @"Copyright", copyright);
            AddToRegistry(_mProductRegKey, @"PatentPrefix", @"Covered by one or more of the following patents:");
            AddToRegistry(_mProductRegKey, @"PatentPostfix", @"Other patents pending.");
            AddToRegistry(_mProductRegKey, @"PatentBody", @"US5828576, US5650936, CA2148076");
            AddToRegistry(_mProductRegKey, @"LicensedUser", registeredUser);
            AddToRegistry(_mProductRegKey, @"LicensedOrganization", registeredCompany);
            AddToRegistry(_mProductRegKey, @"Location", _mInstallDirectory);
            AddToRegistry(_mProductRegKey, @"Root1", AppendToPath(_mInstallDirectory, @"system"));
            // For clients Root2 points at the share, for example "\\PC1\share\config". Otherwise
            // it is "<install dir>\config".
            AddToRegistry(_mProductRegKey, @"Root2", AppendToPath(configRoot, @"config"));
            // Stored as a DWORD, because the int overload of AddToRegistry is used.
            AddToRegistry(_mProductRegKey, @"DiagnosticsPortBase", 6000);


            // A service pack of 0 or less writes no ServicePack value and leaves any existing one
            // in place.
            if (_mServicePack > 0)
            {
                AddToRegistry(_mProductRegKey, @"ServicePack", _mServicePack);
            }

            //only the first setup type of a pipe delimited list is stored
            AddToRegistry(_mProductRegKey, @"SetupType", setupType.Split('|')[0]);

            if (setupType.Contains("Secondary") || setupType.Contains("EngClient") || setupType.Contains("RepgenClient")
                || setupType.Contains("Standalone") || setupType.Contains("AppServer"))
            {
                AddToRegistry(_mProductRegKey, @"PrimaryMachine", primaryMachineName);
            }

            if (setupType.Contains("EngClient") || setupType.Contains("RepgenClient"))
            {
                AddToRegistry(_mProductRegKey, @"NetmanMachine", primaryMachineName);
            }

            if (setupType.Contains("Standalone") ||
                setupType.Contains("AppServer"))
            {
                AddToRegistry(_mProductRegKey, @"VirtualDirectory", appVDir);
            }

            // Only setup types that host the databases get the Databases subtree. Legacy flat
            // values are removed before the per-database subkeys are written, so the two layouts
            // do not sit side by side.
            if (setupType.Contains("Standalone") ||
                setupType.Contains("DbServer") ||
                setupType.Contains("AppServer"))
            {
                string dbkey = AppendToPath(_mProductRegKey, @"Databases");
                //Remove connection timeout string keys that Installer Import may have created.
                DeleteFromRegistry(dbkey, "NOMConnectionTimeout");
                DeleteFromRegistry(dbkey, "SYSLOGConnectionTimeout");
                DeleteFromRegistry(dbkey, "IONConnectionTimeout");
                DeleteFromRegistry(dbkey, "NOMInitialCatalog");
                DeleteFromRegistry(dbkey, "SYSLOGInitialCatalog");
                DeleteFromRegistry(dbkey, "IONInitialCatalog");
                DeleteFromRegistry(dbkey, "NOMServer");
                DeleteFromRegistry(dbkey, "SYSLOGServer");
                DeleteFromRegistry(dbkey, "IONServer");
                AddBooleanDWORDToRegistry(dbkey, "UseEncryption", false);
                AddBooleanDWORDToRegistry(dbkey, "TrustServerCertificate", false);

                //build and fill the New connection strings keys as Databases\ION_Network  Databases\ION_Data Databases\ION_SystemLog Databases\ApplicationModules
                string newNetDbKey = AppendToPath(dbkey, "ION_Network");
                AddToRegistry(newNetDbKey, @"Server", serverName);
                AddToRegistry(newNetDbKey, @"InitialCatalog", "ION_Network");
                // Timeouts are written as DWORDs through the int overload. The system log uses 15,
                // the others 60.
                AddToRegistry(newNetDbKey, @"ConnectionTimeout", 60);
                AddToRegistry(newNetDbKey, @"UserId", "ION");

                string newIONDbKey = AppendToPath(dbkey, "ION_Data");
                AddToRegistry(newIONDbKey, @"Server", serverName);
                AddToRegistry(newIONDbKey, @"InitialCatalog", "ION_Data");
                AddToRegistry(newIONDbKey, @"ConnectionTimeout", 60);
                AddToRegistry(newIONDbKey, @"UserId", "ION");

                string newSysLogKey = AppendToPath(dbkey, "ION_SystemLog");
                AddToRegistry(newSysLogKey, @"Server", serverName);
                AddToRegistry(newSysLogKey, @"InitialCatalog", "ION_SystemLog");
                AddToRegistry(newSysLogKey, @"ConnectionTimeout", 15);
                AddToRegistry(newSysLogKey, @"UserId", "ION");

                string newAMDbKey = AppendToPath(dbkey, "ApplicationModules");
                AddToRegistry(newAMDbKey, @"Server", serverName);
                AddToRegistry(newAMDbKey, @"ConnectionTimeout", 60);
                AddToRegistry(newAMDbKey, @"InitialCatalog", "ApplicationModules");
                AddToRegistry(newAMDbKey, @"UserId", "AMUser");
                AddToRegistry(newAMDbKey, @"UseMars", "true");

                //Add ReadOnly login information for reporting applications
                string safeDataReaderKey = AppendToPath(dbkey, "ION_DataReader");
                AddToRegistry(safeDataReaderKey, @"MasterDb", "ION_Data");
                AddToRegistry(safeDataReaderKey, @"UserId", "ionedsd");
                AddToRegistry(safeDataReaderKey, @"UseMars", "true");

                string safeNetworkReaderKey = AppendToPath(dbkey, "ION_NetworkReader");
                AddToRegistry(safeNetworkReaderKey, @"MasterDb", "ION_Network");
                AddToRegistry(safeNetworkReaderKey, @"UserId", "ionedsd");
                AddToRegistry(safeNetworkReaderKey, @"UseMars", "true");
            }


            //Add WebReach registry information
            AddWebReachRegistryKeys();


            // The substring test is case-sensitive and runs against the OSVersion string.
            if (System.Environment.OSVersion.ToString().IndexOf("Microsoft Windows NT") != -1)
            {
                //setup Fifo values on serial ports if WinNT or Windows2000
                string srlkey = @"SYSTEM\CurrentControlSet\Services\Serial";
                AddToRegistry(srlkey, @"TxFIFO", 15);
            }


            //Prevent TCP/IP port exaustion on busy systems.
            string ipkey = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
            // These are machine-wide TCP settings, written on every Setup call regardless of setup
            // type.
            AddToRegistry(ipkey, "TcpTimedWaitDelay", 30);
            AddToRegistry(ipkey, "MaxUserPort", 60000);

            // Individual write failures are logged inside each helper, and any of them makes this
            // result -1.
            return _mFailedWrites == failedWrites ? 0 : -1;
        }

        /// <summary>
        /// Add WebReach related registry keys
        /// </summary>
        /// <returns>0 for success</returns>
        public int AddWebReachRegistryKeys()
        {
            // Needs both the product key and the WebReach root name to be set first. Either empty
            // value returns -1 before anything is written.
            if (_mProductRegKey == string.Empty)
            {
                GlobalLog.LogError(_mCommonClassInst.GetLogString("LOG_SetupAddWebReachBeforeInitProductReg"));
                return -1;
            }

            if (_mWebReachRootName == string.Empty)
            {
                GlobalLog.LogError(_mCommonClassInst.GetLogString("LOG_SetupAddWebReachBeforeInitWebRootName"));
                return -1;
            }

            int failedWrites = _mFailedWrites;
            string wrkey = AppendToPath(_mProductRegKey, @"WebReach");
            AddToRegistry(wrkey, @"HTTPRefreshInterval", 10);
            AddToRegistry(wrkey, @"XMLRefreshInterval", 3000);
            AddToRegistry(wrkey, @"ExpireTimeLimit", 20);
            AddToRegistry(wrkey, @"AutoDiagramTimeout", 20000);
            AddToRegistry(wrkey, @"VirtualDirectory", _mWebReachRootName);
            AddToRegistry(wrkey, @"SubscriptionObject", @"pmlitem:webreachstore:");

            return _mFailedWrites == failedWrites ? 0 : -1;
        }

        /// <summary>
        /// Returns the value of the product registry key requested.
        /// </summary>
        /// <param name="subkey">sub key of the product registry or "" for just the _ProductRegKey</param>
        /// <param name="valueName">name of the key that we want the value for</param>
        /// <returns>string containing the value.  "" if failed or no value.</returns>
        public string GetProductRegistryValue(string subkey, string valueName)
        {
            subkey = CommonClass.RemoveWhiteSpace(subkey);
            valueName = CommonClass.RemoveWhiteSpace(valueName);
            string retValue = string.Empty;

            if (_mProductRegKey == string.Empty)
            {
                GlobalLog.LogError(_mCommonClassInst.GetLogString("LOG_SetupGetProdRegValueBeforeInitProdKey"));
                return string.Empty;
            }

            // RemoveWhiteSpace may return null for a null subkey. An empty subkey reads the
            // product key itself, because AppendToPath trims the trailing separator.
            if (subkey == null)
            {
                subkey = string.Empty;
            }

            string fullPath = AppendToPath(_mProductRegKey, subkey);

            try
            {
                // Opened read-only, so callers without write access to the key can read it too.
                RegistryKey thekey = Registry.LocalMachine.OpenSubKey(fullPath, writable: false);
                if ((thekey != null) && (thekey.GetValue(valueName) != null))
                {
                    retValue = thekey.GetValue(valueName).ToString();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "GetProductRegistryValue encountered a problem.");
                return string.Empty;
            }

            return CommonClass.RemoveWhiteSpace(retValue);

        }


        /// <summary>
        /// Update the version displayed in Windows' "Programs and Features" using data provided by the installation engine and by this installer.
        /// </summary>
        /// <param name="prodCode">MSI Product Code for this installation.  The registry key, created by the MSI installer, that we will be updating with additional information.</param>
        /// <param name="productName">Name of the product.  We will update the information displayed.</param>
        /// <param name="productVersion">The version of the product.  We will update the information displayed.</param>
        public void UpdateAddRemove(string prodCode, string productName, string productVersion)
        {
            prodCode = CommonClass.RemoveWhiteSpace(prodCode);
            productName = CommonClass.RemoveWhiteSpace(productName);
            productVersion = CommonClass.RemoveWhiteSpace(productVersion);

            // A value of 0 means no service pack is known, and DisplayName is left as the MSI
            // wrote it. A negative value passes this check but adds no suffix.
            if (_mServicePack == 0)
            {
                //if we don't have a service pack number, we should leave this information alone.
                return;
            }

            string fullkeystr;
            string spstr = "";
            string dispStr;

            // Writes under the InstallShield_-prefixed uninstall key. AddToRegistry creates that
            // key if it is absent.
            fullkeystr = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_" + prodCode;

            if (_mServicePack > 0)
            {
                spstr = string.Format(" Service Pack {0}", _mServicePack);
            }

            // Example: "Prod", "7.0" and service pack 2 give "Prod 7.0 Service Pack 2".
            dispStr = string.Format(@"{0} {1}{2}", productName, productVersion, spstr);

            if (AddToRegistry(fullkeystr, "DisplayName", dispStr) == 0)
            {
                GlobalLog.Log(GlobalLog.LogLevel.INFO, _mCommonClassInst.GetLogString("LOG_SetDiaplayName") + dispStr);
            }
            else
            {
                GlobalLog.LogError(_mCommonClassInst.GetLogString("LOG_SetDiaplayName") + dispStr);
            }
        }

        /// <summary>
        /// Checks for key existence 
        /// </summary>
        /// <param name="key">hkey local machine is base</param>
        /// <returns>true if it exists</returns>
        public bool CheckRegistryExistence(string key)
        {
            try
            {
                using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(key))
                {
                    if (regkey != null)
                    {
                        return true;
                    }
                }
            }
            catch (NullReferenceException)
            {
                //does not exist
                return false;
            }

            return false;
        }

        /// <summary>
        /// Gets SQL instance name of the networkreadservice by using the key's path and value
        /// </summary>
        /// <param name="regPath"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public string GetSQLInstancePartFromRegistry(string regPath, string keyValue)
        {
            //Comes back in the form of: machine\instancename
            string address = GetRegistryValue(regPath, keyValue);
            if (!string.IsNullOrEmpty(address))
            {
                int index = address.LastIndexOf('\\');
                if (index != -1)
                {
                    return address.Substring(index + 1);   // +1 to remove the '\'
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets registry value by using the key's path and value
        /// </summary>
        /// <param name="regPath"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public string GetRegistryValue(string regPath, string keyValue)
        {
            // A missing key or missing value becomes "" rather than null, so ToString is always
            // safe here. Binary values come back as "System.Byte[]".
            return GetRegistryValueAsObject(regPath, keyValue).ToString();
        }

        /// <summary>
        /// Gets registry value by using the key's path and value as an Object type
        /// </summary>
        /// <param name="regPath"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        private static object GetRegistryValueAsObject(string regPath, string keyValue)
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(regPath);
            if (registryKey == null)
            {
                return string.Empty;
            }
            object registryValue = registryKey.GetValue(keyValue);
            if (registryValue == null)
            {
                registryValue = string.Empty;
            }
            return registryValue;
        }


        /// <summary>
        /// Gets a string represenation of a byte[] from the registry by using the key's path and value
        /// </summary>
        public string GetStringRepresentationOfByteArray(string regPath, string keyValue)
        {
            var result = new StringBuilder();
            var binVals = GetRegistryValueAsObject(regPath, keyValue) as byte[];

            if (binVals == null)
            {
                string error = string.Format("Could not convert key {0} to a byte[]", regPath);
                GlobalLog.Log(this, GlobalLog.LogLevel.ERROR, error);
                return string.Empty;
            }

            // Each byte is written as two hex digits, separated by commas. Example: {0x0A, 0xFF}
            // gives "0A,FF". An empty array gives "".
            foreach (var b in binVals)
            {
                result.Append(BitConverter.ToString(new[] { b }) + ",");
            }
            // Drops the trailing comma left by the loop.
            if (result.Length > 0)
            {
                result.Remove(result.Length - 1, 1);
            }

            return result.ToString();
        }

        /// <summary>
        /// Gets a handle to one the root keys, defaults to LocalMachine.
        /// </summary>
        /// <param name="rootkey"></param>
        /// <returns></returns>
        private static RegistryKey GetRegistryRoot(string rootkey, RegistryKey defaultRoot)
        {
            // Matching ignores case. Any unrecognised name falls back to the supplied default
            // root. A null name throws.
            switch (rootkey.ToUpperInvariant())
            {
                case HkeyLocalMachine:
                    return Registry.LocalMachine;
                case HkeyCurrentUser:
                    return Registry.CurrentUser;
                case HkeyClassesRoot:
                    return Registry.ClassesRoot;
                case HkeyUsers:
                    return Registry.Users;
                case HkeyCurrentConfig:
                    return Registry.CurrentConfig;
                default:
                    return defaultRoot; //defaults to local machine
            }
        }


        /// <summary>
        /// Extended version of GetRegistryValue to allow queries other than LocalMachine.
        /// </summary>
        /// <param name="rootKey"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <returns>empty string on failure.</returns>
        public string GetRegistryValueEx(string rootKey, string key, string name)
        {
            RegistryKey regPath = GetRegistryRoot(rootKey, Registry.LocalMachine).OpenSubKey(key);

            if (regPath == null)
            {
                return string.Empty;
            }

            object regValue = regPath.GetValue(name);
            if (regValue == null)
            {
                return string.Empty;
            }

            return regValue.ToString();
        }


        /// <summary>
        /// Compare a registry entry against a list of supported values.
        /// </summary>
        /// <param name="rootKey"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="supportedValues">A string with multiple values split by: |</param>
        /// <returns></returns>
        /// <remarks>This function is intended to be CaSe InSeNsITiVe, and ignores any formatting
        /// that may be in either the registry entry or the supported values list.  i.e. the value
        /// 'Client' will result  in a match against the first value for: 'EngClient' or 'Client'.
        /// Passing in empty strings will cast either parameter to string.Empty</remarks>
        public bool CompareRegistryValue(string rootKey, string key, string name, string supportedValues)
        {
            try
            {
                string registryValue = this.GetRegistryValueEx(rootKey, key, name);

                // Each entry is compared whole, ignoring case. "Client" matches "client" but not
                // "EngClient". A missing value reads as "", so it matches an empty entry, for
                // example "A||B". A null list throws and the catch returns false.
                foreach (var value in supportedValues.Split('|'))
                {
                    if (0 == string.Compare(registryValue.ToLowerInvariant(), value.ToLowerInvariant()))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "CompareRegistryValue encountered a problem.");
            }
            return false;
        }


        /// <summary>
        /// Check if a registry key and(optional) Id exists in HKLM
        /// </summary>
        /// <param name="regpath">registry path</param>
        /// <param name="id">id</param>
        /// <returns>true if key and(optional) id exist</returns>
        public bool CheckHKLMRegistyExisting(string regpath, string id)
        {
            RegistryKey regPathKey = Registry.LocalMachine.OpenSubKey(regpath);
            if (regPathKey == null)
            {
                //regpath doesn't exist
                return false;
            }
            else
            {
                // A null id checks only that the key exists. An empty id checks the key's default
                // value.
                if (id == null)
                {
                    //regpath exist and no need to check id
                    return true;
                }
                else if (regPathKey.GetValue(id) == null)
                {
                    //id doesn't exist
                    return false;
                }
                else
                {
                    //regpath and id exist
                    return true;
                }
            }
        }

        /// <summary>
        /// Check if a registry key and(optional) Id does not exists in HKLM
        /// </summary>
        /// <param name="regpath">registry path</param>
        /// <param name="id">id</param>
        /// <returns>true if key and(optional) id does not exist</returns>
        public bool CheckHKLMRegistyNOTExisting(string regpath, string id)
        {
            RegistryKey regPathKey = Registry.LocalMachine.OpenSubKey(regpath);
            if (regPathKey == null)
            {
                //regpath doesn't exist
                return true;
            }
            else
            {
                if (id == null)
                {
                    //regpath exist and no need to check id for not existing
                    return false;
                }
                else if (regPathKey.GetValue(id) == null)
                {
                    //id not exist and that's what we want
                    return true;
                }
                else
                {
                    //regpath and id exist
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks for the existence of a registry key within a given RegistryView.
        /// </summary>
        /// <param name="key">Key to look for.</param>
        /// <param name="registryView">RegistryView in which to look.</param>
        /// <returns>True if registry key exists within the registry view.  False otherwise.</returns>
        public bool CheckRegistryKeyExistenceInView(string key, string registryView)
        {
            using (RegistryKey regKey = OpenKeyInView(key, registryView))
            {
                if (regKey == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks for the existence of registry keys within a given RegistryView.
        /// </summary>
        /// <param name="delimitedKeys">List of keys to look for.</param>
        /// <param name="registryView">RegistryView in which to look.</param>
        /// <returns>True if one of the keys from the list exists within the registry view.  False otherwise.</returns>
        public bool CheckOneOfTheseRegistryKeysExistsInView(string delimitedKeys, string registryView)
        {
            // Keys are split on '|', and the first one found ends the search.
            return delimitedKeys.Split('|').Any(key => CheckRegistryKeyExistenceInView(key, registryView));
        }

        /// <summary>
        /// Checks for the existence of a registry value in a registry key within a given RegistryView.
        /// </summary>
        /// <param name="regPath">Registry key to look for.</param>
        /// <param name="value">Registry value to check.</param>
        /// <param name="registryView">RegistryView in which to look.</param>
        /// <returns>True if registry value exists within the registry key.
        /// False if either the registry key or the registry value don't exist.</returns>
        public bool CheckRegistryValueExistenceInView(string regPath, string value, string registryView)
        {

            using (RegistryKey regKey = OpenKeyInView(regPath, registryView))
            {
                // A null value name means the key's existence alone decides the result.
                if (regKey == null || value != null && regKey.GetValue(value) == null)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Checks for the existence of a registry value in a registry key within a given RegistryView.
        /// </summary>
        /// <param name="delimitedKeys">Registry keys to look for.</param>
        /// <param name="delimitedValues">Registry values to check.</param>
        /// <param name="registryView">RegistryView in which to look.</param>
        /// <returns>True if registry value exists within the registry key.
        /// False if either the registry key or the registry value don't exist.</returns>
        public bool CheckOneOfTheseRegistryValuesExistsInView(string delimitedKeys, string delimitedValues, string registryView)
        {
            string[] regPaths = delimitedKeys.Split('|');
            string[] values = delimitedValues.Split('|');

            // Split always yields at least one element, so only the count mismatch can fail. Paths
            // and value names are paired by index.
            if (regPaths.Length == 0 || values.Length == 0 || regPaths.Length != values.Length)
            {
                return false;
            }

            return regPaths.Where((regPath, i) => CheckRegistryValueExistenceInView(regPath, values[i], registryView)).Any();
        }

        /// <summary>
        /// Checks whether a registry key within a given RegistryView does NOT exist.
        /// </summary>
        /// <param name="regPath">Registry key to look for.</param>
        /// <param name="value">Registry value to check.</param>
        /// <param name="registryView">RegistryView in which to look.</param>
        /// <returns>True if either the registry key or the registry value don't exist.
        /// False if the registry value exists within the registry key.</returns>
        public bool CheckRegistryValueNOTExistingInView(string regPath, string value, string registryView)
        {

            using (RegistryKey regKey = OpenKeyInView(regPath, registryView))
            {
                if (regKey == null || value != null && regKey.GetValue(value) == null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes a registry key and all its child keys
        /// </summary>
        public bool DeleteRegPathBase(string regPath, string rootkey)
        {
            // Missing keys are not an error, because DeleteSubKeyTree is called with false. The
            // result is true even when the delete throws. That failure is only logged.
            try
            {
                switch (rootkey)
                {
                    case HkeyLocalMachine:
                        Registry.LocalMachine.DeleteSubKeyTree(regPath, false);
                        break;
                    case HkeyCurrentUser:
                        Registry.CurrentUser.DeleteSubKeyTree(regPath, false);
                        break;
                    default:
                        Registry.LocalMachine.DeleteSubKeyTree(regPath, false);
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "DeleteRegPathBase encountered a problem deleting rootkey '{0}' from regPath '{1}'", rootkey, regPath);
            }

            return true;
        }
        /// <summary>
        /// Deletes a registry key and all its child keys
        /// </summary>
        public bool DeleteRegPath(string regPath)
        {
            return DeleteRegPathBase(regPath, HkeyLocalMachine);
        }

        /// <summary>
        /// Deletes a registry value in the given key
        /// </summary>
        public bool DeleteRegValue(string regPath, string regValue)
        {
            bool success = false;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath, true /*writable*/))
                {
                    if (key != null)
                    {
                        // Passing false means an absent value is not an error.
                        key.DeleteValue(regValue, false);
                    }
                }
                success = true;
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "DeleteRegValue encountered a problem deleting value '{0}' from key '{1}'.", regValue, regPath);
            }
            return success;
        }

        /// <summary>
        /// Deletes a registry value in the given key if it exists in the key.
        /// If the key doesn't exist, nothing is done.
        /// </summary>
        public bool DeleteRegValueIfExists(string regPath, string regValue)
        {
            bool success = false;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath, true /*writable*/))
                {
                    // Checked first because the single-argument DeleteValue throws on a missing
                    // value.
                    if (key != null && key.GetValue(regValue) != null)
                    {
                        key.DeleteValue(regValue);
                    }
                }
                success = true;
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "DeleteRegValueIfExists encountered a problem deleting value '{0}' from key '{1}'.", regValue, regPath);
            }
            return success;
        }

        /// <summary>
        /// Retrieves the file version from the given full path to the file and adds it to the value in the registry given the reg key, reg name and default text.
        /// 
        /// </summary>
        /// <param name="regKey"> Registry key containing the value that will be retrieved.</param>
        /// <param name="regName"> Registry value to which to store the file version string.</param>
        /// <param name="filePath">The path to the file to be versioned.</param>
        /// <param name="fileName">The filename of the file that will have the version read from.</param>
        /// <param name="defaultText"> The default version text to be stored in the registry value if any errors occur (e. g no file).</param>
        public int SetFileVersionReg(string regKey, string regName, string filePath, string fileName, string defaultText)
        {
            return SetFileVersionRegBase(regKey, regName, filePath, fileName, defaultText, HkeyLocalMachine);
        }

        /// <summary>
        /// Retrieves the file version from the given full path to the file and adds it to the value in the registry given the reg key, reg name and default text.
        /// 
        /// </summary>
        /// <param name="regKey"> Registry key containing the value that will be retrieved.</param>
        /// <param name="regName"> Registry value to which to store the file version string.</param>
        /// <param name="filePath">The path to the file to be versioned.</param>
        /// <param name="fileName">The filename of the file that will have the version read from.</param>
        /// <param name="defaultText"> The default version text to be stored in the registry value if any errors occur (e. g no file).</param>
        public int SetFileVersionRegBase(string regKey, string regName, string filePath, string fileName, string defaultText, string rootkey)
        {
            WinUtilities winUtilities = new WinUtilities();
            string fullFileVersion = winUtilities.GetFileVersion(filePath, fileName);
            if (String.IsNullOrEmpty(fullFileVersion))
            {
                // An empty or unreadable version falls back to defaultText, so a value is always
                // written.
                fullFileVersion = defaultText;
            }
            return AddStringToRegistryBase(regKey, regName, fullFileVersion, rootkey);
        }

        /// <summary>
        /// Retrieves the product version from the given full path to the file and adds it to the value in the registry given the reg key, reg name and default text.
        /// </summary>
        /// <param name="regKey"> Registry key containing the value that will be retrieved.</param>
        /// <param name="regName"> Registry value to which to store the file version string.</param>
        /// <param name="filePath">The path to the file to be versioned.</param>
        /// <param name="fileName">The filename of the file that will have the version read from.</param>
        /// <param name="defaultText"> The default version text to be stored in the registry value if any errors occur (e. g no file).</param>
        public int SetProductVersionReg(string regKey, string regName, string filePath, string fileName, string defaultText)
        {
            WinUtilities winUtilities = new WinUtilities();
            string productfileVersion = winUtilities.GetProductVersion(filePath, fileName);
            //This section is only necessary if a file has been updated along with the database and does not include the proper file versioning.
            if (String.IsNullOrEmpty(productfileVersion))
            {
                productfileVersion = defaultText;
            }
            return AddStringToRegistry(regKey, regName, productfileVersion);
        }

        /// <summary>
        /// Checks the registry to find out if the report server is local
        /// </summary>
        /// <returns>True if local, false otherwise</returns>
        public bool IsReportServerLocal(string reportServerKey)
        {
            WinUtilities winUtilities = new WinUtilities();
            string reportServerUrl = GetProductRegistryValue("", reportServerKey);
            bool isReportServerLocal = false;
            // An unset report server counts as not local.
            if (!String.IsNullOrEmpty(reportServerUrl))
            {
                isReportServerLocal = winUtilities.IsLocal(reportServerUrl);
            }
            return isReportServerLocal;
        }

        /// <summary>
        /// Examine the Registry path <paramref name="regKey" /> and see which subkey matches one
        /// of the values in the provided <paramref name="possibleProdVersions" /> list. The first
        /// match found will be used to return a single product version subkey string.
        /// </summary>
        /// <param name="regKey">This is the root path under which the subkeys are located.</param>
        /// <param name="possibleProdVersions">A pipe (||) delimited list of product versions
        /// that should be probed for in the registry.</param>
        /// <returns>A Registry path to the key to use.</returns>
        public string FindPreviousProductVersion(string regKey, string possibleProdVersions)
        {
            if (string.IsNullOrWhiteSpace(regKey) || string.IsNullOrWhiteSpace(possibleProdVersions))
            {
                return string.Empty;
            }
            var versionsList = possibleProdVersions.Split('|');

            foreach (var prodVersion in versionsList)
            {
                var keyPath = regKey + @"\" + prodVersion;

                try
                {
                    using (var k = Registry.LocalMachine.OpenSubKey(keyPath, writable: false))
                    {
                        if (null != k)
                        {
                            return prodVersion;
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex, "FindPreviousProductVersion encountered a problem opening registry key '{0}'", keyPath);
                }
            }
            return string.Empty;
        }

        public string GetPreviousProductGenericValue(string regKey, string possibleProdVersions, string regValueId)
        {
            if (string.IsNullOrEmpty(regKey) || string.IsNullOrEmpty(possibleProdVersions) || string.IsNullOrEmpty(regValueId))
            {
                return string.Empty;
            }

            if (string.IsNullOrWhiteSpace(FindPreviousProductVersion(regKey, possibleProdVersions)))
            {
                return string.Empty;
            }

            // The version is looked up again here, and the first match is used to build the path.
            return GetRegistryValue(regKey + @"\" + FindPreviousProductVersion(regKey, possibleProdVersions), regValueId);
        }


        public bool IsPreviousIonInstalled(string regKey, string version)
        {
            if (string.IsNullOrEmpty(regKey) || string.IsNullOrEmpty(version))
            {
                return false;
            }

            return !string.IsNullOrWhiteSpace(FindPreviousProductVersion(regKey, version));
        }


        /// <summary>
        /// Searches the registry HKLM\[regKey]\[ionVersion with \ substituted for |]\regValueId
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="possibleProdVersions"></param>
        /// <param name="regValueId"></param>
        /// <returns></returns>
        public string GetPreviousIonInstallLocation(string regKey, string possibleProdVersions, string regValueId)
        {
            if (string.IsNullOrEmpty(regKey) || string.IsNullOrEmpty(possibleProdVersions) || string.IsNullOrEmpty(regValueId))
            {
                return string.Empty;
            }

            var location = GetPreviousProductGenericValue(regKey, possibleProdVersions, regValueId);

            var subString = string.Empty;
            if (!string.IsNullOrWhiteSpace(location))
            {
                // Trailing backslashes are stripped one at a time. Example: "C:\App\\" gives
                // "C:\App".
                subString = location.Substring(location.Length - 1, 1);

            }

            while (string.Equals(subString, @"\"))
            {
                location = location.Remove(location.Length - 1, 1);
                subString = location.Substring(location.Length - 1, 1);
            }

            if (string.IsNullOrWhiteSpace(location))
            {
                return string.Empty;
            }

            return location;
        }

        /// <summary>
        /// Searches the registry HKLM\[regKey]\filePath[ionVersion with \ substituted for |]
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="possibleProdVersions"></param>
        /// <param name="subKey"></param>
        /// <param name="regValueId"></param>
        /// <returns></returns>
        public string GetGenericRegistryValue(string regKey, string possibleProdVersions, string subKey, string regValueId)
        {
            if (string.IsNullOrEmpty(regKey) || string.IsNullOrEmpty(possibleProdVersions) || string.IsNullOrEmpty(regValueId))
            {
                return string.Empty;
            }

            // If no version matches, ionVersion is "" and the path ends up as "regKey\\...".
            var ionVersion = FindPreviousProductVersion(regKey, possibleProdVersions);

            if (string.IsNullOrWhiteSpace(subKey))
            {
                return GetRegistryValue(regKey + @"\" + ionVersion, regValueId);
            }

            return GetRegistryValue(regKey + @"\" + ionVersion + @"\" + subKey, regValueId);
        }

        /// <summary>
        /// Finds each supported version equal to the detected one, using an ordinal, case-sensitive
        /// match. It succeeds when the detected service pack is at least the one paired with that
        /// version. Example: "7.0|8.0" with "2|0", detected "7.0" and "3", gives 3 &gt;= 2, so
        /// true. The same version may appear more than once, and any matching entry can succeed.
        /// </summary>
        public bool CheckForValidExistingProduct(string supProdVersions, string supSvcPacks, string detectedVersion, string detectedSvcPack)
        {
            if (string.IsNullOrEmpty(supProdVersions) || string.IsNullOrEmpty(supSvcPacks)
                || string.IsNullOrEmpty(detectedVersion) || string.IsNullOrEmpty(detectedSvcPack))
            {
                return false;
            }

            string[] prodVersions = supProdVersions.Split('|');
            string[] svcPacks = supSvcPacks.Split('|');

            // Versions and service packs are paired by index, so their counts must agree.
            if (prodVersions.Length != svcPacks.Length)
            {
                return false;
            }

            for (int i = 0; i < prodVersions.Length; i++)
            {
                //Check the version comparison
                if (string.Equals(prodVersions[i], detectedVersion))
                {
                    // A service pack that fails to parse is treated as 0 on either side, so
                    // unparsable values compare as equal.
                    int supportedSP = 0;
                    int.TryParse(svcPacks[i], NumberStyles.Integer,
                        CultureInfo.CurrentCulture.NumberFormat, out supportedSP);

                    int detectedSP = 0;
                    int.TryParse(detectedSvcPack, NumberStyles.Integer,
                        CultureInfo.CurrentCulture.NumberFormat, out detectedSP);

                    //check the service pack comparison.
                    if (detectedSP >= supportedSP)
                    {
                        return true;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// The database server is taken from the newer Databases\ION_Network\Server value, falling
        /// back to the older Databases\NOMServer. An instance suffix is cut off, so
        /// "PC1\SQLEXPRESS" gives "PC1". A Standalone or Primary install whose database is on
        /// another machine is reported as an application server.
        /// </summary>
        public string CheckSetupType()
        {
            string setupType = this.GetProductRegistryValue("", "SetupType");
            string machineName = this.GetProductRegistryValue(@"Databases\ION_Network", "Server");
            if (String.IsNullOrEmpty(machineName))
            {
                machineName = this.GetProductRegistryValue("Databases", "NOMServer");
            }

            string strippedMachineName = null;
            int index = machineName.LastIndexOf('\\');
            if (index == -1)
            {
                strippedMachineName = machineName;
            }
            else
            {
                strippedMachineName = machineName.Substring(0, index);
            }

            WinUtilities winUtil = new WinUtilities();

            if (setupType.Contains("Standalone") || setupType.Contains("Primary"))
            {
                if (!winUtil.IsLocal(strippedMachineName))
                {
                    return "AppServer|ApplicationServer|WebApp";
                }
            }

            return setupType;

        }

        /// <summary>
        /// Same rule as CheckSetupType, but it reads from the ProductInfo COM object and returns
        /// the single type "AppServer".
        /// </summary>
        public string DetectExistingSetupType()
        {
            WinUtilities winUtil = new WinUtilities();
            string setupType = winUtil.GetComObjectProperty("ProductInfo.ProductInfo", "SetupType");
            string machineName = winUtil.GetComObjectProperty("ProductInfo.ProductInfo", "IONMachineName");

            string strippedMachineName = null;
            int index = machineName.LastIndexOf('\\');
            if (index == -1)
            {
                strippedMachineName = machineName;
            }
            else
            {
                strippedMachineName = machineName.Substring(0, index);
            }

            if (setupType.Contains("Standalone") || setupType.Contains("Primary"))
            {
                if (!winUtil.IsLocal(strippedMachineName))
                {
                    return "AppServer";
                }
            }

            return setupType;

        }

        public bool IsRegistryKeyValueSet(string keyPath, string keyName, string expectedValue)
        {
            bool ret = false;
            try
            {
                if (keyPath != null && keyName != null && expectedValue != null)
                {
                    var currentValue = GetValueFromHKEYLocalMachine(keyPath.Trim(), keyName.Trim());

                    if (!string.IsNullOrWhiteSpace(currentValue))
                    {
                        // Compared after trimming and upper-casing. A missing or whitespace value
                        // is logged and returns false.
                        ret = (currentValue.Trim().ToUpper() == expectedValue.Trim().ToUpper());
                        if (!ret)
                        {
                            GlobalLog.LogError("Unexpected registry key value.  Path {0}, Name {1}, Expected Value: {2}.  Actual Value: {3}",
                                keyPath, keyName, expectedValue, currentValue);
                        }
                    }
                    else
                    {
                        GlobalLog.LogError("IsRegistryKeyValueSet is missing registry key value.  Path {0}, Name {1}, Expected Value: {2}.",
                            keyPath, keyName, expectedValue);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "IsRegistryKeyValueSet encountered a problem.  Path {0}, Name {1}, Expected Value: {2}.",
                    keyPath, keyName, expectedValue);
                ret = false;
            }

            return ret;
        }

        public bool DeleteRegPathIfExistsBase(string regPath, string rootkey)
        {
            try
            {
                // The case match on the root name is exact and case-sensitive, and anything else
                // goes to HKLM. Any failure is swallowed and true is returned.
                switch (rootkey)
                {
                    case HkeyLocalMachine:
                        if (Registry.LocalMachine.OpenSubKey(regPath) != null)
                        {
                            Registry.LocalMachine.DeleteSubKeyTree(regPath);
                        }
                        break;
                    case HkeyCurrentUser:
                        if (Registry.CurrentUser.OpenSubKey(regPath) != null)
                        {
                            Registry.CurrentUser.DeleteSubKeyTree(regPath);
                        }
                        break;
                    default:
                        if (Registry.LocalMachine.OpenSubKey(regPath) != null)
                        {
                            Registry.LocalMachine.DeleteSubKeyTree(regPath);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                //failures are intentionally ignored.
            }

            return true;
        }
        /// <summary>
        /// Deletes a registry key and all its child keys
        /// </summary>
        /// <param name="regPath"></param>
        /// <returns></returns>
        public bool DeleteRegPathIfExists(string regPath)
        {
            return DeleteRegPathIfExistsBase(regPath, HkeyLocalMachine);
        }

        private static string GetValueFromHKEYLocalMachine(string keyPath, string keyName)
        {
            var ret = string.Empty;
            var reg = Registry.LocalMachine.OpenSubKey(keyPath);
            if (reg != null)
            {
                // The name lookup uses ordinal, case-sensitive LINQ Contains on the returned value
                // names.
                if (reg.GetValueNames().Contains(keyName))
                {
                    ret = reg.GetValue(keyName).ToString();
                }

                reg.Close();
                reg.Dispose();
            }

            return ret;
        }


        /// <summary>
        /// Joins the pieces with exactly one '\' between them and none at the end. Example:
        /// ("\\\\", "PC1", "share") gives "\\PC1\share". An empty piece still adds a separator, but
        /// a trailing one is trimmed, so (key, "") gives key. A null piece throws.
        /// </summary>
        private string AppendToPath(params string[] pathStrings)
        {
            string fullpath = "";

            foreach (var piece in pathStrings)
            {
                if (piece.EndsWith(@"\"))
                {
                    fullpath = fullpath + piece;
                }
                else
                {
                    fullpath = fullpath + piece + @"\";
                }
            }

            fullpath = fullpath.TrimEnd(new[] { '\\' });

            return fullpath;

        }

        private RegistryKey OpenKeyInView(string key, string registryView)
        {
            RegistryKey regKey = null;
            RegistryView regView = RegistryView.Default;
            // Enum.IsDefined checks exact, case-sensitive names, so only names such as
            // "Registry64" pass. The ignoreCase on Parse never changes the result. An unrecognised
            // view returns null, which callers read as "not found".
            if (Enum.IsDefined(typeof(RegistryView), registryView))
            {
                regView = (RegistryView)Enum.Parse(typeof(RegistryView), registryView, true);
            }
            else
            {
                SetupLog.Write(string.Format("RegistryView '{0}' not recognized", registryView));
                return null;
            }

            try
            {
                using (var localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView))
                {
                    if (localMachineKey != null)
                    {
                        regKey = localMachineKey.OpenSubKey(key, false);
                    }
                }
            }
            catch (Exception ex)
            {
                SetupLog.Write(string.Format("Error opening key in registry view. Exception: {0}. InnerException: {1}", ex.Message, ex.InnerException));
                return null;
            }

            return regKey;
        }
    }
}
