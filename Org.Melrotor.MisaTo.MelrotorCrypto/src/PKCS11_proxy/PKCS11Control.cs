/*
 * Loads PKCS#11 libraries through Pkcs11Interop, lists the certificates on the tokens they see,
 * and signs with the matching private key. LoadConfigModules fills modules. GetCertificates walks
 * every present token with a read-only session and ties each certificate to its slot and key id.
 * Sign logs in once per token serial and keeps that session in sessions until resetModules closes
 * it. GetSignatureFactory gives BouncyCastle a calculator that buffers the bytes and calls Sign
 * when the result is asked, so the token both hashes and signs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo.PKCS11_proxy
{
    /// <summary>
    /// The PKCS#11 modules (smart card libraries) that the program has loaded, the certificates
    /// of their tokens, and signing with a token's key after the PIN.
    /// </summary>
    public class PKCS11Control
    {
        /// <summary>
        /// A certificate on a token, with the id of its key.
        /// </summary>
        public class TokenCertificate
        {
            public PKCS11Control control;
            public Org.BouncyCastle.X509.X509Certificate certificate;
            public byte[] id;
            public string label;
            public string tokenLabel;
            public string tokenSerial;
            /// <summary>
            /// The slot the certificate was found in; Sign opens its logged session on this slot.
            /// </summary>
            internal ISlot slot;

            /// <summary>Key id and token serial, what preloadInfo keeps to find it again.</summary>
            public string KeyReference
            {
                // Built from the token serial rather than the label, the same value Sign uses to
                // key its sessions.
                get { return Utils.ToHex(id) + "@" + tokenSerial; }
            }
        }

        /// <summary>
        /// Asks the PIN of a token; false when the user cancels.
        /// </summary>
        public delegate bool PinRequest(string tokenLabel, out string pin);

        /// <summary>
        /// One set of Pkcs11Interop factories shared by every instance, used to load libraries and
        /// to build attributes and mechanisms.
        /// </summary>
        private static readonly Pkcs11InteropFactories factories = new Pkcs11InteropFactories();

        public readonly List<IPkcs11Library> modules = new List<IPkcs11Library>();
        /// <summary>Asks the PIN; by default a small dialog.</summary>
        public PinRequest askPin = AskPinDialog;
        /// <summary>
        /// Logged-in sessions by token serial; Sign adds to it and only resetModules empties it.
        /// </summary>
        private readonly Dictionary<string, ISession> sessions = new Dictionary<string, ISession>();

        public void resetModules()
        {
            // Sessions are disposed before the libraries that opened them. TokenCertificate
            // objects listed earlier still hold slots of the disposed libraries, so
            // GetCertificates has to be called again afterwards.
            foreach (ISession session in sessions.Values)
                session.Dispose();
            sessions.Clear();
            foreach (IPkcs11Library module in modules)
                module.Dispose();
            modules.Clear();
        }

        /// <summary>
        /// Loads each library of the list; one that cannot be loaded is skipped. A null list
        /// loads nothing.
        /// </summary>
        public void LoadConfigModules(List<string> libraries)
        {
            if (libraries == null)
                return;
            foreach (string library in libraries)
            {
                try
                {
                    // A library that fails to load throws and is passed over, so modules can end
                    // up with fewer entries than the list.
                    modules.Add(factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, library, AppType.MultiThreaded));
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// The certificates with a key id on the tokens present. Private keys cannot be seen
        /// before the PIN, so the key is looked for when signing.
        /// </summary>
        public List<TokenCertificate> GetCertificates()
        {
            List<TokenCertificate> list = new List<TokenCertificate>();
            foreach (IPkcs11Library module in modules)
            {
                List<ISlot> slots;
                // A library whose slot list fails is skipped whole; the other libraries are still
                // read.
                try { slots = module.GetSlotList(SlotsType.WithTokenPresent); }
                catch (Pkcs11Exception) { continue; }
                foreach (ISlot slot in slots)
                {
                    // Any PKCS#11 error on one slot drops only that slot's certificates; the
                    // certificates already added from it stay in the list.
                    try
                    {
                        ITokenInfo info = slot.GetTokenInfo();
                        // A read-only session with no login is enough to read certificate objects;
                        // it is closed after each slot.
                        using (ISession session = slot.OpenSession(SessionType.ReadOnly))
                        {
                            List<IObjectAttribute> search = new List<IObjectAttribute>() { factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_CERTIFICATE) };
                            foreach (IObjectHandle handle in session.FindAllObjects(search))
                            {
                                // The values come back in the order asked, so index 0 is the DER
                                // certificate, 1 the key id and 2 the label.
                                List<IObjectAttribute> values = session.GetAttributeValue(handle, new List<CKA>() { CKA.CKA_VALUE, CKA.CKA_ID, CKA.CKA_LABEL });
                                byte[] id = values[1].GetValueAsByteArray();
                                // Sign finds the private key by this id, so a certificate without
                                // one is left out.
                                if (id == null || id.Length == 0)
                                    continue;
                                TokenCertificate tc = new TokenCertificate();
                                tc.control = this;
                                tc.certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(values[0].GetValueAsByteArray());
                                tc.id = id;
                                tc.label = values[2].GetValueAsString();
                                tc.tokenLabel = info.Label.Trim();
                                tc.tokenSerial = info.SerialNumber.Trim();
                                tc.slot = slot;
                                list.Add(tc);
                            }
                        }
                    }
                    catch (Pkcs11Exception)
                    {
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Signs data with the token key of the certificate (the token hashes it: SHA-1, SHA-256,
        /// SHA-384 or SHA-512 with RSA). The first signature asks the PIN; the logged session is
        /// kept for the next ones. A wrong or cancelled PIN, or a missing key, throws
        /// CryptographicException.
        /// </summary>
        public byte[] Sign(TokenCertificate tc, string digestName, byte[] data)
        {
            CKM mechanism;
            // Dashes are removed and case ignored, so "sha-384" becomes "SHA384". Any name not
            // matched, SHA-256 included, takes the SHA-256 mechanism.
            switch (digestName.Replace("-", "").ToUpperInvariant())
            {
                case "SHA1": mechanism = CKM.CKM_SHA1_RSA_PKCS; break;
                case "SHA384": mechanism = CKM.CKM_SHA384_RSA_PKCS; break;
                case "SHA512": mechanism = CKM.CKM_SHA512_RSA_PKCS; break;
                default: mechanism = CKM.CKM_SHA256_RSA_PKCS; break;
            }
            try
            {
                ISession session;
                // Because sessions are keyed by token serial, every certificate on one token
                // shares a login and the PIN is asked once per token.
                if (!sessions.TryGetValue(tc.tokenSerial, out session))
                {
                    string pin;
                    // A missing prompt, a cancel or a null PIN all stop here, before any session
                    // is opened.
                    if (askPin == null || !askPin(tc.tokenLabel, out pin) || pin == null)
                        throw new CryptographicException("PIN not given");
                    session = tc.slot.OpenSession(SessionType.ReadOnly);
                    try
                    {
                        // If login fails the new session is closed and the error rethrown, so
                        // nothing is cached and the next call asks for the PIN again.
                        session.Login(CKU.CKU_USER, pin);
                    }
                    catch
                    {
                        session.Dispose();
                        throw;
                    }
                    sessions[tc.tokenSerial] = session;
                }
                // The private key is looked up by class and by the certificate's CKA_ID; it is
                // only visible now, inside the logged session.
                List<IObjectAttribute> search = new List<IObjectAttribute>() {
                    factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, CKO.CKO_PRIVATE_KEY),
                    factories.ObjectAttributeFactory.Create(CKA.CKA_ID, tc.id) };
                List<IObjectHandle> keys = session.FindAllObjects(search);
                if (keys.Count == 0)
                    throw new CryptographicException("No private key for " + tc.label);
                // The first matching key is used. The mechanism hashes and pads on the token, so
                // data is the message itself, not a digest.
                return session.Sign(factories.MechanismFactory.Create(mechanism), keys[0], data);
            }
            catch (Pkcs11Exception e)
            {
                // PKCS#11 errors, including a wrong PIN at login, leave as CryptographicException
                // with the same message.
                throw new CryptographicException(e.Message);
            }
        }

        /// <summary>
        /// A signature factory for BouncyCastle that signs with the token.
        /// </summary>
        public ISignatureFactory GetSignatureFactory(TokenCertificate tc, string digestName)
        {
            return new TokenSignatureFactory(tc, digestName);
        }

        private class TokenSignatureFactory : ISignatureFactory
        {
            private readonly TokenCertificate tc;
            private readonly string digestName;

            public TokenSignatureFactory(TokenCertificate tc, string digestName)
            {
                this.tc = tc;
                this.digestName = digestName;
            }

            public object AlgorithmDetails
            {
                get
                {
                    // "SHA-256", for example, becomes "SHA256WITHRSA", whose OID names the
                    // signature algorithm; the parameters are an ASN.1 NULL, as RSA PKCS#1
                    // identifiers carry.
                    DerObjectIdentifier oid = (DerObjectIdentifier)SignerUtilities.GetObjectIdentifier(digestName.Replace("-", "") + "WITHRSA");
                    return new AlgorithmIdentifier(oid, DerNull.Instance);
                }
            }

            public IStreamCalculator<IBlockResult> CreateCalculator()
            {
                // Each call returns a new calculator with an empty buffer.
                return new Calculator(tc, digestName);
            }
        }

        private class Calculator : IStreamCalculator<IBlockResult>
        {
            private readonly TokenCertificate tc;
            private readonly string digestName;
            /// <summary>
            /// Everything BouncyCastle writes to Stream is kept in memory until GetResult.
            /// </summary>
            private readonly MemoryStream data = new MemoryStream();

            public Calculator(TokenCertificate tc, string digestName)
            {
                this.tc = tc;
                this.digestName = digestName;
            }

            public Stream Stream
            {
                get { return data; }
            }

            public IBlockResult GetResult()
            {
                // The whole buffer goes to the token. Each GetResult call signs again and asks for
                // the PIN when no session is kept for that token.
                return new SimpleBlockResult(tc.control.Sign(tc, digestName, data.ToArray()));
            }
        }

        private static bool AskPinDialog(string tokenLabel, out string pin)
        {
            // The token label is appended so the user can tell which card is meant.
            return AskSecret(null, Lang.getString("MisaTo - PIN request"), Lang.getString("Enter your smart card PIN:") + " " + tokenLabel, out pin);
        }

        /// <summary>
        /// Asks for a PIN or a password, hidden as it is typed; false when it is cancelled.
        /// </summary>
        public static bool AskSecret(IWin32Window owner, string title, string text, out string secret)
        {
            secret = null;
            using (Form prompt = new Form())
            {
                prompt.Text = title;
                prompt.ClientSize = new System.Drawing.Size(320, 100);
                // With no owner the dialog is centred on the screen; with one, on its parent.
                prompt.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
                Label label = new Label() { Text = text, Left = 10, Top = 10, Width = 300 };
                TextBox box = new TextBox() { UseSystemPasswordChar = true, Left = 10, Top = 35, Width = 300 };
                Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Left = 150, Top = 65 };
                Button cancel = new Button() { Text = Lang.getString("Cancel"), DialogResult = DialogResult.Cancel, Left = 235, Top = 65 };
                prompt.Controls.AddRange(new Control[] { label, box, ok, cancel });
                prompt.AcceptButton = ok;
                prompt.CancelButton = cancel;
                // Cancel or closing the window gives a result other than OK, so secret stays null.
                if (prompt.ShowDialog(owner) != DialogResult.OK)
                    return false;
                // An empty box still returns true with an empty string; only a cancelled dialog
                // gives null.
                secret = box.Text;
                return true;
            }
        }
    }
}
