using System;
using Microsoft.Win32;

namespace Craigslist
{
    /// <summary>
    /// Keeps one open registry key and reads or writes its values.
    /// </summary>
    public class QuickRegistry
    {
        private RegistryKey currentKey;

        // Opens an existing sub key under the root named by its full name, e.g. "HKEY_CURRENT_USER".
        public void OpenKey(string root, string subKey, bool writable)
        {
            currentKey = Root(root).OpenSubKey(subKey, writable);
            if (currentKey == null)
                throw new ArgumentException("No such key: " + root + "\\" + subKey);
        }

        // The current key's value, null where there is none.
        public object GetValue(string name)
        {
            return currentKey.GetValue(name);
        }

        // Creates the sub key, or opens it where it exists.
        public void CreateKey(string root, string subKey)
        {
            currentKey = Root(root).CreateSubKey(subKey);
        }

        public void SetValue(string name, object value)
        {
            currentKey.SetValue(name, value);
        }

        private static RegistryKey Root(string root)
        {
            return RegistryKey.OpenBaseKey((RegistryHive)Enum.Parse(typeof(RegistryHive),
                root.Replace("HKEY_", "").Replace("_", ""), true), RegistryView.Default);
        }
    }
}
