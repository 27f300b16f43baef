// STAND-IN: the ProductInfo COM server belongs to the installed product and cannot be had here.
// This class takes its place for WinUtilities.GetComObjectProperty: under Mono,
// Interaction.CreateObject("ProductInfo.ProductInfo") creates the loaded class with this ProgId.
// It reports only what its caller set beforehand.
using System.Runtime.InteropServices;

namespace ProductInfo
{
    /// <summary>
    /// Stand-in for the installed product's ProductInfo COM object.
    /// </summary>
    [ComVisible(true)]
    [ProgId("ProductInfo.ProductInfo")]
    public class ProductInfo
    {
        /// <summary>
        /// What every new object reports as SetupType.
        /// </summary>
        public static string InstalledSetupType = string.Empty;

        /// <summary>
        /// What every new object reports as IONMachineName.
        /// </summary>
        public static string InstalledMachineName = string.Empty;

        /// <summary>
        /// The installed setup type, for example "Standalone".
        /// </summary>
        public string SetupType
        {
            get { return InstalledSetupType; }
        }

        /// <summary>
        /// The machine of the product's database server, for example "PC1\SQLEXPRESS".
        /// </summary>
        public string IONMachineName
        {
            get { return InstalledMachineName; }
        }
    }
}
