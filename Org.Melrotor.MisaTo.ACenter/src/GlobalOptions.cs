/*
 * Builds an options dialog over the shared GlobalConfig in Program.settings.gconfig, with three
 * groups: log, PKCS#11 libraries and update warnings. The constructor copies the current values
 * into check boxes, a text field and a list box. The Save override, called by the OptionsDialog
 * base, writes every control back into that same GlobalConfig object and then persists it with
 * Program.settings.Save(). The library list is edited only in the list box; the saved list is
 * rebuilt from it on Save.
 */
using System.Windows.Forms;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.Options;

namespace Org.Melrotor.MisaTo.ACenter
{
    /// <summary>
    /// The program's options in global.xml: the log, the smart cards' PKCS#11 libraries and the
    /// update warnings. They are read when MisaTo starts.
    /// </summary>
    public class GlobalOptions : OptionsDialog
    {
        /// <summary>
        /// Created in the constructor and read back in Save; they carry the edited values between
        /// the two.
        /// </summary>
        private readonly CheckBox enabledLOG, enabledP11, enabledUpdates;
        private readonly TextBox pathLOG;
        private readonly ListBox libraries = new ListBox();

        public GlobalOptions() : base("Global options")
        {
            GlobalConfig g = Program.settings.gconfig;
            FlowLayoutPanel group = Group(body, "Log options");
            enabledLOG = Check(group, "Enable log dump into configured file", g.enabledLOG);
            // The field starts from LogReg.path, not from the GlobalConfig's PathLOG that Save
            // writes.
            pathLOG = Field(group, "Log path configuration:", LogReg.path);

            group = Group(body, "Pkcs11 Options");
            enabledP11 = Check(group, "Enable Pkcs11 functionality to use smart card certificates", g.enabledP11);
            libraries.Name = "libreriasP11";
            libraries.Width = 600;
            // A null saved list leaves the box empty, and Save then stores an empty list, not
            // null.
            if (g.libreriasP11 != null)
                foreach (string library in g.libreriasP11)
                    libraries.Items.Add(library);
            group.Controls.Add(libraries);
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            Button add = new Button() { Name = "add library", Text = Lang.getString("add library"), AutoSize = true };
            add.Click += delegate
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Title = Lang.getString("Select your Pkcs11 library");
                    // A cancelled dialog or a path already in the box adds nothing, so this button
                    // never creates duplicates.
                    if (dialog.ShowDialog(this) == DialogResult.OK && !libraries.Items.Contains(dialog.FileName))
                        libraries.Items.Add(dialog.FileName);
                }
            };
            Button remove = new Button() { Name = "remove library", Text = Lang.getString("remove library"), AutoSize = true };
            remove.Click += delegate
            {
                // SelectedIndex is -1 when nothing is selected, and the click then does nothing.
                if (libraries.SelectedIndex >= 0)
                    libraries.Items.RemoveAt(libraries.SelectedIndex);
            };
            buttons.Controls.Add(add);
            buttons.Controls.Add(remove);
            group.Controls.Add(buttons);

            group = Group(body, "Update options");
            enabledUpdates = Check(group, "Enable update warnings", g.enabledUpdates);
            Note(body, "Changes will take effect when a restart of MisaTo occurs.");
        }

        protected override void Save()
        {
            GlobalConfig g = Program.settings.gconfig;
            g.enabledLOG = enabledLOG.Checked;
            g.PathLOG = pathLOG.Text;
            g.enabledP11 = enabledP11.Checked;
            // A fresh list replaces the old one, so removed libraries disappear and the saved
            // order is the list box's order.
            g.libreriasP11 = new System.Collections.Generic.List<string>();
            foreach (string library in libraries.Items)
                g.libreriasP11.Add(library);
            g.enabledUpdates = enabledUpdates.Checked;
            Program.settings.Save();
        }
    }
}
