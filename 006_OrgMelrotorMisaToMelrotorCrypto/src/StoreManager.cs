using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using Org.Melrotor.MisaTo.PKCS11_proxy;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    /// <summary>
    /// Choosing the signing certificate among those of the user's store that have a private key,
    /// and checking the chosen one.
    /// </summary>
    public class StoreManager
    {
        public enum SelResult
        {
            selectionok,
            cancel,
            nocert
        }

        /// <summary>
        /// What identifies the chosen certificate between runs.
        /// </summary>
        [CustomSerializable]
        public class preloadInfo
        {
            /// <summary>Thumbprint (SHA-1, hexadecimal).</summary>
            [CustomSerializable]
            public string hCert;
            [CustomSerializable]
            public string nSerie;
            /// <summary>Where the private key is: empty for the store, else the token's key id.</summary>
            [CustomSerializable]
            public string pKeySt;
            [CustomSerializable]
            public string sName;
            /// <summary>0 for a certificate of the store.</summary>
            [CustomSerializable]
            public int certType;

            private preloadInfo()
            {
            }

            public preloadInfo(string hCert, string nSerie, string pKeySt, string sName, int certType)
            {
                this.hCert = hCert;
                this.nSerie = nSerie;
                this.pKeySt = pKeySt;
                this.sName = sName;
                this.certType = certType;
            }

            public preloadInfo Clone()
            {
                return (preloadInfo)MemberwiseClone();
            }

            internal bool Matches(X509Certificate2 c)
            {
                if (!Utils.isEmpty(hCert))
                    return string.Equals(c.Thumbprint, hCert, StringComparison.OrdinalIgnoreCase);
                return !Utils.isEmpty(nSerie) && string.Equals(c.SerialNumber, nSerie, StringComparison.OrdinalIgnoreCase) && c.Subject == sName;
            }

            internal void Set(X509Certificate2 c)
            {
                hCert = c.Thumbprint;
                nSerie = c.SerialNumber;
                sName = c.Subject;
                pKeySt = "";
                certType = 0;
            }
        }

        public ManageCert mgr;
        public GlobalCertStores extraStore;
        public LogReg LogReg = new LogReg(null);
        private PKCS11Control pkcs11Control;

        public StoreManager(PKCS11Control pkcs11Control)
        {
            this.pkcs11Control = pkcs11Control;
        }

        /// <summary>
        /// The certificates of the user's "My" store that have a private key.
        /// </summary>
        private static List<X509Certificate2> SigningCertificates()
        {
            List<X509Certificate2> list = new List<X509Certificate2>();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 c in store.Certificates)
                    if (c.HasPrivateKey)
                        list.Add(c);
            }
            finally
            {
                store.Close();
            }
            return list;
        }

        /// <summary>
        /// Shows the certificates with a private key, the one pinfo names preselected; on OK the
        /// choice goes to mgr and into pinfo. With activeChecks the chain's revocation is looked
        /// up at once.
        /// </summary>
        public SelResult selCert(Form f, preloadInfo pinfo, bool activeChecks)
        {
            List<X509Certificate2> certs = SigningCertificates();
            if (certs.Count == 0)
            {
                MessageBox.Show(f, Lang.getString("Certificate has not a private key to sign"), "MisaTo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return SelResult.nocert;
            }
            X509Certificate2 chosen;
            using (CertSelectForm form = new CertSelectForm(certs, pinfo))
            {
                if (form.ShowDialog(f) != DialogResult.OK || form.Selected == null)
                    return SelResult.cancel;
                chosen = form.Selected;
            }
            mgr = new ManageCert();
            mgr.SetCertificate(chosen);
            if (extraStore != null)
                foreach (Org.BouncyCastle.X509.X509Certificate c in extraStore.extra)
                    mgr.ExtraStore.Add(CryptoUtils.X509_BC2MS(c));
            mgr.BuildChain();
            if (pinfo != null)
                pinfo.Set(chosen);
            if (activeChecks)
                mgr.GetRevocation4Chain();
            LogReg.Log("Certificate selected: " + chosen.Subject);
            return SelResult.selectionok;
        }

        /// <summary>
        /// Checks the chosen certificate for the problems in checkAllErrors. Any of cancelErrors
        /// among them refuses it (false), and the user is told why; the others are only logged.
        /// </summary>
        public bool checkCert(ManageCert._ChainFlagsEnum cancelErrors, ManageCert._ChainFlagsEnum checkAllErrors, Form f)
        {
            ManageCert._ChainFlagsEnum found = mgr.GetChainFlags(checkAllErrors);
            if (found == 0)
                return true;
            string message = ManageCert.GetChainMessage(found);
            LogReg.Log(message);
            bool refused = (found & cancelErrors) != 0;
            if (refused && f != null)
                MessageBox.Show(f, Lang.getString("Certificate doesn't meet the stablished requirements") + "\n\n" + message, "MisaTo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return !refused;
        }

        private class CertSelectForm : Form
        {
            private readonly ListView list = new ListView();
            private readonly List<X509Certificate2> certs;

            public X509Certificate2 Selected
            {
                get { return list.SelectedIndices.Count == 0 ? null : certs[list.SelectedIndices[0]]; }
            }

            public CertSelectForm(List<X509Certificate2> certs, preloadInfo pinfo)
            {
                this.certs = certs;
                Text = "MisaTo";
                ClientSize = new Size(620, 300);
                StartPosition = FormStartPosition.CenterParent;
                list.View = View.Details;
                list.FullRowSelect = true;
                list.MultiSelect = false;
                list.HideSelection = false;
                list.Dock = DockStyle.Fill;
                list.Columns.Add("Subject", 260);
                list.Columns.Add("Certificate authority:", 200);
                list.Columns.Add("Valid to", 120);
                foreach (X509Certificate2 c in certs)
                {
                    ListViewItem item = new ListViewItem(c.GetNameInfo(X509NameType.SimpleName, false));
                    item.SubItems.Add(c.GetNameInfo(X509NameType.SimpleName, true));
                    item.SubItems.Add(c.NotAfter.ToShortDateString());
                    item.Selected = pinfo != null && pinfo.Matches(c);
                    list.Items.Add(item);
                }
                if (list.SelectedIndices.Count == 0 && (pinfo == null || Utils.isEmpty(pinfo.hCert)))
                    list.Items[0].Selected = true;
                FlowLayoutPanel buttons = new FlowLayoutPanel();
                buttons.Dock = DockStyle.Bottom;
                buttons.FlowDirection = FlowDirection.RightToLeft;
                buttons.Height = 36;
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                Controls.Add(list);
                Controls.Add(buttons);
                AcceptButton = ok;
                CancelButton = cancel;
                list.DoubleClick += delegate { DialogResult = DialogResult.OK; };
                Lang.changeFormLang(this);
            }
        }
    }
}
