/*
 * Hosts the plugins in one window: a left column of buttons, and a title, a menu bar and a work
 * area on the right. setup must run first. It reads Program.plugins, collects each plugin's main
 * and extra buttons into the priority-sorted buttons list, and wires every click to showPlugin.
 * startDefaultPlugin depends on that list being filled. showPlugin swaps the plugin's screen and
 * menu into the panels and records the plugin in current, which the next call checks for a lock.
 * trySilentUpdate downloads the update file on a pool thread, filters it through NewerVersions,
 * and hands the first hit to tellUpdate on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.PluginBase;
using Org.Melrotor.MisaTo.PluginBase.Delegates;

namespace Org.Melrotor.MisaTo.ACenter
{
    /// <summary>
    /// The main window: a button for each plugin button on the left, the current plugin's menu
    /// and screen on the right.
    /// </summary>
    public class MainSuite : Form
    {
        /// <summary>
        /// There is one entry per button. A plugin with extra buttons has several entries sharing
        /// one plugin, each with its own name. That name is what getAltTitle and beforeShow
        /// receive.
        /// </summary>
        private class PluginButton
        {
            public PluginConnect.ButtonInfo info;
            public PluginConnect plugin;
            public string name;
        }

        /// <summary>
        /// setup keeps this sorted by ascending priority. startDefaultPlugin falls back to its
        /// first entry.
        /// </summary>
        private readonly List<PluginButton> buttons = new List<PluginButton>();
        /// <summary>
        /// Null until the first showPlugin, so the first call skips the lock check.
        /// </summary>
        private PluginConnect current;

        internal FlowLayoutPanel panelButtons;
        internal Panel panelMenu;
        internal Panel panelWork;
        internal Label lblTitle;
        internal PictureBox themePicture;
        internal FlowLayoutPanel panelNews;

        public MainSuite()
        {
            this.panelButtons = new FlowLayoutPanel();
            this.panelMenu = new Panel();
            this.panelWork = new Panel();
            this.lblTitle = new Label();
            this.themePicture = new PictureBox();
            this.panelNews = new FlowLayoutPanel();
            base.SuspendLayout();
            this.themePicture.SizeMode = PictureBoxSizeMode.Zoom;
            this.themePicture.Size = new Size(200, 120);
            this.themePicture.Visible = false;
            this.themePicture.Cursor = Cursors.Hand;
            // Program.themeUrl is read when the picture is clicked, not when the window is built.
            this.themePicture.Click += delegate { OpenAddress(Program.themeUrl); };
            this.panelNews.FlowDirection = FlowDirection.TopDown;
            this.panelNews.WrapContents = false;
            this.panelNews.AutoSize = true;
            this.panelNews.Visible = false;
            this.panelWork.Dock = DockStyle.Fill;
            this.panelMenu.Dock = DockStyle.Top;
            this.panelMenu.Height = 26;
            this.lblTitle.Dock = DockStyle.Top;
            this.lblTitle.Height = 30;
            this.lblTitle.Font = new Font(this.Font.FontFamily, 12f, FontStyle.Bold);
            this.panelButtons.Dock = DockStyle.Left;
            this.panelButtons.Width = 210;
            this.panelButtons.FlowDirection = FlowDirection.TopDown;
            this.panelButtons.WrapContents = false;
            // Docking is laid out from the last added control back to the first. panelButtons
            // takes the full-height left column, the title and then the menu stack at the top of
            // what remains, and panelWork fills the rest. Reordering these calls changes that
            // layout.
            base.Controls.Add(this.panelWork);
            base.Controls.Add(this.panelMenu);
            base.Controls.Add(this.lblTitle);
            base.Controls.Add(this.panelButtons);
            base.ClientSize = new Size(960, 620);
            base.StartPosition = FormStartPosition.CenterScreen;
            base.Name = "MainSuite";
            this.Text = "MisaTo";
            base.ResumeLayout(false);
        }

        public void refreshLabel(string title, string info)
        {
            // For example, title "Sign" with info "doc.pdf" gives "Sign - doc.pdf". An info that
            // Utils.isEmpty accepts leaves the title alone.
            this.lblTitle.Text = Utils.isEmpty(info) ? title : title + " - " + info;
        }

        /// <summary>
        /// Adds the buttons of every plugin, its extra buttons included, in priority order.
        /// </summary>
        public void setup()
        {
            foreach (KeyValuePair<string, PluginConnect.PluginInfo> kvp in Program.plugins)
            {
                PluginConnect p = kvp.Value.plugin;
                // Collected per plugin, so if getButton or the extra-buttons delegate throws, the
                // failure is logged. The buttons gathered before the throw are still added, and
                // the other plugins are not affected.
                List<PluginConnect.ButtonInfo> infos = new List<PluginConnect.ButtonInfo>();
                try
                {
                    PluginConnect.ButtonInfo main = p.getButton();
                    if (main != null)
                        infos.Add(main);
                    // A missing property, or a delegate of another type, gives null through the
                    // as-cast, so there are no extra buttons.
                    PluginBase.Delegates.Func<List<PluginConnect.ButtonInfo>> extra = p.getProperty("getExtraButtons") as PluginBase.Delegates.Func<List<PluginConnect.ButtonInfo>>;
                    if (extra != null)
                        infos.AddRange(extra());
                }
                catch (Exception e)
                {
                    LogReg.Log(DateTime.Now.ToString() + " : " + kvp.Key + " : " + e.Message);
                }
                foreach (PluginConnect.ButtonInfo info in infos)
                {
                    PluginButton b = new PluginButton();
                    b.info = info;
                    b.plugin = p;
                    // A button's own pluginName wins over the plugin's name. This name is what
                    // startDefaultPlugin compares with "sign".
                    b.name = Utils.isEmpty(info.pluginName) ? p.getPluginName() : info.pluginName;
                    // Inserted after those of lower or equal priority, so equal ones keep the
                    // plugins' order.
                    int i = buttons.Count;
                    // Example: with priorities 1, 3, 3 already in place, a new 3 stops at index 3
                    // (after both 3s) and a new 2 stops at index 1.
                    while (i > 0 && buttons[i - 1].info.priority > info.priority)
                        i--;
                    buttons.Insert(i, b);
                }
            }
            foreach (PluginButton b in buttons)
            {
                // A local copy per iteration gives each click handler its own button. Under pre-C#
                // 5 rules the foreach variable would be shared by every handler.
                PluginButton target = b;
                b.info.button.Click += delegate { showPlugin(target); };
                this.panelButtons.Controls.Add(b.info.button);
            }
            // Added after the sorted plugin buttons, so it always follows them in the column.
            LinkLabel options = new LinkLabel() { Name = "Global options", Text = "Global options", AutoSize = true };
            options.LinkClicked += delegate
            {
                using (GlobalOptions dialog = new GlobalOptions())
                    dialog.ShowDialog(this);
            };
            this.panelButtons.Controls.Add(options);
            Lang.changeFormLang(this);
            // The theme plugin's image closes the column of buttons, its news below it.
            if (Program.themeImage != null)
            {
                this.themePicture.Image = Program.themeImage;
                this.themePicture.Visible = true;
            }
            // Both are added even when hidden, so startNews only has to fill and show panelNews.
            this.panelButtons.Controls.Add(this.themePicture);
            this.panelButtons.Controls.Add(this.panelNews);
        }

        /// <summary>
        /// Shows the plugin of a button: its screen, its menu and its title. Nothing changes while
        /// the current plugin says it is locked (a job is running).
        /// </summary>
        private void showPlugin(PluginButton b)
        {
            if (current != null)
            {
                // The as-cast yields null when the plugin has no such property, so such plugins
                // never block switching.
                PluginBase.Delegates.Func<bool> isLocked = current.getProperty("isLocked") as PluginBase.Delegates.Func<bool>;
                if (isLocked != null && isLocked())
                    return;
            }
            Control work = b.plugin.getMainForm(this);
            // If the same control is already shown, for example a second button of the same
            // plugin, the panel is left as is. A null screen keeps the previous one.
            // Controls.Clear removes the old screen without disposing it, so a plugin can hand
            // back the same control later.
            if (work != null && !this.panelWork.Controls.Contains(work))
            {
                this.panelWork.Controls.Clear();
                work.Dock = DockStyle.Fill;
                this.panelWork.Controls.Add(work);
            }
            Control menu = b.plugin.getMenu();
            if (menu != null && !this.panelMenu.Controls.Contains(menu))
            {
                this.panelMenu.Controls.Clear();
                menu.Dock = DockStyle.Fill;
                this.panelMenu.Controls.Add(menu);
            }
            else if (menu == null)
            {
                this.panelMenu.Controls.Clear();
            }
            // Set before the title and beforeShow, so the next switch checks this plugin's lock.
            current = b.plugin;
            PluginBase.Delegates.Func<string, string> altTitle = b.plugin.getProperty("getAltTitle") as PluginBase.Delegates.Func<string, string>;
            // With no alternative title, or an empty one, the plugin's getTitle is used.
            string title = altTitle == null ? null : altTitle(b.name);
            refreshLabel(Utils.isEmpty(title) ? b.plugin.getTitle() : title, null);
            // beforeShow comes after, so the plugin may add its own information to the title.
            Proc<string> beforeShow = b.plugin.getProperty("beforeShow") as Proc<string>;
            if (beforeShow != null)
                beforeShow(b.name);
        }

        /// <summary>
        /// Shows the sign plugin, or the first button's plugin when there is no sign plugin.
        /// </summary>
        public void startDefaultPlugin()
        {
            // Takes the first button named "sign" in priority order.
            foreach (PluginButton b in buttons)
                if (b.name == "sign")
                {
                    showPlugin(b);
                    return;
                }
            // With no buttons at all nothing is shown, and current stays null.
            if (buttons.Count > 0)
                showPlugin(buttons[0]);
        }

        private static void OpenAddress(string address)
        {
            // Any failure is logged instead of thrown, so the picture and news click handlers
            // never raise.
            if (Utils.isEmpty(address))
                return;
            try { System.Diagnostics.Process.Start(address); }
            catch (Exception e) { LogReg.Log(DateTime.Now.ToString() + " : " + address + " : " + e.Message); }
        }

        /// <summary>
        /// Shows the theme plugin's news: its title, then an item a line; an item with an
        /// address ("url") opens it when clicked.
        /// </summary>
        public void startNews()
        {
            DatosNoticias news = Program.pluginThemeDefNews;
            // With no news the panel keeps its hidden state.
            if (news == null)
                return;
            // Cleared first, so a second call replaces the items instead of appending to them.
            this.panelNews.Controls.Clear();
            this.panelNews.Controls.Add(new Label() { Text = news.Titulo, AutoSize = true, Font = new Font(this.Font, FontStyle.Bold) });
            foreach (Dictionary<string, string> item in news.Datos)
            {
                string url;
                // An item without "url" still becomes a link; url is then null when passed to
                // OpenAddress.
                item.TryGetValue("url", out url);
                string text;
                if (!item.TryGetValue("title", out text))
                    text = string.Join(" ", new List<string>(item.Values).ToArray());
                // A height of 0 in MaximumSize means no height limit, so the text wraps at 200
                // pixels, the width of the theme picture.
                LinkLabel link = new LinkLabel() { Text = text, AutoSize = true, MaximumSize = new Size(200, 0) };
                // url is declared inside the loop, so each link opens its own item's address.
                link.LinkClicked += delegate { OpenAddress(url); };
                this.panelNews.Controls.Add(link);
            }
            this.panelNews.Visible = true;
        }

        /// <summary>
        /// The versions newer than the running ones in the update file: the program's (code
        /// "MisaTo") and the upgrade plugins' (their product codes). Each is "code version address".
        /// </summary>
        internal static List<string[]> NewerVersions(string updateFile)
        {
            List<string[]> newer = new List<string[]>();
            foreach (string line in updateFile.Split('\n'))
            {
                // Trim also removes the '\r' left by CRLF line ends. A line "MisaTo 2.1.0"
                // followed by an address splits into three parts. Lines with fewer than two fields
                // or an unparsable version are skipped.
                string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                Version offered;
                if (parts.Length < 2 || !Version.TryParse(parts[1], out offered))
                    continue;
                // A code that is neither "MisaTo" nor an upgrade plugin's leaves running null, and
                // the line is skipped.
                string running = null;
                if (parts[0] == "MisaTo")
                    running = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                else if (Program.upgrade_plugins.ContainsKey(parts[0]))
                    running = Program.upgrade_plugins[parts[0]].version;
                Version current;
                if (running != null && Version.TryParse(running, out current) && offered > current)
                    newer.Add(parts);
            }
            return newer;
        }

        /// <summary>
        /// Asks the update address in the background; a newer version is told to the user, who
        /// can open its address.
        /// </summary>
        public void trySilentUpdate()
        {
            string address = Program.settings.gconfig.updateURL;
            // No update address means no check at all.
            if (Utils.isEmpty(address))
                return;
            // The answer comes back through BeginInvoke, which needs the window's handle.
            this.CreateHandle();
            // The download runs on a pool thread so the window stays responsive. Errors there are
            // only logged.
            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    string file;
                    using (System.Net.WebClient client = new System.Net.WebClient())
                        file = client.DownloadString(address);
                    List<string[]> newer = NewerVersions(file);
                    // Only the first newer line, in file order, is shown to the user.
                    if (newer.Count > 0)
                        this.BeginInvoke(new MethodInvoker(delegate { tellUpdate(newer[0]); }));
                }
                catch (Exception e)
                {
                    LogReg.Log(DateTime.Now.ToString() + " : " + address + " : " + e.Message);
                }
            });
        }

        private void tellUpdate(string[] newer)
        {
            LogReg.Log(DateTime.Now.ToString() + " : newer version " + newer[0] + " " + newer[1]);
            using (Form dialog = new Form())
            {
                dialog.Text = "MisaTo";
                dialog.Name = "UpdateDialog";
                dialog.ClientSize = new Size(420, 120);
                dialog.StartPosition = FormStartPosition.CenterParent;
                Label text = new Label() { Text = Lang.getString("A newer version of MisaTo has been detected .\nFOR YOUR SECURITY, you should update your computer."), Left = 10, Top = 10, Size = new Size(400, 60) };
                Button access = new Button() { Text = Lang.getString("Access update"), AutoSize = true, DialogResult = DialogResult.OK };
                Button ignore = new Button() { Text = Lang.getString("Ignore Update"), AutoSize = true, DialogResult = DialogResult.Cancel };
                // The buttons size to their texts, which are longer in some languages.
                FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                // With right-to-left flow the first control added, ignore, sits at the right edge
                // and access to its left.
                buttons.Controls.AddRange(new Control[] { ignore, access });
                dialog.Controls.AddRange(new Control[] { text, buttons });
                // The address is opened only after OK, and only when the line had a third field.
                if (dialog.ShowDialog(this) == DialogResult.OK && newer.Length > 2)
                    OpenAddress(newer[2]);
            }
        }

        public void activePortableMode()
        {
            this.Text = "MisaTo (portable)";
        }
    }
}
