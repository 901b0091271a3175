/*
 * Holds the certificate manager chosen for signing and exposes its certificate in BouncyCastle
 * form, returning null until a manager is assigned.
 */
using Org.BouncyCastle.X509;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;

namespace Org.Melrotor.MisaTo.Firma
{
    class CryptoConfig
    {
        public ManageCert manageCert;

        public X509Certificate signerBC
        {
            get
            {
                if (manageCert == null)
                {
                    return null;
                }
                return manageCert.GetCertificateBC();
            }
            
        }

    }
}
