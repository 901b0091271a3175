/*
 * A borderless splash form whose showing and hiding are delayed by two UI-thread timers. Show arms
 * a WaitForEnable timer, and the form appears only if no Hide arrives first. Once the form
 * appears, a WaitForDisable timer keeps it on screen, and any Hide during that time is recorded in
 * for_disable and carried out when the timer ends. Close marks the form for closing and then pumps
 * window messages until it is hidden, so it can block until the minimum display time has passed.
 */
using Org.Melrotor.MisaTo.CustomWinCalls;
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Org.Melrotor.MisaTo.Firma
{
	public partial class CertWait : Form
	{
		public CertWait(string str, Bitmap bmp)
		{
			this.InitializeComponent();
			// The bitmap passed in replaces the image set by the designer.
			this.pictureBoxImage.Image = bmp;
			this.lblMessage.Text = str;
			Lang.changeFormLang(this);
		}

		private void cancel_disable()
		{
			if (this.time_for_disable != null)
			{
				this.time_for_disable.Enabled = false;
				this.time_for_disable = null;
			}
			this.disable_later = false;
		}

		private void cancel_enable()
		{
			if (this.time_for_enable != null)
			{
				this.time_for_enable.Enabled = false;
				this.time_for_enable = null;
			}
			this.for_enable = false;
		}

		private void make_disable()
		{
			if (this.disable_later)
			{
				this.for_disable = true;
				return;
			}
			this.cancel_enable();
			this.cancel_disable();
			base.Visible = false;
			if (this.for_close)
			{
				base.Close();
			}
		}

		/// <summary>
		/// A second Show while a show is pending or the form is up finds for_enable already set. It
		/// then only drops any pending hide and the minimum display time.
		/// </summary>
		private void make_enable()
		{
			this.cancel_disable();
			if (this.for_enable)
			{
				return;
			}
			this.for_enable = true;
			(this.time_for_enable = new System.Windows.Forms.Timer()).Tick += this.time_for_enable_Tick;
			// Both wait fields are read only when a timer is created, so changes take effect on
			// the next Show.
			this.time_for_enable.Interval = this.WaitForEnable;
			this.time_for_enable.Start();
		}

		private void time_for_enable_Tick(object sender, EventArgs e)
		{
			this.time_for_enable.Stop();
			this.time_for_enable = null;
			if (!this.for_enable)
			{
				return;
			}
			// While disable_later is set, make_disable defers. With the defaults, a form that
			// appears 500 ms after Show stays until at least 2500 ms after Show.
			this.disable_later = true;
			this.for_disable = false;
			if (this._owner != null)
			{
				base.Show(this._owner);
			}
			else
			{
				base.Show();
			}
			(this.time_for_disable = new System.Windows.Forms.Timer()).Tick += this.time_for_disable_Tick;
			this.time_for_disable.Interval = this.WaitForDisable;
			this.time_for_disable.Start();
		}

		private void time_for_disable_Tick(object sender, EventArgs e)
		{
			this.time_for_disable.Stop();
			this.time_for_disable = null;
			this.disable_later = false;
			if (this.for_disable)
			{
				this.make_disable();
			}
		}

		public void Show(IWin32Window owner)
		{
			this._owner = owner;
			this.for_close = false;
			this.make_enable();
		}

		public new void Show()
		{
			this._owner = null;
			this.for_close = false;
			this.make_enable();
		}

		public new void Hide()
		{
			this.make_disable();
		}

		public new void Close()
		{
			this.fake_visible = false;
			this.for_close = true;
			this.make_disable();
			WinCalls.NativeMessage nativeMessage;
			// Returns only once the deferred hide has run. If the form was never shown, the loop
			// is skipped.
			while (base.Visible)
			{
				WinCalls.GetMessage(out nativeMessage, IntPtr.Zero, 0U, 0U);
				WinCalls.TranslateMessage(ref nativeMessage);
				WinCalls.DispatchMessage(ref nativeMessage);
			}
		}

		/// <summary>
		/// Reports the flag last set here or cleared by Close, not whether the form is on screen.
		/// </summary>
		public new bool Visible
		{
			get
			{
				return this.fake_visible;
			}
			set
			{
				this.fake_visible = value;
				if (value)
				{
					this.Show();
					return;
				}
				this.Hide();
			}
		}

		public int WaitForEnable = 500;

		public int WaitForDisable = 2000;

		private IWin32Window _owner;

		private bool for_close;

		private bool for_enable;

		private bool for_disable;

		private bool disable_later;

		private System.Windows.Forms.Timer time_for_enable;

		private System.Windows.Forms.Timer time_for_disable;

		private bool fake_visible;
	}
}
