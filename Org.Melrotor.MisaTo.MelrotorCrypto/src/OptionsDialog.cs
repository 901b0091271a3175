using System.Drawing;
using System.Windows.Forms;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    /// <summary>
    /// Base of the options dialogs: group boxes of check boxes, radio buttons and text boxes,
    /// one under another, and Accept and Cancel. Each control is named by the catalog's English
    /// text it shows in the chosen language. Accept hands the values to Save; Cancel changes
    /// nothing.
    /// </summary>
    public abstract class OptionsDialog : Form
    {
        protected readonly FlowLayoutPanel body = new FlowLayoutPanel();

        protected OptionsDialog(string title)
        {
            Text = Lang.getString(title);
            ClientSize = new Size(800, 640);
            StartPosition = FormStartPosition.CenterParent;
            body.Dock = DockStyle.Fill;
            body.FlowDirection = FlowDirection.TopDown;
            body.WrapContents = false;
            body.AutoScroll = true;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            Button cancel = new Button();
            cancel.Name = "Cancel";
            cancel.Text = Lang.getString("Cancel");
            cancel.AutoSize = true;
            cancel.DialogResult = DialogResult.Cancel;
            Button accept = new Button();
            accept.Name = "Accept";
            accept.Text = Lang.getString("Accept");
            accept.AutoSize = true;
            accept.Click += delegate
            {
                Save();
                DialogResult = DialogResult.OK;
            };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(accept);
            Controls.Add(body);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        /// <summary>
        /// Writes the values of the controls into the settings and saves them.
        /// </summary>
        protected abstract void Save();

        private static T Add<T>(Control parent, T control, string text) where T : Control
        {
            control.Name = text;
            control.Text = Lang.getString(text);
            control.AutoSize = true;
            parent.Controls.Add(control);
            return control;
        }

        protected static FlowLayoutPanel Group(Control parent, string title)
        {
            GroupBox box = Add(parent, new GroupBox(), title);
            box.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            box.MinimumSize = new Size(TextRenderer.MeasureText(box.Text, box.Font).Width + 20, 0);
            FlowLayoutPanel inside = new FlowLayoutPanel();
            inside.Location = new Point(6, 20);
            inside.FlowDirection = FlowDirection.TopDown;
            inside.WrapContents = false;
            inside.AutoSize = true;
            inside.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            box.Controls.Add(inside);
            return inside;
        }

        protected static CheckBox Check(Control parent, string text, bool value)
        {
            CheckBox check = Add(parent, new CheckBox(), text);
            check.Checked = value;
            return check;
        }

        protected static RadioButton Radio(Control parent, string text, bool value)
        {
            RadioButton radio = Add(parent, new RadioButton(), text);
            radio.Checked = value;
            return radio;
        }

        protected static void Note(Control parent, string text)
        {
            Add(parent, new Label(), text);
        }

        /// <summary>
        /// A text box under its label (when there is one), named by the label.
        /// </summary>
        protected static TextBox Field(Control parent, string label, string value)
        {
            if (label != null)
                Note(parent, label);
            TextBox box = new TextBox();
            box.Name = label;
            box.Text = value;
            box.Width = 600;
            parent.Controls.Add(box);
            return box;
        }
    }
}
