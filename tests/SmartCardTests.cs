/*
 * Checks that signing works with a key held on a software PKCS#11 token. Each test instance makes
 * its own temp folder, points SOFTHSM2_CONF at a configuration inside it, runs the token script
 * and loads the SoftHSM module into a PKCS11Control. Config then takes the token's single
 * certificate and builds a SignConfig whose PIN callback answers with the given PIN. Signed
 * outputs are checked with openssl and pdfsig through TestPki.Tool. A wrong or withheld PIN must
 * end with the smart card message and leave no signed file.
 */
using System.Collections.Generic;
using System.IO;
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.API_Firma.Crypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using Org.Melrotor.MisaTo.PKCS11_proxy;
using Xunit;

namespace Org.Melrotor.MisaTo.Tests
{
    /// <summary>
    /// Signing with a SoftHSM2 token holding the good signer's key (pki/make-token.sh).
    /// </summary>
    [Collection("plugin")]
    public class SmartCardTests
    {
        /// <summary>
        /// The GUID makes the folder unique for each test instance, so the token store, inputs and
        /// signed outputs of one test never meet another's.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "misato-p11-" + System.Guid.NewGuid().ToString("N"));
        private readonly PKCS11Control control = new PKCS11Control();

        public SmartCardTests()
        {
            Directory.CreateDirectory(work);
            string conf = Path.Combine(work, "softhsm2.conf");
            // The variable is set before the script runs and before the module loads, so SoftHSM
            // finds its configuration inside this test's own folder.
            System.Environment.SetEnvironmentVariable("SOFTHSM2_CONF", conf);
            string output;
            // The script must exit with 0; on failure its captured output becomes the assertion
            // message.
            Assert.True(TestPki.Tool("bash", Path.Combine(ProgramRun.Root, "tests", "pki", "make-token.sh"), out output) == 0, output);
            control.LoadConfigModules(new List<string>() { "/usr/lib/softhsm/libsofthsm2.so" });
        }

        private SignConfig Config(string pin, SignatureType type)
        {
            // The token must hold exactly one certificate, which is then used as certs[0].
            List<PKCS11Control.TokenCertificate> certs = control.GetCertificates();
            Assert.Single(certs);
            // The callback returns true only when a PIN is given, so a null PIN behaves as a
            // cancelled prompt, while "0000" is answered but is not the token's PIN.
            control.askPin = (string token, out string given) => { given = pin; return pin != null; };
            SignConfig sc = new SignConfig(true);
            sc.genericConfig.PathCarpetaSalida = work;
            sc.certConfig.cancelIfCertRevoked = false;
            sc.certConfig.mgr = new ManageCert();
            sc.certConfig.mgr.SetCertificate(certs[0]);
            // The test CA is added beside the token certificate so the signer's chain can reach
            // ca.crt.
            sc.certConfig.mgr.ExtraStore.Add(new System.Security.Cryptography.X509Certificates.X509Certificate2(TestPki.File("ca.crt")));
            sc.signatureType = type;
            // The output mode follows the signature type: PDF for PDFSignature, and PKCS7 for
            // anything else, such as CmsDetached.
            sc.genericConfig.modoDeSalida.type = type == SignatureType.PDFSignature ? ModoDeSalida.SignType.PDF : ModoDeSalida.SignType.PKCS7;
            return sc;
        }

        [Fact]
        public void TokenKeySignsDetachedAndPdfSignatures()
        {
            string txt = Path.Combine(work, "doc.txt");
            File.WriteAllText(txt, "token");
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new CMSSignatureEngine().DoSignatureToFile(Config("1234", SignatureType.CmsDetached), new DataToSign(txt)));
            string output;
            // The detached signature is written as doc_signed.txt.p7b next to the input and is
            // checked against the original text and the test CA; "-purpose any" keeps key usage
            // from failing the check, and the recovered content is discarded.
            Assert.True(TestPki.Tool("openssl", "cms -verify -binary -inform DER -in \"" + Path.Combine(work, "doc_signed.txt.p7b") + "\" -content \"" + txt + "\" -CAfile ca.crt -purpose any -out /dev/null", out output) == 0, output);

            string pdf = SigningEngineTests.MakePdf(Path.Combine(work, "doc.pdf"));
            Assert.Equal(ResultDetailed.Result.OK, (ResultDetailed.Result)new PDFSignatureEngine().DoSignatureToFile(Config("1234", SignatureType.PDFSignature), new DataToSign(pdf)));
            // The exit code of pdfsig is ignored; only the text it prints is checked.
            TestPki.Tool("pdfsig", "\"" + Path.Combine(work, "doc_signed.pdf") + "\"", out output);
            Assert.Contains("Signature is Valid", output);
        }

        [Theory]
        [InlineData("0000")]
        [InlineData(null)]
        public void WrongOrCancelledPinEndsTheFileWithTheSmartCardMessage(string pin)
        {
            string pdf = SigningEngineTests.MakePdf(Path.Combine(work, "doc.pdf"));
            ResultDetailed r = new PDFSignatureEngine().DoSignatureToFile(Config(pin, SignatureType.PDFSignature), new DataToSign(pdf));
            Assert.Equal(ResultDetailed.Result.FAIL, (ResultDetailed.Result)r);
            Assert.Equal("Failure accessing to digital certificate. If you are using a SmartCard, ensure it's well connected.", r.info);
            // No doc_signed.pdf may exist, so a PIN failure leaves no partial output behind.
            Assert.False(File.Exists(Path.Combine(work, "doc_signed.pdf")));
        }
    }
}
