using System;
using System.IO;

namespace Org.Melrotor.MisaTo.ACenter
{
    /// <summary>
    /// Where the configuration lives: beside the program in portable mode (a file named
    /// "portable" beside it says so), else in the user's application data.
    /// </summary>
    public static class ConfigUtils
    {
        private static string programFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static bool inPortableMode
        {
            get { return File.Exists(Path.Combine(programFolder, "portable")); }
        }

        public static string configPath
        {
            get
            {
                if (inPortableMode)
                    return Path.GetFullPath(programFolder).TrimEnd(Path.DirectorySeparatorChar);
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(Path.Combine(appData, "Melrotor Systems"), "MisaTo");
            }
        }
    }
}
