/*
 * Reads and writes string values under the current user's registry key for the application,
 * opening and closing the key on each access.
 */
using System;
using Microsoft.Win32;

namespace YLLibs
{
    /// <summary>
    /// String settings stored under HKEY_CURRENT_USER\Software\&lt;appKey&gt;.
    /// </summary>
    public class RegSettings
    {
        private string keyPath;

        public RegSettings(string appKey)
        {
            keyPath = "Software\\" + appKey;
        }

        /// <summary>
        /// The stored string, or defaultValue when nothing is stored under name.
        /// </summary>
        public string this[string name, string defaultValue]
        {
            get
            {
                // OpenSubKey gives null when the key does not exist yet, so a read never creates
                // it and returns defaultValue.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
                {
                    object value = key == null ? null : key.GetValue(name);
                    // A stored value that is not a string comes back through ToString.
                    return value == null ? defaultValue : value.ToString();
                }
            }
        }

        public string this[string name]
        {
            set
            {
                // CreateSubKey opens the key, or creates it on the first write.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
                {
                    key.SetValue(name, value);
                }
            }
        }
    }
}
