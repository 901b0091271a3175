/*
 * Runs the built program end to end from a copy of bin, with a plugin compiled from PluginSource.
 * The program finds the plugin only through a Mono registry file that points at the plugin's
 * folder. Each test first makes a run with the argument "silent", which must exit with 1 and
 * leaves global.xml in the test's home. The test then edits that file through SetGlobal and runs
 * the program normally. The plugin waits for the window, writes report.txt and cancels the other
 * forms, so the assertions read what reached the window: the theme image and news, the extra
 * certificates, an update dialog, or version-one settings.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace Org.Melrotor.MisaTo.Tests
{
    /// <summary>
    /// The program run on a copy of bin/ with a small plugin built here ("verify", a theme and
    /// upgrade plugin) loaded from a folder the registry names. Once the window runs, the plugin
    /// writes what it sees to report.txt and closes the program.
    /// </summary>
    [Collection("plugin")]
    public class HostExtrasTests
    {
        /// <summary>
        /// Compiled at test time. type 24 is 8 plus 16, a theme and an upgrade plugin. The first
        /// timer tick, after four seconds, writes the report once. From then on, every 500 ms, each
        /// form other than the main one gets DialogResult Cancel, and once only the main form is
        /// left the timer stops and the application exits, so the run ends without input.
        /// getProperty hands out delegates of the PluginBase types, and setGlobalStores keeps the
        /// stores so the report can list their extra certificates.
        /// </summary>
        private const string PluginSource = @"
using System; using System.Collections.Generic; using System.Linq; using System.Drawing; using System.IO; using System.Windows.Forms;
using Org.Melrotor.MisaTo.PluginBase; using Org.Melrotor.MisaTo.PluginBase.Delegates; using Org.Melrotor.MisaTo.MelrotorCrypto;
public class ReportPlugin : PluginConnect {
  static GlobalCertStores stores; Form main;
  public static PluginConnect getInstance() { return new ReportPlugin(); }
  public override int type { get { return 24; } }
  public override void initializePlugin(Control reference) {
    main = (Form)reference;
    Timer t = new Timer() { Interval = 4000 };
    bool reported = false;
    t.Tick += delegate {
      if (!reported) { Report(); reported = true; t.Interval = 500; }
      List<Form> others = Application.OpenForms.Cast<Form>().Where(f => f != main).ToList();
      foreach (Form f in others) f.DialogResult = DialogResult.Cancel;
      if (others.Count == 0) { t.Stop(); Application.Exit(); }
    };
    t.Start();
  }
  static IEnumerable<Control> All(Control parent) {
    foreach (Control c in parent.Controls) { yield return c; foreach (Control d in All(c)) yield return d; }
  }
  void Report() {
    List<string> lines = new List<string>();
    foreach (Control c in All(main)) {
      PictureBox p = c as PictureBox;
      if (p != null && p.Visible && p.Image != null) lines.Add(""image "" + p.Image.Width);
      if (c is FlowLayoutPanel) foreach (Control n in c.Controls) lines.Add(""news "" + n.Text);
    }
    foreach (Form f in Application.OpenForms) lines.Add(""form "" + f.Name);
    if (stores != null) foreach (Org.BouncyCastle.X509.X509Certificate x in stores.extra) lines.Add(""extra "" + x.SubjectDN);
    File.WriteAllLines(Environment.GetEnvironmentVariable(""REPORT""), lines.ToArray());
  }
  public override Control getMainForm(Form f) { return null; }
  public override ButtonInfo getButton() { return null; }
  public override Control getMenu() { return null; }
  public override string getTitle() { return ""report""; }
  public override string getPluginName() { return ""verify""; }
  public override object getProperty(string name) {
    switch (name) {
      case ""getImage"": return new Org.Melrotor.MisaTo.PluginBase.Delegates.Func<Image>(() => new Bitmap(37, 20));
      case ""getUrl"": return new Org.Melrotor.MisaTo.PluginBase.Delegates.Func<string>(() => ""http://127.0.0.1/theme"");
      case ""getNewsTitle"": return new Org.Melrotor.MisaTo.PluginBase.Delegates.Func<string>(() => ""Theme news"");
      case ""getNews"": return new Org.Melrotor.MisaTo.PluginBase.Delegates.Func<List<Dictionary<string, string>>>(() => new List<Dictionary<string, string>>() { new Dictionary<string, string>() { { ""title"", ""First item"" } } });
      case ""getProductCode"": return new Org.Melrotor.MisaTo.PluginBase.Delegates.Func<string>(() => ""THEME-CODE"");
      case ""getVersion"": return new Org.Melrotor.MisaTo.PluginBase.Delegates.Func<string>(() => ""1.0"");
    }
    return null;
  }
  public override void setProperty(string name, object value) { if (name == ""setGlobalStores"") stores = (GlobalCertStores)value; }
}";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary home, app
        /// copy and compiled plugin.
        /// </summary>
        private readonly ProgramRun run = new ProgramRun();
        private readonly string app;
        private readonly string report;

        public HostExtrasTests()
        {
            app = Path.Combine(run.Home, "app");
            // Folders first, then files, rebuilding bin's tree under app by swapping the path
            // prefix; the tests add files to the copy and leave bin untouched.
            foreach (string dir in Directory.GetDirectories(ProgramRun.Bin, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(ProgramRun.Bin, app));
            foreach (string file in Directory.GetFiles(ProgramRun.Bin, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(ProgramRun.Bin, app));
            report = Path.Combine(run.Home, "report.txt");
            // The plugin reads REPORT to know where to write.
            run.Environment["REPORT"] = report;
            // Points Mono's registry emulation into the home, where the plugin key below is
            // written.
            run.Environment["MONO_REGISTRY_PATH"] = Path.Combine(run.Home, "registry");

            // The plugin's folder, named in the registry only.
            string plugins = Path.Combine(run.Home, "more plugins");
            Directory.CreateDirectory(plugins);
            CompilerParameters options = new CompilerParameters() { OutputAssembly = Path.Combine(plugins, "Report.dll") };
            // The plugin is compiled against the libraries in bin, the same ones the copied
            // program loads.
            foreach (string reference in new[] { "Org.Melrotor.MisaTo.PluginBase.dll", "Org.Melrotor.MisaTo.MelrotorCrypto.dll", "BouncyCastle.Cryptography.dll" })
                options.ReferencedAssemblies.Add(Path.Combine(ProgramRun.Bin, reference));
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Drawing.dll", "System.Windows.Forms.dll" });
            CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, PluginSource);
            // On failure the first compiler error becomes the assertion message.
            Assert.False(built.Errors.HasErrors, built.Errors.Count > 0 ? built.Errors[0].ToString() : "");
            // In Mono's registry emulation a key is a folder holding values.xml; its Path value
            // names the plugin folder, whose name contains a space.
            string key = Path.Combine(run.Home, "registry", "LocalMachine", "software", "melrotor systems", "misato", "plugins", "report");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"Path\" type=\"string\">" + plugins + "</value></values>");
        }

        /// <summary>
        /// Sets /settings/gconfig/&lt;field&gt; in global.xml, appending the element when missing
        /// and dropping any null attribute before writing the value.
        /// </summary>
        private void SetGlobal(string field, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(run.GlobalXml);
            XmlElement element = (XmlElement)doc.SelectSingleNode("/settings/gconfig/" + field) ?? (XmlElement)doc.SelectSingleNode("/settings/gconfig").AppendChild(doc.CreateElement(field));
            element.RemoveAttribute("null");
            element.InnerText = value;
            doc.Save(run.GlobalXml);
        }

        [Fact]
        public void ThemeNewsExtraCertificatesAndRegistryPluginReachTheWindow()
        {
            // Extra holds the test CA and a file that is no certificate; the assertion below still
            // expects the CA to be listed.
            Directory.CreateDirectory(Path.Combine(app, "Certs", "Extra"));
            File.Copy(TestPki.File("ca.crt"), Path.Combine(app, "Certs", "Extra", "ca.pem"));
            File.WriteAllText(Path.Combine(app, "Certs", "Extra", "readme.txt"), "not a certificate");
            // The silent run creates the global.xml that SetGlobal edits.
            Assert.Equal(1, run.RunIn(app, "silent"));
            // Updates are off, so no update check takes part in this run.
            SetGlobal("enabledUpdates", "False");
            run.RunIn(app, "");
            string text = File.ReadAllText(report);
            // 37 is the width of the Bitmap the plugin's getImage returns; the news lines come
            // from getNewsTitle and getNews.
            Assert.Contains("image 37", text);
            Assert.Contains("news Theme news", text);
            Assert.Contains("news First item", text);
            Assert.Contains("extra CN=MisaTo Test CA", text);
        }

        [Theory]
        [InlineData("MisaTo 9.9.9 http://127.0.0.1/new", true)]
        [InlineData("THEME-CODE 1.1", true)]
        [InlineData("MisaTo 1.0.0\nTHEME-CODE 1.0", false)]
        public void UpdateCheckTellsOnlyOfNewerVersions(string versions, bool told)
        {
            string served = Path.Combine(run.Home, "www");
            Directory.CreateDirectory(served);
            File.WriteAllText(Path.Combine(served, "versions.txt"), versions);
            // A fixed port; tests of one xUnit collection run one at a time.
            int port = 18095;
            using (Process server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory \"" + served + "\"") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true }))
            {
                try
                {
                    Assert.Equal(1, run.RunIn(app, "silent"));
                    SetGlobal("updateURL", "http://127.0.0.1:" + port + "/versions.txt");
                    // Gives the server time to start listening before the program asks for the
                    // file.
                    System.Threading.Thread.Sleep(500);
                    run.RunIn(app, "");
                }
                finally
                {
                    // Killed in finally so the server does not outlive a failing run.
                    server.Kill();
                }
            }
            // The report lists open forms by name. The first case offers a newer program version.
            // The second offers 1.1 for THEME-CODE, the plugin's product code, whose getVersion is
            // 1.0. The third must bring no dialog.
            Assert.Equal(told, File.ReadAllText(report).Contains("form UpdateDialog"));
        }

        [Fact]
        public void VersionOneSettingsReachTheSignConfigurationAndTheIdentifier()
        {
            string old = Path.Combine(run.Home, ".local", "share", "MisaTo", "1.5.0.0");
            Directory.CreateDirectory(old);
            File.WriteAllText(Path.Combine(old, "user.config"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><userSettings><MisaTo.Properties.Settings>"
                + "<setting name=\"uniqueID\" serializeAs=\"String\"><value>v1-unique-id</value></setting>"
                + "<setting name=\"motivPDF\" serializeAs=\"String\"><value>V1 reason</value></setting>"
                + "</MisaTo.Properties.Settings></userSettings></configuration>");
            // The silent run must carry uniqueID over into global.xml.
            Assert.Equal(1, run.RunIn(app, "silent"));
            XmlDocument global = new XmlDocument();
            global.Load(run.GlobalXml);
            Assert.Equal("v1-unique-id", global.SelectSingleNode("/settings/gconfig/uniqueID").InnerText);

            SetGlobal("enabledUpdates", "False");
            // The normal run must write motivPDF as pdfConfig's reason in firma.xml.
            run.RunIn(app, "");
            XmlDocument firma = new XmlDocument();
            firma.Load(Path.Combine(run.ConfigFolder, "firma.xml"));
            Assert.Equal("V1 reason", firma.SelectSingleNode("//pdfConfig/reason").InnerText);
        }
    }
}
