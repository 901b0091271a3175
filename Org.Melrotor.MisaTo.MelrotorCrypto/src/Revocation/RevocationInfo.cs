using System;
using System.Collections.Generic;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;

namespace Org.Melrotor.MisaTo.MelrotorCrypto.Revocation
{
    /// <summary>
    /// What one source (an OCSP response or a CRL) says of a certificate.
    /// </summary>
    public abstract class RevocationInfo
    {
        public enum _status
        {
            GOOD,
            REVOKED,
            UNKNOWN
        }

        public _status state = _status.UNKNOWN;
        public DateTime? revocationDate;

        public abstract byte[] GetEncoded();
    }

    public class OCSPRevocationInfo : RevocationInfo
    {
        /// <summary>The whole OCSP response.</summary>
        public OcspResp data;

        public BasicOcspResp Basic
        {
            get { return (BasicOcspResp)data.GetResponseObject(); }
        }

        public override byte[] GetEncoded()
        {
            return data.GetEncoded();
        }
    }

    public class CRLRevocationInfo : RevocationInfo
    {
        public X509Crl data;

        public override byte[] GetEncoded()
        {
            return data.GetEncoded();
        }
    }

    /// <summary>
    /// A certificate of a chain and the revocation data found for it.
    /// </summary>
    public class CertificateInfo
    {
        public X509Certificate certificate;
        public List<RevocationInfo> revocation = new List<RevocationInfo>();

        public CertificateInfo(X509Certificate certificate)
        {
            this.certificate = certificate;
        }

        public List<RevocationInfo> GetAllList()
        {
            return revocation;
        }
    }
}
