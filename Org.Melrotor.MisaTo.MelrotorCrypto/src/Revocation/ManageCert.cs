/*
 * Builds a certificate's issuer chain from ExtraStore and the current user's and local machine's
 * certificate stores, checks the chain for time, usage and trust problems, and gathers revocation
 * status for each certificate that is not self-signed. A certificate is set through one of the
 * SetCertificate overloads, which clear all earlier state, and the chain is then built lazily on
 * first use. Revocation data comes either online, through OCSP and then CRL lookups over HTTP with
 * results kept in a static cache shared by every instance, or from the revocation values embedded
 * in a CMS signature. GetChainFlags combines the offline checks with the stored revocation flags
 * and returns only the bits the caller asked for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Org.Melrotor.MisaTo.MelrotorCrypto.Revocation
{
    /// <summary>
    /// A certificate, its chain (built from the user's stores and ExtraStore), the revocation
    /// data of the chain and the checks on it, as CERT_TRUST_* style flags.
    /// </summary>
    public class ManageCert
    {
        /// <summary>
        /// Bit flags combined with |; GetChainFlags sets them per chain and masks the result with
        /// the caller's request, so callers test bits rather than compare whole values.
        /// </summary>
        [Flags]
        public enum _ChainFlagsEnum : uint
        {
            CERT_TRUST_NO_ERROR = 0,
            CERT_TRUST_IS_NOT_TIME_VALID = 0x1,
            CERT_TRUST_IS_NOT_TIME_NESTED = 0x2,
            CERT_TRUST_IS_REVOKED = 0x4,
            CERT_TRUST_IS_NOT_SIGNATURE_VALID = 0x8,
            CERT_TRUST_IS_NOT_VALID_FOR_USAGE = 0x10,
            CERT_TRUST_IS_UNTRUSTED_ROOT = 0x20,
            CERT_TRUST_REVOCATION_STATUS_UNKNOWN = 0x40,
            CERT_TRUST_IS_CYCLIC = 0x80,
            CERT_TRUST_IS_PARTIAL_CHAIN = 0x10000,
            CERT_TRUST_IS_OFFLINE_REVOCATION = 0x1000000,
            CERT_TRUST_NO_ISSUANCE_CHAIN_POLICY = 0x2000000,
            /// <summary>No revocation data could be had for a certificate of the chain.</summary>
            CERT_TRUST_NO_OCSP_RESPONSE = 0x4000000,
            /// <summary>The checks that need no network.</summary>
            ALL_ERRORS_OFFLINE = CERT_TRUST_IS_NOT_TIME_VALID | CERT_TRUST_IS_NOT_TIME_NESTED | CERT_TRUST_IS_NOT_SIGNATURE_VALID
                | CERT_TRUST_IS_NOT_VALID_FOR_USAGE | CERT_TRUST_IS_UNTRUSTED_ROOT | CERT_TRUST_IS_CYCLIC | CERT_TRUST_IS_PARTIAL_CHAIN,
            /// <summary>The checks above and the revocation of the chain.</summary>
            ALL_ERRORS = ALL_ERRORS_OFFLINE | CERT_TRUST_IS_REVOKED | CERT_TRUST_REVOCATION_STATUS_UNKNOWN
                | CERT_TRUST_IS_OFFLINE_REVOCATION | CERT_TRUST_NO_ISSUANCE_CHAIN_POLICY | CERT_TRUST_NO_OCSP_RESPONSE
        }

        /// <summary>
        /// The bits of ALL_ERRORS that ALL_ERRORS_OFFLINE lacks: REVOKED,
        /// REVOCATION_STATUS_UNKNOWN, OFFLINE_REVOCATION, NO_ISSUANCE_CHAIN_POLICY and
        /// NO_OCSP_RESPONSE. Asking for any of them is what makes GetChainFlags look up revocation.
        /// </summary>
        private const _ChainFlagsEnum RevocationFlags = _ChainFlagsEnum.ALL_ERRORS & ~_ChainFlagsEnum.ALL_ERRORS_OFFLINE;

        /// <summary>Seconds an OCSP or CRL server has to answer.</summary>
        public static int revocationTimeout = 15;

        /// <summary>Minutes a certificate's revocation status fetched online is remembered (0: not remembered).</summary>
        public static int cacheMinutes;

        /// <summary>
        /// Static, so it is shared by every instance and thread, and every access takes a lock on
        /// it. The key is the certificate and the value pairs the local time of the fetch with its
        /// result.
        /// </summary>
        private static readonly Dictionary<X509Certificate, KeyValuePair<DateTime, RevocationInfo>> cache = new Dictionary<X509Certificate, KeyValuePair<DateTime, RevocationInfo>>();

        /// <summary>
        /// Null until a SetCertificate overload runs; BuildChain and the revocation methods need it
        /// set.
        /// </summary>
        private CertificateInfo certificate;
        /// <summary>Set when the key is on a smart card.</summary>
        public Org.Melrotor.MisaTo.PKCS11_proxy.PKCS11Control.TokenCertificate token;
        /// <summary>
        /// Kept only for the store overload, so GetPrivateKey can pull the key out later.
        /// </summary>
        private X509Certificate2 certificateMS;
        private AsymmetricKeyParameter privateKey;
        private List<CertificateInfo> chain;
        private bool rootTrusted;
        /// <summary>
        /// When null, the checks use the current local time.
        /// </summary>
        private DateTime? timeReference;
        /// <summary>
        /// Revocation bits from the last GetRevocation4Chain or GetRevocation4Signer, merged into
        /// the result by GetChainFlags.
        /// </summary>
        private _ChainFlagsEnum revocationFlags;
        /// <summary>
        /// Cleared by SetCertificate and BuildChain, so a new chain never reuses the revocation
        /// result of an old one.
        /// </summary>
        private bool revocationDone;
        /// <summary>The revocation data was fetched online, not read from a signature.</summary>
        private bool revocationOnline;

        /// <summary>
        /// Searched before the system stores, so a matching issuer here wins; certificates added
        /// after the chain is built are ignored until BuildChain runs again.
        /// </summary>
        public X509Certificate2Collection ExtraStore = new X509Certificate2Collection();

        /// <summary>
        /// Resets everything derived from an earlier certificate, including the key, token and
        /// chain, so the next use rebuilds the chain.
        /// </summary>
        public void SetCertificate(X509Certificate cert)
        {
            // Wraps the certificate with an empty revocation list, to be filled by the revocation
            // methods.
            certificate = new CertificateInfo(cert);
            certificateMS = null;
            privateKey = null;
            token = null;
            chain = null;
            revocationDone = false;
        }

        /// <summary>
        /// A certificate of the user's stores, with its private key when it has one.
        /// </summary>
        public void SetCertificate(X509Certificate2 cert)
        {
            // The reset overload runs first, because setting certificateMS before it would see it
            // cleared again.
            SetCertificate(CryptoUtils.X509_MS2BC(cert));
            certificateMS = cert;
        }

        /// <summary>
        /// A certificate whose key is held elsewhere (a PKCS#12 file, a token).
        /// </summary>
        public void SetCertificate(X509Certificate cert, AsymmetricKeyParameter key)
        {
            // Called before the key is stored, since it nulls privateKey.
            SetCertificate(cert);
            privateKey = key;
        }

        /// <summary>
        /// A certificate of a token, whose key signs through the token.
        /// </summary>
        public void SetCertificate(Org.Melrotor.MisaTo.PKCS11_proxy.PKCS11Control.TokenCertificate tokenCertificate)
        {
            // As above, the token is set only after the reset has run.
            SetCertificate(tokenCertificate.certificate);
            token = tokenCertificate;
        }

        public CertificateInfo GetCertificate()
        {
            return certificate;
        }

        public X509Certificate GetCertificateBC()
        {
            return certificate == null ? null : certificate.certificate;
        }

        /// <summary>
        /// The signing key, or null when the certificate has none here.
        /// </summary>
        public AsymmetricKeyParameter GetPrivateKey()
        {
            // Loads the key lazily and only once; a key passed in directly is returned as it is.
            if (privateKey == null && certificateMS != null && certificateMS.HasPrivateKey)
            {
                // Only RSA keys are handled: for other key types this gives null and the method
                // returns null.
                RSA rsa = certificateMS.GetRSAPrivateKey();
                // ExportParameters(true) exports the private parameters, so the key must allow
                // export or the call throws.
                if (rsa != null)
                    privateKey = DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private;
            }
            return privateKey;
        }

        public void SetTimeReference(DateTime time)
        {
            timeReference = time;
        }

        /// <summary>
        /// Adds every certificate of one store to pool, and to roots as well when roots is given.
        /// BuildChain passes roots only for the Root stores.
        /// </summary>
        private static void AddStore(List<X509Certificate> pool, StoreName name, StoreLocation location, List<X509Certificate> roots)
        {
            try
            {
                X509Store store = new X509Store(name, location);
                // OpenExistingOnly makes a missing store throw; the empty catch then leaves pool
                // unchanged, so an absent store simply adds nothing.
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 c in store.Certificates)
                {
                    X509Certificate bc = CryptoUtils.X509_MS2BC(c);
                    pool.Add(bc);
                    if (roots != null)
                        roots.Add(bc);
                }
                store.Close();
            }
            catch (Exception)
            {
            }
        }

        private static bool IsSelfSigned(X509Certificate c)
        {
            // Both tests are needed: a certificate whose issuer name equals its subject counts
            // only when its own public key also verifies its signature.
            return c.IssuerDN.Equivalent(c.SubjectDN) && Verifies(c, c);
        }

        /// <summary>
        /// True when issuer's public key verifies c's signature; any exception from Verify means
        /// false.
        /// </summary>
        private static bool Verifies(X509Certificate c, X509Certificate issuer)
        {
            try
            {
                c.Verify(issuer.GetPublicKey());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the chain up from the certificate: each issuer is one whose subject is the
        /// certificate's issuer and whose key verifies it, from ExtraStore or the user's and the
        /// machine's stores (My, CA, Root). The root is trusted when it is in a Root store.
        /// </summary>
        public void BuildChain()
        {
            // The order of the list decides precedence: ExtraStore, then for each location in turn
            // My, CA and Root.
            List<X509Certificate> pool = new List<X509Certificate>();
            List<X509Certificate> roots = new List<X509Certificate>();
            foreach (X509Certificate2 c in ExtraStore)
                pool.Add(CryptoUtils.X509_MS2BC(c));
            foreach (StoreLocation location in new StoreLocation[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                AddStore(pool, StoreName.My, location, null);
                AddStore(pool, StoreName.CertificateAuthority, location, null);
                AddStore(pool, StoreName.Root, location, roots);
            }
            chain = new List<CertificateInfo>();
            chain.Add(certificate);
            X509Certificate current = certificate.certificate;
            // Stops at a self-signed certificate or at 16 entries. A chain stopped early has a
            // non-self-signed top, which GetChainFlags reports as partial.
            while (!IsSelfSigned(current) && chain.Count < 16)
            {
                // The first certificate in pool order whose subject matches the issuer name and
                // whose key verifies the current certificate.
                X509Certificate issuer = pool.Find(delegate(X509Certificate c) { return c.SubjectDN.Equivalent(current.IssuerDN) && Verifies(current, c); });
                // The search also stops when an issuer is already in the chain, so a loop between
                // certificates cannot repeat.
                if (issuer == null || chain.Exists(delegate(CertificateInfo ci) { return ci.certificate.Equals(issuer); }))
                    break;
                chain.Add(new CertificateInfo(issuer));
                current = issuer;
            }
            // Checks whichever certificate the walk ended on, self-signed or not; GetChainFlags
            // reports untrusted root only when that top certificate is self-signed.
            rootTrusted = roots.Exists(delegate(X509Certificate r) { return r.Equals(current); });
            // Revocation data belonged to the previous chain, so it must be fetched again.
            revocationDone = false;
        }

        private void EnsureChain()
        {
            if (chain == null)
                BuildChain();
        }

        public List<CertificateInfo> GetChain()
        {
            EnsureChain();
            return chain;
        }

        public X509Certificate[] GetSimpleChain()
        {
            EnsureChain();
            // Index 0 is the certificate itself, followed by each issuer in turn.
            return chain.ConvertAll(delegate(CertificateInfo ci) { return ci.certificate; }).ToArray();
        }

        /// <summary>
        /// Bytes of the encoded certificates of the chain.
        /// </summary>
        public int GetChainLength()
        {
            // Sums the DER sizes; for example certificates of 1200, 1100 and 900 bytes give 3200.
            int length = 0;
            foreach (X509Certificate c in GetSimpleChain())
                length += c.GetEncoded().Length;
            return length;
        }

        /// <summary>
        /// The problems of the chain among those asked for: revocation is looked up (online) only
        /// when a revocation flag is asked for.
        /// </summary>
        public _ChainFlagsEnum GetChainFlags(_ChainFlagsEnum asked)
        {
            EnsureChain();
            // Every check runs; the asked mask is applied only at the end.
            _ChainFlagsEnum flags = 0;
            DateTime time = timeReference.HasValue ? timeReference.Value : DateTime.Now;
            for (int i = 0; i < chain.Count; i++)
            {
                X509Certificate c = chain[i].certificate;
                // The reference time is converted to UTC before the validity check.
                if (!c.IsValid(time.ToUniversalTime()))
                    flags |= _ChainFlagsEnum.CERT_TRUST_IS_NOT_TIME_VALID;
                if (i + 1 < chain.Count)
                {
                    X509Certificate issuer = chain[i + 1].certificate;
                    // Flags a certificate whose validity period starts before or ends after its
                    // issuer's.
                    if (c.NotBefore < issuer.NotBefore || c.NotAfter > issuer.NotAfter)
                        flags |= _ChainFlagsEnum.CERT_TRUST_IS_NOT_TIME_NESTED;
                }
            }
            // Key usage bits 0 and 1 are digitalSignature and nonRepudiation; a certificate with
            // neither is unfit for signing. A null array means no keyUsage extension, which
            // passes.
            bool[] usage = chain[0].certificate.GetKeyUsage();
            if (usage != null && !usage[0] && !usage[1])
                flags |= _ChainFlagsEnum.CERT_TRUST_IS_NOT_VALID_FOR_USAGE;
            X509Certificate last = chain[chain.Count - 1].certificate;
            if (!IsSelfSigned(last))
                flags |= _ChainFlagsEnum.CERT_TRUST_IS_PARTIAL_CHAIN;
            else if (!rootTrusted)
                flags |= _ChainFlagsEnum.CERT_TRUST_IS_UNTRUSTED_ROOT;
            // With asked = ALL_ERRORS_OFFLINE this test fails, so no network is used and the
            // stored revocation bits are left out.
            if ((asked & RevocationFlags) != 0)
            {
                // Online results are fetched again on every call, subject to the cache, while data
                // taken from a signature stays until the chain or certificate changes.
                if (!revocationDone || revocationOnline)
                    GetRevocation4Chain();
                flags |= revocationFlags;
            }
            // Drops any bit not asked for; for example asked = CERT_TRUST_IS_REVOKED returns 4 or
            // 0.
            return flags & asked;
        }

        /// <summary>
        /// The catalog's message for each problem in flags, one a line.
        /// </summary>
        public static string GetChainMessage(_ChainFlagsEnum flags)
        {
            StringBuilder sb = new StringBuilder();
            // Appends a translated message when any bit of f is set, so the two time flags
            // together produce one message.
            Action<_ChainFlagsEnum, string> add = delegate(_ChainFlagsEnum f, string text)
            {
                if ((flags & f) != 0)
                    sb.AppendLine(Lang.getString(text));
            };
            add(_ChainFlagsEnum.CERT_TRUST_IS_NOT_TIME_VALID | _ChainFlagsEnum.CERT_TRUST_IS_NOT_TIME_NESTED, "Selected cert is expired.");
            add(_ChainFlagsEnum.CERT_TRUST_IS_REVOKED, "Selected cert is revoked.");
            add(_ChainFlagsEnum.CERT_TRUST_REVOCATION_STATUS_UNKNOWN, "Selected cert has a revocation status unknown.");
            add(_ChainFlagsEnum.CERT_TRUST_IS_OFFLINE_REVOCATION, "Can't determine revocation status.");
            add(_ChainFlagsEnum.CERT_TRUST_NO_OCSP_RESPONSE, "Selected cert has not revocation source available. Revoked status can not be stablished.");
            add(_ChainFlagsEnum.CERT_TRUST_NO_ISSUANCE_CHAIN_POLICY, "Selected cert has an incomplete source data for obtaining revocation info. Revoked status can not be stablished.");
            add(_ChainFlagsEnum.CERT_TRUST_IS_NOT_VALID_FOR_USAGE, "Selected cert has not digital signature purpose.");
            add(_ChainFlagsEnum.CERT_TRUST_IS_PARTIAL_CHAIN, "Selected cert is part of a chain that can not be completed.");
            add(_ChainFlagsEnum.CERT_TRUST_IS_UNTRUSTED_ROOT, "Chain build but root certificate not corresponding with correct one.");
            // Trim drops the last line break; flags with no known bits give an empty string.
            return sb.ToString().Trim();
        }

        #region Revocation

        /// <summary>
        /// For each certificate of the chain but the root: OCSP at the URL of its AIA, else the
        /// CRL of its CDP, or the status remembered for cacheMinutes. What cannot be had is kept
        /// as flags for GetChainFlags.
        /// </summary>
        public void GetRevocation4Chain()
        {
            EnsureChain();
            // Cleared before the loop, so the result reflects only this pass.
            revocationFlags = 0;
            DateTime time = timeReference.HasValue ? timeReference.Value : DateTime.Now;
            for (int i = 0; i < chain.Count; i++)
            {
                CertificateInfo ci = chain[i];
                // A self-signed certificate cannot be checked against an issuer; its revocation
                // list is left as it is.
                if (IsSelfSigned(ci.certificate))
                    continue;
                ci.revocation.Clear();
                // The top of a partial chain has no known issuer to build a request with, so its
                // status is unknown.
                if (i + 1 >= chain.Count)
                {
                    revocationFlags |= _ChainFlagsEnum.CERT_TRUST_REVOCATION_STATUS_UNKNOWN;
                    continue;
                }
                X509Certificate issuer = chain[i + 1].certificate;
                List<string> ocspUrls = GetUrls(ci.certificate, true);
                List<string> crlUrls = GetUrls(ci.certificate, false);
                RevocationInfo info = null;
                KeyValuePair<DateTime, RevocationInfo> cached;
                // With cacheMinutes = 5 and a fetch at 10:00, the entry is used until 10:05. With
                // 0 the expiry equals the fetch time, so entries are still written but never read
                // back.
                lock (cache)
                    if (cache.TryGetValue(ci.certificate, out cached) && DateTime.Now < cached.Key.AddMinutes(cacheMinutes))
                        info = cached.Value;
                if (info == null)
                {
                    // Tries each OCSP URL in turn until one gives a usable answer; CRL URLs are
                    // tried only when every OCSP URL fails.
                    foreach (string url in ocspUrls)
                        if (info == null)
                            info = TryOcsp(ci.certificate, issuer, url);
                    foreach (string url in crlUrls)
                        if (info == null)
                            info = TryCrl(ci.certificate, issuer, url);
                    if (info != null)
                        lock (cache)
                            cache[ci.certificate] = new KeyValuePair<DateTime, RevocationInfo>(DateTime.Now, info);
                }
                if (info == null)
                {
                    // Missing data always sets NO_OCSP_RESPONSE; OFFLINE_REVOCATION is added only
                    // when the certificate named a source that did not answer, which separates it
                    // from a certificate with no sources at all.
                    revocationFlags |= _ChainFlagsEnum.CERT_TRUST_NO_OCSP_RESPONSE;
                    if (ocspUrls.Count + crlUrls.Count > 0)
                        revocationFlags |= _ChainFlagsEnum.CERT_TRUST_IS_OFFLINE_REVOCATION;
                    continue;
                }
                ci.revocation.Add(info);
                // Adds the bits for this certificate's status at the reference time, not at the
                // time of the fetch.
                revocationFlags |= StateFlags(info, time);
            }
            revocationDone = true;
            // Marks the result as online, so the next GetChainFlags fetches again.
            revocationOnline = true;
        }

        private static _ChainFlagsEnum StateFlags(RevocationInfo info, DateTime time)
        {
            // An OCSP answer that is neither good nor revoked keeps its default state, UNKNOWN,
            // and lands here.
            if (info.state == RevocationInfo._status.UNKNOWN)
                return _ChainFlagsEnum.CERT_TRUST_REVOCATION_STATUS_UNKNOWN;
            // A revocation dated after the reference time does not count: when checking at a
            // moment before the revocation date, the result is 0.
            if (info.state == RevocationInfo._status.REVOKED && (!info.revocationDate.HasValue || info.revocationDate.Value <= time))
                return _ChainFlagsEnum.CERT_TRUST_IS_REVOKED;
            return 0;
        }

        /// <summary>
        /// Takes the revocation values a signature carries (CAdES-XL) for the certificates of the
        /// chain. True when it carries any; hasValidRevocationInfo tells whether they cover the
        /// chain.
        /// </summary>
        public bool GetRevocation4Signer(SignerInformation signer)
        {
            EnsureChain();
            // Looks for the ETSI revocation-values attribute among the unsigned attributes;
            // without it, nothing is read and the earlier flags stay as they were.
            Org.BouncyCastle.Asn1.Cms.Attribute attr = signer.UnsignedAttributes == null ? null
                : signer.UnsignedAttributes[Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.IdAAEtsRevocationValues];
            if (attr == null)
                return false;
            RevocationValues values = RevocationValues.GetInstance(attr.AttrValues[0]);
            DateTime time = timeReference.HasValue ? timeReference.Value : DateTime.Now;
            revocationFlags = 0;
            // The last certificate of the chain is skipped, since it has no issuer in the chain to
            // match against.
            for (int i = 0; i + 1 < chain.Count; i++)
            {
                CertificateInfo ci = chain[i];
                X509Certificate issuer = chain[i + 1].certificate;
                ci.revocation.Clear();
                foreach (BasicOcspResponse b in values.GetOcspVals())
                {
                    BasicOcspResp basic = new BasicOcspResp(b);
                    // The ID uses a SHA-1 hash of the issuer's name and key plus the serial
                    // number, so it matches only answers made about this certificate by this
                    // issuer.
                    CertificateID id = new CertificateID(CertificateID.HashSha1, issuer, ci.certificate.SerialNumber);
                    foreach (SingleResp single in basic.Responses)
                    {
                        // A response counts only when its signature checks out through VerifyOcsp.
                        if (!single.GetCertID().Equals(id) || !VerifyOcsp(basic, issuer))
                            continue;
                        OCSPRevocationInfo info = new OCSPRevocationInfo();
                        // Wraps the basic response in a full successful OcspResp, so it has the
                        // same shape as data fetched online and GetEncoded gives a complete
                        // response.
                        info.data = new OcspResp(new OcspResponse(new OcspResponseStatus(OcspResponseStatus.Successful),
                            new ResponseBytes(Org.BouncyCastle.Asn1.Ocsp.OcspObjectIdentifiers.PkixOcspBasic, new DerOctetString(b.GetEncoded()))));
                        object status = single.GetCertStatus();
                        // A null status is how the OCSP classes report good; any non-revoked
                        // status that is not null becomes UNKNOWN.
                        info.state = status == null ? RevocationInfo._status.GOOD : status is RevokedStatus ? RevocationInfo._status.REVOKED : RevocationInfo._status.UNKNOWN;
                        if (status is RevokedStatus)
                            info.revocationDate = ((RevokedStatus)status).RevocationTime.ToLocalTime();
                        ci.revocation.Add(info);
                    }
                }
                foreach (CertificateList cl in values.GetCrlVals())
                {
                    X509Crl crl = new X509Crl(cl);
                    // CRLs are matched to the issuer by name alone.
                    if (!crl.IssuerDN.Equivalent(issuer.SubjectDN))
                        continue;
                    CRLRevocationInfo info = new CRLRevocationInfo();
                    info.data = crl;
                    X509CrlEntry entry = crl.GetRevokedCertificate(ci.certificate.SerialNumber);
                    info.state = entry == null ? RevocationInfo._status.GOOD : RevocationInfo._status.REVOKED;
                    if (entry != null)
                        info.revocationDate = entry.RevocationDate.ToLocalTime();
                    ci.revocation.Add(info);
                }
                // Each certificate with no matching value sets NO_OCSP_RESPONSE, yet the method
                // still returns true.
                if (ci.revocation.Count == 0)
                    revocationFlags |= _ChainFlagsEnum.CERT_TRUST_NO_OCSP_RESPONSE;
                foreach (RevocationInfo info in ci.revocation)
                    revocationFlags |= StateFlags(info, time);
            }
            revocationDone = true;
            // Marks the data as coming from the signature, so GetChainFlags keeps it instead of
            // going online.
            revocationOnline = false;
            return true;
        }

        /// <summary>
        /// True when every certificate of the chain but the root has revocation data.
        /// </summary>
        public bool hasValidRevocationInfo()
        {
            EnsureChain();
            // Self-signed certificates are skipped, but the top of a partial chain must have data
            // too.
            foreach (CertificateInfo ci in chain)
                if (!IsSelfSigned(ci.certificate) && ci.revocation.Count == 0)
                    return false;
            return true;
        }

        /// <summary>
        /// Bytes of all the revocation data of the chain.
        /// </summary>
        public int GetTotalRevocationSize()
        {
            int size = 0;
            foreach (CertificateInfo ci in GetChain())
                foreach (RevocationInfo ri in ci.revocation)
                    size += ri.GetEncoded().Length;
            return size;
        }

        private static List<string> GetUrls(X509Certificate cert, bool ocsp)
        {
            List<string> urls = new List<string>();
            // A parse error ends the search and returns whatever URLs were found before it; an
            // empty list means no source.
            try
            {
                if (ocsp)
                {
                    Asn1OctetString ext = cert.GetExtensionValue(X509Extensions.AuthorityInfoAccess);
                    if (ext == null)
                        return urls;
                    AuthorityInformationAccess aia = AuthorityInformationAccess.GetInstance(Asn1Object.FromByteArray(ext.GetOctets()));
                    foreach (AccessDescription ad in aia.GetAccessDescriptions())
                        if (ad.AccessMethod.Equals(AccessDescription.IdADOcsp) && ad.AccessLocation.TagNo == GeneralName.UniformResourceIdentifier)
                            urls.Add(DerIA5String.GetInstance(ad.AccessLocation.Name).GetString());
                }
                else
                {
                    Asn1OctetString ext = cert.GetExtensionValue(X509Extensions.CrlDistributionPoints);
                    if (ext == null)
                        return urls;
                    CrlDistPoint cdp = CrlDistPoint.GetInstance(Asn1Object.FromByteArray(ext.GetOctets()));
                    foreach (DistributionPoint dp in cdp.GetDistributionPoints())
                        if (dp.DistributionPointName != null && dp.DistributionPointName.Type == DistributionPointName.FullName)
                            foreach (GeneralName gn in GeneralNames.GetInstance(dp.DistributionPointName.Name).GetNames())
                                if (gn.TagNo == GeneralName.UniformResourceIdentifier)
                                    urls.Add(DerIA5String.GetInstance(gn.Name).GetString());
                }
            }
            catch (Exception)
            {
            }
            return urls;
        }

        /// <summary>
        /// POSTs the body with contentType when post is given, and otherwise sends a GET. Any
        /// failure throws to the caller.
        /// </summary>
        private static byte[] Http(string url, byte[] post, string contentType)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            // revocationTimeout is in seconds, so 15 becomes 15000 milliseconds.
            req.Timeout = revocationTimeout * 1000;
            // openssl's responder serves one connection at a time: none is kept open.
            req.KeepAlive = false;
            if (post != null)
            {
                req.Method = "POST";
                req.ContentType = contentType;
                req.ContentLength = post.Length;
                using (Stream s = req.GetRequestStream())
                    s.Write(post, 0, post.Length);
            }
            using (WebResponse resp = req.GetResponse())
            using (Stream s = resp.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                // The whole response body is buffered in memory before it is returned.
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static OCSPRevocationInfo TryOcsp(X509Certificate cert, X509Certificate issuer, string url)
        {
            try
            {
                CertificateID id = new CertificateID(CertificateID.HashSha1, issuer, cert.SerialNumber);
                OcspReqGenerator gen = new OcspReqGenerator();
                gen.AddRequest(id);
                // One request for one certificate, sent as a POST of the DER-encoded request.
                OcspResp resp = new OcspResp(Http(url, gen.Generate().GetEncoded(), "application/ocsp-request"));
                if (resp.Status != OcspRespStatus.Successful)
                    return null;
                // With a successful status the response body is a basic OCSP response, the only
                // kind handled here.
                BasicOcspResp basic = (BasicOcspResp)resp.GetResponseObject();
                if (!VerifyOcsp(basic, issuer))
                    return null;
                foreach (SingleResp single in basic.Responses)
                {
                    // The responder may answer about other IDs; only the one asked for is used.
                    if (!single.GetCertID().Equals(id))
                        continue;
                    OCSPRevocationInfo info = new OCSPRevocationInfo();
                    info.data = resp;
                    object status = single.GetCertStatus();
                    if (status == null)
                        info.state = RevocationInfo._status.GOOD;
                    else if (status is RevokedStatus)
                    {
                        info.state = RevocationInfo._status.REVOKED;
                        info.revocationDate = ((RevokedStatus)status).RevocationTime.ToLocalTime();
                    }
                    // The first matching answer is returned; if none matches, null is returned and
                    // the next URL is tried.
                    return info;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The response is signed by the issuer, or by a responder certificate it carries that
        /// the issuer signed.
        /// </summary>
        private static bool VerifyOcsp(BasicOcspResp basic, X509Certificate issuer)
        {
            // Tries the issuer's key first, then each certificate carried in the response.
            if (basic.Verify(issuer.GetPublicKey()))
                return true;
            foreach (X509Certificate responder in basic.GetCerts())
                if (Verifies(responder, issuer) && basic.Verify(responder.GetPublicKey()))
                    return true;
            return false;
        }

        private static CRLRevocationInfo TryCrl(X509Certificate cert, X509Certificate issuer, string url)
        {
            try
            {
                // Fetched with a GET and parsed as a CRL.
                X509Crl crl = new X509CrlParser().ReadCrl(Http(url, null, null));
                // Throws when the issuer's key does not verify the CRL, and the catch then returns
                // null.
                crl.Verify(issuer.GetPublicKey());
                CRLRevocationInfo info = new CRLRevocationInfo();
                info.data = crl;
                // A serial number absent from the list means good.
                X509CrlEntry entry = crl.GetRevokedCertificate(cert.SerialNumber);
                if (entry == null)
                    info.state = RevocationInfo._status.GOOD;
                else
                {
                    info.state = RevocationInfo._status.REVOKED;
                    info.revocationDate = entry.RevocationDate.ToLocalTime();
                }
                return info;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
