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
			this.btnRemove = new Button();
			this.btnEdit = new Button();
			this.btnAdd = new Button();
			this.btnCancel = new Button();
			this.btnAccept = new Button();
			this.lb_listaServer = new ColorListBox();
			this.panel1 = new Panel();
			this.panel2 = new Panel();
			this.label1 = new Label();
			this.label2 = new Label();
			base.SuspendLayout();
			this.btnRemove.Location = new Point(303, 78);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new Size(112, 27);
			this.btnRemove.TabIndex = 3;
			this.btnRemove.Text = "Remove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
			this.btnEdit.Location = new Point(303, 12);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new Size(112, 27);
			this.btnEdit.TabIndex = 7;
			this.btnEdit.Text = "Edit";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new EventHandler(this.btnEdit_Click);
			this.btnAdd.Location = new Point(303, 45);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new Size(112, 27);
			this.btnAdd.TabIndex = 8;
			this.btnAdd.Text = "Add new";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(323, 202);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(92, 27);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.btnAccept.Location = new Point(225, 202);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new Size(92, 27);
			this.btnAccept.TabIndex = 10;
			this.btnAccept.Text = "Accept";
			this.btnAccept.UseVisualStyleBackColor = true;
			this.btnAccept.Click += new EventHandler(this.btnAccept_Click);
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
			base.AcceptButton = this.btnAccept;
			this.AutoScaleMode = AutoScaleMode.None;
			base.CancelButton = this.btnCancel;
			base.ClientSize = new Size(427, 241);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.panel2);
			base.Controls.Add(this.panel1);
			base.Controls.Add(this.lb_listaServer);
			base.Controls.Add(this.btnAccept);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.btnAdd);
			base.Controls.Add(this.btnEdit);
			base.Controls.Add(this.btnRemove);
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

		private Button btnRemove;

		private Button btnEdit;

		private Button btnAdd;

		private Button btnCancel;

		private Button btnAccept;

		private ColorListBox lb_listaServer;

		private Panel panel1;

		private Panel panel2;

		private Label label1;

		private Label label2;
	}
}
