/*
 * Builds CMS SignedData with BouncyCastle. DoSignatureToFile wraps DoSignatureToCms in
 * SignatureEngine.DoDetachedToFile. DoSignatureToCms picks the digest (SHA256 when none is set)
 * and gets a signature factory from GetSignatureFactory, either a software key or a PKCS#11 token.
 * It chooses what content to sign, adds a signing-certificate-v2 signed attribute except for
 * PKCS7, and generates the signature with the certificate chain. It then passes the result to
 * AddUnsignedAttributes. That step adds a timestamp per signer and, for CAdES-C and CAdES-XL,
 * certificate and revocation references through AddReferences. The instance keeps state between
 * calls: the token control set by SetPKCS11 and the last message digest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using Org.Melrotor.MisaTo.PKCS11_proxy;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Org.Melrotor.MisaTo.API_Firma.Crypto
{
    /// <summary>
    /// CMS signatures (PKCS#7, CAdES-BES, CAdES-C, CAdES-XL) with the certificate of
    /// certConfig.mgr, optionally with a timestamp over each signature (useTS).
    /// </summary>
    public class CMSSignatureEngine
    {
        /// <summary>
        /// Hex of the messageDigest signed attribute from the latest successful generation. It is
        /// not reset when a later call fails before that point.
        /// </summary>
        public String lastHashCrypted;
        /// <summary>
        /// Null unless SetPKCS11 was called. When set, token keys sign through it instead of the
        /// token's own control.
        /// </summary>
        private PKCS11Control pkcs11Control;

        public void SetPKCS11(PKCS11Control pkcs11Control)
        {
            this.pkcs11Control = pkcs11Control;
        }

        /// <summary>
        /// The detached signature of a file, in a .p7b named by ModoDeSalida.
        /// </summary>
        public ResultDetailed DoSignatureToFile(SignConfig sign, DataToSign data)
        {
            // The first delegate checks the chain flags before signing. The second signs detached
            // (attachDigestOnDetached false) and yields the encoded CMS, or null when the result
            // is FAIL.
            return SignatureEngine.DoDetachedToFile(sign, data, delegate { SignatureEngine.CheckChainFlags(sign, true); },
                delegate(DataToSign input, out ResultDetailed result)
                {
                    CmsSignedData csd = DoSignatureToCms(sign, input, out result, false);
                    return (ResultDetailed.Result)result == ResultDetailed.Result.FAIL ? null : csd.GetEncoded();
                });
        }

        /// <summary>
        /// Signs the data: a stream or file gives a detached signature; a precomputed hash (or
        /// attachDigestOnDetached, the data's digest) is carried inside as the content.
        /// </summary>
        public CmsSignedData DoSignatureToCms(SignConfig sign, DataToSign data, out ResultDetailed result, bool attachDigestOnDetached)
        {
            try
            {
                ManageCert mgr = sign.certConfig.mgr;
                X509Certificate cert = mgr.GetCertificateBC();
                // The same digest serves the signature, the certificate hash below and, when
                // attaching, the data digest.
                DigestAlgorithm alg = DigestAlgorithm.FromName(Utils.isEmpty(sign.signAlgorithm) ? "SHA256" : sign.signAlgorithm);
                ISignatureFactory signer = GetSignatureFactory(mgr, alg);
                // Null comes only from a software certificate without a private key.
                if (signer == null)
                {
                    result = new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Certificate has not a private key to sign"));
                    return null;
                }

                CmsProcessable content;
                bool encapsulate;
                // A non-stream input carries a precomputed hash, and those bytes become the
                // encapsulated content. With attachDigestOnDetached, the stream's digest is
                // computed and encapsulated instead. Otherwise the stream itself is signed
                // detached.
                if (!data.IsStream())
                {
                    content = new CmsProcessableByteArray(data.Hash);
                    encapsulate = true;
                }
                else if (attachDigestOnDetached)
                {
                    content = new CmsProcessableByteArray(SignatureEngine.GetDigestFromData(sign, data.OpenStream(), null, alg).getHash());
                    encapsulate = true;
                }
                else
                {
                    // The stream is opened here and read to its end once, during Generate.
                    content = new StreamContent(data.OpenStream());
                    encapsulate = false;
                }

                Dictionary<DerObjectIdentifier, object> attrs = new Dictionary<DerObjectIdentifier, object>();
                // For every type except PKCS7, the signing-certificate-v2 attribute binds the
                // signature to this certificate through a hash of its DER encoding plus issuer and
                // serial number.
                if (sign.cmstype != CMSType.PKCS7)
                {
                    byte[] certHash = DigestUtilities.CalculateDigest(alg.id, cert.GetEncoded());
                    IssuerSerial issuerSerial = new IssuerSerial(new GeneralNames(new GeneralName(cert.IssuerDN)), new DerInteger(cert.SerialNumber));
                    EssCertIDv2 essId = new EssCertIDv2(new AlgorithmIdentifier(alg.id), certHash, issuerSerial);
                    attrs.Add(PkcsObjectIdentifiers.IdAASigningCertificateV2,
                        new Attribute(PkcsObjectIdentifiers.IdAASigningCertificateV2, new DerSet(new SigningCertificateV2(new EssCertIDv2[] { essId }))));
                }

                CmsSignedDataGenerator gen = new CmsSignedDataGenerator();
                // DefaultSignedAttributeTableGenerator adds standard attributes such as content
                // type and message digest to the table given here.
                gen.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder()
                    .WithSignedAttributeGenerator(new DefaultSignedAttributeTableGenerator(new AttributeTable(attrs)))
                    .Build(signer, cert));
                // The chain goes into the certificates set of the SignedData.
                gen.AddCertificates(CollectionUtilities.CreateStore(new List<X509Certificate>(mgr.GetSimpleChain())));
                // encapsulate true embeds the content; false leaves it out and makes the signature
                // detached.
                CmsSignedData csd = gen.Generate(content, encapsulate);

                // Only one signer info generator was added, so this loop sees a single signer.
                foreach (SignerInformation si in csd.GetSignerInfos().GetSigners())
                    lastHashCrypted = Utils.ToHex(Asn1OctetString.GetInstance(si.SignedAttributes[Org.BouncyCastle.Asn1.Cms.CmsAttributes.MessageDigest].AttrValues[0]).GetOctets());

                // result comes from AddUnsignedAttributes, which returns null on failure.
                csd = AddUnsignedAttributes(sign, csd, out result);
                return csd;
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                sign.LogReg.Log(e);
                result = new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Failure accessing to digital certificate. If you are using a SmartCard, ensure it's well connected."));
                return null;
            }
            catch (Exception e)
            {
                sign.LogReg.Log(e);
                result = new ResultDetailed(ResultDetailed.Result.FAIL, e.Message);
                return null;
            }
        }

        /// <summary>
        /// The data of a stream as CMS content; a read of 0 or less ends it (iTextSharp's range
        /// stream answers -1 at its end).
        /// </summary>
        private class StreamContent : CmsProcessable
        {
            /// <summary>
            /// This class never closes the stream.
            /// </summary>
            private readonly Stream input;

            public StreamContent(Stream input)
            {
                this.input = input;
            }

            public void Write(Stream output)
            {
                // The stream is copied in 64 KiB chunks.
                byte[] buffer = new byte[0x10000];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    output.Write(buffer, 0, read);
            }

            public object GetContent()
            {
                // Returns the stream itself, not its bytes.
                return input;
            }
        }

        /// <summary>
        /// The certificate's key, or its token's (through this engine's PKCS#11 control, else
        /// the one that found the token).
        /// </summary>
        private ISignatureFactory GetSignatureFactory(ManageCert mgr, DigestAlgorithm alg)
        {
            // alg.name goes to the token control as is. The software path below reshapes it.
            if (mgr.token != null)
                return (pkcs11Control != null ? pkcs11Control : mgr.token.control).GetSignatureFactory(mgr.token, alg.name);
            AsymmetricKeyParameter key = mgr.GetPrivateKey();
            if (key == null)
                return null;
            // Example: "SHA-256" becomes "SHA256", giving "SHA256WITHECDSA" for an EC key and
            // "SHA256WITHRSA" for any other key.
            string digest = alg.name.Replace("-", "");
            return new Asn1SignatureFactory(digest + (key is ECPrivateKeyParameters ? "WITHECDSA" : "WITHRSA"), key);
        }

        /// <summary>
        /// The timestamp over each signature (useTS) and, for CAdES-C and CAdES-XL, the references
        /// to (and for XL the values of) the chain's certificates and revocation data.
        /// </summary>
        private CmsSignedData AddUnsignedAttributes(SignConfig sign, CmsSignedData csd, out ResultDetailed result)
        {
            // OK by default. With neither a timestamp nor an extended type, the SignedData is
            // returned unchanged.
            result = ResultDetailed.Result.OK;
            bool extended = sign.cmstype == CMSType.CAdES_C || sign.cmstype == CMSType.CAdES_XL;
            if (!sign.timeStampConfig.useTS && !extended)
                return csd;

            List<SignerInformation> signers = new List<SignerInformation>();
            foreach (SignerInformation si in csd.GetSignerInfos().GetSigners())
            {
                // Existing unsigned attributes are keyed by type, so those added below replace one
                // of the same type instead of duplicating it.
                Dictionary<DerObjectIdentifier, object> unsigned = new Dictionary<DerObjectIdentifier, object>();
                if (si.UnsignedAttributes != null)
                    foreach (Attribute a in si.UnsignedAttributes.ToAttributes().GetAttributes())
                        unsigned[a.AttrType] = a;

                if (sign.timeStampConfig.useTS)
                {
                    TimeStampEngine tse = new TimeStampEngine();
                    ResultDetailed tsResult;
                    // The data timestamped is the signature value of this signer, not the signed
                    // content.
                    TimeStampResponse tsr = tse.DoSignatureToTSR(sign, new DataToSign(new MemoryStream(si.GetSignature())), out tsResult);
                    // A missing timestamp without cancelIfBadTimeStamp leaves the signature
                    // without one, and the result stays OK.
                    if (tsr != null)
                    {
                        unsigned[PkcsObjectIdentifiers.IdAASignatureTimeStampToken] = new Attribute(PkcsObjectIdentifiers.IdAASignatureTimeStampToken,
                            new DerSet(Asn1Object.FromByteArray(tsr.TimeStampToken.GetEncoded())));
                    }
                    else if (sign.timeStampConfig.cancelIfBadTimeStamp)
                    {
                        // Returning null fails the whole signature, and DoSignatureToCms returns
                        // that null.
                        result = new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Cancel signature process if required TimeStamp is not available.") + " " + tsResult.info);
                        return null;
                    }
                }

                if (extended)
                {
                    ManageCert mgr = sign.certConfig.mgr;
                    // Revocation data is fetched at most once here, and the second check decides.
                    if (!mgr.hasValidRevocationInfo())
                        mgr.GetRevocation4Chain();
                    if (!mgr.hasValidRevocationInfo())
                    {
                        result = new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Can't obtaing revocation values or references for the signature."));
                        return null;
                    }
                    AddReferences(mgr, unsigned, sign.cmstype == CMSType.CAdES_XL);
                }
                // ReplaceUnsignedAttributes and ReplaceSigners build new objects, so the incoming
                // csd is not modified.
                signers.Add(SignerInformation.ReplaceUnsignedAttributes(si, new AttributeTable(unsigned)));
            }
            return CmsSignedData.ReplaceSigners(csd, new SignerInformationStore(signers));
        }

        private static void AddReferences(ManageCert mgr, Dictionary<DerObjectIdentifier, object> unsigned, bool withValues)
        {
            List<CertificateInfo> chain = mgr.GetChain();
            List<OtherCertID> certRefs = new List<OtherCertID>();
            List<X509CertificateStructure> certValues = new List<X509CertificateStructure>();
            List<CrlOcspRef> revRefs = new List<CrlOcspRef>();
            List<CertificateList> crlValues = new List<CertificateList>();
            List<BasicOcspResponse> ocspValues = new List<BasicOcspResponse>();
            // The first chain entry gets only revocation references. Every later entry also gets a
            // certificate reference and, for XL, its value.
            for (int i = 0; i < chain.Count; i++)
            {
                X509Certificate c = chain[i].certificate;
                if (i > 0)
                {
                    // Each reference is a SHA-1 hash of the certificate's DER encoding plus its
                    // issuer and serial number.
                    certRefs.Add(new OtherCertID(new OtherHash(DigestUtilities.CalculateDigest("SHA1", c.GetEncoded())),
                        new IssuerSerial(new GeneralNames(new GeneralName(c.IssuerDN)), new DerInteger(c.SerialNumber))));
                    certValues.Add(c.CertificateStructure);
                }
                List<CrlValidatedID> crlIds = new List<CrlValidatedID>();
                List<OcspResponsesID> ocspIds = new List<OcspResponsesID>();
                foreach (RevocationInfo ri in chain[i].GetAllList())
                {
                    // The hash covers the encoding of the revocation item. Items that are neither
                    // OCSP nor CRL are hashed but not referenced.
                    OtherHash hash = new OtherHash(DigestUtilities.CalculateDigest("SHA1", ri.GetEncoded()));
                    if (ri is OCSPRevocationInfo)
                    {
                        OCSPRevocationInfo ori = (OCSPRevocationInfo)ri;
                        BasicOcspResponse basic = BasicOcspResponse.GetInstance(ori.Basic.GetEncoded());
                        // The OCSP reference names the responder and the response's production
                        // time.
                        ocspIds.Add(new OcspResponsesID(new OcspIdentifier(basic.TbsResponseData.ResponderID, ori.Basic.ProducedAt), hash));
                        ocspValues.Add(basic);
                    }
                    else if (ri is CRLRevocationInfo)
                    {
                        CRLRevocationInfo cri = (CRLRevocationInfo)ri;
                        crlIds.Add(new CrlValidatedID(hash, new CrlIdentifier(cri.data.IssuerDN, cri.data.ThisUpdate)));
                        crlValues.Add(CertificateList.GetInstance(cri.data.GetEncoded()));
                    }
                }
                // Chain entries with no revocation data add no CrlOcspRef.
                if (crlIds.Count + ocspIds.Count > 0)
                    revRefs.Add(new CrlOcspRef(crlIds.Count > 0 ? new CrlListID(crlIds.ToArray()) : null,
                        ocspIds.Count > 0 ? new OcspListID(ocspIds.ToArray()) : null, null));
            }
            // The indexer overwrites any earlier attribute of the same type.
            unsigned[PkcsObjectIdentifiers.IdAAEtsCertificateRefs] = new Attribute(PkcsObjectIdentifiers.IdAAEtsCertificateRefs,
                new DerSet(new CompleteCertificateRefs(certRefs.ToArray())));
            unsigned[PkcsObjectIdentifiers.IdAAEtsRevocationRefs] = new Attribute(PkcsObjectIdentifiers.IdAAEtsRevocationRefs,
                new DerSet(new CompleteRevocationRefs(revRefs.ToArray())));
            // Only XL adds the values: the referenced certificates and every CRL and OCSP response
            // collected across the chain.
            if (withValues)
            {
                unsigned[PkcsObjectIdentifiers.IdAAEtsCertValues] = new Attribute(PkcsObjectIdentifiers.IdAAEtsCertValues,
                    new DerSet(new DerSequence(certValues.ToArray())));
                unsigned[PkcsObjectIdentifiers.IdAAEtsRevocationValues] = new Attribute(PkcsObjectIdentifiers.IdAAEtsRevocationValues,
                    new DerSet(new RevocationValues(crlValues.ToArray(), ocspValues.ToArray(), null)));
            }
        }
    }
}
