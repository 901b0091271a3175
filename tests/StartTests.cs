/*
 * Checks startup, configuration and the main window. Several tests launch the built program
 * through ProgramRun with "silent" and expect exit code 1, then read back the global.xml it wrote
 * through Read. Others drive the GlobalOptions dialog, the language catalog, CustomPath,
 * PKCS11Control and MainSuite inside the test process, replacing static state such as
 * ACenter.Program.settings and ACenter.Program.plugins first. The class belongs to the "plugin"
 * collection, so xUnit does not run it in parallel with other classes in that collection, which
 * would otherwise race on that shared state.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;
using Org.Melrotor.MisaTo.PKCS11_proxy;
using Xunit;

namespace Org.Melrotor.MisaTo.Tests
{
    [Collection("plugin")]
    public class StartTests
    {
        /// <summary>
        /// The file is loaded afresh on each call, and the inner text of /settings/gconfig/field is
        /// returned. field may be a path, as in "libreriasP11/item". If the node is absent,
        /// SelectSingleNode returns null and the call throws.
        /// </summary>
        private static string Read(string globalXml, string field)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(globalXml);
            return doc.SelectSingleNode("/settings/gconfig/" + field).InnerText;
        }

        [Fact]
        public void SilentRunWritesConfigurationAndKeepsTheIdentifier()
        {
            ProgramRun run = new ProgramRun();
            Assert.Equal(1, run.Run("silent"));
            string id = Read(run.GlobalXml, "uniqueID");
            // Thirty-six characters of lowercase hex and dashes: the shape of a GUID in its
            // default string form.
            Assert.Matches("^[0-9a-f-]{36}$", id);
            Assert.Equal("auto", Read(run.GlobalXml, "language"));

            // A second run on the same home must reuse the identifier that is already stored
            // rather than make a new one.
            Assert.Equal(1, run.Run("silent"));
            Assert.Equal(id, Read(run.GlobalXml, "uniqueID"));
        }

        [Fact]
        public void GlobalOptionsAreSavedInGlobalXml()
        {
            string xml = Path.Combine(new ProgramRun().Home, "global.xml");
            // The settings are pointed at global.xml in a fresh home, so the values saved by the
            // dialog can be read back from that file.
            CustomXmlSettingsProvider.SetConfigurationPath(ACenter.Program.settings, xml);
            // A new GlobalConfig keeps values set by earlier tests out of the dialog.
            ACenter.Program.settings.gconfig = new MelrotorCrypto.Configuration.Options.GlobalConfig(true);
            ACenter.GlobalOptions dialog = new ACenter.GlobalOptions();
            // Controls are looked up by their label text, or by name for the list of libraries.
            SignPluginTests.Named<System.Windows.Forms.CheckBox>(dialog, "Enable log dump into configured file").Checked = true;
            SignPluginTests.Named<System.Windows.Forms.TextBox>(dialog, "Log path configuration:").Text = "/tmp/misato.log";
            SignPluginTests.Named<System.Windows.Forms.CheckBox>(dialog, "Enable Pkcs11 functionality to use smart card certificates").Checked = true;
            SignPluginTests.Named<System.Windows.Forms.ListBox>(dialog, "libreriasP11").Items.Add("/usr/lib/softhsm/libsofthsm2.so");
            // Clicking Accept is what saves the file. Booleans come back as the strings "True" and
            // "False".
            SignPluginTests.Click(SignPluginTests.Named<System.Windows.Forms.Button>(dialog, "Accept"));

            Assert.Equal("True", Read(xml, "enabledLOG"));
            Assert.Equal("/tmp/misato.log", Read(xml, "PathLOG"));
            Assert.Equal("True", Read(xml, "enabledP11"));
            Assert.Equal("/usr/lib/softhsm/libsofthsm2.so", Read(xml, "libreriasP11/item"));
        }

        [Fact]
        public void LanguageArgumentIsSaved()
        {
            ProgramRun run = new ProgramRun();
            // The language is accepted before or after "silent", and "english" is stored as "en".
            Assert.Equal(1, run.Run("silent fr"));
            Assert.Equal("fr", Read(run.GlobalXml, "language"));
            Assert.Equal(1, run.Run("english silent"));
            Assert.Equal("en", Read(run.GlobalXml, "language"));
        }

        [Fact]
        public void PortableModeKeepsTheConfigurationBesideTheProgram()
        {
            // A copy of the program with the marker, so bin/ itself stays as built.
            ProgramRun run = new ProgramRun();
            string copy = Path.Combine(run.Home, "app");
            Directory.CreateDirectory(copy);
            // Only the top-level files of the build folder are copied, not its subfolders.
            foreach (string file in Directory.GetFiles(ProgramRun.Bin))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            // The empty "portable" file beside the program is the marker the program checks for.
            File.WriteAllText(Path.Combine(copy, "portable"), "");
            Assert.Equal(1, run.RunIn(copy, "silent"));
            Assert.True(File.Exists(Path.Combine(copy, "global.xml")));
            // The configuration must land in the copy's folder and not in the usual home location.
            Assert.False(File.Exists(run.GlobalXml));
        }

        [Fact]
        public void FrenchTextsComeFromTheCatalog()
        {
            Utils.setupCulture("fr", true);
            Assert.Equal("SIGNER", Lang.getString("SIGN"));
            // A key missing from the catalog comes back unchanged.
            Assert.Equal("No such text", Lang.getString("No such text"));
            Utils.setupCulture("en", true);
            Assert.Equal("SIGN", Lang.getString("SIGN"));
        }

        [Fact]
        public void CustomPathsAreStoredRelativeToTheDocuments()
        {
            string documents = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string absolute = Path.Combine(documents, "MisaTo", "out");
            // A path under the Personal folder becomes "MD:" plus its relative part; for example
            // Documents/MisaTo/out gives "MD:MisaTo" + separator + "out".
            Assert.Equal("MD:MisaTo" + Path.DirectorySeparatorChar + "out", CustomPath.CalculateCompressedPath(absolute));
            // A stored backslash still expands to the absolute path built with the platform's
            // separator.
            Assert.Equal(absolute, CustomPath.FromCustomString("MD:MisaTo\\out").GetAbsolutePath());
            // A path outside the Personal folder is stored as given.
            Assert.Equal("/elsewhere/out", CustomPath.CalculateCompressedPath("/elsewhere/out"));
        }

        [Fact]
        public void SmartCardModulesThatFailToLoadAreSkipped()
        {
            PKCS11Control control = new PKCS11Control();
            // The missing module is skipped without throwing, so only the SoftHSM module remains.
            control.LoadConfigModules(new List<string>() { "/no/such/module.so", "/usr/lib/softhsm/libsofthsm2.so" });
            Assert.Single(control.modules);
            control.resetModules();
            Assert.Empty(control.modules);
        }

        [Fact]
        public void LogLinesReachPathLOG()
        {
            ProgramRun run = new ProgramRun();
            Assert.Equal(1, run.Run("silent"));
            // With logging off, no log file appears in the home folder.
            Assert.False(File.Exists(Path.Combine(run.Home, "MisaTo.log")));
            string log = Path.Combine(run.Home, "logs", "misato.log");
            XmlDocument doc = new XmlDocument();
            doc.Load(run.GlobalXml);
            // global.xml is edited directly to turn logging on and send the log under home/logs.
            doc.SelectSingleNode("/settings/gconfig/enabledLOG").InnerText = "True";
            doc.SelectSingleNode("/settings/gconfig/PathLOG").InnerText = log;
            doc.Save(run.GlobalXml);
            // A plugin folder that the registry names holds a file that is no assembly.
            string plugins = Path.Combine(run.Home, "plugins");
            Directory.CreateDirectory(plugins);
            File.WriteAllText(Path.Combine(plugins, "broken.dll"), "not an assembly");
            // The folder tree stands in for the registry key, with values.xml holding a string
            // value "Path" that names the plugins folder.
            string key = Path.Combine(run.Home, "registry", "LocalMachine", "software", "melrotor systems", "misato", "plugins", "broken");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"Path\" type=\"string\">" + plugins + "</value></values>");
            // MONO_REGISTRY_PATH makes Mono's file-based registry read from this folder instead of
            // its default location.
            run.Environment["MONO_REGISTRY_PATH"] = Path.Combine(run.Home, "registry");
            Assert.Equal(1, run.Run("silent"));
            // The failure to load the file that is no assembly must be written to the configured
            // log.
            Assert.Contains("broken.dll", File.ReadAllText(log));
        }

        [Fact]
        public void MainWindowShowsThePluginButtonsAndSwitchesUnlessLocked()
        {
            // Replacing the static table means only the sign plugin is registered.
            ACenter.Program.plugins = new Dictionary<string, PluginBase.PluginConnect.PluginInfo>();
            ACenter.MainSuite suite = new ACenter.MainSuite();
            PluginBase.PluginConnect sign = Firma.PluginConnect.getInstance();
            sign.initializePlugin(suite);
            ACenter.Program.plugins.Add("sign", new PluginBase.PluginConnect.PluginInfo() { plugin = sign });
            suite.setup();
            suite.Show();
            // The one plugin supplies two buttons, "sign" and "timestamp", in that order.
            Assert.Equal(new[] { "sign", "timestamp" }, suite.panelButtons.Controls.OfType<System.Windows.Forms.Button>().Select(b => b.Text));

            suite.startDefaultPlugin();
            Assert.Equal("SIGN", suite.lblTitle.Text);
            // The sign plugin's main form becomes the first control of the work panel.
            Assert.Same(sign.getMainForm(suite), suite.panelWork.Controls[0]);
            SignPluginTests.Click((System.Windows.Forms.Button)suite.panelButtons.Controls[1]);
            Assert.Equal("TIMESTAMP", suite.lblTitle.Text);

            // The private field "running" of the plugin's screen is set through reflection to
            // mimic an operation in progress. The click on the first button must then be ignored,
            // so the title stays TIMESTAMP. The field is reset before the assertion so later tests
            // do not see it set.
            System.Reflection.FieldInfo running = typeof(Firma.MainControl).GetField("running", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            running.SetValue(SignPluginTests.Screen(), true);
            SignPluginTests.Click((System.Windows.Forms.Button)suite.panelButtons.Controls[0]);
            running.SetValue(SignPluginTests.Screen(), false);
            Assert.Equal("TIMESTAMP", suite.lblTitle.Text);
            suite.Close();
        }
    }
}
