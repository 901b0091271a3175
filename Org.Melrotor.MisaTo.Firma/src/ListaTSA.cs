/*
 * A dialog that lists timestamp servers by name in sorted order. System servers are drawn in blue
 * and user servers in brown, matching the legend panels. The dictionary from getListaServidores is
 * changed in place: Add and Edit open TSAEditMode with the names already taken, Remove drops the
 * selected entry, and each change rebuilds the list through FillList. System servers cannot be
 * edited or removed, through both the button state and checks in the handlers. After the dialog
 * closes, the caller reads the result from getConfiguredList.
 */
using Org.Melrotor.MisaTo.PluginBase;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace Org.Melrotor.MisaTo.Firma
{
	public partial class ListaTSA : Form
	{
		public ListaTSA()
		{
			this.InitializeComponent();
			Lang.changeFormLang(this);
		}

		/// <summary>
		/// The chained constructor has already built the controls. The dictionary is loaded and
		/// shown before the language pass runs again.
		/// </summary>
		public ListaTSA(TSAServerData.GrupoServidores servidoresTSA) : this()
		{
			this.servidoresTSA = servidoresTSA;
			this.ServidoresByName = servidoresTSA.getListaServidores(true);
			this.FillList();
			Lang.changeFormLang(this);
		}

		/// <summary>
		/// Unknown values fall back to the user colors, and getForeColor does the same.
		/// </summary>
		private static Color getBackColor(ListaTSA.tipoServer tipo)
		{
			switch (tipo)
			{
			case ListaTSA.tipoServer.USER:
				return Color.FromArgb(118, 67, 1);
			case ListaTSA.tipoServer.SYSTEM:
				return Color.FromArgb(0, 67, 255);
			default:
				return Color.FromArgb(118, 67, 1);
			}
		}

		private static Color getForeColor(ListaTSA.tipoServer tipo)
		{
			switch (tipo)
			{
			case ListaTSA.tipoServer.USER:
				return Color.FromArgb(163, 93, 1);
			case ListaTSA.tipoServer.SYSTEM:
				return Color.FromArgb(0, 67, 255);
			default:
				return Color.FromArgb(163, 93, 1);
			}
		}

		private void FillList()
		{
			this.lb_listaServer.Items.Clear();
			// The two color lists are indexed in step with Items, so all three are cleared and
			// refilled in the same loop, and item i is drawn with the colors at index i.
			this.lb_listaServer.ColorCollection.Clear();
			this.lb_listaServer.ColorSelectedCollection.Clear();
			List<string> list = new List<string>();
			foreach (string item in this.ServidoresByName.Keys)
			{
				list.Add(item);
			}
			list.Sort();
			foreach (string text in list)
			{
				this.lb_listaServer.Items.Add(text);
				if (this.ServidoresByName[text].DeSistema)
				{
					this.lb_listaServer.ColorCollection.Add(ListaTSA.getForeColor(ListaTSA.tipoServer.SYSTEM));
					this.lb_listaServer.ColorSelectedCollection.Add(ListaTSA.getBackColor(ListaTSA.tipoServer.SYSTEM));
				}
				else
				{
					this.lb_listaServer.ColorCollection.Add(ListaTSA.getForeColor(ListaTSA.tipoServer.USER));
					this.lb_listaServer.ColorSelectedCollection.Add(ListaTSA.getBackColor(ListaTSA.tipoServer.USER));
				}
			}
			// Selecting the first entry raises SelectedIndexChanged, which sets the buttons for
			// that entry.
			this.lb_listaServer.SelectedIndex = 0;
		}

		private void lb_listaServer_SelectedIndexChanged(object sender, EventArgs e)
		{
			string key = (string)this.lb_listaServer.Items[this.lb_listaServer.SelectedIndex];
			try
			{
				// A name missing from the dictionary is logged with a timestamp instead of being
				// thrown.
				this.SetupButtons(this.ServidoresByName[key]);
			}
			catch (Exception ex)
			{
				PluginConnect.Log(DateTime.Now.ToString() + " : " + ex.Message);
			}
		}

		private void SetupButtons(TSAServerData tsa)
		{
			this.btnAdd.Enabled = true;
			if (tsa.DeSistema)
			{
				this.btnEdit.Enabled = false;
				this.btnRemove.Enabled = false;
				return;
			}
			this.btnEdit.Enabled = true;
			this.btnRemove.Enabled = true;
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			TSAServerData tsaserverData = this.ServidoresByName[(string)this.lb_listaServer.Items[this.lb_listaServer.SelectedIndex]];
			string nombre = tsaserverData.Nombre;
			if (tsaserverData.DeSistema)
			{
				return;
			}
			List<string> list = new List<string>();
			foreach (string item in this.ServidoresByName.Keys)
			{
				list.Add(item);
			}
			// The server's own name is left out, so the editor accepts keeping it unchanged.
			list.Remove(nombre);
			using (TSAEditMode tsaeditMode = new TSAEditMode(tsaserverData, list))
			{
				// Cancel leaves the dictionary untouched and only redraws the list.
				if (tsaeditMode.ShowDialog().Equals(DialogResult.Cancel))
				{
					this.FillList();
				}
				else
				{
					TSAServerData configuredServer = tsaeditMode.getConfiguredServer();
					// A null result from the editor changes nothing.
					if (configuredServer != null)
					{
						// A renamed server is stored under its new key; the editor refuses a name
						// that is already in use.
						if (nombre.Equals(configuredServer.Nombre))
						{
							this.ServidoresByName[configuredServer.Nombre] = configuredServer;
						}
						else
						{
							this.ServidoresByName.Remove(nombre);
							this.ServidoresByName.Add(configuredServer.Nombre, configuredServer);
						}
					}
					this.FillList();
				}
			}
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			List<string> list = new List<string>();
			foreach (string item in this.ServidoresByName.Keys)
			{
				list.Add(item);
			}
			using (TSAEditMode tsaeditMode = new TSAEditMode(list))
			{
				if (tsaeditMode.ShowDialog().Equals(DialogResult.Cancel))
				{
					this.FillList();
				}
				else
				{
					TSAServerData configuredServer = tsaeditMode.getConfiguredServer();
					if (configuredServer != null)
					{
						// The editor refuses a name that is already a key.
						this.ServidoresByName.Add(configuredServer.Nombre, configuredServer);
					}
					this.FillList();
				}
			}
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (this.lb_listaServer.SelectedIndex < 0)
			{
				return;
			}
			TSAServerData tsaserverData = this.ServidoresByName[(string)this.lb_listaServer.Items[this.lb_listaServer.SelectedIndex]];
			if (tsaserverData.DeSistema)
			{
				return;
			}
			this.ServidoresByName.Remove((string)this.lb_listaServer.Items[this.lb_listaServer.SelectedIndex]);
			// After removal, the first entry is selected again.
			this.FillList();
		}

		public Dictionary<string, TSAServerData> getConfiguredList()
		{
			// The live dictionary is returned, so it also holds edits made before Cancel. Checking
			// DialogResult is up to the caller.
			return this.ServidoresByName;
		}

		private void btnAccept_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.OK;
			base.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			base.Close();
		}

		private enum tipoServer
		{
			SYSTEM,
			USER
		}
	}
}
