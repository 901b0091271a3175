/*
 * Maps XML-DSig digest method URIs to algorithm OIDs. An instance holds an expected digest decoded
 * from base64 and can hash data and compare a result with it. The static createDigest builds a
 * Digest, either precalculated or empty. An unknown URI leaves the instance with no algorithm, so
 * doDigest returns null and compare returns false; createDigest returns null for it.
 */
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    class XMLDigest
    {
        public DerObjectIdentifier algorithm;
        private byte[] digest;

        public XMLDigest(String algMethod, String value)
        {
            if (SigAsoc.ContainsKey(algMethod))
            {
                algorithm = SigAsoc[algMethod];
                // Invalid base64 makes Convert.FromBase64String throw FormatException.
                digest = Convert.FromBase64String(value);
            }
        }

        /// <summary>
        /// Hashes the whole array in one step with a fresh IDigest for each call.
        /// </summary>
        public byte[] doDigest(byte[] data)
        {
            if (algorithm == null) return null;
            IDigest digest = DigestUtilities.GetDigest(algorithm);
            digest.BlockUpdate(data, 0, data.Length);
            byte[] result = new byte[digest.GetDigestSize()];
            digest.DoFinal(result, 0);
            return result;
        }

        public Boolean compare(byte[] data)
        {
            if (data == null) return false;
            if (digest == null) return false;

            return XMLUtilities.CompareArray(data, digest);
        }

        public static Digest createDigest(String algMethod, String value)
        {
            if (SigAsoc.ContainsKey(algMethod))
            {
                DerObjectIdentifier method = SigAsoc[algMethod];
                // With a value the digest is precalculated from it; without one, an empty Digest
                // for that algorithm is returned.
                if (value != null)
                    return Digest.FromPrecalculatedData(method, Convert.FromBase64String(value));
                else
                    return new Digest(method);
            }
            return null;
        }

        public static Digest createDigest(String algMethod)
        {
            return createDigest(algMethod, null);
        }

        /// <summary>
        /// URIs must match exactly, case included.
        /// </summary>
        private static Dictionary<String, DerObjectIdentifier> SigAsoc = new Dictionary<String, DerObjectIdentifier>{ 
            {"http://www.w3.org/2000/09/xmldsig#sha1",OiwObjectIdentifiers.IdSha1},
            {"http://www.w3.org/2001/04/xmlenc#sha256",NistObjectIdentifiers.IdSha256},
            {"http://www.w3.org/2001/04/xmlenc#sha512",NistObjectIdentifiers.IdSha512},
            {"http://www.w3.org/2001/04/xmlenc#ripemd160",TeleTrusTObjectIdentifiers.RipeMD160},
            {"http://www.w3.org/2001/04/xmldsig-more#md5",PkcsObjectIdentifiers.MD5},
            {"http://www.w3.org/2001/04/xmldsig-more#sha224",NistObjectIdentifiers.IdSha224},
            {"http://www.w3.org/2001/04/xmldsig-more#sha384",NistObjectIdentifiers.IdSha384}};

    }
}
