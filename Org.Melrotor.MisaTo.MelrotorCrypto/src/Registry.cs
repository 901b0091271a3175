using Microsoft.Win32;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    public static class Registry
    {
        /// <summary>
        /// Opens a key given as "HKLM\SOFTWARE\...", or returns null when it does not exist.
        /// </summary>
        public static RegistryKey getRegistryPath(string path)
        {
            return Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path.Substring(path.IndexOf('\\') + 1));
        }
    }
}
