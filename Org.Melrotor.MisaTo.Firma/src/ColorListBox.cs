/*
 * Draws each item's text itself in the color at the same index of ColorCollection, and fills a
 * selected row with the color at that index of ColorSelectedCollection. An index beyond either
 * list falls back to ForeColor or SystemColors.Highlight, so the lists may be shorter than Items.
 * The drawing takes effect only when the list's DrawMode is an owner-draw mode.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Org.Melrotor.MisaTo.Firma
{
    /// <summary>
    /// A list whose item i is written in ColorCollection[i], and on ColorSelectedCollection[i]
    /// when selected.
    /// </summary>
    public class ColorListBox : ListBox
    {
        private List<Color> colors = new List<Color>();
        private List<Color> selectedColors = new List<Color>();

        /// <summary>Null sets an empty list.</summary>
        public List<Color> ColorCollection
        {
            get { return colors; }
            // Keeping the field non-null lets OnDrawItem read colors.Count without a null check.
            set { colors = value != null ? value : new List<Color>(); }
        }

        public List<Color> ColorSelectedCollection
        {
            get { return selectedColors; }
            set { selectedColors = value != null ? value : new List<Color>(); }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // WinForms can raise DrawItem with index -1, for example on an empty list, and there
            // is nothing to draw then.
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            bool selected = (e.State & DrawItemState.Selected) != 0;
            // With two colors, the item at index 3 is drawn in ForeColor.
            Color fore = e.Index < colors.Count ? colors[e.Index] : ForeColor;
            if (selected)
            {
                Color back = e.Index < selectedColors.Count ? selectedColors[e.Index] : SystemColors.Highlight;
                using (Brush b = new SolidBrush(back))
                    e.Graphics.FillRectangle(b, e.Bounds);
                // Selected text is always white, whatever ColorCollection holds for that index.
                fore = Color.White;
            }
            else
            {
                using (Brush b = new SolidBrush(BackColor))
                    e.Graphics.FillRectangle(b, e.Bounds);
            }
            TextRenderer.DrawText(e.Graphics, Items[e.Index].ToString(), Font, e.Bounds, fore, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
