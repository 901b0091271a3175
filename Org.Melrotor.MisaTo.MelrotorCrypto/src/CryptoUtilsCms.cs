using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Pkcs;
using X509CertificateStructure = Org.BouncyCastle.Asn1.X509.X509CertificateStructure;
using Org.BouncyCastle.Cms;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    public static partial class CryptoUtils
    {
        /// <summary>
        /// The certificates a CMS structure carries: those of its certificate set and, for a
        /// CAdES-XL signer, the certificate values among its unsigned attributes.
        /// </summary>
        public static List<X509Certificate> getAllInternalX509(CmsSignedData cms, SignerInformation signer)
        {
            List<X509Certificate> certs = new List<X509Certificate>(cms.GetCertificates().EnumerateMatches(null));
            Attribute values = signer == null || signer.UnsignedAttributes == null ? null : signer.UnsignedAttributes[PkcsObjectIdentifiers.IdAAEtsCertValues];
            if (values != null)
                foreach (Asn1Encodable c in Asn1Sequence.GetInstance(values.AttrValues[0]))
                    certs.Add(new X509Certificate(X509CertificateStructure.GetInstance(c)));
            return certs;
        }

        /// <summary>
        /// The CMS structures held by the attributes of a name that OID.getDOI knows, such as
        /// "timeStampToken"; none when there are no attributes.
        /// </summary>
        public static List<CmsSignedData> getSignedData(AttributeTable attributes, string name)
        {
            List<CmsSignedData> list = new List<CmsSignedData>();
            if (attributes == null)
                return list;
            foreach (Attribute a in attributes.GetAll(OID.getDOI(name)))
                foreach (Asn1Encodable value in a.AttrValues)
                    list.Add(new CmsSignedData(Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(value)));
            return list;
        }

        /// <summary>
        /// The signing-time attribute in local time, or null when there is none.
        /// </summary>
        public static DateTime? getSigningTime(AttributeTable attributes)
        {
            Attribute time = attributes == null ? null : attributes[CmsAttributes.SigningTime];
            if (time == null)
                return null;
            return Time.GetInstance(time.AttrValues[0]).ToDateTime().ToLocalTime();
        }

        /// <summary>
        /// Object identifiers by the names the verification code uses.
        /// </summary>
        public static class OID
        {
            private static readonly Dictionary<string, DerObjectIdentifier> names = new Dictionary<string, DerObjectIdentifier>
            {
                { "commitmentType", PkcsObjectIdentifiers.IdAAEtsCommitmentType },
                { "idSigningPolicy", PkcsObjectIdentifiers.IdAAEtsSigPolicyID },
                { "proofOfOrigin", PkcsObjectIdentifiers.IdCtiEtsProofOfOrigin },
                { "proofOfReceipt", PkcsObjectIdentifiers.IdCtiEtsProofOfReceipt },
                { "proofOfDelivery", PkcsObjectIdentifiers.IdCtiEtsProofOfDelivery },
                { "proofOfSender", PkcsObjectIdentifiers.IdCtiEtsProofOfSender },
                { "proofOfApproval", PkcsObjectIdentifiers.IdCtiEtsProofOfApproval },
                { "proofOfCreation", PkcsObjectIdentifiers.IdCtiEtsProofOfCreation },
                { "sigPolicyQualifierURI", PkcsObjectIdentifiers.IdSpqEtsUri },
                { "timeStampToken", PkcsObjectIdentifiers.IdAASignatureTimeStampToken },
            };

            public static DerObjectIdentifier getDOI(string name)
            {
                return names[name];
            }
        }
    }
}
