using System;
using System.IO;

namespace Org.Melrotor.MisaTo.MelrotorCrypto.Configuration
{
    /// <summary>
    /// A path stored relative to a known folder: "MD:" the user's documents, "RE:" the program's
    /// folder; without a prefix it is taken as it is. Backslashes and slashes both separate
    /// folders. Used as a string it is the absolute path.
    /// </summary>
    public class CustomPath
    {
        private const string MyDocuments = "MD:";
        private const string ProgramFolder = "RE:";

        private string customString;

        private CustomPath(string customString)
        {
            this.customString = customString;
        }

        public static CustomPath FromCustomString(string customString)
        {
            return new CustomPath(customString);
        }

        public void setFromCustomString(string customString)
        {
            this.customString = customString;
        }

        private static string BaseFolder(string prefix)
        {
            if (prefix == MyDocuments)
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public string GetAbsolutePath()
        {
            if (customString == null)
                return null;
            string path = customString.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            foreach (string prefix in new string[] { MyDocuments, ProgramFolder })
            {
                if (path.StartsWith(prefix))
                {
                    string rest = path.Substring(prefix.Length).TrimStart(Path.DirectorySeparatorChar);
                    return Path.GetFullPath(Path.Combine(BaseFolder(prefix), rest));
                }
            }
            return path;
        }

        /// <summary>
        /// The stored form of a path: under the program's folder or the documents it gets the
        /// matching prefix (the longer base wins); a path that already has a prefix stays.
        /// </summary>
        public static string CalculateCompressedPath(string path)
        {
            if (path == null || path.StartsWith(MyDocuments) || path.StartsWith(ProgramFolder))
                return path;
            string full = FromCustomString(path).GetAbsolutePath();
            string best = null;
            string bestBase = "";
            foreach (string prefix in new string[] { MyDocuments, ProgramFolder })
            {
                string baseFolder = Path.GetFullPath(BaseFolder(prefix)).TrimEnd(Path.DirectorySeparatorChar);
                if (baseFolder.Length > bestBase.Length
                    && (full == baseFolder || full.StartsWith(baseFolder + Path.DirectorySeparatorChar)))
                {
                    bestBase = baseFolder;
                    best = prefix + full.Substring(baseFolder.Length).TrimStart(Path.DirectorySeparatorChar);
                }
            }
            return best != null ? best : path;
        }

        /// <summary>
        /// Creates the folder that holds the file at path.
        /// </summary>
        public static void EnsurePath(string path)
        {
            string folder = Path.GetDirectoryName(FromCustomString(path).GetAbsolutePath());
            if (!Utils.isEmpty(folder))
                CryptoUtils.createRecursiveFolder(folder);
        }

        public override string ToString()
        {
            return GetAbsolutePath();
        }

        public static implicit operator string(CustomPath path)
        {
            return path == null ? null : path.GetAbsolutePath();
        }
    }
}
