using System.Globalization;
using System.Windows.Forms;
using GNU.Gettext;
using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo
{
    /// <summary>
    /// The interface language: its culture and the name of the culture folder (uiCulture) where
    /// its catalog and images live.
    /// </summary>
    public class Language
    {
        public CultureInfo culture;
        public string uiCulture;

        public Language(CultureInfo culture)
        {
            this.culture = culture;
            this.uiCulture = culture.TwoLetterISOLanguageName;
        }
    }

    /// <summary>
    /// Texts of the interface in the chosen language, looked up by their English text in the
    /// catalogs (fr/MisaTo.resources.dll). A text with no translation stays as it is.
    /// </summary>
    public static class Lang
    {
        private static GettextResourceManager catalog = new GettextResourceManager("MisaTo");
        private static Language current;

        public static Language getLang()
        {
            if (current == null)
                current = new Language(CultureInfo.CurrentUICulture);
            return current;
        }

        public static void setLang(Language language)
        {
            current = language;
        }

        public static string getString(string msgid)
        {
            if (msgid == null)
                return null;
            return catalog.GetString(msgid, getLang().culture);
        }

        /// <summary>
        /// Translates the texts of a form or control, its children, its menus and its grid
        /// column headers.
        /// </summary>
        public static void changeFormLang(Control control)
        {
            control.Text = getString(control.Text);
            foreach (Control child in control.Controls)
                changeFormLang(child);
            ToolStrip strip = control as ToolStrip;
            if (strip != null)
                changeItemsLang(strip.Items);
            DataGridView grid = control as DataGridView;
            if (grid != null)
                foreach (DataGridViewColumn column in grid.Columns)
                    column.HeaderText = getString(column.HeaderText);
        }

        private static void changeItemsLang(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                item.Text = getString(item.Text);
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                    changeItemsLang(dropDown.DropDownItems);
            }
        }
    }
}
