using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.VisualBasic;

namespace Installer.InstallerUtil
{
    /// <summary>
    /// Questions about this machine and its files: versions, locality and COM object properties.
    /// </summary>
    public class WinUtilities
    {
        /// <summary>
        /// Gets the file version of a file.
        /// </summary>
        /// <param name="filePath">folder of the file</param>
        /// <param name="fileName">name of the file</param>
        /// <returns>the file version, or "" when the file cannot be read</returns>
        public string GetFileVersion(string filePath, string fileName)
        {
            return GetVersionInfo(filePath, fileName, info => info.FileVersion);
        }

        /// <summary>
        /// Gets the product version of a file.
        /// </summary>
        /// <param name="filePath">folder of the file</param>
        /// <param name="fileName">name of the file</param>
        /// <returns>the product version, or "" when the file cannot be read</returns>
        public string GetProductVersion(string filePath, string fileName)
        {
            return GetVersionInfo(filePath, fileName, info => info.ProductVersion);
        }

        /// <summary>
        /// Tells whether a machine name, or the host of a URL, names this machine. ".", "localhost",
        /// a loopback address and this machine's name are local; case is ignored.
        /// </summary>
        /// <param name="machineNameOrUrl">for example "PC1", "." or "http://PC1/ReportServer"</param>
        /// <returns>true if it is this machine</returns>
        public bool IsLocal(string machineNameOrUrl)
        {
            Uri uri;
            string host = machineNameOrUrl;
            if (Uri.TryCreate(machineNameOrUrl, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host))
            {
                host = uri.Host;
            }

            IPAddress address;
            return new[] { ".", "localhost", Environment.MachineName }.Contains(host, StringComparer.OrdinalIgnoreCase)
                || (IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address));
        }

        /// <summary>
        /// Creates the COM object registered under a ProgId and reads one of its properties.
        /// </summary>
        /// <param name="progId">for example "ProductInfo.ProductInfo"</param>
        /// <param name="propertyName">name of the property to read</param>
        /// <returns>the property as text, or "" when it cannot be read</returns>
        public string GetComObjectProperty(string progId, string propertyName)
        {
            try
            {
                object comObject = Interaction.CreateObject(progId);
                object value = Interaction.CallByName(comObject, propertyName, CallType.Get);
                return value == null ? string.Empty : value.ToString();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "GetComObjectProperty could not read {0} of {1}.", propertyName, progId);
                return string.Empty;
            }
        }

        private static string GetVersionInfo(string filePath, string fileName, Func<FileVersionInfo, string> part)
        {
            try
            {
                return part(FileVersionInfo.GetVersionInfo(Path.Combine(filePath, fileName))) ?? string.Empty;
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not read the version of {0} in {1}.", fileName, filePath);
                return string.Empty;
            }
        }
    }
}
