using System;
using System.IO;
using System.Net;
using System.Text;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo.API_Firma.Crypto
{
    /// <summary>
    /// RFC 3161 timestamps from the TSA of timeStampConfig, over HTTP.
    /// </summary>
    public class TimeStampEngine
    {
        public String lastHashCrypted;

        /// <summary>Seconds the TSA has to answer.</summary>
        public static int timeout = 30;

        /// <summary>
        /// The detached timestamp of a file: the TSA's response in a .tsr named by ModoDeSalida.
        /// </summary>
        public ResultDetailed DoSignatureToFile(SignConfig sign, DataToSign data)
        {
            // No check runs before a timestamp.
            return SignatureEngine.DoDetachedToFile(sign, data, null,
                delegate(DataToSign input, out ResultDetailed result)
                {
                    TimeStampResponse tsr = DoSignatureToTSR(sign, input, out result);
                    // A null token gives null, so DoDetachedToFile marks the file ERROR and writes
                    // nothing.
                    return tsr == null ? null : tsr.GetEncoded();
                });
        }

        /// <summary>
        /// Asks the TSA for a token over the data's digest (signAlgorithm), with the TSA's nonce,
        /// certReq and policy, and checks the response against the request. Null, with the
        /// reason in result, when no valid token comes back.
        /// </summary>
        public TimeStampResponse DoSignatureToTSR(SignConfig sign, DataToSign data, out ResultDetailed result)
        {
            TimeStampConfig tc = sign.timeStampConfig;
            try
            {
                if (Utils.isEmpty(tc.tsaURL))
                    throw new TspException(Lang.getString("Timestamp server must have a syntax valid URL."));
                // SHA256 is used when signAlgorithm is empty.
                DigestAlgorithm alg = DigestAlgorithm.FromName(Utils.isEmpty(sign.signAlgorithm) ? "SHA256" : sign.signAlgorithm);
                byte[] hash = data.IsStream() ? SignatureEngine.GetDigestFromData(sign, data.OpenStream(), null, alg).getHash() : data.Hash;
                // A precomputed hash ignores signAlgorithm, and its length picks the algorithm: 20
                // bytes is SHA1, 32 is SHA256, 48 is SHA384, and any other length is SHA512.
                if (!data.IsStream())
                    alg = DigestAlgorithm.FromName(hash.Length == 20 ? "SHA1" : hash.Length == 32 ? "SHA256" : hash.Length == 48 ? "SHA384" : "SHA512");
                // Set before the request, so it holds the hash even when the TSA call fails.
                lastHashCrypted = Utils.ToHex(hash);

                TimeStampRequestGenerator gen = new TimeStampRequestGenerator();
                gen.SetCertReq(tc.certReq);
                if (!Utils.isEmpty(tc.policy))
                    gen.SetReqPolicy(tc.policy);
                // A 64-bit random nonce is used; with nonce off the request carries none.
                BigInteger nonce = tc.nonce ? new BigInteger(64, new SecureRandom()) : null;
                TimeStampRequest req = nonce == null ? gen.Generate(alg.id, hash) : gen.Generate(alg.id, hash, nonce);

                TimeStampResponse resp = new TimeStampResponse(Post(tc, req.GetEncoded()));
                // Validate throws TspException when the response does not match the request; the
                // catch turns that into FAIL.
                resp.Validate(req);
                if (resp.TimeStampToken == null)
                    throw new TspException(resp.GetStatusString() != null ? resp.GetStatusString() : "TSA refused the request");
                result = ResultDetailed.Result.OK;
                return resp;
            }
            catch (Exception e)
            {
                sign.LogReg.Log(e);
                result = new ResultDetailed(ResultDetailed.Result.FAIL, e.Message);
                return null;
            }
        }

        private static byte[] Post(TimeStampConfig tc, byte[] request)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(tc.tsaURL);
            req.Method = "POST";
            req.ContentType = "application/timestamp-query";
            // The value is in milliseconds: 30 s gives 30000.
            req.Timeout = timeout * 1000;
            // Basic auth is sent only with a user; an empty password still yields "user:".
            if (!Utils.isEmpty(tc.tsaUser))
                req.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(tc.tsaUser + ":" + tc.tsaPassword));
            // ContentLength is set before the request stream is opened.
            req.ContentLength = request.Length;
            using (Stream s = req.GetRequestStream())
                s.Write(request, 0, request.Length);
            using (WebResponse resp = req.GetResponse())
            using (Stream s = resp.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
