using System.ComponentModel;
namespace Org.Melrotor.MisaTo.Firma
{
	public partial class DataGridViewWithBars
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			((ISupportInitialize)this).BeginInit();
			base.SuspendLayout();
			base.Name = "DataGridViewWithBars";
			((ISupportInitialize)this).EndInit();
			base.ResumeLayout(false);
		}

		private IContainer components;
	}
}
