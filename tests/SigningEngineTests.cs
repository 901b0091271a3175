/*
 * Signs files, stamps them and names the outputs with the signing library against the test PKI.
 * Each result is checked with openssl or pdfsig, or by parsing it with iText and BouncyCastle.
 * Every test gets its own work folder: Config builds a SignConfig for a named test signer whose
 * status callback collects error details into errors, and MakePdf and Text create the inputs.
 * Outputs are written beside the input, and tests find them under the naming rules that
 * OutputNamesFollowTheMode checks. Refusal cases assert the exact message in ResultDetailed.info
 * and, where they check it, that no output file was left.
 */
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.API_Firma.Crypto;
using Xunit;

namespace Org.Melrotor.MisaTo.Tests
{
    public class SigningEngineTests
    {
        private readonly string work;
        /// <summary>
        /// This is filled only by the notifyStatus callback set in Config, one entry per ERROR
        /// status.
        /// </summary>
        private readonly List<string> errors = new List<string>();

        public SigningEngineTests()
        {
            work = Path.Combine(Path.GetTempPath(), "misato-sign-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
        }

        /// <summary>
        /// A configuration as the sign plugin makes it, writing into the work folder beside the
        /// input, the certificate checks off unless a test turns them on.
        /// </summary>
        private SignConfig Config(string signer, SignatureType type = SignatureType.CmsDetached)
        {
            SignConfig sc = new SignConfig(true);
            sc.genericConfig.PathCarpetaSalida = ".";
            sc.certConfig.cancelIfCertExpired = false;
            sc.certConfig.cancelIfCertRevoked = false;
            sc.certConfig.mgr = TestPki.Manager(signer);
            sc.signatureType = type;
            // Detached CMS gets the PKCS7 output type and every other signature type gets PDF; the
            // timestamp tests switch the type to TST afterwards.
            sc.genericConfig.modoDeSalida.type = type == SignatureType.CmsDetached ? ModoDeSalida.SignType.PKCS7 : ModoDeSalida.SignType.PDF;
            sc.notifyStatus = (path, st, detail) => { if (st == status.ERROR) errors.Add(detail); };
            return sc;
        }

        internal static string MakePdf(string path, string userPassword = null)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                Document doc = new Document(PageSize.A4);
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                // The user and owner passwords are the same, with 128-bit encryption that allows
                // printing; the password test opens the file only with that password.
                if (userPassword != null)
                    writer.SetEncryption(System.Text.Encoding.ASCII.GetBytes(userPassword), System.Text.Encoding.ASCII.GetBytes(userPassword), PdfWriter.AllowPrinting, PdfWriter.STRENGTH128BITS);
                doc.Open();
                doc.Add(new Paragraph("first page"));
                // The document has two pages, so a signature placed on the last page shows up as
                // page 2.
                doc.NewPage();
                doc.Add(new Paragraph("second page"));
                doc.Close();
            }
            return path;
        }

        private string Text(string name, string content = "hello")
        {
            string path = Path.Combine(work, name);
            File.WriteAllText(path, content);
            return path;
        }

        private static void AssertCmsVerifies(string p7b, string content)
        {
            string output;
            // -binary compares the content byte for byte without MIME canonicalisation, and
            // -purpose any skips key-usage checks. -out /dev/null drops the recovered content, so
            // only the exit code and output matter.
            int rc = TestPki.Tool("openssl", "cms -verify -binary -inform DER -in \"" + p7b + "\" -content \"" + content + "\" -CAfile ca.crt -purpose any -out /dev/null", out output);
            Assert.True(rc == 0, output);
        }

        [Theory]
        [InlineData(CMSType.PKCS7)]
        [InlineData(CMSType.CAdES_BES)]
        public void DetachedSignatureOfAFileVerifies(CMSType cmstype)
        {
            string file = Text("doc.txt");
            SignConfig sc = Config("good");
            sc.cmstype = cmstype;
            ResultDetailed r = new CMSSignatureEngine().DoSignatureToFile(sc, new DataToSign(file));
            Assert.True(ResultDetailed.Result.OK == (ResultDetailed.Result)r, r.info);
            string p7b = Path.Combine(work, "doc_signed.txt.p7b");
            AssertCmsVerifies(p7b, file);
            string output;
            TestPki.Tool("openssl", "cms -cmsout -print -inform DER -in \"" + p7b + "\"", out output);
            // Only CAdES-BES is expected to carry the signing-certificate-v2 attribute; plain
            // PKCS7 leaves it out.
            Assert.Equal(cmstype == CMSType.CAdES_BES, output.Contains("id-smime-aa-signingCertificateV2"));
        }

        [Fact]
        public void SignedPdfValidatesAndHasTheConfiguredStamp()
        {
            string pdf = MakePdf(Path.Combine(work, "doc.pdf"));
            SignConfig sc = Config("good", SignatureType.PDFSignature);
            sc.pdfConfig.Page = PdfConfig.sigPage.Position.LAST;
            sc.pdfConfig.Position = PdfConfig.sigPosition.RIGHT_UP;
            sc.pdfConfig.reason = "Approval";
            sc.pdfConfig.location = "Madrid";
            string png = Path.Combine(work, "stamp.png");
            // A blank 20x10 PNG is enough to show that an image stream ends up in the signature's
            // appearance.
            new System.Drawing.Bitmap(20, 10).Save(png, System.Drawing.Imaging.ImageFormat.Png);
            sc.pdfConfig.imagePath = png;
            ResultDetailed r = new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(pdf));
            Assert.True(ResultDetailed.Result.OK == (ResultDetailed.Result)r, r.info + string.Join(";", errors));

            string signedPath = Path.Combine(work, "doc_signed.pdf");
            string output;
            TestPki.Tool("pdfsig", "\"" + signedPath + "\"", out output);
            Assert.Contains("Signature is Valid", output);
            Assert.Contains("adbe.pkcs7.detached", output);

            PdfReader reader = new PdfReader(signedPath);
            string name = reader.AcroFields.GetSignatureNames()[0];
            PdfDictionary sig = reader.AcroFields.GetSignatureDictionary(name);
            Assert.Equal("Approval", sig.GetAsString(PdfName.Reason).ToUnicodeString());
            Assert.Equal("Madrid", sig.GetAsString(PdfName.Location).ToUnicodeString());
            // iText returns the page, then lower-left x and y, then upper-right x and y. Page 2 is
            // the last page, and since A4 is 595 by 842 points, x above 300 and y above 600 place
            // the box in the upper right.
            float[] position = reader.AcroFields.GetFieldPositions(name);
            Assert.Equal(2, (int)position[0]);
            Assert.True(position[1] > 300 && position[2] > 600, "right and up");
            string streams = "";
            bool image = false;
            // Objects 1 to XrefSize - 1 are scanned. Stream bytes are decoded and joined so the
            // stamp text can be searched, and any stream with Subtype Image sets the flag.
            for (int i = 1; i < reader.XrefSize; i++)
            {
                PrStream stream = reader.GetPdfObject(i) as PrStream;
                if (stream == null)
                    continue;
                image |= PdfName.Image.Equals(stream.Get(PdfName.Subtype));
                streams += System.Text.Encoding.ASCII.GetString(PdfReader.GetStreamBytes(stream));
            }
            Assert.Contains("Digitally signed by: Good Signer", streams);
            Assert.Contains("Reason: Approval", streams);
            Assert.Contains("Location: Madrid", streams);
            Assert.Contains("Date and Time: ", streams);
            Assert.True(image, "stamp image");
        }

        [Theory]
        [InlineData(PdfConfig.PAdESType.CADES, "SHA256", "ETSI.CAdES.detached")]
        [InlineData(PdfConfig.PAdESType.PADES, "SHA1", "adbe.pkcs7.sha1")]
        public void PdfSubfilterFollowsTheConfiguredType(PdfConfig.PAdESType type, string algorithm, string subfilter)
        {
            string pdf = MakePdf(Path.Combine(work, "doc.pdf"));
            SignConfig sc = Config("good", SignatureType.PDFSignature);
            sc.pdfConfig.Type = type;
            // pkcs7sha1 is on in both rows: PADES with SHA1 gives adbe.pkcs7.sha1, while CADES
            // with SHA256 gives ETSI.CAdES.detached.
            sc.pdfConfig.pkcs7sha1 = true;
            sc.signAlgorithm = algorithm;
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(pdf)));
            string output;
            TestPki.Tool("pdfsig", "\"" + Path.Combine(work, "doc_signed.pdf") + "\"", out output);
            Assert.Contains("Signature is Valid", output);
            Assert.Contains(subfilter, output);
        }

        [Fact]
        public void OutputNamesFollowTheMode()
        {
            SignConfig sc = Config("good");
            ModoDeSalida modo = sc.genericConfig.modoDeSalida;
            modo.initializeTrans(sc.certConfig.mgr.GetCertificate());
            modo.initializeSign(sc.certConfig.mgr.GetCertificate());
            string input = Path.Combine(work, "a.b.txt");
            char sep = Path.DirectorySeparatorChar;
            modo.modeExpression = ModoDeSalida.modeExpressionValues.SIMPLE;
            // SIMPLE appends .p7b to the whole name, so a.b.txt gives a.b.txt.p7b.
            Assert.Equal(work + sep + "a.b.txt.p7b", modo.getPathFirma(input, sc));
            modo.modeExpression = ModoDeSalida.modeExpressionValues.DEFAULT;
            // DEFAULT inserts _signed before the last extension only: a.b.txt gives
            // a.b_signed.txt, and README, which has no extension, gives README_signed.
            Assert.Equal(work + sep + "a.b_signed.txt", modo.getPathSalida(input, sc));
            Assert.Equal(work + sep + "README_signed", modo.getPathSalida(Path.Combine(work, "README"), sc));
            modo.modeExpression = ModoDeSalida.modeExpressionValues.AUTHEN;
            // AUTHEN adds _by_ and the signer's name with spaces as underscores, so Good Signer
            // gives _by_Good_Signer.
            Assert.Equal(work + sep + "a.b_signed_by_Good_Signer.txt", modo.getPathSalida(input, sc));
            modo.modeExpression = ModoDeSalida.modeExpressionValues.CUSTODY;
            // CUSTODY places the file in a subfolder named after the transaction's date, time and
            // id, joined by underscores.
            Assert.Equal(modo.dateTrans + "_" + modo.timeTrans + "_" + modo.idTrans + "\\a.b_signed_by_Good_Signer.txt",
                modo.getPathSalida(input, sc).Substring(work.Length + 1));
            modo.expression = "%I-%n%x";
            Assert.Equal(work + sep + modo.idTrans + "-a.b.txt", modo.getPathSalida(input, sc));
            modo.type = ModoDeSalida.SignType.TST;
            sc.signatureType = SignatureType.TimeStampDetached;
            modo.modeExpression = ModoDeSalida.modeExpressionValues.DEFAULT;
            // A timestamp in DEFAULT mode gives a.b_timestamped.txt.tsr.
            Assert.Equal(work + sep + "a.b_timestamped.txt.tsr", modo.getPathFirma(input, sc));
        }

        [Fact]
        public void PasswordProtectedPdfOpensWithTheStoredOrAskedPassword()
        {
            string pdf = MakePdf(Path.Combine(work, "locked.pdf"), "secret");
            SignConfig sc = Config("good", SignatureType.PDFSignature);
            sc.pdfConfig.pass4PDF = "wrong";
            // A wrong stored password fails with this exact message and leaves no output.
            ResultDetailed r = new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(pdf));
            Assert.Equal("Invalid PDF password.", r.info);
            Assert.False(File.Exists(Path.Combine(work, "locked_signed.pdf")));

            sc.pdfConfig.pass4PDF = "secret";
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(pdf)));

            sc.pdfConfig.pass4PDF = null;
            string asked = null;
            // With no stored password, the delegate is asked; it receives the bare file name, and
            // its answer is kept in prevpass4PDF.
            sc.pdfConfig.ask4PassDel = (out string pass, string filename) => { asked = filename; pass = "secret"; return true; };
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(pdf)));
            Assert.Equal("locked.pdf", asked);
            Assert.Equal("secret", sc.pdfConfig.prevpass4PDF);
            string output;
            // -upw gives pdfsig the user password it needs to open the encrypted output.
            TestPki.Tool("pdfsig", "-upw secret \"" + Path.Combine(work, "locked_signed.pdf") + "\"", out output);
            Assert.Contains("Signature is Valid", output);
        }

        [Theory]
        [InlineData("DocMDP", "Certified PDF. These documents can't be modified.")]
        [InlineData("UR3", "PDF with Usage Rights cannot be modified.")]
        public void ProtectedPdfIsRefused(string perm, string message)
        {
            string plain = MakePdf(Path.Combine(work, "plain.pdf"));
            string pdf = Path.Combine(work, "protected.pdf");
            PdfReader reader = new PdfReader(plain);
            using (FileStream fs = new FileStream(pdf, FileMode.Create))
            {
                PdfStamper stamper = new PdfStamper(reader, fs);
                // This builds a Perms entry whose signature Reference holds TransformParams with P
                // = 1; for UR3, the same dictionary is also stored under UR.
                PdfDictionary transform = new PdfDictionary();
                transform.Put(new PdfName("TransformParams"), new PdfDictionary());
                ((PdfDictionary)transform.Get(new PdfName("TransformParams"))).Put(PdfName.P, new PdfNumber(1));
                PdfArray reference = new PdfArray();
                reference.Add(transform);
                PdfDictionary sig = new PdfDictionary();
                sig.Put(new PdfName("Reference"), reference);
                PdfDictionary perms = new PdfDictionary();
                perms.Put(new PdfName(perm), sig);
                if (perm == "UR3")
                    perms.Put(new PdfName("UR"), sig);
                reader.Catalog.Put(new PdfName("Perms"), perms);
                stamper.Close();
            }
            SignConfig sc = Config("good", SignatureType.PDFSignature);
            ResultDetailed r = new PDFSignatureEngine().DoSignatureToFile(sc, new DataToSign(pdf));
            // The refusal reports the message both as info and as an ERROR notification, and
            // writes no output.
            Assert.Equal(message, r.info);
            Assert.Contains(message, errors);
            Assert.False(File.Exists(Path.Combine(work, "protected_signed.pdf")));
        }

        [Theory]
        [InlineData("expired", "Selected cert is expired.")]
        [InlineData("nousage", "Selected cert has not digital signature purpose.")]
        public void CertificateProblemsCancelOnlyWhenConfigured(string signer, string message)
        {
            string file = Text("doc.txt");
            SignConfig sc = Config(signer);
            // Each row turns on only the cancel that matches its signer, so the failure shows that
            // option is what stops it; with both off, the same file signs.
            sc.certConfig.cancelIfCertExpired = signer == "expired";
            sc.certConfig.cancelIfBadPurpose = signer == "nousage";
            ResultDetailed r = new CMSSignatureEngine().DoSignatureToFile(sc, new DataToSign(file));
            Assert.Equal(ResultDetailed.Result.FAIL, (ResultDetailed.Result)r);
            Assert.Equal(message, r.info);
            Assert.False(File.Exists(Path.Combine(work, "doc_signed.txt.p7b")));

            sc.certConfig.cancelIfCertExpired = false;
            sc.certConfig.cancelIfBadPurpose = false;
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new CMSSignatureEngine().DoSignatureToFile(sc, new DataToSign(file)));
        }

        [Fact]
        public void PdfDocumentTimestampCoversTheByteRanges()
        {
            string pdf = MakePdf(Path.Combine(work, "doc.pdf"));
            SignConfig sc = Config("good", SignatureType.PDFTimeStamp);
            sc.genericConfig.modoDeSalida.type = ModoDeSalida.SignType.TST;
            sc.timeStampConfig.tsaURL = TestPki.TsaUrl;
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new PDFSignatureEngine().DoTimestampToFile(sc, new DataToSign(pdf)));

            string stamped = Path.Combine(work, "doc_timestamped.pdf");
            PdfReader reader = new PdfReader(stamped);
            PdfDictionary dic = reader.AcroFields.GetSignatureDictionary(reader.AcroFields.GetSignatureNames()[0]);
            Assert.Equal("/DocTimeStamp", dic.Get(PdfName.TYPE).ToString());
            PdfArray ranges = dic.GetAsArray(PdfName.Byterange);
            byte[] file = File.ReadAllBytes(stamped);
            MemoryStream covered = new MemoryStream();
            // ByteRange holds offset and length pairs. For example, [0 a b c] covers bytes 0 to
            // a-1 and b to b+c-1, skipping the Contents hole, and those joined bytes are what the
            // token's SHA-256 imprint must match.
            for (int i = 0; i < ranges.Size; i += 2)
                covered.Write(file, ranges.GetAsNumber(i).IntValue, ranges.GetAsNumber(i + 1).IntValue);
            // Contents holds the DER ContentInfo of the token; read as an ASN.1 object, it is
            // wrapped as signed data and then as a TimeStampToken.
            Org.BouncyCastle.Tsp.TimeStampToken token = new Org.BouncyCastle.Tsp.TimeStampToken(new Org.BouncyCastle.Cms.CmsSignedData(Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(new Org.BouncyCastle.Asn1.Asn1InputStream(dic.GetAsString(PdfName.Contents).GetOriginalBytes()).ReadObject())));
            Assert.Equal(Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA256", covered.ToArray()), token.TimeStampInfo.GetMessageImprintDigest());
        }

        /// <summary>
        /// Rows: with the TSA up and no cancel, there is a token; with it down and no cancel, the
        /// file is signed without one; with it down and cancel on, signing fails and nothing is
        /// written.
        /// </summary>
        [Theory]
        [InlineData(true, false, true)]
        [InlineData(false, false, false)]
        [InlineData(false, true, false)]
        public void TimestampInsideSignaturesFollowsTheTsaAndCancelOption(bool tsaUp, bool cancelIfBad, bool expectToken)
        {
            string file = Text("doc.txt");
            SignConfig sc = Config("good");
            sc.timeStampConfig.useTS = true;
            sc.timeStampConfig.cancelIfBadTimeStamp = cancelIfBad;
            // The URL on DownPort is the unreachable-TSA case.
            sc.timeStampConfig.tsaURL = tsaUp ? TestPki.TsaUrl : "http://127.0.0.1:" + TestPki.DownPort + "/";
            ResultDetailed r = new CMSSignatureEngine().DoSignatureToFile(sc, new DataToSign(file));
            string p7b = Path.Combine(work, "doc_signed.txt.p7b");
            // The signed file exists exactly when the cancel option is off.
            Assert.Equal(!cancelIfBad, File.Exists(p7b));
            if (cancelIfBad)
            {
                Assert.Equal(ResultDetailed.Result.FAIL, (ResultDetailed.Result)r);
                return;
            }
            AssertCmsVerifies(p7b, file);
            Org.BouncyCastle.Cms.SignerInformation signer = null;
            // The loop keeps the last signer; the file holds one.
            foreach (Org.BouncyCastle.Cms.SignerInformation si in new Org.BouncyCastle.Cms.CmsSignedData(File.ReadAllBytes(p7b)).GetSignerInfos().GetSigners())
                signer = si;
            // UnsignedAttributes is null when nothing was added, and that counts as no token.
            Org.BouncyCastle.Asn1.Cms.Attribute attr = signer.UnsignedAttributes == null ? null : signer.UnsignedAttributes[Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAASignatureTimeStampToken];
            Assert.Equal(expectToken, attr != null);
            if (expectToken)
            {
                Org.BouncyCastle.Tsp.TimeStampToken token = new Org.BouncyCastle.Tsp.TimeStampToken(new Org.BouncyCastle.Cms.CmsSignedData(attr.AttrValues[0].GetEncoded()));
                // The signature time-stamp's imprint is the SHA-256 of the signature value itself,
                // not of the content.
                Assert.Equal(Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA256", signer.GetSignature()), token.TimeStampInfo.GetMessageImprintDigest());
            }
        }

        [Fact]
        public void TimestampWithTheTsaDownGivesAnErrorAndNoFile()
        {
            string file = Text("doc.txt");
            SignConfig sc = Config("good", SignatureType.TimeStampDetached);
            sc.genericConfig.modoDeSalida.type = ModoDeSalida.SignType.TST;
            sc.timeStampConfig.tsaURL = "http://127.0.0.1:" + TestPki.DownPort + "/";
            Assert.Equal(ResultDetailed.Result.FAIL, (ResultDetailed.Result)new TimeStampEngine().DoSignatureToFile(sc, new DataToSign(file)));
            // There is exactly one ERROR notification, and no .tsr is left in the folder.
            Assert.Single(errors);
            Assert.Empty(Directory.GetFiles(work, "*.tsr"));
        }
    }
}
