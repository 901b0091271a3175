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
			this.lblMessage = new Label();
			this.pictureBoxImage = new PictureBox();
			((ISupportInitialize)this.pictureBoxImage).BeginInit();
			base.SuspendLayout();
			this.lblMessage.AutoSize = true;
			this.lblMessage.BackColor = Color.White;
			this.lblMessage.Font = new Font("Microsoft Sans Serif", 11f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
			this.lblMessage.Location = new Point(118, 9);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(0, 13);
			this.lblMessage.TabIndex = 0;
			this.pictureBoxImage.Dock = DockStyle.Fill;
			this.pictureBoxImage.Image = Properties.Resources.comprobandoelestadodelfiche;
			this.pictureBoxImage.Location = new Point(0, 0);
			this.pictureBoxImage.Name = "pictureBoxImage";
			this.pictureBoxImage.Size = new Size(431, 73);
			this.pictureBoxImage.TabIndex = 1;
			this.pictureBoxImage.TabStop = false;
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = SystemColors.ControlLight;
			this.BackgroundImageLayout = ImageLayout.Center;
			base.ClientSize = new Size(431, 73);
			base.ControlBox = false;
			base.Controls.Add(this.lblMessage);
			base.Controls.Add(this.pictureBoxImage);
			this.DoubleBuffered = true;
			base.FormBorderStyle = FormBorderStyle.None;
			base.Name = "CertWait";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			((ISupportInitialize)this.pictureBoxImage).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;

		private Label lblMessage;

		private PictureBox pictureBoxImage;
	}
}
