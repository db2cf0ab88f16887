/*
 * Saves and reads string settings under one per-application key in the current user's registry, so
 * a value written in one run can be read in the next.
 */
namespace DMI
{
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// String values kept under HKEY_CURRENT_USER\Software\ followed by the application's product name.
    /// </summary>
    public static class DMIRegistryFunctions
    {
        public static void saveValueToHKCUApplication(string name, string value)
        {
            // CreateSubKey creates the key when it is absent, so saving works before anything was
            // ever stored.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ApplicationKeyName()))
            {
                key.SetValue(name, value);
            }
        }

        public static string loadValueFromHKCUApplication(string name, string defaultValue)
        {
            // OpenSubKey returns null when the key does not exist yet, hence the fallback below.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ApplicationKeyName()))
            {
                if (key == null)
                {
                    return defaultValue;
                }
                // GetValue returns defaultValue when the name is missing; other value kinds come
                // back through ToString.
                return key.GetValue(name, defaultValue).ToString();
            }
        }

        private static string ApplicationKeyName()
        {
            return @"Software\" + Application.ProductName;
        }
    }
}
