/*
 * Lists the certificates usable for signing: those of the current user's personal store that have
 * a private key, and those the PKCS#11 control returns. It lets the user pick one in a dialog and
 * checks the chain of the pick. selCert gathers the candidates and preselects the one a
 * preloadInfo identifies. It then builds a ManageCert for the choice, adds any extra certificates,
 * builds the chain and writes the choice back into the preloadInfo. checkCert works on the mgr
 * field that selCert leaves, so it needs a successful selCert first.
 */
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
        /// <summary>
        /// selectionok when a certificate was chosen and mgr set up. cancel when the dialog closed
        /// without OK or with no row selected. nocert when there was no candidate at all.
        /// </summary>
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
                // A shallow copy; every field is a string or an int, so changing the copy's fields
                // never reaches the original.
                return (preloadInfo)MemberwiseClone();
            }

            /// <summary>
            /// A token candidate matches only a record with certType 1 and the same key reference;
            /// a store candidate skips that test. A stored thumbprint then decides alone, compared
            /// ignoring case. Without it, the serial number (ignoring case) and the exact subject
            /// must both agree, and an empty serial matches nothing.
            /// </summary>
            internal bool Matches(Choice choice)
            {
                if (choice.token != null && (certType != 1 || pKeySt != choice.token.KeyReference))
                    return false;
                if (!Utils.isEmpty(hCert))
                    return string.Equals(choice.cert.Thumbprint, hCert, StringComparison.OrdinalIgnoreCase);
                return !Utils.isEmpty(nSerie) && string.Equals(choice.cert.SerialNumber, nSerie, StringComparison.OrdinalIgnoreCase) && choice.cert.Subject == sName;
            }

            /// <summary>
            /// Records the candidate so Matches finds it next time: a store certificate gets
            /// certType 0 and an empty pKeySt, a token certificate gets certType 1 and the token's
            /// key reference.
            /// </summary>
            internal void Set(Choice choice)
            {
                hCert = choice.cert.Thumbprint;
                nSerie = choice.cert.SerialNumber;
                sName = choice.cert.Subject;
                pKeySt = choice.token == null ? "" : choice.token.KeyReference;
                certType = choice.token == null ? 0 : 1;
            }
        }

        /// <summary>
        /// A certificate offered: of the store, or of a token.
        /// </summary>
        internal class Choice
        {
            public X509Certificate2 cert;
            /// <summary>
            /// Null for a store certificate; for a token certificate it holds the token entry, and
            /// cert is the converted copy of its certificate.
            /// </summary>
            public PKCS11Control.TokenCertificate token;
        }

        /// <summary>
        /// Replaced on each successful selCert and left as it was on cancel or nocert; checkCert
        /// reads it.
        /// </summary>
        public ManageCert mgr;
        /// <summary>
        /// When set, its extra certificates go into mgr's extra store before the chain is built.
        /// </summary>
        public GlobalCertStores extraStore;
        public LogReg LogReg = new LogReg(null);
        /// <summary>Called before checkCert tells the user why a certificate is refused.</summary>
        public MethodInvoker beforeMessage;
        /// <summary>
        /// May be null, and then only the personal store is searched.
        /// </summary>
        private PKCS11Control pkcs11Control;

        public StoreManager(PKCS11Control pkcs11Control)
        {
            this.pkcs11Control = pkcs11Control;
        }

        /// <summary>
        /// The certificates of the user's "My" store that have a private key, and those of the
        /// tokens of the PKCS#11 modules.
        /// </summary>
        private List<Choice> SigningCertificates()
        {
            List<Choice> list = new List<Choice>();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 c in store.Certificates)
                    if (c.HasPrivateKey)
                        list.Add(new Choice() { cert = c });
            }
            finally
            {
                // Closed in finally so the store is released even when opening or enumerating
                // throws.
                store.Close();
            }
            // Token certificates come as BouncyCastle objects and are converted, so every
            // candidate has an X509Certificate2 for display and matching.
            if (pkcs11Control != null)
                foreach (PKCS11Control.TokenCertificate tc in pkcs11Control.GetCertificates())
                    list.Add(new Choice() { cert = CryptoUtils.X509_BC2MS(tc.certificate), token = tc });
            return list;
        }

        /// <summary>
        /// Shows the certificates with a private key, the one pinfo names preselected; on OK the
        /// choice goes to mgr and into pinfo. With activeChecks the chain's revocation is looked
        /// up at once.
        /// </summary>
        public SelResult selCert(Form f, preloadInfo pinfo, bool activeChecks)
        {
            List<Choice> certs = SigningCertificates();
            // With no candidate the dialog is never shown, which also keeps CertSelectForm from
            // selecting the first row of an empty list.
            if (certs.Count == 0)
            {
                MessageBox.Show(f, Lang.getString("Certificate has not a private key to sign"), "MisaTo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return SelResult.nocert;
            }
            Choice chosen;
            using (CertSelectForm form = new CertSelectForm(certs, pinfo))
            {
                // An OK with no row selected counts as cancel, which happens when pinfo held a
                // thumbprint that no candidate matched.
                if (form.ShowDialog(f) != DialogResult.OK || form.Selected == null)
                    return SelResult.cancel;
                chosen = form.Selected;
            }
            mgr = new ManageCert();
            // A token choice hands mgr the token entry; a store choice hands the certificate
            // itself.
            if (chosen.token != null)
                mgr.SetCertificate(chosen.token);
            else
                mgr.SetCertificate(chosen.cert);
            if (extraStore != null)
                foreach (Org.BouncyCastle.X509.X509Certificate c in extraStore.extra)
                    mgr.ExtraStore.Add(CryptoUtils.X509_BC2MS(c));
            // Runs after the extra certificates are added, so the chain build can use them.
            mgr.BuildChain();
            // pinfo changes only on a successful choice, so a cancelled dialog keeps the previous
            // record.
            if (pinfo != null)
                pinfo.Set(chosen);
            if (activeChecks)
                mgr.GetRevocation4Chain();
            LogReg.Log("Certificate selected: " + chosen.cert.Subject);
            return SelResult.selectionok;
        }

        /// <summary>
        /// Checks the chosen certificate for the problems in checkAllErrors. Any of cancelErrors
        /// among them refuses it (false), and the user is told why; the others are only logged.
        /// </summary>
        public bool checkCert(ManageCert._ChainFlagsEnum cancelErrors, ManageCert._ChainFlagsEnum checkAllErrors, Form f)
        {
            // Only problems named in checkAllErrors are looked for; found holds those present as
            // flags, 0 when none.
            ManageCert._ChainFlagsEnum found = mgr.GetChainFlags(checkAllErrors);
            if (found == 0)
                return true;
            string message = ManageCert.GetChainMessage(found);
            LogReg.Log(message);
            // For example, with found holding two flags and cancelErrors only one of them, the
            // certificate is refused. With cancelErrors 0 every problem is only logged and the
            // result is true.
            bool refused = (found & cancelErrors) != 0;
            // Without a form the refusal is silent apart from the log, and false is still
            // returned.
            if (refused && f != null)
            {
                // Runs only when the message box is about to be shown.
                if (beforeMessage != null)
                    beforeMessage();
                MessageBox.Show(f, Lang.getString("Certificate doesn't meet the stablished requirements") + "\n\n" + message, "MisaTo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return !refused;
        }

        /// <summary>
        /// Rows are added in the order of certs, so a row's index is also the candidate's index in
        /// certs.
        /// </summary>
        private class CertSelectForm : Form
        {
            private readonly ListView list = new ListView();
            private readonly List<Choice> certs;

            public Choice Selected
            {
                // MultiSelect is off, so at most one index is selected; null when none is.
                get { return list.SelectedIndices.Count == 0 ? null : certs[list.SelectedIndices[0]]; }
            }

            public CertSelectForm(List<Choice> certs, preloadInfo pinfo)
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
                foreach (Choice choice in certs)
                {
                    X509Certificate2 c = choice.cert;
                    // Token rows carry the token label in brackets, telling them apart from a
                    // store copy of the same certificate.
                    ListViewItem item = new ListViewItem(c.GetNameInfo(X509NameType.SimpleName, false) + (choice.token == null ? "" : " [" + choice.token.tokenLabel + "]"));
                    item.SubItems.Add(c.GetNameInfo(X509NameType.SimpleName, true));
                    item.SubItems.Add(c.NotAfter.ToShortDateString());
                    item.Selected = pinfo != null && pinfo.Matches(choice);
                    list.Items.Add(item);
                }
                // The first row is selected only when nothing matched and pinfo has no thumbprint.
                // A stored thumbprint with no match leaves the list unselected, so OK then returns
                // cancel.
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
                // A double click confirms the selected row just as OK does.
                list.DoubleClick += delegate { DialogResult = DialogResult.OK; };
                Lang.changeFormLang(this);
            }
        }
    }
}
