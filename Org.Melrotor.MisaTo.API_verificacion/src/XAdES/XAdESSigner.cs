/*
 * Adapts an XAdES signature to ICmsSigner. It keeps the SignatureObject, the signer certificate
 * with its ManageCert chain and revocation data, and an XAdESMatch filled by SetMatch.
 * updateCertificate should run before SetMatch, since the match copies the current certificate.
 * getSignerSubjectDN needs a certificate set, and getDataDigest and getExternalDigest need
 * SetMatch to have run first.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using Org.Melrotor.MisaTo.API_verificacion.CAdES;
using Org.Melrotor.MisaTo.API_verificacion.Interfaces;
using Org.Melrotor.MisaTo.API_verificacion.Common;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;


namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    public class XAdESSigner : ICmsSigner
    {
        SignatureObject reference;
        public Cms ts;
        private ManageCert mgcert;
        private X509Certificate cert;
        private XAdESMatch match;

        public XAdESSigner(SignatureObject reference)
        {
            this.reference = reference;
        }

        public XAdESMatch getXmlMatch()
        {
            return match;
        }
        
        /// <summary>
        /// A null certificate leaves the state unchanged; otherwise the chain is built and
        /// revocation fetched before mgcert is replaced.
        /// </summary>
        public void updateCertificate(X509Certificate cert, List<X509Certificate> chainCert)
        {
            if (cert == null) return;            
            this.cert = cert;
            X509Certificate2Collection ms = null;
            // The extra store is built only for a non-empty chain; each certificate is converted
            // through its DER encoding.
            if ((chainCert != null) && (chainCert.Count > 0))
            {
                ms = new X509Certificate2Collection();
                foreach (X509Certificate x in chainCert)
                    ms.Add(new X509Certificate2(x.GetEncoded()));
                // Certificates from the global store are added only when a chain was supplied.
                if (reference.reference.reference.reference.reference.globalCertStores != null)
                {
                    foreach (X509Certificate x509 in reference.reference.reference.reference.reference.globalCertStores.extra)
                        ms.Add(MelrotorCrypto.CryptoUtils.X509_BC2MS(x509));
                }
            }

            ManageCert mcert = new ManageCert();
            mcert.SetCertificate(cert);
            if (ms != null)
                mcert.ExtraStore = ms;            
            mcert.BuildChain();
            mcert.GetRevocation4Chain();
            mgcert = mcert;
        }

        public string getSignerSubjectDN()
        {
            return cert.SubjectDN.ToString();
        }        

        public ICms getICms()
        {
            return reference;
        }

        public ManageCert getMGCert()
        {
            return mgcert;
        }

        /// <summary>
        /// May be null when the signature carries no signing time.
        /// </summary>
        public DateTime? getSigningTime()
        {
            return reference.SigningTimeDateTime;
        }

        public SignMatch getMatch()
        {
            return match;
        }

        public BaseDigest getDataDigest()
        {
            return match.dataDigest;
        }

        public BaseDigest getExternalDigest()
        {
            return match.dataDigestCMP;
        }

        /// <summary>
        /// Always false for these signatures.
        /// </summary>
        public Boolean IsAttachedRevocation()
        {
            return false;
        }

        /// <summary>
        /// Treats the attributes as matching; the existing match object is reused and its fields
        /// are overwritten.
        /// </summary>
        internal void SetMatch(bool signatureOK, Digest digestData, Digest cmsDigest)
        {
            if (match == null)
                match = new XAdESMatch();
            match.signerCert = cert;
            match.matchAttributes = true;
            match.matchData = signatureOK;
            match.dataDigest = digestData;
            match.dataDigestCMP = cmsDigest;
        }

        /// <summary>
        /// Like the three-argument form, but the attribute result comes from integrityOK.
        /// </summary>
        internal void SetMatch(bool integrityOK, bool signatureOK, Digest digestData, Digest cmsDigest)
        {
            if (match == null)
                match = new XAdESMatch();
            match.signerCert = cert;
            match.matchAttributes = integrityOK;
            match.matchData = signatureOK;
            match.dataDigest = digestData;
            match.dataDigestCMP = cmsDigest;
        }

        public void fillEpes()
        {

        }


        /// <summary>
        /// Always null here; fillEpes does nothing.
        /// </summary>
        public EpesData getEpes()
        {
            return null;
        }


    }
}
