using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    public static partial class CryptoUtils
    {
        /// <summary>
        /// Creates the folder with every missing parent.
        /// </summary>
        public static void createRecursiveFolder(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// The common name of a distinguished name such as "CN=Ana Ruiz,O=Org,C=ES", or the whole
        /// name when it has none.
        /// </summary>
        public static string getSimpleName(string dn)
        {
            X509Name name = new X509Name(dn);
            System.Collections.Generic.IList<string> cn = name.GetValueList(X509Name.CN);
            return cn.Count > 0 ? cn[cn.Count - 1] : dn;
        }

        public static X509Certificate2 X509_BC2MS(Org.BouncyCastle.X509.X509Certificate cert)
        {
            return new X509Certificate2(cert.GetEncoded());
        }

        public static Org.BouncyCastle.X509.X509Certificate X509_MS2BC(X509Certificate2 cert)
        {
            return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData);
        }
    }
}
