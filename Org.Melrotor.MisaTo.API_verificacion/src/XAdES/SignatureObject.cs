/*
 * Reads every ds:Signature of an XmlDocument into a SignatureObject, which does all of its checks
 * in its constructor. It builds an XMLReference per ds:Reference and runs check on each, then
 * parses the KeyInfo certificates and reads SigningTime. It canonicalizes SignedInfo with its
 * CanonicalizationMethod and looks for the certificate whose key verifies SignatureValue. The
 * outcome goes to a new XAdESSigner through updateCertificate and SetMatch, together with the
 * signed and computed digests of the first reference.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.Melrotor.MisaTo.API_verificacion.Common;
using Org.Melrotor.MisaTo.API_verificacion.Interfaces;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// The XML signatures (ds:Signature) of a document, each checked as it is read. The document
    /// must be loaded with PreserveWhitespace.
    /// </summary>
    public class XAdESFile
    {
        public firmaContenedor reference;
        public List<SignatureObject> signatures = new List<SignatureObject>();

        public XAdESFile(XmlDocument document, firmaContenedor reference)
        {
            this.reference = reference;
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("ds", SignatureObject.XmlDsigNamespace);
            // The path matches ds:Signature at any depth, nested ones included, and each is
            // checked on its own.
            foreach (XmlNode signature in document.SelectNodes("//ds:Signature", ns))
                signatures.Add(new SignatureObject(signature, this));
        }
    }

    /// <summary>
    /// One ds:Signature: its references checked through their transforms and digests, its
    /// SignatureValue over the canonical SignedInfo checked with the certificate of its KeyInfo,
    /// and the XAdESSigner that holds the result.
    /// </summary>
    public class SignatureObject : ICms
    {
        public const string XmlDsigNamespace = "http://www.w3.org/2000/09/xmldsig#";

        public XAdESFile reference;
        public XmlNode node;
        /// <summary>
        /// The prefix, bound in nsMgr, that the XPath expressions give the XML-DSig elements.
        /// </summary>
        public string myPrefix = "ds:";
        public XmlNamespaceManager nsMgr;
        public DateTime? SigningTimeDateTime;
        public List<X509Certificate> certificates = new List<X509Certificate>();
        public XAdESSigner signer;
        internal List<XMLReference> references = new List<XMLReference>();

        public SignatureObject(XmlNode node, XAdESFile reference)
        {
            this.node = node;
            this.reference = reference;
            // The manager shares the owning document's name table; the ds prefix bound here is the
            // one myPrefix names.
            nsMgr = new XmlNamespaceManager(XMLUtilities.getXmlDocument(node).NameTable);
            nsMgr.AddNamespace("ds", XmlDsigNamespace);
            XmlNode signedInfo = node.SelectSingleNode("ds:SignedInfo", nsMgr);
            foreach (XmlNode r in signedInfo.SelectNodes("ds:Reference", nsMgr))
                references.Add(new XMLReference(r, this));
            X509CertificateParser parser = new X509CertificateParser();
            foreach (XmlNode c in node.SelectNodes("ds:KeyInfo/ds:X509Data/ds:X509Certificate", nsMgr))
                certificates.Add(parser.ReadCertificate(Convert.FromBase64String(c.InnerText)));
            // The first SigningTime element at any depth and in any namespace is taken, and its
            // value is converted to local time.
            XmlNode time = node.SelectSingleNode(".//*[local-name()='SigningTime']");
            if (time != null)
                SigningTimeDateTime = XmlConvert.ToDateTime(time.InnerText, XmlDateTimeSerializationMode.Local);

            // A signature with no references counts as a failure. The non-short-circuit &= runs
            // check on every reference, so each gets its computed digest even after an earlier one
            // fails.
            bool referencesOK = references.Count > 0;
            foreach (XMLReference r in references)
                referencesOK &= r.check();

            // The canonical SignedInfo, signed by the KeyInfo certificate whose key verifies it.
            XMLTransform canon = new XMLCanonTransform() { canonTransform = signedInfo.SelectSingleNode("ds:CanonicalizationMethod/@Algorithm", nsMgr).Value };
            // The node-set is SignedInfo with its descendants, attributes and namespace nodes,
            // turned into the octets the signature covers.
            byte[] signed = canon.getXmlTransform(new XMLOutputTransform(signedInfo.SelectNodes(
                "descendant-or-self::node() | descendant-or-self::*/@* | descendant-or-self::*/namespace::*"))).getBuffer();
            string method = signedInfo.SelectSingleNode("ds:SignatureMethod/@Algorithm", nsMgr).Value;
            byte[] value = Convert.FromBase64String(node.SelectSingleNode("ds:SignatureValue", nsMgr).InnerText);
            X509Certificate cert = certificates.Find(delegate(X509Certificate c) { return verify(c, method, signed, value); });
            signer = new XAdESSigner(this);
            // Without a verifying certificate the first KeyInfo certificate is still reported, or
            // null when there is none, and SetMatch gets false for the signature.
            signer.updateCertificate(cert != null ? cert : (certificates.Count > 0 ? certificates[0] : null), certificates);
            XMLReference first = references.Count > 0 ? references[0] : null;
            // Only the first reference's digests are handed on: its DigestValue and, when check
            // computed one, the computed bytes re-encoded in base64.
            signer.SetMatch(cert != null, referencesOK,
                first == null ? null : XMLDigest.createDigest(first.digestMethod, first.digestValue),
                first == null || first.computed == null ? null : XMLDigest.createDigest(first.digestMethod, Convert.ToBase64String(first.computed)));
        }

        /// <summary>
        /// An RSA signature method such as rsa-sha256 over the octets.
        /// </summary>
        private static bool verify(X509Certificate cert, string method, byte[] signed, byte[] value)
        {
            try
            {
                // The algorithm URI after its last hyphen names the digest, so ...#rsa-sha256
                // becomes SHA256withRSA. Any exception, such as an unknown name, returns false,
                // and Find moves on to the next certificate.
                ISigner verifier = SignerUtilities.GetSigner(method.Substring(method.LastIndexOf('-') + 1).ToUpperInvariant() + "withRSA");
                verifier.Init(false, cert.GetPublicKey());
                verifier.BlockUpdate(signed, 0, signed.Length);
                return verifier.VerifySignature(value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public List<X509Certificate> getAllInternalX509Recursive()
        {
            // Returns a copy, so callers that add to the list leave certificates untouched.
            return new List<X509Certificate>(certificates);
        }
    }
}
