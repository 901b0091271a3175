using Microsoft.Win32;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    public static class Registry
    {
        /// <summary>
        /// Opens a key given as "HKLM\SOFTWARE\...", or returns null when it does not exist.
        /// HKLM, HKCU, HKCR and HKU, or their long names, are the hives.
        /// </summary>
        public static RegistryKey getRegistryPath(string path)
        {
            int cut = path.IndexOf('\\');
            string hive = (cut < 0 ? path : path.Substring(0, cut)).ToUpperInvariant();
            string subKey = cut < 0 ? "" : path.Substring(cut + 1);
            RegistryKey root;
            switch (hive)
            {
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    root = Microsoft.Win32.Registry.LocalMachine; break;
                case "HKCU":
                case "HKEY_CURRENT_USER":
                    root = Microsoft.Win32.Registry.CurrentUser; break;
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    root = Microsoft.Win32.Registry.ClassesRoot; break;
                case "HKU":
                case "HKEY_USERS":
                    root = Microsoft.Win32.Registry.Users; break;
                default:
                    return null;
            }
            return subKey.Length == 0 ? root : root.OpenSubKey(subKey);
        }
    }
}
