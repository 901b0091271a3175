using System;
using System.Windows.Forms;
namespace Org.Melrotor.MisaTo.Firma
{
	public partial class DataGridViewWithBars : DataGridView
	{
		/// <summary>
		/// Keeps the vertical scroll bar shown at all times. Each handler puts it back after the
		/// grid hides, resizes or moves it.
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
			base.VerticalScrollBar.Visible = true;
			// Keeps the bar inside a 1-pixel margin. Example: a grid 200 high gets a bar 198 high
			// starting at y = 1.
			base.VerticalScrollBar.Top = 1;
			base.VerticalScrollBar.Height = base.Height - 2;
			base.VerticalScrollBar.Left = base.Width - base.VerticalScrollBar.Width;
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
