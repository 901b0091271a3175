using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Org.Melrotor.MisaTo.Firma
{
	public partial class CertWait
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
			this.label1 = new Label();
			this.pictureBox1 = new PictureBox();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.BackColor = Color.White;
			this.label1.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
			this.label1.Location = new Point(118, 9);
			this.label1.Name = "label1";
			this.label1.Size = new Size(0, 13);
			this.label1.TabIndex = 0;
			this.pictureBox1.Dock = DockStyle.Fill;
			this.pictureBox1.Image = Properties.Resources.comprobandoelestadodelfiche;
			this.pictureBox1.Location = new Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(431, 73);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = SystemColors.ControlLight;
			this.BackgroundImageLayout = ImageLayout.Center;
			base.ClientSize = new Size(431, 73);
			base.ControlBox = false;
			base.Controls.Add(this.label1);
			base.Controls.Add(this.pictureBox1);
			this.DoubleBuffered = true;
			base.FormBorderStyle = FormBorderStyle.None;
			base.Name = "CertWait";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			((ISupportInitialize)this.pictureBox1).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;

		private Label label1;

		private PictureBox pictureBox1;
	}
}
