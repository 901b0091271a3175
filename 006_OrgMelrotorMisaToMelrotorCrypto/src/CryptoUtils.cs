using System.IO;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    public static partial class CryptoUtils
    {
        /// <summary>
        /// Creates the folder with every missing parent.
        /// </summary>
        public static void createRecursiveFolder(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
