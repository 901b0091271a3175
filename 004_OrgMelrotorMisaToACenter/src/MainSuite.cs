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
        private class PluginButton
        {
            public PluginConnect.ButtonInfo info;
            public PluginConnect plugin;
            public string name;
        }

        private readonly List<PluginButton> buttons = new List<PluginButton>();
        private PluginConnect current;

        internal FlowLayoutPanel panelButtons;
        internal Panel panelMenu;
        internal Panel panelWork;
        internal Label lblTitle;

        public MainSuite()
        {
            this.panelButtons = new FlowLayoutPanel();
            this.panelMenu = new Panel();
            this.panelWork = new Panel();
            this.lblTitle = new Label();
            base.SuspendLayout();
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
                List<PluginConnect.ButtonInfo> infos = new List<PluginConnect.ButtonInfo>();
                try
                {
                    PluginConnect.ButtonInfo main = p.getButton();
                    if (main != null)
                        infos.Add(main);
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
                    b.name = Utils.isEmpty(info.pluginName) ? p.getPluginName() : info.pluginName;
                    // Inserted after those of lower or equal priority, so equal ones keep the
                    // plugins' order.
                    int i = buttons.Count;
                    while (i > 0 && buttons[i - 1].info.priority > info.priority)
                        i--;
                    buttons.Insert(i, b);
                }
            }
            foreach (PluginButton b in buttons)
            {
                PluginButton target = b;
                b.info.button.Click += delegate { showPlugin(target); };
                this.panelButtons.Controls.Add(b.info.button);
            }
            Lang.changeFormLang(this);
        }

        /// <summary>
        /// Shows the plugin of a button: its screen, its menu and its title. Nothing changes while
        /// the current plugin says it is locked (a job is running).
        /// </summary>
        private void showPlugin(PluginButton b)
        {
            if (current != null)
            {
                PluginBase.Delegates.Func<bool> isLocked = current.getProperty("isLocked") as PluginBase.Delegates.Func<bool>;
                if (isLocked != null && isLocked())
                    return;
            }
            Control work = b.plugin.getMainForm(this);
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
            current = b.plugin;
            Proc<string> beforeShow = b.plugin.getProperty("beforeShow") as Proc<string>;
            if (beforeShow != null)
                beforeShow(b.name);
            PluginBase.Delegates.Func<string, string> altTitle = b.plugin.getProperty("getAltTitle") as PluginBase.Delegates.Func<string, string>;
            string title = altTitle == null ? null : altTitle(b.name);
            refreshLabel(Utils.isEmpty(title) ? b.plugin.getTitle() : title, null);
        }

        /// <summary>
        /// Shows the sign plugin, or the first button's plugin when there is no sign plugin.
        /// </summary>
        public void startDefaultPlugin()
        {
            foreach (PluginButton b in buttons)
                if (b.name == "sign")
                {
                    showPlugin(b);
                    return;
                }
            if (buttons.Count > 0)
                showPlugin(buttons[0]);
        }

        public void startNews()
        {
        }

        public void trySlientUpdate()
        {
        }

        public void activePortableMode()
        {
            this.Text = "MisaTo (portable)";
        }
    }
}
