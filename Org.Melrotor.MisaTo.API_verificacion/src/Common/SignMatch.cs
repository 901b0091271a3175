/*
 * Holds a signer's matching result: flags for signed attributes, data and countersignature, an
 * error code, the signer certificate and two data digests. Every flag starts false, and error
 * starts at NONE as the first enum member. CmsSigner sets signerCert and reads the digests through
 * its getters.
 */
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.BouncyCastle.X509;
using Org.Melrotor.MisaTo.API_verificacion.CAdES;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    public class SignMatch
    {
        public Error error;

        private bool _matchAttributes = false;
        public virtual bool matchAttributes
        {
            get { return _matchAttributes; }
            set { _matchAttributes = value; }
        }
        private bool _matchData = false;
        public virtual bool matchData
        {
            get { return _matchData; }
            set { _matchData = value; }
        }

        private bool _matchCounterSign = false;
        public virtual bool matchCounterSign
        {
            get { return _matchCounterSign; }
            set { _matchCounterSign = value; }
        }

        /// <summary>
        /// Set by CmsSigner.SetupChain and used as the leaf of the certificate chain.
        /// </summary>
        public X509Certificate signerCert;
        /// <summary>
        /// Returned by CmsSigner.getDataDigest when the CMS-wide digest is not used.
        /// </summary>
        public BaseDigest dataDigest = null;
        /// <summary>
        /// Returned by CmsSigner.getExternalDigest when the CMS-wide digest is not used.
        /// </summary>
        public BaseDigest dataDigestCMP = null; 
        public enum Error
        {
            NONE, CERTIFICATE_NOT_FOUND,ERROR_DECRYPTING, NO_MESSAGEDIGEST,CORRUPT_MESSAGEDIGEST
        }


    }
}
