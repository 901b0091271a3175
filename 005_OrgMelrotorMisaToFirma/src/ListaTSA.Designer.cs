using Org.Melrotor.MisaTo.MelrotorCrypto;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Org.Melrotor.MisaTo.Firma
{
	public partial class ListaTSA : Form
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ListaTSA));
			this.button3 = new Button();
			this.button1 = new Button();
			this.button2 = new Button();
			this.button4 = new Button();
			this.button5 = new Button();
			this.lb_listaServer = new ColorListBox();
			this.panel1 = new Panel();
			this.panel2 = new Panel();
			this.label1 = new Label();
			this.label2 = new Label();
			base.SuspendLayout();
			this.button3.Location = new Point(303, 78);
			this.button3.Name = "button3";
			this.button3.Size = new Size(112, 27);
			this.button3.TabIndex = 3;
			this.button3.Text = "Remove";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new EventHandler(this.button3_Click);
			this.button1.Location = new Point(303, 12);
			this.button1.Name = "button1";
			this.button1.Size = new Size(112, 27);
			this.button1.TabIndex = 7;
			this.button1.Text = "Edit";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			this.button2.Location = new Point(303, 45);
			this.button2.Name = "button2";
			this.button2.Size = new Size(112, 27);
			this.button2.TabIndex = 8;
			this.button2.Text = "Add new";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new EventHandler(this.button2_Click);
			this.button4.DialogResult = DialogResult.Cancel;
			this.button4.Location = new Point(323, 202);
			this.button4.Name = "button4";
			this.button4.Size = new Size(92, 27);
			this.button4.TabIndex = 9;
			this.button4.Text = "Cancel";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new EventHandler(this.button4_Click);
			this.button5.Location = new Point(225, 202);
			this.button5.Name = "button5";
			this.button5.Size = new Size(92, 27);
			this.button5.TabIndex = 10;
			this.button5.Text = "Accept";
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new EventHandler(this.button5_Click);
			this.lb_listaServer.ColorCollection = (List<Color>)resources.GetObject("lb_listaServer.ColorCollection");
			this.lb_listaServer.ColorSelectedCollection = (List<Color>)resources.GetObject("lb_listaServer.ColorSelectedCollection");
			this.lb_listaServer.DrawMode = DrawMode.OwnerDrawFixed;
			this.lb_listaServer.FormattingEnabled = true;
			this.lb_listaServer.ItemHeight = 15;
			this.lb_listaServer.Location = new Point(12, 9);
			this.lb_listaServer.Name = "lb_listaServer";
			this.lb_listaServer.Size = new Size(285, 139);
			this.lb_listaServer.TabIndex = 13;
			this.lb_listaServer.SelectedIndexChanged += new EventHandler(this.lb_listaServer_SelectedIndexChanged);
			this.panel1.BackColor = Color.FromArgb(0, 67, 255);
			this.panel1.Location = new Point(13, 156);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(32, 16);
			this.panel1.TabIndex = 14;
			this.panel2.BackColor = Color.FromArgb(118, 67, 1);
			this.panel2.Location = new Point(13, 179);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(32, 16);
			this.panel2.TabIndex = 15;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(53, 156);
			this.label1.Name = "label1";
			this.label1.Size = new Size(167, 15);
			this.label1.TabIndex = 16;
			this.label1.Text = "TSA included with MisaTo";
			this.label2.AutoSize = true;
			this.label2.Location = new Point(53, 179);
			this.label2.Name = "label2";
			this.label2.Size = new Size(115, 15);
			this.label2.TabIndex = 17;
			this.label2.Text = "TSA defined by user";
			base.AcceptButton = this.button5;
			this.AutoScaleMode = AutoScaleMode.None;
			base.CancelButton = this.button4;
			base.ClientSize = new Size(427, 241);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.panel2);
			base.Controls.Add(this.panel1);
			base.Controls.Add(this.lb_listaServer);
			base.Controls.Add(this.button5);
			base.Controls.Add(this.button4);
			base.Controls.Add(this.button2);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.button3);
			this.Font = new Font("Microsoft Sans Serif", 11.5f, FontStyle.Regular, GraphicsUnit.Pixel);
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			base.Name = "ListaTSA";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "List of TimeStamp Servers";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;

		private Dictionary<string, TSAServerData> ServidoresByName = new Dictionary<string, TSAServerData>();

		private TSAServerData.GrupoServidores servidoresTSA;

		private Button button3;

		private Button button1;

		private Button button2;

		private Button button4;

		private Button button5;

		private ColorListBox lb_listaServer;

		private Panel panel1;

		private Panel panel2;

		private Label label1;

		private Label label2;
	}
}
