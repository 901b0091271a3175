using System;
using System.Drawing;
using System.Windows.Forms;
namespace Org.Melrotor.MisaTo.Firma
{
	public partial class DataGridViewWithBars : DataGridView
	{
		/// <summary>
		/// Shows the vertical scroll bar from the start. Each handler puts it back in place after
		/// the grid resizes or moves it.
		/// </summary>
		public DataGridViewWithBars()
		{
			this.InitializeComponent();
			base.VerticalScrollBar.Visible = true;
			base.VerticalScrollBar.VisibleChanged += this.VerticalScrollBar_VisibleChanged;
			base.VerticalScrollBar.Invalidated += this.VerticalScrollBar_Invalidated;
			base.VerticalScrollBar.SizeChanged += this.VerticalScrollBar_SizeChanged;
			base.VerticalScrollBar.Resize += this.VerticalScrollBar_Resize;
			base.VerticalScrollBar.EnabledChanged += this.VerticalScrollBar_EnabledChanged;
		}

		private void VerticalScrollBar_EnabledChanged(object sender, EventArgs e)
		{
			if (this.avoidLoop)
			{
				return;
			}
			// Resetting DataSource to the same object rebinds the rows, which can change Enabled
			// again. avoidLoop stops the re-entry.
			this.avoidLoop = true;
			object dataSource = base.DataSource;
			base.DataSource = null;
			base.DataSource = dataSource;
			this.Refresh();
			this.avoidLoop = false;
		}

		private void VerticalScrollBar_Resize(object sender, EventArgs e)
		{
			this.resize();
		}

		private void VerticalScrollBar_SizeChanged(object sender, EventArgs e)
		{
			this.resize();
		}

		private void VerticalScrollBar_VisibleChanged(object sender, EventArgs e)
		{
			this.resize();
		}

		private void resize()
		{
			// onresize is static, so while any grid is positioning its bar, every grid skips
			// resize. Setting Visible, Top or Height raises the same events again.
			if (!this.Enabled || DataGridViewWithBars.onresize)
			{
				return;
			}
			DataGridViewWithBars.onresize = true;
			// Keeps the bar inside a 1-pixel margin. Example: a grid 200 high gets a bar 198 high
			// starting at y = 1. Only changed values are set, and the bar is not forced visible
			// here: under Mono the grid hides it again on each layout and every set repaints it,
			// so either would repaint the grid without end.
			Rectangle bounds = new Rectangle(base.Width - base.VerticalScrollBar.Width, 1, base.VerticalScrollBar.Width, base.Height - 2);
			if (base.VerticalScrollBar.Bounds != bounds)
				base.VerticalScrollBar.Bounds = bounds;
			DataGridViewWithBars.onresize = false;
		}

		private void VerticalScrollBar_Invalidated(object sender, InvalidateEventArgs e)
		{
			this.resize();
		}

		public AutoScaleMode AutoScaleMode = AutoScaleMode.Font;

		private bool avoidLoop;

		private static bool onresize;
	}
}
