using System.Resources;

namespace Installer.InstallerUtil
{
    /// <summary>
    /// Helpers shared by the installer classes: input cleaning and the localized log text.
    /// </summary>
    public class CommonClass
    {
        private static readonly ResourceManager _mResourceManager = new ResourceManager(typeof(CommonClass));

        /// <summary>
        /// Removes leading and trailing white space and keeps inner spaces, so "  Acme Corp  "
        /// gives "Acme Corp". A null value gives null.
        /// </summary>
        /// <param name="value">text to clean</param>
        /// <returns>the trimmed text</returns>
        public static string RemoveWhiteSpace(string value)
        {
            return value == null ? null : value.Trim();
        }

        /// <summary>
        /// Gets the localized log text stored under the given key in CommonClass.resx.
        /// </summary>
        /// <param name="key">resource key, for example LOG_SetupCalledBeforeInitProductReg</param>
        /// <returns>the text for the current UI culture</returns>
        public string GetLogString(string key)
        {
            return _mResourceManager.GetString(key);
        }
    }
}
