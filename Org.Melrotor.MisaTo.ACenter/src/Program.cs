/*
 * Starts the application: reads language and silent switches, loads or migrates the global XML
 * configuration, loads plugins into the main window, links them through string-keyed setProperty
 * and getProperty calls, and then runs the window. Configuration is handled first because plugin
 * setup, logging and PKCS#11 loading all read settings.gconfig. When global.xml is absent, the
 * legacy settings are upgraded, tryMigrateV1 may collect version-1 values into oldValues, and
 * migrateConfigXML builds the new configuration. After one setup loop over all plugins, the sign,
 * verify and pdfreports plugins receive shared objects such as the PKCS#11 control, certificate
 * stores, report manager, language and main path. Most steps sit in a try with an empty catch, so
 * a failing step is skipped and startup continues.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Org.Melrotor.MisaTo.PluginBase;
using Org.Melrotor.MisaTo.PKCS11_proxy;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Microsoft.Win32;
using System.Configuration;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.Options;


namespace Org.Melrotor.MisaTo.ACenter
{
    static class Program
    {
        /// <summary>
        /// Read from the assembly's GuidAttribute; the array[0] index requires that attribute to be
        /// present.
        /// </summary>
        public static string misato_code = getAssemblyGuid();
        public static MainSuite suite = null;
        /**************** PLUGIN THEME CODE ******************/
        public static bool themeActive = false;
        public static System.Drawing.Image themeImage = null;
        public static string themeUrl = null;
        /// <summary>
        /// Holds plugins whose type has bit 16 set and that report a non-empty product code, keyed
        /// by that code. It is filled in Main's plugin loop.
        /// </summary>
        public static Dictionary<string,PluginConnect.PluginInfo> upgrade_plugins  = new Dictionary<string,PluginConnect.PluginInfo>();
        public static DatosNoticias pluginThemeDefNews=null;
        /***************** PLUGIN THEME END ******************/
        private static bool onUpgrade = false;
        public static PKCS11Control pkcs11Control = new PKCS11Control();
        /// <summary>
        /// Maps names to plugins and comes from Loader.getPluginsInfo. It stays null until that
        /// call succeeds, and later code looks plugins up by the names sign, verify and pdfreports.
        /// </summary>
        public static Dictionary<string, PluginConnect.PluginInfo> plugins = null;
        public static Settings settings = Settings.Default;
        public static Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.CustomPath GlobalConfigPath;
        /// <summary>
        /// Holds extra certificates gathered by LoadExtraStores; the same object is handed to the
        /// sign and verify plugins.
        /// </summary>
        private static GlobalCertStores globalStores = new GlobalCertStores();
        /// <summary>
        /// Values read from a version-1 user.config by tryMigrateV1. A non-empty map makes Main
        /// pass them to the "sign" plugin's migrateV1 and copy uniqueID.
        /// </summary>
        private static Dictionary<string, object> oldValues = new Dictionary<string, object>();

        /// <summary>
        /// Returns the basedll and extensiondll folders beside the entry assembly, which form the
        /// first group of folders searched for plugins.
        /// </summary>
        private static List<String> getProgramDirs()
        {
            List<String> a = new List<string>();

            Assembly ensamblado = Assembly.GetEntryAssembly();
            a.Add(Path.Combine(Path.GetDirectoryName(ensamblado.Location), "basedll"));
            a.Add(Path.Combine(Path.GetDirectoryName(ensamblado.Location), "extensiondll"));

            return a;
        }

        private static string getAssemblyGuid()
        {
            object[] array = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
            return ((GuidAttribute)array[0]).Value;
        }

        #region "PROVISIONAL"

        /// <summary>
        /// A fixed culture for number parsing in UnserializeBaseType, so "1.5" is always read with
        /// a dot as the decimal separator, whatever the user's culture.
        /// </summary>
        private static CultureInfo enUs = new CultureInfo("en-US", false);

        #endregion

        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main(string[] argv)
        {
            bool silent = false;
            string lang = null;
            // A later argument overrides an earlier one. A two-letter argument is kept as given,
            // so "EN" stays "EN". Longer arguments map by prefix, so "english" gives "en" and
            // "automatic" gives "auto", and "silent" must match as the whole word.
            for (int i = 0; i < argv.Length; i++)
            {
                if (Regex.Match(argv[i], "^[a-z][a-z]$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript).Success)
                    lang = argv[i];
                else if (argv[i].ToLower().StartsWith("en"))
                    lang = "en";
                else if (argv[i].ToLower().StartsWith("es"))
                    lang = "es";
                else if (argv[i].ToLower().StartsWith("auto"))
                    lang = "auto";
                else if (argv[i].ToLower().Equals("silent", StringComparison.InvariantCultureIgnoreCase))
                    silent = true;
            } // end for

            bool newData = false;
            /*********** CONFIGURATION REWRITE **************/
            try
            {
                // setupConfigXML returns false when global.xml does not exist yet. Only in that
                // case is the legacy .NET settings upgrade tried and the new configuration built
                // by migrateConfigXML.
                if (!setupConfigXML())
                {
                    /**
                     * Todavía tiene que estar aquí el código para actualizar
                     * desde configuraciones antiguas.
                     */
                    if (Properties.Settings.Default.callUpgrade)
                    {
                        // This flag makes the plugin loop call each plugin's upgradeConfig.
                        onUpgrade = true;
                        try
                        {
                            // Upgrade brings in the user settings of the previous installed
                            // version. If RunVersion is still empty afterwards, control goes to
                            // tryMigrateV1, which looks for version-1 user.config files.
                            Properties.Settings.Default.Upgrade();
                            string oldRunVersion = Properties.Settings.Default.RunVersion;
                            if (Utils.isEmpty(oldRunVersion))
                            {
                                Properties.Settings.Default.RunVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                                tryMigrateV1();
                            }
                            else
                            {
                                Properties.Settings.Default.RunVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                            }
                        }
                        catch { }
                        // Cleared even when the upgrade above threw, because the empty catch falls
                        // through to this line.
                        Properties.Settings.Default.callUpgrade = false;
                    }
                    migrateConfigXML();
                }
            }
            catch { }
            string AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Recorded on every start, but written to disk only if newData later triggers
            // settings.Save.
            settings.gconfig.lastAppVersionRunning = AssemblyVersion;

            if (lang != null)
            {
                // A language given on the command line replaces the stored one and forces a save.
                settings.gconfig.language = lang;
                newData = true;
            }


            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try { Utils.setupCulture(settings.gconfig.language, silent); }
            catch (Exception) { }

            #region CONFIGURACION DE LA COMUNICACION ENTRE MISATO Y LOS PLUGINS-DLLs (NO ELIMINAR ESTE COMENTARIO)

            // Plugins get LogReg.Log as their log sink before any plugin is loaded.
            PluginConnect.setupLog(LogReg.Log);

            #endregion

            // ajustes relacionados con el límite de conexiones desde y hacia servidores
            try
            {
                Utils.setupConnectionConfig();
            }
            catch { }

            // The main window must exist before loading, because Loader.LoadPlugins receives it.
            suite = new MainSuite();

            #region Se cargan los plugins...

            // Plugins shipped with the program load first. Plugins in the registry-listed folders
            // from getPluginPaths load second, and that call passes true.
            Loader.LoadPlugins(getProgramDirs(), suite);
            Loader.LoadPlugins(getPluginPaths(), suite, true);

            plugins = null;

            try
            {
                plugins = Loader.getPluginsInfo();

                // Each plugin is set up inside its own try. An exception stops only the remaining
                // steps for that plugin, and setDirConfig, the last step, is then never sent to
                // it.
                foreach (KeyValuePair<string, PluginConnect.PluginInfo> kvp in plugins)
                {
                    try
                    {
                        // carga de funciones y atributos del plugin.
                        PluginConnect p = kvp.Value.plugin;

                        // Paso de métodos auxiliares al plugin.
                        p.setProperty("updateLabel", new Org.Melrotor.MisaTo.PluginBase.Delegates.Proc<String, String>(suite.refreshLabel));
                        p.setProperty("setVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString());

                        // Rutas relativas
                        p.setProperty("setGlobalConfigPath", ConfigUtils.configPath.ToString());

                        // upgradeConfig is called only on a start where the legacy settings
                        // upgrade ran, and only if the plugin exposes it.
                        if (onUpgrade)
                        {
                            Org.Melrotor.MisaTo.PluginBase.Delegates.Proc upgradeMethod = (Org.Melrotor.MisaTo.PluginBase.Delegates.Proc)p.getProperty("upgradeConfig");
                            if (upgradeMethod != null)
                                upgradeMethod();
                        }

                        #region PLUGIN THEME CODE...

                        // Only the first plugin with type bit 8 that returns at least one news
                        // entry activates the theme. Image and URL are stored before that test, so
                        // a theme plugin with an empty news list still sets themeImage and
                        // themeUrl, and a later theme plugin can overwrite them.
                        if (!themeActive && (p.type & 8) == 8)
                        {
                            try
                            {
                                Org.Melrotor.MisaTo.PluginBase.Delegates.Func<System.Drawing.Image> getImageFunc = (Org.Melrotor.MisaTo.PluginBase.Delegates.Func<System.Drawing.Image>)p.getProperty("getImage");
                                Org.Melrotor.MisaTo.PluginBase.Delegates.Func<String> getUrlFunc = (Org.Melrotor.MisaTo.PluginBase.Delegates.Func<String>)p.getProperty("getUrl");
                                Org.Melrotor.MisaTo.PluginBase.Delegates.Func<String> getNewsTitleFunc = (Org.Melrotor.MisaTo.PluginBase.Delegates.Func<String>)p.getProperty("getNewsTitle");
                                Org.Melrotor.MisaTo.PluginBase.Delegates.Func<List<Dictionary<string, string>>> getNewsFunc = (Org.Melrotor.MisaTo.PluginBase.Delegates.Func<List<Dictionary<string, string>>>)p.getProperty("getNews");

                                if (getImageFunc != null)
                                    themeImage = getImageFunc();

                                if (getUrlFunc != null)
                                    themeUrl = getUrlFunc();

                                String newsTitle = null;
                                if (getNewsTitleFunc != null)
                                    newsTitle = getNewsTitleFunc();
                                List<Dictionary<string, string>> newsData = null;
                                // Any exception in this block, including one from getNews, is
                                // absorbed by the catch below. themeActive then stays false, so
                                // the next plugin with bit 8 is tried.
                                newsData = getNewsFunc();

                                if (newsData.Count > 0)
                                {
                                    pluginThemeDefNews = new DatosNoticias();
                                    pluginThemeDefNews.Datos = newsData;
                                    pluginThemeDefNews.Titulo = newsTitle;
                                    themeActive = true;
                                }

                            }
                            catch { }
                        }

                        #endregion

                        #region PLUGINS UPGRADER SUPPORT
                        // Type bit 16 marks a plugin with upgrade support. Its uninstall code, or
                        // its product code when there is no uninstall code, goes into its data
                        // map, and a non-empty product code registers the plugin in
                        // upgrade_plugins.
                        if ((p.type & 16) == 16)
                        {
                            Org.Melrotor.MisaTo.PluginBase.Delegates.Func<String> getProductCodeFunc = (Org.Melrotor.MisaTo.PluginBase.Delegates.Func<String>)p.getProperty("getProductCode");
                            String upgradeCode = null;
                            if (getProductCodeFunc != null)
                                upgradeCode = getProductCodeFunc();

                            Org.Melrotor.MisaTo.PluginBase.Delegates.Func<String> getUninstallCodeFunc = (Org.Melrotor.MisaTo.PluginBase.Delegates.Func<String>)p.getProperty("getUninstallCode");
                            String uninstallCode = null;
                            if (getUninstallCodeFunc != null)
                                uninstallCode = getUninstallCodeFunc();

                            if (uninstallCode != null)
                                kvp.Value.data.Add("uninstallCode", uninstallCode);
                            else
                                kvp.Value.data.Add("uninstallCode", upgradeCode);


                            Org.Melrotor.MisaTo.PluginBase.Delegates.Func<string> getVersionFunc = (Org.Melrotor.MisaTo.PluginBase.Delegates.Func<string>)p.getProperty("getVersion");
                            if (getVersionFunc != null)
                            {
                                kvp.Value.version = getVersionFunc();
                            }

                            // If a second plugin reports the same product code, Add throws for
                            // that plugin, and its setup ends in the per-plugin catch.
                            if (!Utils.isEmpty(upgradeCode))
                                upgrade_plugins.Add(upgradeCode, kvp.Value);
                        }
                        #endregion


                        p.setProperty("setDirConfig", ConfigUtils.configPath);
                    }
                    catch { }
                }

            }
            catch { }

            #endregion

            // oldValues is filled only by tryMigrateV1. Each old key and value is passed to the
            // sign plugin's migrateV1 delegate, and then Properties.Settings.Default is saved.
            if (oldValues.Count > 0)
            {
                try
                {
                    if (plugins.ContainsKey("sign"))
                    {
                        Delegate migradorConfig = (Delegate)plugins["sign"].plugin.getProperty("migrateV1");

                        foreach (KeyValuePair<string, object> kvp in oldValues)
                            migradorConfig.DynamicInvoke(kvp.Key, kvp.Value);


                        // After the last pair, one more call passes two nulls.
                        migradorConfig.DynamicInvoke(null, null);
                        Properties.Settings.Default.Save();
                    }

                    // uniqueID is copied whether or not a sign plugin exists, but this is skipped
                    // if the migration calls above throw.
                    if (oldValues.ContainsKey("uniqueID"))
                        settings.gconfig.uniqueID = (string)oldValues["uniqueID"];
                    
                }
                catch { }            
            }


            /*********** OPERACIONES CON LA CONFIGURACION (YA MIGRADA SI ES ASI) **************/
            if (Utils.isEmpty(settings.gconfig.uniqueID))
            {
                // An identifier that is missing, whether never set or not migrated, is replaced by
                // a fresh GUID, and a save is forced.
                settings.gconfig.uniqueID = Guid.NewGuid().ToString();
                newData = true;
            }
            
            if (newData)
                settings.Save();

            // In silent mode the process exits here with code 1. By this point settings are saved
            // and plugins are loaded, but PKCS#11 modules, certificate stores and the window are
            // not yet set up.
            if (silent) {
                silent = false;
                Environment.Exit(1);
            }

            pkcs11Control.resetModules();
            // The configured PKCS#11 libraries are loaded only when enabledP11 is set; otherwise
            // null is passed after the reset.
            pkcs11Control.LoadConfigModules((settings.gconfig.enabledP11)?settings.gconfig.libreriasP11:null);

            if (plugins.ContainsKey("sign"))
                plugins["sign"].plugin.setProperty("setPKCS11", pkcs11Control);

            {
                // si existe verify y pdfreports, hacemos que verify use el
                //    informe manager de pdfreports
                if (plugins.ContainsKey("verify") && plugins.ContainsKey("pdfreports"))
                {
                    Object informeManager = plugins["pdfreports"].plugin.getProperty("informeManager");
                    plugins["verify"].plugin.setProperty("setInformeManager", informeManager);
                }
            }

            // Extra certificates reach sign and verify before suite.setup runs. Language and main
            // path follow after it.
            LoadExtraStores();
            suite.setup();

            SetupGlobalInfo();

            suite.startNews();
            try
			{ 
				// The path is set before active. If logging is already on, a changed path closes
				// the open stream so the next line goes to the new file, and active then follows
				// enabledLOG.
				LogReg.path = settings.gconfig.PathLOG;
				LogReg.active = settings.gconfig.enabledLOG;
			}
            catch (Exception) { }

            // Portable mode takes precedence. A silent update is tried only outside portable mode
            // and only when enabledUpdates is set.
            if (ConfigUtils.inPortableMode)
            {
                suite.activePortableMode();
            }
            else if (settings.gconfig.enabledUpdates )
                suite.trySilentUpdate();

            suite.startDefaultPlugin();
            System.Windows.Forms.Application.Run(suite);
        }

        /// <summary>
        /// Points the XML settings provider at global.xml in ConfigUtils.configPath and returns
        /// true. When the file is missing, or its existence cannot be checked, it returns false
        /// without configuring the provider. If the file loads without a gconfig, a default
        /// GlobalConfig is created and saved.
        /// </summary>
        public static bool setupConfigXML()
        {
            GlobalConfigPath = Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.CustomPath.FromCustomString(ConfigUtils.configPath + "\\global.xml");
            bool needDefaults = false;
            try
            {
                if (!File.Exists(GlobalConfigPath))
                    needDefaults = true;
            }
            catch { needDefaults = true; }

            if (needDefaults)
                return false;

            // Assembly and path are set before settings.gconfig is read below, so that read goes
            // through global.xml.
            CustomXmlSettingsProvider.SetConfigurationAssemblies(settings,new List<Assembly>(){Assembly.GetExecutingAssembly()});
            CustomXmlSettingsProvider.SetConfigurationPath(settings, GlobalConfigPath);
                        
            bool needsave=false;
            
            // force is false here, so only a missing gconfig creates the defaults.
            bool force = false;
            if (force||settings.gconfig==null)
            {
                settings.gconfig = new GlobalConfig(true);
                needsave = true;
            }

            if (needsave)
            {
                settings.Save();
            }
            
            return true;
        }

        /// <summary>
        /// Runs when global.xml was absent. It creates the folder, points the provider at the file,
        /// fills a new default GlobalConfig through MigrateConfig.migrate and saves it.
        /// </summary>
        public static void migrateConfigXML()
        {
            CustomPath.EnsurePath(GlobalConfigPath);
            CustomXmlSettingsProvider.SetConfigurationAssemblies(settings,new List<Assembly>(){Assembly.GetExecutingAssembly()});
            CustomXmlSettingsProvider.SetConfigurationPath(settings, GlobalConfigPath);
            settings.gconfig = new GlobalConfig(true);
            MigrateConfig.migrate(settings.gconfig);
            settings.Save();
        }
        

        /// <summary>
        /// Collects certificates from the Certs\Extra folder beside the entry assembly into
        /// globalStores.extra, then passes globalStores to sign and verify. Each file is tried
        /// twice, first as a single certificate and then as a PKCS#7 signed-data bundle, and a
        /// failed parse closes the stream and moves on to the next attempt. A missing folder makes
        /// GetFiles throw into the outer catch, and the store is still passed on with whatever was
        /// gathered.
        /// </summary>
        private static void LoadExtraStores()
        {
            Assembly ensamblado = Assembly.GetEntryAssembly();

            DirectoryInfo dir = null;
            try
            {
                dir = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(ensamblado.Location), "Certs", "Extra"));
                if (dir != null)
                {
                    Org.BouncyCastle.X509.X509CertificateParser certParser = new Org.BouncyCastle.X509.X509CertificateParser();
                    foreach (FileInfo finfo in dir.GetFiles())
                    {
                        String fullname = finfo.FullName;
                        FileStream fs = null;
                        // Proceso de certificado DER/PEM
                        try
                        {
                            fs = new FileStream(fullname, FileMode.Open, FileAccess.Read);
                            Org.BouncyCastle.X509.X509Certificate cert = certParser.ReadCertificate(fs);
                            if (cert != null) globalStores.extra.Add(cert);
                            fs.Close();
                        }
                        catch
                        {
                            Utils.tryClose(fs);
                        }

                        // Proceso de pkcs7 DER/PEM
                        try
                        {
                            fs = new FileStream(fullname, FileMode.Open, FileAccess.Read);
                            Org.BouncyCastle.Cms.CmsSignedData sdata = new Org.BouncyCastle.Cms.CmsSignedData(fs);
                            // The signed data's certificate store. EnumerateMatches(null) returns
                            // every certificate in the bundle.
                            Org.BouncyCastle.Utilities.Collections.IStore<Org.BouncyCastle.X509.X509Certificate> store = sdata.GetCertificates();
                            foreach (Org.BouncyCastle.X509.X509Certificate cert in store.EnumerateMatches(null))
                            {
                                globalStores.extra.Add(cert);
                            }

                            // After the bundle, the file is read again from the start as a single
                            // certificate.
                            fs = new FileStream(fullname, FileMode.Open, FileAccess.Read);
                            Org.BouncyCastle.X509.X509Certificate certificado = certParser.ReadCertificate(fs);
                            if (certificado != null) globalStores.extra.Add(certificado);
                            fs.Close();
                        }
                        catch
                        {
                            Utils.tryClose(fs);
                        }
                    }
                }
            }
            catch { }


            // de momento pueblo el global store vacío desde el directorio donde esta la app
            // pero más adelante podrá cargarlo desde otro directorio o enlazarlo con una segunda
            // aplicación de actualizacion de stores...
            Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.CustomPath.FromCustomString("RE:.").ToString();
            // Present sign and verify plugins receive the store even when it is empty.
            if (plugins.ContainsKey("sign"))
            {
                plugins["sign"].plugin.setProperty("setGlobalStores", globalStores);
            }
            if (plugins.ContainsKey("verify"))
            {
                plugins["verify"].plugin.setProperty("setGlobalStores", globalStores);
            }
        }

        #region Configuracion global de los plugins

        /// <summary>
        /// Gives sign and verify the current language and the main path resolved from "RE:.",
        /// skipping whichever plugin is not loaded.
        /// </summary>
        public static void SetupGlobalInfo()
        {
            String strMainPath = Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.CustomPath.FromCustomString("RE:.").ToString();

            if (plugins.ContainsKey("sign"))
            {
                plugins["sign"].plugin.setProperty("setLang", Lang.getLang());
                plugins["sign"].plugin.setProperty("setMainPath", strMainPath);
            }
            if (plugins.ContainsKey("verify"))
            {
                plugins["verify"].plugin.setProperty("setLang", Lang.getLang());
                plugins["verify"].plugin.setProperty("setMainPath", strMainPath);
            }
        }

        #endregion

        /// <summary>
        /// Obtiene las rutas externas al programa en las que pueden haber plugins...
        /// </summary>
        /// <returns></returns>
        private static List<string> getPluginPaths()
        {
            // Reads the Path value of each subkey under the Plugins key, in both the 64-bit view
            // and the Wow6432Node view of HKLM. Subkeys without a Path are skipped. A registry
            // error ends the scan and returns the paths found so far.
            List<string> a = new List<string>();
            try
            {
                List<RegistryKey> trozos = new List<RegistryKey>();

                // Detección HKLM en 64 bits
                RegistryKey trozo = Org.Melrotor.MisaTo.MelrotorCrypto.Registry.getRegistryPath(@"HKLM\SOFTWARE\Melrotor Systems\MisaTo\Plugins");

                if (trozo != null)
                    trozos.Add(trozo);

                // Detección HKLM en 32 bits
                trozo = Org.Melrotor.MisaTo.MelrotorCrypto.Registry.getRegistryPath(@"HKLM\SOFTWARE\Wow6432Node\Melrotor Systems\MisaTo\Plugins");
                if (trozo != null)
                    trozos.Add(trozo);
                
                foreach (RegistryKey j in trozos)
                {
                    foreach (string name in j.GetSubKeyNames())
                    {
                        RegistryKey sub = j.OpenSubKey(name);
                        string path = (string)sub.GetValue("Path", null);
                        sub.Close();

                        if (!Utils.isEmpty(path))
                            a.Add(path);
                    }
                    j.Close();
                }
            }
            catch {}
            return a;
        }

#region CONFIGURATION PORT AND UPGRADING...

        /// <summary>
        /// Reads the newest version-1 user.config found by GetOldConfigFile, using MisaToV1.config
        /// from basedll as the exe-level file. In the userSettings group it finds the section
        /// MisaTo.Properties.Settings and converts each stored value with UnserializeBaseType,
        /// using the runtime type of the matching property. Values named by the version-1 settings
        /// class go into oldValues, which Main passes on to the sign plugin. Values named by the
        /// current settings class are written straight into Properties.Settings.Default.
        /// </summary>
        private static void tryMigrateV1()
        {
            System.Type type1 = global::MisaTo.Properties.Settings.Default.GetType();
            Dictionary<string, System.Reflection.PropertyInfo> vars1 = new Dictionary<string, System.Reflection.PropertyInfo>();
            foreach (System.Reflection.PropertyInfo p in type1.GetProperties())
            {
                if (p.Name != null && !p.Name.Equals(""))
                {
                    try
                    {
                        // Add throws on a repeated property name, so the first property enumerated
                        // with that name is kept.
                        vars1.Add(p.Name, p);
                    }
                    catch { }
                }
            }

            System.Type type2 = Properties.Settings.Default.GetType();
            Dictionary<string, System.Reflection.PropertyInfo> vars2 = new Dictionary<string, System.Reflection.PropertyInfo>();
            foreach (System.Reflection.PropertyInfo p in type2.GetProperties())
            {
                if (p.Name != null && !p.Name.Equals(""))
                {
                    try
                    {
                        vars2.Add(p.Name, p);
                    }
                    catch { }
                }
            }
            ExeConfigurationFileMap configfile = new ExeConfigurationFileMap();
            configfile.ExeConfigFilename = GetExeConfigFile();

            string lastPath = GetOldConfigFile();
            configfile.LocalUserConfigFilename = lastPath;
            configfile.RoamingUserConfigFilename = lastPath;

            // GetOldConfigFile returns null when no version-1 folder holds a user.config, and the
            // migration ends here.
            if (configfile.ExeConfigFilename == null || configfile.LocalUserConfigFilename == null || configfile.RoamingUserConfigFilename == null)
                return;
            System.Configuration.Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(configfile, ConfigurationUserLevel.PerUserRoamingAndLocal);
            
            // Through the keys: Mono's collections of groups and sections enumerate their names,
            // and a group of machine.config that Mono cannot make comes back null.
            foreach (string groupName in configuration.SectionGroups.Keys)
            {
                ConfigurationSectionGroup a = configuration.SectionGroups[groupName];
                if (a != null && groupName.Equals("userSettings"))
                {
                    foreach (string sectionName in a.Sections.Keys)
                    {
                        ConfigurationSection b = a.Sections[sectionName];
                        if (b.SectionInformation.Name.Equals("MisaTo.Properties.Settings"))
                        {
                            ClientSettingsSection section = (ClientSettingsSection)b;
                            // Pasamos a tabla hash por eficiencia en el proceso;
                            Dictionary<string, SettingValueElement> tmp = new Dictionary<string, SettingValueElement>();
                            foreach (SettingElement element in section.Settings)
                            {
                                if (element.Name != null && !element.Name.Equals(""))
                                {
                                    // Only the first setting element with a given name is kept.
                                    if (!tmp.ContainsKey(element.Name))
                                    { 
                                        tmp.Add(element.Name, element.Value);
                                    }
                                }
                            }

                            foreach (KeyValuePair<string, System.Reflection.PropertyInfo> p in vars1)
                            {
                                if (tmp.ContainsKey(p.Key))
                                {
                                    // The target type comes from the current value of the
                                    // version-1 property. For an int property, "42" parses to 42,
                                    // and a value that cannot be parsed is stored as null.
                                    Type type = p.Value.GetValue(global::MisaTo.Properties.Settings.Default, null).GetType();
                                    string cadena = tmp[p.Key].ValueXml.InnerXml;
                                    object valor = null;
                                    try { valor = UnserializeBaseType(cadena, type); }
                                    catch { }
                                    oldValues.Add(p.Key, valor);                                    
                                }
                            }
                            
                            // A failure here skips only that property, which keeps its current
                            // value.
                            foreach (KeyValuePair<string, System.Reflection.PropertyInfo> p in vars2)
                            {
                                if (tmp.ContainsKey(p.Key))
                                {
                                    Type type = p.Value.GetValue(Properties.Settings.Default, null).GetType();
                                    string cadena = tmp[p.Key].ValueXml.InnerXml;
                                    object valor = null;
                                    try {
                                        valor = UnserializeBaseType(cadena, type);
                                        p.Value.SetValue(Properties.Settings.Default, valor, null);
                                    }
                                    catch { }
                                    
                                }
                            }
                            
                            // Only the first matching section is read.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the current per-user config file and looks in every sibling program folder
        /// for version folders named 1.* that hold a user.config. If a version name appears under
        /// more than one program folder, the first one found is kept.
        /// </summary>
        private static string GetOldConfigFile()
        {
            System.Configuration.Configuration c = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            
            string actualfile = c.FilePath;
            DirectoryInfo xolidosystems = Directory.GetParent(Path.GetDirectoryName(actualfile)).Parent;

            Dictionary<string, DirectoryInfo> dirs = new Dictionary<string, DirectoryInfo>();
            List<string> cadenaDirs = new List<string>();
            foreach (DirectoryInfo directoryprograms in xolidosystems.GetDirectories())
            {
                foreach (DirectoryInfo directoryprogramversions in directoryprograms.GetDirectories("1.*",SearchOption.TopDirectoryOnly))
                {
                    if (directoryprogramversions.GetFiles("user.config", SearchOption.TopDirectoryOnly).Length>0)
                        if (!cadenaDirs.Contains(directoryprogramversions.Name))
                        {
                            dirs.Add(directoryprogramversions.Name, directoryprogramversions);
                            cadenaDirs.Add(directoryprogramversions.Name);
                        }
                }
            }
            // Sorting is descending by string, so between "1.2.0" and "1.10.0" the folder "1.2.0"
            // comes first, because '2' sorts after '1'.
            cadenaDirs.Sort(delegate(String x, String y) {
                return y.CompareTo(x);
            });
            if (cadenaDirs.Count == 0) return null;
            return dirs[cadenaDirs[0]].GetFiles("user.config")[0].FullName;
        }

        
        /// <summary>
        /// Returns "" rather than null when the file is absent. That passes the null check in
        /// tryMigrateV1 and is left to the configuration API.
        /// </summary>
        private static string GetExeConfigFile()
        {
            Assembly ensamblado = Assembly.GetEntryAssembly();
            try
			{
				// Only basedll beside the entry assembly is searched. A missing folder throws into
				// the catch and gives "".
				string[] names = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(ensamblado.Location), "basedll"), "MisaToV1.config");
				if (names.Length > 0)
				    return names[0];
			}
			catch { }

            return "";
        }
        
        /// <summary>
        /// Converts the inner XML of a stored setting into the type named by Type.Name. Boolean
        /// accepts true or false in any case, so "True" gives true; Int32, Int64 and Double are
        /// parsed with the en-US culture; String is XML-unescaped. Any other type, or Boolean text
        /// other than true or false, returns null, while a malformed number throws to the caller.
        /// </summary>
        private static Object UnserializeBaseType(string cadena, Type t)
        {
            string iter = t.Name;
            
            switch(iter) {
                case "Boolean":
                case "bool":
				switch (cadena.ToLower())
				{
					case "false": return false;
					case "true": return true;
                }
				break;
                
                case "Int32":
				return int.Parse(cadena, enUs);
				
                case "int":
				return int.Parse(cadena, enUs);
				
                case "Int64" :
				return Int64.Parse(cadena, enUs);
				
                case "Double":
				return Double.Parse(cadena, enUs);

                case "double":
				return Double.Parse(cadena, enUs);

                case "string":
                case "String":
                // The text is wrapped in a string element so that XML escapes such as &amp; are
                // decoded by the reader.
                byte[] arr = System.Text.UTF8Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n<string>"+cadena+"</string>");
                MemoryStream str = new MemoryStream(arr);
                XmlTextReader r = new XmlTextReader(str);
                // Skips the declaration and any other nodes until the reader is on the string
                // element, whose text ReadString then returns.
                do  { } while (r.Read() && !r.Name.ToLower().Equals("string"));
                string res = r.ReadString();
                str.Dispose();
                return res;
                
                default:
				break;
	    }
            return null;
        }

        #endregion
       
    }
}
