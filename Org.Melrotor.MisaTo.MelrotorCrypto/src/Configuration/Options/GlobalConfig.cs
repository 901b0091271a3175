using System.Collections.Generic;

namespace Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.Options
{
    /// <summary>
    /// The program's own settings, kept in global.xml.
    /// </summary>
    [CustomSerializable]
    public class GlobalConfig
    {
        /// <summary>"auto" or a culture name such as "fr".</summary>
        [CustomSerializable]
        public string language;
        [CustomSerializable]
        public string PathLOG;
        [CustomSerializable]
        public bool enabledLOG;
        [CustomSerializable]
        public string uniqueID;
        [CustomSerializable]
        public bool enabledP11;
        /// <summary>Paths of the PKCS#11 libraries loaded when enabledP11 is set.</summary>
        [CustomSerializable]
        public List<string> libreriasP11;
        [CustomSerializable]
        public bool enabledUpdates;
        [CustomSerializable]
        public string lastAppVersionRunning;
        /// <summary>
        /// Where the newest versions are told: a text file with a line "code version [address]"
        /// for the program (code "MisaTo") and for each upgrade plugin (its product code). Empty
        /// means no check.
        /// </summary>
        [CustomSerializable]
        public string updateURL;

        public GlobalConfig()
        {
        }

        public GlobalConfig(bool doDefaultInitialization) : this()
        {
            if (doDefaultInitialization)
            {
                language = "auto";
                PathLOG = "";
                enabledLOG = false;
                enabledP11 = false;
                libreriasP11 = new List<string>();
                enabledUpdates = true;
            }
        }
    }
}
