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
        public static SignConfig signConfig;
        public static FirmaConfiguration firmaConfiguration;
        private static FirmaSettings settings;

        static Principal()
        {
            SystemTSA.initSystemTSA();
        }

        /// <summary>
        /// Reads the configuration kept in that folder. The first time it is made with the
        /// defaults and what the settings of older versions held, and saved.
        /// </summary>
        public static string setDirConfig
        {
            set
            {
                string path = Path.Combine(value, "firma.xml");
                settings = new FirmaSettings();
                CustomXmlSettingsProvider.SetConfigutarionAssemblies(settings, new List<Assembly>() { typeof(Principal).Assembly, typeof(SignConfig).Assembly });
                CustomXmlSettingsProvider.SetConfigutarionPath(settings, path);
                if (!File.Exists(path) || settings.signConfig == null || settings.firmaConfiguration == null)
                {
                    signConfig = new SignConfig(true);
                    firmaConfiguration = new FirmaConfiguration(true);
                    MigrateConfig.migrate(signConfig, firmaConfiguration);
                }
                else
                {
                    signConfig = settings.signConfig;
                    firmaConfiguration = settings.firmaConfiguration;
                }
                signConfig.Fix();
                firmaConfiguration.Fix();
                if (firmaConfiguration.infoCert == null)
                    firmaConfiguration.infoCert = new StoreManager.preloadInfo(null, null, null, null, 0);
                Save();
            }
        }

        public static void Save()
        {
            if (settings == null)
                return;
            signConfig.genericConfig.xsVersion = xsVersion;
            settings.signConfig = signConfig;
            settings.firmaConfiguration = firmaConfiguration;
            settings.Save();
        }

        /// <summary>
        /// Takes a new PKCS#11 control into use: a certificate chosen before may have been on a
        /// token of the old one, so it is chosen again.
        /// </summary>
        public static void UpPkcs11()
        {
            if (firmaConfiguration != null && firmaConfiguration.infoCert != null && firmaConfiguration.infoCert.certType != 0)
                manageCert = null;
        }

        /// <summary>
        /// Brings the built-in TSA servers up to this version's list (the user's stay) and marks
        /// the migration done.
        /// </summary>
        public static void MigrateTimeStamp()
        {
            SystemTSA.initSystemTSA();
            if (firmaConfiguration != null)
                firmaConfiguration.Fix();
            Properties.Settings.Default.migrateTSA = false;
        }
    }
}
