using System.IO;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;

namespace Org.Melrotor.MisaTo.API_Firma.Crypto
{
    public class SignatureEngine
    {
        /// <summary>
        /// The encoded output for the data, or null with a failed result.
        /// </summary>
        internal delegate byte[] DetachedOutput(DataToSign input, out ResultDetailed result);

        /// <summary>
        /// Writes the detached output of a file (a signature or a timestamp) to the path that
        /// ModoDeSalida gives, the file's status following; check runs first, when given.
        /// </summary>
        internal static ResultDetailed DoDetachedToFile(SignConfig sign, DataToSign data, System.Action check, DetachedOutput output)
        {
            try
            {
                if (check != null)
                    check();
                string outfile = sign.genericConfig.modoDeSalida.getPathFirma(data.FileName, sign);
                if (outfile == null)
                    throw new IOException(Lang.getString("Problem on file access"));
                sign.change_status(data.FileName, status.PROCESSING);
                ResultDetailed result;
                byte[] encoded;
                using (Stream input = data.OpenStream())
                    encoded = output(new DataToSign(input), out result);
                if (encoded == null)
                {
                    sign.change_status(data.FileName, status.ERROR, result.info);
                    return result;
                }
                data.outStreams.Add("outfile", outfile);
                Stream os = data.outStreams.Open("outfile", FileMode.Create);
                os.Write(encoded, 0, encoded.Length);
                data.outStreams.CloseAll();
                sign.change_status(data.FileName, status.FINISHED);
                return ResultDetailed.Result.OK;
            }
            catch (System.Exception e)
            {
                sign.LogReg.Log(e);
                data.outStreams.EraseAllOpen();
                string message = e is IOException ? Lang.getString("Problem on file access") : e.Message;
                sign.change_status(data.FileName, status.ERROR, message);
                return new ResultDetailed(ResultDetailed.Result.FAIL, message);
            }
        }

        public static void CheckChainFlags(SignConfig sign, bool online)
        {
            CheckChainFlags(sign, online, false);
        }

        /// <summary>
        /// Throws SignException when the certificate has a problem that certConfig says cancels
        /// the signature. Offline, the revocation problems are not looked at. revocationData
        /// fetches the chain's revocation data anew and requires it complete (for LTV).
        /// </summary>
        public static void CheckChainFlags(SignConfig sign, bool online, bool revocationData)
        {
            CertConfig cc = sign.certConfig;
            ManageCert._ChainFlagsEnum cancel = 0;
            if (cc.cancelIfCertExpired)
                cancel |= ManageCert._ChainFlagsEnum.CERT_TRUST_IS_NOT_TIME_NESTED | ManageCert._ChainFlagsEnum.CERT_TRUST_IS_NOT_TIME_VALID;
            if (cc.cancelIfCertRevoked)
                cancel |= ManageCert._ChainFlagsEnum.CERT_TRUST_IS_OFFLINE_REVOCATION | ManageCert._ChainFlagsEnum.CERT_TRUST_REVOCATION_STATUS_UNKNOWN | ManageCert._ChainFlagsEnum.CERT_TRUST_IS_REVOKED;
            if (cc.cancelIfBadPurpose)
                cancel |= ManageCert._ChainFlagsEnum.CERT_TRUST_IS_NOT_VALID_FOR_USAGE;
            if (cc.cancelIfNoRevocation)
                cancel |= ManageCert._ChainFlagsEnum.CERT_TRUST_NO_OCSP_RESPONSE | ManageCert._ChainFlagsEnum.CERT_TRUST_NO_ISSUANCE_CHAIN_POLICY;
            if (!online)
                cancel &= ManageCert._ChainFlagsEnum.ALL_ERRORS_OFFLINE;
            if (revocationData)
                cc.mgr.GetRevocation4Chain();
            ManageCert._ChainFlagsEnum found = cc.mgr.GetChainFlags(cancel);
            if (found != 0)
            {
                sign.LogReg.Log(ManageCert.GetChainMessage(found));
                throw new SignException(ManageCert.GetChainMessage(found));
            }
            if (revocationData && !cc.mgr.hasValidRevocationInfo())
                throw new SignException(Lang.getString("There is no complete revocation info needed for LTV"));
        }

        /// <summary>
        /// The digest of the stream's data from where it stands to its end. path, when given,
        /// is the file the stream reads, whose status shows the work.
        /// </summary>
        public static Digest GetDigestFromData(SignConfig sign, Stream s, string path, DigestAlgorithm alg)
        {
            if (path != null)
                sign.change_status(path, status.PROCESSING);
            Digest d = new Digest(alg);
            byte[] buffer = new byte[0x10000];
            int read;
            while ((read = s.Read(buffer, 0, buffer.Length)) > 0)
                d.updateBlock(buffer, 0, read);
            return d;
        }
    }
}
