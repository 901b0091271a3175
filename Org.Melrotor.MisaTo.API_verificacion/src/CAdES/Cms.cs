/*
 * Parses a CMS SignedData, or a timestamp token when its content is TSTInfo, into one CmsSigner
 * per SignerInfo, each with its counter-signers and its nested timestamp tokens. The constructor
 * collects the certificates once, from this structure and every enclosing one, and passes them to
 * setup. setup finds each signer's certificate, runs check, then builds the chain and reads the
 * EPES data. check verifies the signature over the signed attributes and, when the content is
 * attached, compares its digest with messageDigest. Nested tokens go back through this constructor
 * with this object as backreference, so their signers can use the parent's certificates.
 */
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Tsp;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.API_verificacion.Common;
using Org.Melrotor.MisaTo.API_verificacion.Interfaces;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using CmsAttributes = Org.BouncyCastle.Asn1.Cms.CmsAttributes;

namespace Org.Melrotor.MisaTo.API_verificacion.CAdES
{
    /// <summary>
    /// A CMS structure, a signature or a timestamp token, with a CmsSigner for each of its
    /// signers and counter-signers, each checked, its chain built and its EPES data read. The
    /// timestamp tokens of a signer become Cms of their own, their imprint compared with the
    /// signer's signature value.
    /// </summary>
    public class Cms : ICms
    {
        public class PdfData
        {
            public DateTime? datePDF;
            public bool isSHA1;
        }

        public CmsSignedData originalCMS;
        /// <summary>
        /// The structure this one is inside of (a timestamp token's signature), or null.
        /// </summary>
        public ICms backreference;
        public firmaContenedor reference;
        public bool isTs = false;
        public TstInfo tinfo;
        public bool isPDF = false;
        public PdfData pdfData;
        /// <summary>
        /// For a timestamp token, the imprint it stamps and the digest of the data compared with it.
        /// </summary>
        public BaseDigest GlobalCmsDigest;
        /// <summary>
        /// The digest that GlobalCmsDigest is compared with. For a nested token the enclosing Cms
        /// sets it from its signer's bytes; otherwise FileDigestReference.tryCmsDigest sets it when
        /// a file's digest matches.
        /// </summary>
        public BaseDigest GlobalCmsDigestCMP;
        public List<CmsSigner> signers = new List<CmsSigner>();

        public Cms(CmsSignedData cms, firmaContenedor reference, ICms backreference)
        {
            // These fields are assigned first because getAllInternalX509Recursive, called below,
            // reads originalCMS and backreference.
            originalCMS = cms;
            this.reference = reference;
            this.backreference = backreference;
            if (PkcsObjectIdentifiers.IdCTTstInfo.Id.Equals(cms.SignedContentType.Id))
            {
                isTs = true;
                // The TSTInfo is read from the attached content, which must be a
                // CmsProcessableByteArray. Its message imprint becomes GlobalCmsDigest under the
                // imprint's own algorithm.
                tinfo = TstInfo.GetInstance(Asn1Object.FromByteArray(((CmsProcessableByteArray)cms.SignedContent).GetByteArray()));
                GlobalCmsDigest = Digest.FromPrecalculatedData(tinfo.MessageImprint.HashAlgorithm.Algorithm, tinfo.MessageImprint.GetHashedMessage());
            }
            // Null for a detached signature. check then leaves matchData unset, and
            // FileDigestReference settles it later from a file's digest.
            byte[] content = cms.SignedContent == null ? null : ((CmsProcessableByteArray)cms.SignedContent).GetByteArray();
            List<X509Certificate> certs = getAllInternalX509Recursive();
            foreach (SignerInformation si in cms.GetSignerInfos().GetSigners())
            {
                CmsSigner signer = new CmsSigner(si, this);
                signers.Add(signer);
                setup(signer, certs, content);
                // These bytes stand for the signer in what it protects: counter-signers are
                // checked against them, and each timestamp token's imprint is compared with their
                // digest.
                byte[] signature = new TimeStampedDataReference(si).getData();
                foreach (SignerInformation counter in si.GetCounterSignatures().GetSigners())
                {
                    CmsSigner counterSigner = new CmsSigner(counter, this, true);
                    signer.sinfoChilds.Add(counterSigner);
                    setup(counterSigner, certs, signature);
                }
                // Each timestamp token becomes a Cms of its own whose backreference is this one,
                // so its signer can be found among this structure's certificates.
                foreach (CmsSignedData token in CryptoUtils.getSignedData(si.UnsignedAttributes, "timeStampToken"))
                {
                    Cms child = new Cms(token, reference, this);
                    // The bytes are hashed with the algorithm of the token's imprint so that the
                    // two digests are comparable; for example, an imprint in SHA-256 gets a
                    // SHA-256 digest of these bytes.
                    Digest stamped = new Digest(child.GlobalCmsDigest.digestAlg);
                    stamped.updateBlock(signature, 0, signature.Length);
                    child.GlobalCmsDigestCMP = stamped;
                    signer.cmsChilds.Add(child);
                }
            }
        }

        /// <summary>
        /// Finds the signer's certificate among those given, checks the signature and, with the
        /// content at hand, its digest; then the chain and the EPES data.
        /// </summary>
        private void setup(CmsSigner signer, List<X509Certificate> certs, byte[] content)
        {
            // The first certificate the SignerID matches is taken; the list may hold duplicates
            // from enclosing structures.
            X509Certificate cert = certs.Find(delegate(X509Certificate c) { return signer.sig.SignerID.Match(c); });
            if (cert == null)
            {
                // Without a certificate, neither the signature, the chain nor the EPES data is
                // looked at.
                signer.match.error = SignMatch.Error.CERTIFICATE_NOT_FOUND;
                return;
            }
            // The chain and the EPES data are set up after the check whatever its outcome, since
            // check records errors in match rather than stopping setup.
            check(signer.sig, signer.match, cert, content);
            signer.SetupChain(cert, null);
            signer.fillEpes();
        }

        private static void check(SignerInformation si, SignMatch match, X509Certificate cert, byte[] content)
        {
            match.signerCert = cert;
            DigestAlgorithm algorithm = new DerObjectIdentifier(si.DigestAlgOid);
            Attribute messageDigest = si.SignedAttributes == null ? null : si.SignedAttributes[CmsAttributes.MessageDigest];
            // Without signed attributes there is no messageDigest, and the signature itself is
            // never verified.
            if (messageDigest == null)
            {
                match.error = SignMatch.Error.NO_MESSAGEDIGEST;
                return;
            }
            try
            {
                // Only the first value of the attribute is read, as an OCTET STRING holding a
                // digest in the signer's digest algorithm.
                match.dataDigest = Digest.FromPrecalculatedData(algorithm, Asn1OctetString.GetInstance(messageDigest.AttrValues[0]).GetOctets());
            }
            catch (Exception)
            {
                match.error = SignMatch.Error.CORRUPT_MESSAGEDIGEST;
                return;
            }
            try
            {
                AsymmetricKeyParameter key = cert.GetPublicKey();
                // Outside RSASSA-PSS the scheme is chosen by name from the digest and the key
                // type: a digest named SHA-256 with an RSA key gives SHA256withRSA, and any
                // non-RSA key gives ECDSA.
                ISigner verifier;
                if (si.EncryptionAlgOid == PkcsObjectIdentifiers.IdRsassaPss.Id)
                {
                    // RSASSA-PSS: its hash, mask hash and salt length are the SignerInfo's parameters.
                    RsassaPssParameters pss = RsassaPssParameters.GetInstance(si.EncryptionAlgParams);
                    verifier = new PssSigner(new RsaBlindedEngine(), DigestUtilities.GetDigest(pss.HashAlgorithm.Algorithm),
                        DigestUtilities.GetDigest(Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier.GetInstance(pss.MaskGenAlgorithm.Parameters).Algorithm), pss.SaltLength.IntValueExact);
                }
                else
                    verifier = SignerUtilities.GetSigner(algorithm.name.Replace("-", "") + "with" + (key is RsaKeyParameters ? "RSA" : "ECDSA"));
                verifier.Init(false, key);
                // The signature covers the DER encoding of the signed attributes, not the content;
                // the content is tied in only through messageDigest, compared below.
                byte[] attributes = si.GetEncodedSignedAttributes();
                verifier.BlockUpdate(attributes, 0, attributes.Length);
                match.matchAttributes = verifier.VerifySignature(si.GetSignature());
            }
            catch (Exception)
            {
                // Any failure here, such as an unknown algorithm name or malformed parameters, is
                // recorded, and the content digest is still compared afterwards.
                match.error = SignMatch.Error.ERROR_DECRYPTING;
            }
            if (content != null)
            {
                Digest data = new Digest(algorithm);
                data.updateBlock(content, 0, content.Length);
                match.dataDigestCMP = data;
                match.matchData = Arrays.AreEqual(data.getHash(), match.dataDigest.getHash());
            }
        }

        public List<X509Certificate> getAllInternalX509Recursive()
        {
            // Certificates of the whole structure come first (null signer), then those found per
            // signer, then every enclosing structure's; duplicates are kept.
            List<X509Certificate> certs = CryptoUtils.getAllInternalX509(originalCMS, null);
            foreach (SignerInformation si in originalCMS.GetSignerInfos().GetSigners())
                certs.AddRange(CryptoUtils.getAllInternalX509(originalCMS, si));
            if (backreference != null)
                certs.AddRange(backreference.getAllInternalX509Recursive());
            return certs;
        }
    }
}
