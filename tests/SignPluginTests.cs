/*
 * Drives the sign plugin through the host's call sequence on a real, shown Form, and checks its
 * dialogs, its sign and timestamp actions and the settings it saves. The constructor repeats the
 * host's setup for every test and points the static Principal configuration at a fresh work
 * folder. Screen reaches the single screen through reflection, so every test sees the same one.
 * RunAction presses the action button and pumps the message loop until the plugin unlocks, while
 * Click and ClickWithEditor raise clicks without a user, the latter also answering the TSA editor
 * from a timer. Results are read from the screen's grid, the output folder, the CSV log and
 * firma.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Org.Melrotor.MisaTo.Firma;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.PluginBase.Delegates;
using Xunit;

namespace Org.Melrotor.MisaTo.Tests
{
    /// <summary>
    /// The sign plugin joined as the host joins it: getInstance, initializePlugin with the main
    /// window, setDirConfig, setGlobalStores, then beforeShow and the action button.
    /// </summary>
    [Collection("plugin")]
    public class SignPluginTests
    {
        /// <summary>
        /// Each test instance gets its own folder for config, output and log.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "misato-plugin-" + Guid.NewGuid().ToString("N"));
        private readonly Form host = new Form();
        private readonly PluginBase.PluginConnect plugin;
        /// <summary>
        /// This collects every log line the plugin emits, so the sign test can print them when a
        /// row's state is wrong.
        /// </summary>
        private readonly List<string> logLines = new List<string>();

        public SignPluginTests()
        {
            Directory.CreateDirectory(work);
            PluginBase.PluginConnect.setupLog(line => logLines.Add(line));
            plugin = Firma.PluginConnect.getInstance();
            plugin.initializePlugin(host);
            // setDirConfig names the folder settings are loaded from and saved to; the settings
            // tests read firma.xml there and call it again to reload.
            plugin.setProperty("setDirConfig", Path.Combine(work, "config"));
            GlobalCertStores stores = new GlobalCertStores();
            // The test CA is handed to the plugin among its extra certificates.
            stores.extra.Add(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(File.ReadAllBytes(TestPki.File("ca.crt"))));
            plugin.setProperty("setGlobalStores", stores);
            // Principal's settings are static, so they are reset on every construction: outputs go
            // into work/out, and processed files are logged to sign.csv.
            Principal.signConfig.genericConfig.PathCarpetaSalida = Path.Combine(work, "out");
            Principal.signConfig.genericConfig.PathRegistroSalida = Path.Combine(work, "sign.csv");
            Principal.firmaConfiguration.onlineChecksOnCertSel = false;
            host.Controls.Add(plugin.getMainForm(host));
            host.Show();
            // The plugin's screen is one for the process: each test starts with an empty list.
            ((System.Collections.ArrayList)typeof(MainControl).GetField("files", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Screen())).Clear();
        }

        internal static MainControl Screen()
        {
            // singleForm is a private static field, so this returns the one screen held for the
            // whole process.
            return (MainControl)typeof(Firma.PluginConnect).GetField("singleForm", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        }

        private void RunAction(string button, params string[] files)
        {
            ((Proc<string>)plugin.getProperty("beforeShow"))(button);
            MainControl screen = Screen();
            screen.AddFiles(files);
            Click(screen.btAction);
            PluginBase.Delegates.Func<bool> locked = (PluginBase.Delegates.Func<bool>)plugin.getProperty("isLocked");
            // The action runs while isLocked is true. The loop pumps messages so its UI updates
            // can land, and gives up after 120 s so that a hung run fails on the asserts instead
            // of blocking.
            DateTime end = DateTime.Now.AddSeconds(120);
            while (locked() && DateTime.Now < end)
                Application.DoEvents();
            // One more pump handles messages queued just as the lock was released, before the grid
            // is read.
            Application.DoEvents();
        }

        /// <summary>
        /// A click as the user's (PerformClick needs the button on screen).
        /// </summary>
        internal static void Click(Button button)
        {
            // OnClick is protected. Invoking it raises Click whether or not the button is visible
            // or enabled, which the remove test relies on for a disabled button.
            typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        private static Control Find(Control parent, string name)
        {
            // This returns the first match at any depth; with no match, the index throws instead
            // of returning null.
            return parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// The control of the type named by its catalog key.
        /// </summary>
        internal static T Named<T>(Control parent, string name) where T : Control
        {
            // OfType keeps only controls of type T, so a control of another type sharing the name
            // is skipped; if none is found, First throws.
            return parent.Controls.Find(name, true).OfType<T>().First();
        }

        /// <summary>
        /// Clicks a button of the list while a timer fills and accepts the editor it opens.
        /// </summary>
        private static void ClickWithEditor(ListaTSA lista, string button, string name, string url)
        {
            // A Windows Forms timer ticks on the UI thread through the message loop, so it runs
            // while the editor opened by the click is up and can fill it in.
            Timer timer = new Timer() { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    TSAEditMode editor = f as TSAEditMode;
                    if (editor == null)
                        continue;
                    // The timer is stopped before acting, so no later tick touches another editor.
                    timer.Stop();
                    editor.tbName.Text = name;
                    editor.tbURL.Text = url;
                    Click(editor.btAccept);
                    return;
                }
            };
            timer.Start();
            Click((Button)Find(lista, button));
            // When Click returns, the button's handler has finished and the editor is dealt with,
            // so the timer is no longer needed.
            timer.Dispose();
        }

        [Fact]
        public void TsaListAddsEditsAndRemovesOnlyUserServers()
        {
            ListaTSA lista = new ListaTSA(Principal.firmaConfiguration.TSAServers);
            lista.Show();
            ListBox list = (ListBox)Find(lista, "lb_listaServer");
            ClickWithEditor(lista, "btnAdd", "Mine", "http://127.0.0.1:1/tsa");
            Assert.Equal("http://127.0.0.1:1/tsa", lista.getConfiguredList()["Mine"].URL);

            list.SelectedItem = "Mine";
            // Edit becomes available once a user server is selected.
            Assert.True(Find(lista, "btnEdit").Enabled);
            ClickWithEditor(lista, "btnEdit", "Mine2", "https://127.0.0.1:2/");
            // Editing with a new name replaces the entry: the old key disappears, and the new one
            // is marked as a user entry, not a system one.
            Assert.False(lista.getConfiguredList().ContainsKey("Mine"));
            Assert.False(lista.getConfiguredList()["Mine2"].DeSistema);

            string builtIn = SystemTSA.getDefaultTSAName();
            list.SelectedItem = builtIn;
            Assert.False(Find(lista, "btnEdit").Enabled);
            Assert.False(Find(lista, "btnRemove").Enabled);
            // Click bypasses the disabled state, so this checks that the remove handler itself
            // leaves the built-in server in place.
            Click((Button)Find(lista, "btnRemove"));
            Assert.True(lista.getConfiguredList().ContainsKey(builtIn));

            list.SelectedItem = "Mine2";
            Click((Button)Find(lista, "btnRemove"));
            Assert.False(lista.getConfiguredList().ContainsKey("Mine2"));
            lista.Close();
        }

        [Fact]
        public void TsaEditorChecksNameUrlAndPolicy()
        {
            TSAEditMode editor = new TSAEditMode(new List<string>() { "Taken" });
            // Validate returns null when name, URL and policy all pass and a message otherwise: a
            // taken name and an ftp URL are rejected, and an http URL fails only on the bad OID.
            Assert.Null(editor.Validate("New", "https://tsa.example/", "1.3.6.1.4.1"));
            Assert.Equal("New TimeStamp Server can't have a repeated descriptive name.", editor.Validate("Taken", "https://tsa.example/", ""));
            Assert.Equal("Timestamp server must have a syntax valid URL.", editor.Validate("New", "ftp://tsa.example/", ""));
            Assert.Equal("TSA policy ID should be a valid OID string", editor.Validate("New", "http://tsa.example/", "1.2.x"));
        }

        private List<string> States()
        {
            // Column 1 of each grid row holds that file's state text, in the order the files were
            // added.
            return Screen().grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).ToList();
        }

        [Fact]
        public void SignGivesASignedPdfAndADetachedSignatureAndLogsEachFile()
        {
            Principal.manageCert = TestPki.Manager("good");
            string pdf = SigningEngineTests.MakePdf(Path.Combine(work, "doc.pdf"));
            string txt = Path.Combine(work, "notes.txt");
            File.WriteAllText(txt, "notes");
            string gone = Path.Combine(work, "gone.txt");
            File.WriteAllText(gone, "x");
            // The file is added while it exists and deleted before the action, so the first row
            // must end in an error while the two real files still sign.
            Screen().AddFiles(new string[] { gone });
            File.Delete(gone);

            RunAction("sign", pdf, txt);

            List<string> states = States();
            // The captured log lines are the assert message, to explain an unexpected state.
            Assert.True(states[0].StartsWith("Error"), string.Join("\n", logLines));
            Assert.Equal("Signature / Stamp completed", states[1]);
            Assert.Equal("Signature / Stamp completed", states[2]);
            Assert.True(File.Exists(Path.Combine(work, "out", "doc_signed.pdf")));
            Assert.True(File.Exists(Path.Combine(work, "out", "notes_signed.txt.p7b")));
            string[] log = File.ReadAllLines(Path.Combine(work, "sign.csv"));
            // There are three lines, one per row, including the failed file.
            Assert.Equal(3, log.Length);
            // Log fields are separated by semicolons; the text file's line must carry the sign
            // action, its full input path and OK.
            Assert.Contains(log, l => l.Contains(";sign;" + txt + ";") && l.Contains(";OK;"));

            // The wait window shown again while it is up still hides and closes.
            CertWait wait = new CertWait("Checking revocation", null);
            wait.WaitForEnable = 10;
            wait.WaitForDisable = 200;
            // With both wait settings small, Show makes the window visible within the five-second
            // poll.
            wait.Show();
            DateTime until = DateTime.Now.AddSeconds(5);
            while (!((Form)wait).Visible && DateTime.Now < until)
                Application.DoEvents();
            // A second Show while it is already visible, followed by Hide, must still leave the
            // window hidden within two seconds.
            wait.Show();
            wait.Hide();
            until = DateTime.Now.AddSeconds(2);
            while (((Form)wait).Visible && DateTime.Now < until)
                Application.DoEvents();
            Assert.False(((Form)wait).Visible);

            // What the background work throws reaches the end of the work.
            object ended = null;
            // The work delegate throws, and the end delegate receives the exception object itself
            // as its result; the loop pumps messages until that happens.
            new TratamientoBack(delegate(object files) { throw new IOException("disk"); }, delegate(object result) { ended = result; }, null).Start();
            until = DateTime.Now.AddSeconds(5);
            while (ended == null && DateTime.Now < until)
                Application.DoEvents();
            Assert.IsType<IOException>(ended);
        }

        [Fact]
        public void TimestampGivesATsrThatOpensslVerifies()
        {
            // The local TSA is appended to the current list and made the chosen server, so the
            // timestamp action goes to the test PKI's TSA.
            TSAServerData tsa = new TSAServerData("Local", "local-tsa", TestPki.TsaUrl, null, null, true, true, null);
            List<TSAServerData> servers = Principal.firmaConfiguration.TSAServers.getListaServidores(true).Values.ToList();
            servers.Add(tsa);
            Principal.firmaConfiguration.TSAServers = new TSAServerData.GrupoServidores(servers);
            Principal.firmaConfiguration.TSAServers.setStablishedTSA(tsa);
            string txt = Path.Combine(work, "notes.txt");
            File.WriteAllText(txt, "notes");

            RunAction("timestamp", txt);

            Assert.Equal("Signature / Stamp completed", States()[0]);
            // The expected name adds _timestamped before the extension and .tsr after it, inside
            // the out folder.
            string tsr = Path.Combine(work, "out", "notes_timestamped.txt.tsr");
            string output;
            // openssl checks that the token's imprint matches the data and that its chain leads to
            // the test CA; exit code 0 means verified.
            Assert.True(TestPki.Tool("openssl", "ts -verify -data \"" + txt + "\" -in \"" + tsr + "\" -CAfile ca.crt", out output) == 0, output);
        }

        [Fact]
        public void AdvancedOptionsAreSavedInFirmaXml()
        {
            AdvancedOptions dialog = new AdvancedOptions();
            // Controls are found by their label texts. Accept writes the choices into firma.xml in
            // the folder given to setDirConfig.
            Named<RadioButton>(dialog, "Electronic Signatures with certificate and revocation values.\n( Profile -XL; e.g. CAdES-XL )").Checked = true;
            Named<CheckBox>(dialog, "Add TimeStamp to Electronic Signatures.").Checked = true;
            Named<RadioButton>(dialog, "PDF Signatures with certificate and revocation values. ( PAdES-XL )").Checked = true;
            Named<RadioButton>(dialog, "Last Page of PDF").Checked = true;
            // Index 5 of Position is stored as RIGHT_UP, as the assert below expects.
            Named<ComboBox>(dialog, "Position").SelectedIndex = 5;
            Named<TextBox>(dialog, "Insert PDF Reason :").Text = "Approved";
            Named<CheckBox>(dialog, "Only use Not Revoked certificates").Checked = false;
            Named<NumericUpDown>(dialog, "timeCache").Value = 7;
            Named<RadioButton>(dialog, "Folder Mode").Checked = true;
            Click(Named<Button>(dialog, "Accept"));

            XmlDocument firma = new XmlDocument();
            firma.Load(Path.Combine(work, "config", "firma.xml"));
            // Each value is read as element text under /settings, so booleans appear as True or
            // False.
            System.Func<string, string> value = delegate(string path) { return firma.SelectSingleNode("/settings/" + path).InnerText; };
            Assert.Equal("CAdES_XL", value("signConfig/cmstype"));
            Assert.Equal("True", value("signConfig/timeStampConfig/useTS"));
            Assert.Equal("LTV", value("signConfig/pdfConfig/Type"));
            Assert.Equal("LAST", value("signConfig/pdfConfig/Page"));
            Assert.Equal("RIGHT_UP", value("signConfig/pdfConfig/Position"));
            Assert.Equal("Approved", value("signConfig/pdfConfig/reason"));
            Assert.Equal("False", value("signConfig/certConfig/cancelIfCertRevoked"));
            Assert.Equal("7", value("firmaConfiguration/_timeCache"));
            // Folder Mode is expected to be stored through _iModeExpression as 3.
            Assert.Equal("3", value("signConfig/genericConfig/modoDeSalida/_iModeExpression"));
        }

        [Fact]
        public void TsaListAndChosenCertificateSurviveARestart()
        {
            TSAServerData.GrupoServidores group = Principal.firmaConfiguration.TSAServers;
            Dictionary<string, TSAServerData> servers = group.getListaServidores(true);
            servers.Add("Mine", new TSAServerData("Mine", "u1", "http://127.0.0.1:1/", null, null, true, true, "1.2.3"));
            Principal.firmaConfiguration.TSAServers = new TSAServerData.GrupoServidores(servers.Values.ToList());
            Principal.firmaConfiguration.TSAServers.setStablishedTSA(servers["Mine"]);
            // The chosen certificate is stored by its thumbprint.
            Principal.firmaConfiguration.infoCert.hCert = TestPki.Certificate("good").Thumbprint;
            // Save writes to the setDirConfig folder, and setting that folder again reloads the
            // settings from it, which is how this test restarts the plugin.
            Principal.Save();

            plugin.setProperty("setDirConfig", Path.Combine(work, "config"));

            TSAServerData mine = Principal.firmaConfiguration.TSAServers.getStablishedTSA();
            Assert.Equal("Mine", mine.Nombre);
            Assert.Equal("1.2.3", mine.policy);
            // The reloaded list is counted with Mine in it, so the saved servers come back without
            // loss or duplicates.
            Assert.Equal(3, Principal.firmaConfiguration.TSAServers.getListaServidores(true).Count);
            Assert.Equal(TestPki.Certificate("good").Thumbprint, Principal.firmaConfiguration.infoCert.hCert);
        }
    }
}
