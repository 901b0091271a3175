/*
 * Exercises the signing library's revocation handling against the test PKI. It covers signing with
 * revoked certificates or with no reachable revocation source under the cancel options, and the
 * revocation cache, measured by counting requests in the OCSP responder's log. It also reads back
 * CAdES-C and CAdES-XL attributes with openssl and a fresh manager, and checks PAdES-LTV output
 * through iText and pdfsig. Each test signs through Config and SignText, or through the PDF
 * engine, into its own temporary folder. The static cache time is changed only inside a
 * try/finally, and the class sits in a collection that xUnit runs without parallelism, so the log
 * counts see only these requests.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.API_Firma.Crypto;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using Xunit;

namespace Org.Melrotor.MisaTo.Tests
{
    /// <summary>
    /// Revocation data from the test PKI's OCSP responder and CRL server: the checks, CAdES-C
    /// and CAdES-XL, PAdES-LTV. They run alone, so the responder's log counts their requests.
    /// </summary>
    [Collection("revocation")]
    public class RevocationTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh GUID-named folder
        /// and outputs such as doc_signed.txt.p7b never meet across tests.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "misato-rev-" + System.Guid.NewGuid().ToString("N"));

        public RevocationTests()
        {
            Directory.CreateDirectory(work);
        }

        private SignConfig Config(string signer, bool down = false)
        {
            SignConfig sc = new SignConfig(true);
            sc.genericConfig.PathCarpetaSalida = work;
            // Cancelling on revocation is off here, so a revoked signer still signs; tests that
            // want the cancel path switch it on afterwards.
            sc.certConfig.cancelIfCertRevoked = false;
            // The missing-revocation test passes down = true and expects the manager to find no
            // revocation source.
            sc.certConfig.mgr = TestPki.Manager(signer, down);
            return sc;
        }

        private ResultDetailed SignText(SignConfig sc)
        {
            // Every call rewrites the same input, so the output always lands as doc_signed.txt.p7b
            // in the work folder, which is the name the CAdES test reads back.
            string file = Path.Combine(work, "doc.txt");
            File.WriteAllText(file, "revocation");
            return new CMSSignatureEngine().DoSignatureToFile(sc, new DataToSign(file));
        }

        [Fact]
        public void RevokedCertificateIsCancelledOnlyWithCancelIfCertRevoked()
        {
            SignConfig sc = Config("revoked");
            // The same revoked signer is tried three ways: it is allowed while the option is off
            // and refused with the exact message once it is on, and a good signer on a fresh
            // config still passes.
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)SignText(sc));
            sc.certConfig.cancelIfCertRevoked = true;
            ResultDetailed r = SignText(sc);
            Assert.Equal(ResultDetailed.Result.FAIL, (ResultDetailed.Result)r);
            Assert.Equal("Selected cert is revoked.", r.info);
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)SignText(Config("good")));
        }

        [Fact]
        public void MissingRevocationDataCancelsWithCancelIfNoRevocation()
        {
            SignConfig sc = Config("good", true);
            sc.certConfig.cancelIfNoRevocation = true;
            ResultDetailed r = SignText(sc);
            Assert.Equal(ResultDetailed.Result.FAIL, (ResultDetailed.Result)r);
            Assert.Contains("Selected cert has not revocation source available.", r.info);

            // Masking out the untrusted-root bit leaves only the OCSP bit for a chain with no
            // revocation source, so the comparison does not depend on whether the test root is
            // trusted.
            Assert.Equal(ManageCert._ChainFlagsEnum.CERT_TRUST_NO_OCSP_RESPONSE,
                TestPki.Manager("norevocation").GetChainFlags(ManageCert._ChainFlagsEnum.ALL_ERRORS & ~ManageCert._ChainFlagsEnum.CERT_TRUST_IS_UNTRUSTED_ROOT));
        }

        private static int OcspRequests()
        {
            // The pause gives the responder time to write its log; FileShare.ReadWrite lets the
            // file open while the server still holds it for writing.
            Thread.Sleep(500);
            using (StreamReader log = new StreamReader(new FileStream(TestPki.File("server-" + TestPki.OcspPort + ".log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return Regex.Matches(log.ReadToEnd(), "Received request").Count;
        }

        [Fact]
        public void RevocationStatusIsRememberedOnlyForTheCacheTime()
        {
            // cacheMinutes is static and seen by every manager, so the old value is kept and
            // restored in finally even when an assert fails.
            int saved = ManageCert.cacheMinutes;
            try
            {
                int before = OcspRequests();
                ManageCert.cacheMinutes = 0;
                ManageCert mgr = TestPki.Manager("good");
                mgr.GetRevocation4Chain();
                mgr.GetChainFlags(ManageCert._ChainFlagsEnum.ALL_ERRORS);
                // With a zero cache, both the chain lookup and the flag check reach the responder,
                // which makes two new requests.
                Assert.Equal(before + 2, OcspRequests());

                ManageCert.cacheMinutes = 5;
                mgr = TestPki.Manager("good");
                mgr.GetRevocation4Chain();
                // With a five-minute cache, a new manager reuses the status fetched above. The
                // request count stays at before + 2 while the certificate still reads as not
                // revoked.
                Assert.Equal(ManageCert._ChainFlagsEnum.CERT_TRUST_NO_ERROR, mgr.GetChainFlags(ManageCert._ChainFlagsEnum.CERT_TRUST_IS_REVOKED));
                Assert.Equal(before + 2, OcspRequests());
            }
            finally
            {
                ManageCert.cacheMinutes = saved;
            }
        }

        [Theory]
        [InlineData(CMSType.CAdES_C)]
        [InlineData(CMSType.CAdES_XL)]
        public void ExtendedSignaturesCarryTheRevocationReferencesOrValues(CMSType type)
        {
            SignConfig sc = Config("good");
            sc.cmstype = type;
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)SignText(sc));
            string output;
            TestPki.Tool("openssl", "asn1parse -inform DER -in \"" + Path.Combine(work, "doc_signed.txt.p7b") + "\"", out output);
            Assert.Contains(":id-smime-aa-ets-RevocationRefs", output);
            Assert.Contains(":id-smime-aa-ets-CertificateRefs", output);
            // CAdES-C carries only references to certificates and revocation data, while CAdES-XL
            // also embeds the values, so only XL yields the two value attributes.
            Assert.Equal(type == CMSType.CAdES_XL, output.Contains(":id-smime-aa-ets-certValues"));
            Assert.Equal(type == CMSType.CAdES_XL, output.Contains(":id-smime-aa-ets-revocationValues"));

            // The values inside are what a verifier reads back for the chain.
            ManageCert reader = TestPki.Manager("good");
            foreach (SignerInformation si in new CmsSignedData(File.ReadAllBytes(Path.Combine(work, "doc_signed.txt.p7b"))).GetSignerInfos().GetSigners())
                Assert.Equal(type == CMSType.CAdES_XL, reader.GetRevocation4Signer(si));
            Assert.Equal(type == CMSType.CAdES_XL, reader.hasValidRevocationInfo());
        }

        [Fact]
        public void PadesLtvAddsTheDssWithTheSignaturesVri()
        {
            string pdf = SigningEngineTests.MakePdf(Path.Combine(work, "doc.pdf"));
            SignConfig sc = Config("good");
            sc.signatureType = SignatureType.PDFSignature;
            sc.genericConfig.modoDeSalida.type = ModoDeSalida.SignType.PDF;
            sc.pdfConfig.Type = PdfConfig.PAdESType.LTV;
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(pdf)));

            string signed = Path.Combine(work, "doc_signed.pdf");
            PdfReader reader = new PdfReader(signed);
            PdfDictionary dss = reader.Catalog.GetAsDict(new PdfName("DSS"));
            Assert.True(dss.GetAsArray(new PdfName("OCSPs")).Size > 0);
            PdfString contents = reader.AcroFields.GetSignatureDictionary(reader.AcroFields.GetSignatureNames()[0]).GetAsString(PdfName.Contents);
            // The VRI key is the hex SHA-1 of the signature's Contents bytes, so the lookup below
            // finds the entry written for this signature.
            string key = Utils.ToHex(Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA1", contents.GetOriginalBytes()));
            Assert.NotNull(dss.GetAsDict(new PdfName("VRI")).GetAsDict(new PdfName(key)));
            // The DSS is written through the appending stream after the signature, so the
            // signature no longer covers the whole file, yet pdfsig still reports it valid.
            Assert.True(reader.AcroFields.SignatureCoversWholeDocument(reader.AcroFields.GetSignatureNames()[0]) == false);
            string output;
            TestPki.Tool("pdfsig", "\"" + signed + "\"", out output);
            Assert.Contains("Signature is Valid", output);

            // Signed again: its ESIC extension and DSS are kept and extended.
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(signed)));
            reader = new PdfReader(Path.Combine(work, "doc_signed_signed.pdf"));
            // There is one VRI entry per signature in the single DSS, and the ESIC extension level
            // is expected to stay at 5.
            Assert.Equal(2, reader.Catalog.GetAsDict(new PdfName("DSS")).GetAsDict(new PdfName("VRI")).Keys.Count);
            Assert.Equal(5, reader.Catalog.GetAsDict(new PdfName("Extensions")).GetAsDict(new PdfName("ESIC")).GetAsNumber(new PdfName("ExtensionLevel")).IntValue);

            // A DSS with no VRI, CRLs or OCSPs gets them.
            string bare = Path.Combine(work, "bare.pdf");
            // A copy is rewritten with an empty DSS dictionary, to check that the engine fills an
            // existing DSS and does not only create one.
            PdfReader plain = new PdfReader(pdf);
            PdfStamper stamper = new PdfStamper(plain, new FileStream(bare, FileMode.Create));
            plain.Catalog.Put(new PdfName("DSS"), new PdfDictionary());
            stamper.Close();
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(bare)));
            Assert.True(new PdfReader(Path.Combine(work, "bare_signed.pdf")).Catalog.GetAsDict(new PdfName("DSS")).GetAsArray(new PdfName("OCSPs")).Size > 0);

            // The stream the DSS is appended through drops what is already in the file and
            // writes the rest after it.
            MemoryStream file = new MemoryStream();
            file.Write(Encoding.ASCII.GetBytes("0123456789"), 0, 10);
            OverwriteStream over = new OverwriteStream(file);
            // The wrapper counts from 0 whatever the inner stream's position. The 8 and then 4
            // bytes from position 0 line up with the ten already there, giving 0123456789AB, and
            // CD extends the file to 14.
            over.Write(Encoding.ASCII.GetBytes("01234567"), 0, 8);
            over.Write(Encoding.ASCII.GetBytes("89AB"), 0, 4);
            over.Write(Encoding.ASCII.GetBytes("CD"), 0, 2);
            Assert.Equal("0123456789ABCD", Encoding.ASCII.GetString(file.ToArray()));
            Assert.Equal(14, over.Position);
            Assert.Equal(14, over.Length);
            // Seeking back two from 14 gives 12, which lies past the ten original bytes, so EF
            // replaces CD.
            Assert.Equal(12, over.Seek(-2, SeekOrigin.Current));
            over.Write(Encoding.ASCII.GetBytes("EF"), 0, 2);
            Assert.Equal("0123456789ABEF", Encoding.ASCII.GetString(file.ToArray()));
        }
    }

    /// <summary>
    /// DisableParallelization keeps this collection from running beside others, so no other test
    /// reaches the responder while its log is counted.
    /// </summary>
    [CollectionDefinition("revocation", DisableParallelization = true)]
    public class RevocationCollection
    {
    }
}
