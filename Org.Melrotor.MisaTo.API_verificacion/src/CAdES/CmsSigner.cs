/*
 * Wraps one signer of a CMS signature and works out its certificate chain, signing time,
 * revocation status and EPES policy data. SetupChain gathers certificates from several places: the
 * signer's own CMS, the caller's list, any enclosing CMS and a global store. It converts them to
 * .NET certificates, picks a signing time from up to four sources, builds the chain on a fresh
 * ManageCert and then calls update_revocation. update_revocation prefers revocation data attached
 * to the signer and falls back to fetching it for the whole chain, while the owning file
 * temporarily shows a checking status. The digest getters choose between the CMS-wide digest and
 * the per-signer digest kept in SignMatch, and getEpes stays null until fillEpes finds a
 * commitment or policy attribute.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Esf;
using Org.BouncyCastle.Asn1.Tsp;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using Org.Melrotor.MisaTo.API_verificacion.Common;
using Org.Melrotor.MisaTo.API_verificacion.Interfaces;

namespace Org.Melrotor.MisaTo.API_verificacion.CAdES
{
    public class CmsSigner : ICmsSigner
    {
        /// <summary>
        /// BouncyCastle signer entry whose signed and unsigned attributes drive the signing time,
        /// revocation lookup and EPES parsing.
        /// </summary>
        public SignerInformation sig;
        /// <summary>
        /// Set to true only through the three-argument constructor.
        /// </summary>
        public bool isCounterSigner = false;
        /// <summary>
        /// CMS container holding this signer; its backreference leads to an enclosing CMS, and its
        /// reference chain leads to the file and the global certificate stores.
        /// </summary>
        public Cms reference;
        private EpesData epesFirmante;

        public CmsSigner(SignerInformation si, Cms cms, bool isCounterSigner)
            : this(si, cms)
        {
            this.isCounterSigner = isCounterSigner;
        }

        /// <summary>
        /// Replaced by a new instance on every SetupChain call, so chain and revocation state from
        /// an earlier call never carries over.
        /// </summary>
        public ManageCert mgcert = new ManageCert();
        public SignMatch match = new SignMatch();
        /// <summary>
        /// Cleared and refilled on every SetupChain call, then handed to ManageCert as the extra
        /// store for chain building.
        /// </summary>
        public X509Certificate2Collection extracert = new X509Certificate2Collection();
        public List<Cms> cmsChilds = new List<Cms>();
        public List<CmsSigner> sinfoChilds = new List<CmsSigner>();
        /// <summary>
        /// True only when signer-attached revocation data was found and ManageCert then reports
        /// valid revocation info.
        /// </summary>
        public bool revocationFromCades = false;

        public CmsSigner(SignerInformation si, Cms cms)
        {
            sig = si;
            reference = cms;
            match = new SignMatch();
        }

        /// <summary>
        /// Crea la cadena de certificación en base al certificado del firmante
        /// </summary>
        public void SetupChain(Org.BouncyCastle.X509.X509Certificate signerCert, List<Org.BouncyCastle.X509.X509Certificate> certs)
        {
            // Stored on the match object so getSignerSubjectDN and the chain builder use the same
            // certificate.
            match.signerCert = signerCert;

            // Certificates embedded for this signer come first, then the caller's list, then the
            // enclosing CMS's certificates; duplicates are not removed.
            List<Org.BouncyCastle.X509.X509Certificate> extra = CryptoUtils.getAllInternalX509(reference.originalCMS, sig);
            if (certs != null && certs.Count > 0)
            {
                extra.AddRange(certs);
            }
            // When this CMS is nested in another, the outer CMS's certificates, gathered
            // recursively, are added too.
            if (reference.backreference != null)
            {
                List<Org.BouncyCastle.X509.X509Certificate> backcerts = reference.backreference.getAllInternalX509Recursive();
                extra.AddRange(backcerts);
            }
            extracert.Clear();
            foreach (Org.BouncyCastle.X509.X509Certificate c in extra)
            {
                extracert.Add(CryptoUtils.X509_BC2MS(c));
            }
            // The global store, reached four steps up the reference chain, contributes its extra
            // certificates last.
            if (reference.reference.reference.reference.globalCertStores != null)
            {
                foreach (Org.BouncyCastle.X509.X509Certificate extraCert in reference.reference.reference.reference.globalCertStores.extra)
                {
                    extracert.Add(CryptoUtils.X509_BC2MS(extraCert));
                }
            }
            mgcert = new ManageCert();
            mgcert.SetCertificate(match.signerCert);

            DateTime? signingTime = null;

            //Si el objeto posee timeStampToken
            //Buscamos un timestamp token
            List<CmsSignedData> counterSigns = CryptoUtils.getSignedData(sig.UnsignedAttributes, "timeStampToken");
            if (counterSigns != null && counterSigns.Count > 0)
            {
                try
                {
                    // Only the first token is read; its content is the DER-encoded TstInfo, and
                    // any parse failure leaves the time unset so the later sources are tried.
                    Byte[] signTime = ((CmsProcessableByteArray)counterSigns[0].SignedContent).GetByteArray();
                    TstInfo tstInfo = TstInfo.GetInstance(
                                     Asn1Object.FromByteArray(signTime));
                    signingTime = tstInfo.GenTime.ToDateTime().ToLocalTime();
                }
                catch (Exception e)
                {
                    signingTime = null;
                }
            }

            if (!signingTime.HasValue && reference.isTs)
            {
                signingTime = reference.tinfo.GenTime.ToDateTime().ToLocalTime();
            }

            if (!signingTime.HasValue)
            {
                signingTime = CryptoUtils.getSigningTime(sig.SignedAttributes);
            }

            if (!signingTime.HasValue && reference.isPDF)
            {
                signingTime = reference.pdfData.datePDF;
            }

            // The extra store must be set before BuildChain so that intermediates not in the
            // system stores can be found.
            mgcert.ExtraStore = extracert;
            mgcert.BuildChain();
            // If none of the four sources yields a time, no time reference is set on the chain.
            if (signingTime.HasValue)
            {
                mgcert.SetTimeReference(signingTime.Value);
            }

            // Runs after BuildChain because the revocation lookup works on the chain just built.
            update_revocation();
            
        }

        public void update_revocation()
        {
            // With a null signer or ManageCert nothing happens, and revocationFromCades keeps its
            // previous value.
            if (sig != null && mgcert != null)
            {
                bool ret = false;
                // Tries the revocation data carried inside the signature first.
                ret = mgcert.GetRevocation4Signer(sig);

                // Falls back to an online chain lookup when attached data is missing or not judged
                // valid.
                if (!ret || !mgcert.hasValidRevocationInfo())
                {
                    Cms parentCMS = reference;
                    // Climbs to the outermost CMS; if a backreference is not a Cms, parentCMS
                    // becomes null and no file status is touched.
                    while (parentCMS.backreference != null)
                    {
                        if (parentCMS.backreference is Cms)
                        {
                            parentCMS = (Cms)parentCMS.backreference;
                        }
                        else
                        {
                            parentCMS = null;
                            break;
                        }
                    }
                    FileData2 file = null;
                    FileData2.status oldStatus = FileData2.status.CHECKING_REVOCATION;
                    // The file object sits two references above the outermost CMS; its current
                    // status is remembered so it can be restored.
                    if (parentCMS != null && parentCMS.reference != null && parentCMS.reference.reference != null)
                    {
                        file = parentCMS.reference.reference;
                        oldStatus = file._status;
                    }
                    if (file != null)
                    {
                        // The file shows CHECKING_REVOCATION only for the duration of the chain
                        // lookup, then returns to its earlier status.
                        file.change_status(FileData2.status.CHECKING_REVOCATION);
                    }

                    
                    mgcert.GetRevocation4Chain();
                    if (file != null)
                    {
                        file.change_status(oldStatus);
                    }
                }
                // Example: attached data found and valid gives true; attached data missing but the
                // chain lookup succeeding gives false, because ret is false.
                this.revocationFromCades = mgcert.hasValidRevocationInfo() ? ret : false;
            }
        }

        /// <summary>
        /// Obtiene la huella del documento firmado
        /// </summary>
        public BaseDigest getDataDigest()
        {
            // Timestamp CMSs and SHA-1 top-level PDF signatures share one container-wide digest
            // instead of a per-signer one.
            if (digestFromGlobal())
            {
                return reference.GlobalCmsDigest;
            }
            else
            {
                return this.match.dataDigest;
            }
        }

        /// <summary>
        /// Obtiene la huella del documento firmado
        /// </summary>
        public BaseDigest getExternalDigest()
        {
            if (digestFromGlobal())
            {
                return reference.GlobalCmsDigestCMP;
            }
            else
            {
                return this.match.dataDigestCMP;
            }
        }

        /// <summary>
        /// True for a timestamp CMS, or for a top-level CMS of a PDF_SIGNED container whose PDF
        /// data is SHA-1; any exception reading those members yields false.
        /// </summary>
        private bool digestFromGlobal()
        {
            if (reference.isTs)
            {
                return true;
            }
            try
            {
                if (reference.reference.tipo.Equals(firmaContenedor.Tipo.PDF_SIGNED) && reference.backreference == null && reference.pdfData.isSHA1)
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// match.signerCert is null until SetupChain runs, so calling this earlier throws.
        /// </summary>
        public string getSignerSubjectDN()
        {
            return match.signerCert.SubjectDN.ToString();
        }

        public ICms getICms()
        {
            return this.reference;
        }

        public ManageCert getMGCert()
        {
            return mgcert;
        }



        /// <summary>
        /// Unlike SetupChain, this reads only the signingTime signed attribute and ignores
        /// timestamps and PDF dates.
        /// </summary>
        public DateTime? getSigningTime()
        {
            if (sig != null && sig.SignedAttributes != null)
            {
                return CryptoUtils.getSigningTime(sig.SignedAttributes);
            }
            return null;
        }

        public SignMatch getMatch()
        {
            return this.match;
        }

        public bool IsAttachedRevocation()
        {
            return this.revocationFromCades;
        }

        /// <summary>
        /// Returns leaving epesFirmante unchanged when there are no signed attributes or when
        /// neither the commitment nor the policy attribute is present.
        /// </summary>
        public void fillEpes()
        {
            if (this.sig.SignedAttributes == null)
            {
                return;
            }
            // The copy is keyed by attribute OID, so a lookup for an absent OID returns null
            // rather than throwing.
            System.Collections.Hashtable signedAttributes = new System.Collections.Hashtable((System.Collections.IDictionary)this.sig.SignedAttributes.ToDictionary());
            //comprobamos si el tipo de Firma es EPES (RFC 3126)
            if (signedAttributes != null &&
                signedAttributes.ContainsKey(CryptoUtils.OID.getDOI("commitmentType")) ||
                signedAttributes.ContainsKey(CryptoUtils.OID.getDOI("idSigningPolicy")))
            {
                epesFirmante = new EpesData();
            }
            else
            {
                return;
            }

            //firmante comprometido
            Org.BouncyCastle.Asn1.Cms.Attribute commitmentType = (Org.BouncyCastle.Asn1.Cms.Attribute)signedAttributes[CryptoUtils.OID.getDOI("commitmentType")];
            // Only the first attribute value is read; a commitment OID outside the six known ones
            // leaves hasCommitment false.
            if (commitmentType != null)
            {
                CommitmentTypeIndication commitmentTypeIndication = CommitmentTypeIndication.GetInstance(commitmentType.AttrValues[0].ToAsn1Object());
                epesFirmante.hasCommitment = true;
                if (commitmentTypeIndication.CommitmentTypeID.Id == CryptoUtils.OID.getDOI("proofOfOrigin").Id)
                {
                    epesFirmante.signerCommitment = SignerCommitments.PROOF_OF_ORIGIN;
                }
                else if (commitmentTypeIndication.CommitmentTypeID.Id == CryptoUtils.OID.getDOI("proofOfReceipt").Id)
                {
                    epesFirmante.signerCommitment = SignerCommitments.PROOF_OF_RECEIPT;
                }
                else if (commitmentTypeIndication.CommitmentTypeID.Id == CryptoUtils.OID.getDOI("proofOfDelivery").Id)
                {
                    epesFirmante.signerCommitment = SignerCommitments.PROOF_OF_DELIVERY;
                }
                else if (commitmentTypeIndication.CommitmentTypeID.Id == CryptoUtils.OID.getDOI("proofOfSender").Id)
                {
                    epesFirmante.signerCommitment = SignerCommitments.PROOF_OF_SENDER;
                }
                else if (commitmentTypeIndication.CommitmentTypeID.Id == CryptoUtils.OID.getDOI("proofOfApproval").Id)
                {
                    epesFirmante.signerCommitment = SignerCommitments.PROOF_OF_APPROVAL;
                }
                else if (commitmentTypeIndication.CommitmentTypeID.Id == CryptoUtils.OID.getDOI("proofOfCreation").Id)
                {
                    epesFirmante.signerCommitment = SignerCommitments.PROOF_OF_CREATION;
                }
                else
                {
                    epesFirmante.hasCommitment = false;
                }
            }
            //Política de firma

            Org.BouncyCastle.Asn1.Cms.Attribute signingPolicy = (Org.BouncyCastle.Asn1.Cms.Attribute)signedAttributes[CryptoUtils.OID.getDOI("idSigningPolicy")];
            if (signingPolicy != null)
            {
                try
                {
                    // Any parse error in this block stops filling silently; fields already set
                    // stay, so hasPolicy can be true while policyUri is still unset.
                    SignaturePolicyId sigPolicyId = SignaturePolicyId.GetInstance(signingPolicy.AttrValues[0]);

                    epesFirmante.policyId = sigPolicyId.SigPolicyIdentifier.Id;

                    // A hash algorithm other than SHA-1 or SHA-256 leaves policyHashAlg at its
                    // default.
                    if (sigPolicyId.SigPolicyHash.HashAlgorithm.Algorithm.Equals(DigestAlgorithm.FromName("SHA1").id))
                        epesFirmante.policyHashAlg = PolicyHashAlg.SHA1;
                    else if (sigPolicyId.SigPolicyHash.HashAlgorithm.Algorithm.Equals(DigestAlgorithm.FromName("SHA256").id))
                        epesFirmante.policyHashAlg = PolicyHashAlg.SHA256;

                    // The raw policy hash is stored Base64-encoded.
                    epesFirmante.policyHashValue = Convert.ToBase64String(sigPolicyId.SigPolicyHash.GetHashValue());
                    epesFirmante.hasPolicy = true;

                    SigPolicyQualifierInfo[] sigPolQualifiers = sigPolicyId.GetSigPolicyQualifiers();
                    // Only the first qualifier is examined, and only a URI qualifier fills
                    // policyUri.
                    if (sigPolQualifiers != null && sigPolQualifiers.Length > 0)
                    {
                        SigPolicyQualifierInfo sigPolInfo = sigPolQualifiers[0];
                        if (sigPolInfo.SigPolicyQualifierId.Id == CryptoUtils.OID.getDOI("sigPolicyQualifierURI").Id)
                        {
                            Org.BouncyCastle.Asn1.DerIA5String uri = Org.BouncyCastle.Asn1.DerIA5String.GetInstance(sigPolInfo.SigQualifier.ToAsn1Object());
                            epesFirmante.policyUri = uri.GetString();
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        public EpesData getEpes()
        {
            return this.epesFirmante;
        }
    }
}
