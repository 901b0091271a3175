/*
 * Checks the verification side of the program. CMS signatures are read through Cms and XML
 * signatures through XAdESFile, all against the test CA, which the constructor adds to the
 * context's extra store. The signatures come from the program's CMSSignatureEngine, BouncyCastle,
 * .NET SignedXml, xmlsec1 and openssl. Each test checks the chain, the attribute match
 * (matchAttributes) and the data match (matchData), often against a tampered variant. The
 * remaining tests cover locating the file for a detached signature among others through
 * GlobalDigestsSearch, and reading a PEM body through PemStreamReader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.API_Firma.Crypto;
using Org.Melrotor.MisaTo.API_verificacion.CAdES;
using Org.Melrotor.MisaTo.API_verificacion.Common;
using Org.Melrotor.MisaTo.API_verificacion.XAdES;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Xunit;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Org.Melrotor.MisaTo.Tests
{
    public class VerificationTests
    {
        private readonly string work;
        /// <summary>
        /// Each instance gets a fresh store, and every FileData2 built here shares this context, so
        /// the CA added in the constructor is seen by every reader.
        /// </summary>
        private readonly VerificationContext context = new VerificationContext() { globalCertStores = new GlobalCertStores() };

        public VerificationTests()
        {
            work = Path.Combine(Path.GetTempPath(), "misato-verify-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            // Because the CA comes only from here, the two-element chains asserted below depend on
            // this line.
            context.globalCertStores.extra.Add(new X509CertificateParser().ReadCertificate(File.ReadAllBytes(TestPki.File("ca.crt"))));
        }

        private Cms Read(byte[] signature)
        {
            // The bytes are parsed as CMS and wrapped in a CADES container.
            return new Cms(new CmsSignedData(signature), new firmaContenedor(new FileData2(context), firmaContenedor.Tipo.CADES), null);
        }

        private List<SignatureObject> ReadXml(XmlDocument doc)
        {
            // Signatures are returned in the order the tests index them, which
            // ReferenceNamingNothingFailsOnlyItsSignature relies on.
            return new XAdESFile(doc, new firmaContenedor(new FileData2(context), firmaContenedor.Tipo.XADES)).signatures;
        }

        /// <summary>
        /// The signature of the good signer over the reference, made by .NET's SignedXml.
        /// </summary>
        private static XmlElement SignWithSignedXml(XmlDocument doc, Reference reference)
        {
            X509Certificate2 cert = TestPki.Certificate("good");
            // The signature uses RSA-SHA256, and the reference is digested with SHA-256.
            SignedXml signed = new SignedXml(doc) { SigningKey = cert.PrivateKey };
            signed.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            reference.DigestMethod = SignedXml.XmlDsigSHA256Url;
            signed.AddReference(reference);
            signed.KeyInfo = new KeyInfo();
            // KeyInfo carries only the signer's certificate, so the CA needed for the chain must
            // come from the context.
            signed.KeyInfo.AddClause(new KeyInfoX509Data(cert));
            signed.ComputeSignature();
            // Only the Signature element is returned; the caller imports it into the document and
            // appends it.
            return signed.GetXml();
        }

        /// <summary>
        /// The invoice signed by xmlsec1 with the good signer: the content, then a signature with
        /// one reference to uri through the transforms given.
        /// </summary>
        private XmlDocument SignWithXmlsec(string content, string uri, string transforms, string options)
        {
            string template = Path.Combine(work, "template.xml"), signedPath = Path.Combine(work, "signed.xml");
            // The template leaves DigestValue, SignatureValue and X509Certificate empty for
            // xmlsec1 to fill, and uses exclusive canonicalization with RSA-SHA256.
            File.WriteAllText(template, "<invoice xmlns:m=\"urn:misato\">" + content
                + "<ds:Signature xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"><ds:SignedInfo><ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/>"
                + "<ds:SignatureMethod Algorithm=\"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256\"/><ds:Reference URI=\"" + uri + "\"><ds:Transforms>" + transforms + "</ds:Transforms>"
                + "<ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/><ds:DigestValue/></ds:Reference></ds:SignedInfo><ds:SignatureValue/>"
                + "<ds:KeyInfo><ds:X509Data><ds:X509Certificate/></ds:X509Data></ds:KeyInfo></ds:Signature></invoice>");
            string output;
            // options goes straight before --output, so a non-empty value must end with a space.
            Assert.True(TestPki.Tool("xmlsec1", "--sign --privkey-pem good.key,good.crt " + options + "--output \"" + signedPath + "\" \"" + template + "\"", out output) == 0, output);
            // Whitespace is kept so the text nodes read back are exactly those xmlsec1 signed.
            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
            doc.Load(signedPath);
            return doc;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SignerOfAPlugInSignatureIsCheckedAndItsFileFoundAmongOthers(bool changed)
        {
            string doc = Path.Combine(work, "doc.txt");
            File.WriteAllText(doc, "signed text");
            SignConfig sc = new SignConfig(true);
            // The signed file is read from the input's folder, as work/doc_signed.txt.p7b.
            sc.genericConfig.PathCarpetaSalida = ".";
            sc.genericConfig.modoDeSalida.type = ModoDeSalida.SignType.PKCS7;
            sc.certConfig.mgr = TestPki.Manager("good");
            // The signature is timestamped by the local TSA stub.
            sc.timeStampConfig.useTS = true;
            sc.timeStampConfig.tsaURL = TestPki.TsaUrl;
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new CMSSignatureEngine().DoSignatureToFile(sc, new DataToSign(doc)));
            if (changed)
                File.AppendAllText(doc, ".");

            Cms cms = Read(File.ReadAllBytes(Path.Combine(work, "doc_signed.txt.p7b")));
            CmsSigner signer = cms.signers[0];
            // Only the first RDN of each subject is compared: the signer, then the CA.
            Assert.Equal(new[] { "CN=Good Signer", "CN=MisaTo Test CA" }, Array.ConvertAll(signer.getMGCert().GetSimpleChain(), c => c.SubjectDN.ToString().Split(',')[0]));
            Assert.True(signer.getMGCert().hasValidRevocationInfo());
            Assert.True(signer.match.matchAttributes);
            Assert.InRange(signer.getSigningTime().Value, DateTime.Now.AddMinutes(-2), DateTime.Now);
            // The timestamp token stamps the signature value, its TSA's signature over its content.
            Cms token = signer.cmsChilds[0];
            Assert.True(token.isTs);
            // The two digests kept for the token must agree.
            Assert.Equal(token.GlobalCmsDigest.getHash(), token.GlobalCmsDigestCMP.getHash());
            Assert.True(token.signers[0].match.matchData);
            Assert.InRange(token.tinfo.GenTime.ToDateTime().ToLocalTime(), DateTime.Now.AddMinutes(-2), DateTime.Now);

            string other = Path.Combine(work, "other.txt");
            File.WriteAllText(other, "other text");
            // The signature's reference is registered first, then both files, and processHashes
            // compares their digests. When doc.txt is unchanged it is found and the data matches;
            // when changed, no file is found, file stays null and a match remains pending.
            GlobalDigestsSearch search = new GlobalDigestsSearch();
            FileDigestReference reference = new FileDigestReference(cms);
            search.addSigners(reference);
            search.addFile(other, new FileData2(context));
            search.addFile(doc, new FileData2(context));
            search.processHashes();
            Assert.Equal(!changed, reference.found);
            Assert.Equal(changed ? null : doc, reference.file);
            Assert.Equal(!changed, signer.match.matchData);
            Assert.Equal(changed, search.hashPendingMatches());
        }

        [Fact]
        public void CommitmentAndPolicyOfAnEpesSignatureAreRead()
        {
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            using (FileStream fs = File.OpenRead(TestPki.File("good.p12")))
                store.Load(fs, "test".ToCharArray());
            string alias = null;
            // If several key entries exist, the last one read is used.
            foreach (string a in store.Aliases)
                if (store.IsKeyEntry(a))
                    alias = a;
            X509Certificate cert = store.GetCertificate(alias).Certificate;
            // Thirty-two bytes is the SHA-256 length; the test checks only that it comes back as
            // the same Base64.
            byte[] policyHash = new byte[32];
            Dictionary<DerObjectIdentifier, object> attributes = new Dictionary<DerObjectIdentifier, object>();
            attributes[PkcsObjectIdentifiers.IdAAEtsCommitmentType] = new Org.BouncyCastle.Asn1.Cms.Attribute(PkcsObjectIdentifiers.IdAAEtsCommitmentType,
                new DerSet(new CommitmentTypeIndication(CommitmentTypeIdentifier.ProofOfApproval)));
            attributes[PkcsObjectIdentifiers.IdAAEtsSigPolicyID] = new Org.BouncyCastle.Asn1.Cms.Attribute(PkcsObjectIdentifiers.IdAAEtsSigPolicyID,
                new DerSet(new SignaturePolicyIdentifier(new SignaturePolicyId(new DerObjectIdentifier("1.2.3.4.5"),
                    new OtherHashAlgAndValue(new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(NistObjectIdentifiers.IdSha256), new DerOctetString(policyHash)),
                    new SigPolicyQualifierInfo(PkcsObjectIdentifiers.IdSpqEtsUri, new DerIA5String("http://127.0.0.1/policy.pdf"))))));
            CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
            // Commitment and policy go in as signed attributes; no unsigned attributes are added.
            generator.AddSigner(store.GetKey(alias).Key, cert, CmsSignedGenerator.DigestSha256, new Org.BouncyCastle.Asn1.Cms.AttributeTable(attributes), null);
            generator.AddCertificates(Org.BouncyCastle.Utilities.Collections.CollectionUtilities.CreateStore(new List<X509Certificate>() { cert }));
            // The content is encapsulated (true), so matchData can be checked without a separate
            // file.
            Cms cms = Read(generator.Generate(new CmsProcessableByteArray(new byte[] { 1, 2, 3 }), true).GetEncoded());

            Assert.True(cms.signers[0].match.matchData);
            EpesData epes = cms.signers[0].getEpes();
            Assert.True(epes.hasCommitment);
            Assert.Equal(SignerCommitments.PROOF_OF_APPROVAL, epes.signerCommitment);
            Assert.True(epes.hasPolicy);
            Assert.Equal("1.2.3.4.5", epes.policyId);
            Assert.Equal(PolicyHashAlg.SHA256, epes.policyHashAlg);
            Assert.Equal(Convert.ToBase64String(policyHash), epes.policyHashValue);
            Assert.Equal("http://127.0.0.1/policy.pdf", epes.policyUri);
        }

        /// <summary>
        /// An enveloped signature canonicalized without comments: a changed comment keeps it
        /// valid, a changed element breaks its reference.
        /// </summary>
        [Theory]
        [InlineData(null, true)]
        [InlineData("comment", true)]
        [InlineData("amount", false)]
        public void EnvelopedXmlSignatureIsCheckedThroughItsTransforms(string changed, bool valid)
        {
            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
            // Whitespace is preserved so the comment node and the text around it stay as written.
            doc.LoadXml("<invoice xmlns:m=\"urn:misato\">\n  <amount>100</amount>\n  <!-- comment -->\n  <m:notes>free text</m:notes>\n</invoice>");
            Reference reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            doc.DocumentElement.AppendChild(doc.ImportNode(SignWithSignedXml(doc, reference), true));
            if (changed != null)
                doc.DocumentElement.SelectSingleNode(changed == "comment" ? "comment()" : changed).InnerText = "changed";

            XAdESSigner signer = ReadXml(doc)[0].signer;
            Assert.Equal("CN=Good Signer", signer.getSignerSubjectDN().Split(',')[0]);
            // Two certificates: the signer from KeyInfo and the CA from the context.
            Assert.Equal(2, signer.getMGCert().GetSimpleChain().Length);
            Assert.True(signer.getMatch().matchAttributes);
            Assert.Equal(valid, signer.getMatch().matchData);
        }

        /// <summary>
        /// An XPath filter that leaves the notes element and the signature out, with here() and
        /// the XPath element's own prefixes, signed by xmlsec1.
        /// </summary>
        [Theory]
        [InlineData("m:notes", true)]
        [InlineData("amount", false)]
        public void XPathFilterOfAnXmlSignatureKeepsOnlyTheNodesItSelects(string changed, bool valid)
        {
            // Inside the signature that holds the filter, a node's Signature ancestors already
            // include the one reached from here(), so both counts are equal and the node is
            // dropped. Elsewhere the union adds one, so the node is kept. m:notes is dropped by
            // the first clause.
            XmlDocument doc = SignWithXmlsec("\n  <amount>100</amount>\n  <m:notes>free text</m:notes>\n", "",
                "<ds:Transform Algorithm=\"http://www.w3.org/TR/1999/REC-xpath-19991116\"><ds:XPath xmlns:m=\"urn:misato\">not(ancestor-or-self::m:notes) and "
                + "count(ancestor-or-self::ds:Signature | here()/ancestor::ds:Signature[1]) &gt; count(ancestor-or-self::ds:Signature)</ds:XPath></ds:Transform>", "");
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("m", "urn:misato");
            // The manager lets "m:notes" resolve; "amount" has no prefix.
            doc.DocumentElement.SelectSingleNode(changed, ns).InnerText = "changed";

            XAdESSigner signer = ReadXml(doc)[0].signer;
            Assert.True(signer.getMatch().matchAttributes);
            Assert.Equal(valid, signer.getMatch().matchData);
        }

        /// <summary>
        /// A reference that names no element fails alone: the document's other signature is
        /// still read and valid.
        /// </summary>
        [Fact]
        public void ReferenceNamingNothingFailsOnlyItsSignature()
        {
            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
            doc.LoadXml("<invoice><amount Id=\"a1\">100</amount></invoice>");
            // SignedXml finds the element whose Id attribute is "a1".
            XmlElement signature = SignWithSignedXml(doc, new Reference("#a1"));
            doc.DocumentElement.AppendChild(doc.ImportNode(signature, true));
            XmlDocumentFragment other = doc.CreateDocumentFragment();
            // The copy names an Id that no element has, so only this copy's reference can fail;
            // its SignedInfo also changes, but only matchData is checked.
            other.InnerXml = signature.OuterXml.Replace("URI=\"#a1\"", "URI=\"#missing\"");
            doc.DocumentElement.AppendChild(other);

            List<SignatureObject> signatures = ReadXml(doc);
            Assert.Equal(2, signatures.Count);
            Assert.True(signatures[0].signer.getMatch().matchData);
            Assert.False(signatures[1].signer.getMatch().matchData);
        }

        /// <summary>
        /// Exclusive c14n keeps the namespace of a listed prefix that the referenced element only
        /// inherits and uses in its text; signed by xmlsec1.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InclusiveNamespacesPrefixListKeepsAnInheritedNamespace(bool tampered)
        {
            // PrefixList="m" keeps the xmlns:m declared on invoice in the canonical form of data,
            // which uses m: only inside its text. "--id-attr:Id data" tells xmlsec1 that Id on
            // data elements is an ID.
            XmlDocument doc = SignWithXmlsec("<data Id=\"d1\"><kind>m:order</kind></data>", "#d1",
                "<ds:Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"><ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"m\"/></ds:Transform>",
                "--id-attr:Id data ");
            if (tampered)
                doc.DocumentElement.SetAttribute("xmlns:m", "urn:changed");

            Assert.Equal(!tampered, ReadXml(doc)[0].signer.getMatch().matchData);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RsaPssSignatureIsVerifiedWithItsParameters(bool tampered)
        {
            string doc = Path.Combine(work, "doc.txt"), p7b = Path.Combine(work, "doc.p7b");
            File.WriteAllText(doc, "pss");
            string output;
            // openssl signs with RSA-PSS padding, so the verifier must use the PSS parameters
            // carried in the signature.
            Assert.True(TestPki.Tool("openssl", "cms -sign -binary -in \"" + doc + "\" -signer good.crt -inkey good.key -keyopt rsa_padding_mode:pss -outform DER -out \"" + p7b + "\"", out output) == 0, output);
            byte[] signature = File.ReadAllBytes(p7b);
            // The signature value is the last field of the structure.
            if (tampered)
                signature[signature.Length - 1] ^= 1;
            Assert.Equal(!tampered, Read(signature).signers[0].match.matchAttributes);
        }

        [Theory]
        [InlineData("\n")]
        [InlineData("\r\n")]
        public void PemBodyIsReadAndParsed(string lineEnd)
        {
            MemoryStream pem = new MemoryStream();
            // A header line comes before the PEM body, which the reader must skip.
            byte[] before = System.Text.Encoding.ASCII.GetBytes("Subject: test CA" + lineEnd);
            pem.Write(before, 0, before.Length);
            // The body's line endings are converted to the one under test.
            byte[] body = System.Text.Encoding.ASCII.GetBytes(File.ReadAllText(TestPki.File("ca.crt")).Replace("\n", lineEnd));
            pem.Write(body, 0, body.Length);
            pem.Position = 0;
            // The reader returns the Base64 body between the certificate markers, which then
            // decodes to DER.
            string read = new StreamReader(new PemStreamReader(pem, "certificate")).ReadToEnd();
            X509Certificate cert = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(read));
            Assert.Equal("CN=MisaTo Test CA", cert.SubjectDN.ToString().Split(',')[0]);
        }
    }
}
