using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Resources;
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using Org.Melrotor.MisaTo.PKCS11_proxy;

namespace Org.Melrotor.MisaTo.Firma
{
    /// <summary>
    /// The plugin's state, set by the host through PluginConnect, and its configuration: a
    /// SignConfig and a FirmaConfiguration kept in firma.xml in the folder setDirConfig gives.
    /// </summary>
    static class Principal
    {
        [SettingsProvider(typeof(CustomXmlSettingsProvider))]
        internal sealed class FirmaSettings : ApplicationSettingsBase
        {
            [UserScopedSetting]
            public SignConfig signConfig
            {
                get { return (SignConfig)this["signConfig"]; }
                set { this["signConfig"] = value; }
            }

            [UserScopedSetting]
            public FirmaConfiguration firmaConfiguration
            {
                get { return (FirmaConfiguration)this["firmaConfiguration"]; }
                set { this["firmaConfiguration"] = value; }
            }
        }

        public static ResourceManager resmgr;
        public static PKCS11Control pkcs11Control;
        public static GlobalCertStores globalCertStores;
        public static string xsVersion;
        public static string mainPath;
        public static string globalConfigPath;
        /// <summary>The chosen certificate, null until one is chosen.</summary>
        public static ManageCert manageCert;
        private static SignConfig sc;
        private static FirmaConfiguration fc;
        private static string configFolder;
        private static FirmaSettings settings;

        static Principal()
        {
            SystemTSA.initSystemTSA();
        }

        public static SignConfig signConfig
        {
            get { Load(); return sc; }
        }

        public static FirmaConfiguration firmaConfiguration
        {
            get { Load(); return fc; }
        }

        /// <summary>
        /// The folder of the configuration. It is read at its first use, so the host's migration
        /// of older settings (migrateV1) comes in before a first configuration is made.
        /// </summary>
        public static string setDirConfig
        {
            set
            {
                configFolder = value;
                settings = null;
            }
        }

        /// <summary>
        /// Reads firma.xml. The first time it is made with the defaults and what the settings of
        /// older versions held, and saved.
        /// </summary>
        private static void Load()
        {
            if (settings != null || configFolder == null)
                return;
            string path = Path.Combine(configFolder, "firma.xml");
            settings = new FirmaSettings();
            CustomXmlSettingsProvider.SetConfigurationAssemblies(settings, new List<Assembly>() { typeof(Principal).Assembly, typeof(SignConfig).Assembly });
            CustomXmlSettingsProvider.SetConfigurationPath(settings, path);
            if (!File.Exists(path) || settings.signConfig == null || settings.firmaConfiguration == null)
            {
                sc = new SignConfig(true);
                fc = new FirmaConfiguration(true);
                MigrateConfig.migrate(sc, fc);
            }
            else
            {
                sc = settings.signConfig;
                fc = settings.firmaConfiguration;
            }
            sc.Fix();
            fc.Fix();
            if (fc.infoCert == null)
                fc.infoCert = new StoreManager.preloadInfo(null, null, null, null, 0);
            Save();
        }

        public static void Save()
        {
            if (settings == null)
                return;
            sc.genericConfig.xsVersion = xsVersion;
            ManageCert.cacheMinutes = fc.timeCache;
            settings.signConfig = sc;
            settings.firmaConfiguration = fc;
            settings.Save();
        }

        /// <summary>
        /// Takes a new PKCS#11 control into use: a certificate chosen before may have been on a
        /// token of the old one, so it is chosen again.
        /// </summary>
        public static void UpPkcs11()
        {
            if (fc != null && fc.infoCert != null && fc.infoCert.certType != 0)
                manageCert = null;
        }

        /// <summary>
        /// Brings the built-in TSA servers up to this version's list (the user's stay) and marks
        /// the migration done.
        /// </summary>
        public static void MigrateTimeStamp()
        {
            SystemTSA.initSystemTSA();
            if (fc != null)
                fc.Fix();
            Properties.Settings.Default.migrateTSA = false;
        }
    }
}
