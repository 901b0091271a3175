using System;
using Org.Melrotor.MisaTo.API_Firma.Crypto;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;

namespace Org.Melrotor.MisaTo.API_Firma
{
    /// <summary>
    /// Which problems of the signing certificate cancel the signature, and the certificate.
    /// </summary>
    [CustomSerializable]
    public class CertConfig
    {
        /// <summary>
        /// This has no CustomSerializable mark, and MemberwiseClone shares the same ManageCert with
        /// every clone.
        /// </summary>
        public ManageCert mgr;
        [CustomSerializable]
        public bool cancelIfCertExpired;
        [CustomSerializable]
        public bool cancelIfCertRevoked;
        [CustomSerializable]
        public bool cancelIfNoRevocation;
        [CustomSerializable]
        public bool cancelIfBadPurpose;

        public CertConfig Clone()
        {
            return (CertConfig)MemberwiseClone();
        }
    }

    /// <summary>
    /// Timestamps: inside signatures (useTS) and the TSA that gives them, which is set at run
    /// time from the chosen server.
    /// </summary>
    [CustomSerializable]
    public class TimeStampConfig
    {
        [CustomSerializable]
        public bool useTS;
        [CustomSerializable]
        public bool cancelIfBadTimeStamp;
        /// <summary>
        /// The TSA fields are not marked CustomSerializable and are filled at run time. nonce and
        /// certReq start true on every new instance.
        /// </summary>
        public string tsaURL;
        public string tsaUser;
        public string tsaPassword;
        public bool nonce = true;
        public bool certReq = true;
        public string policy;

        public TimeStampConfig Clone()
        {
            return (TimeStampConfig)MemberwiseClone();
        }
    }

    /// <summary>
    /// Everything a signature or timestamp of a file needs.
    /// </summary>
    [CustomSerializable]
    public class SignConfig : ICloneable
    {
        [CustomSerializable]
        public GenericConfig genericConfig;
        [CustomSerializable]
        public CertConfig certConfig;
        [CustomSerializable]
        public TimeStampConfig timeStampConfig;
        [CustomSerializable]
        public PdfConfig pdfConfig;
        [CustomSerializable]
        public SignatureType signatureType;
        [CustomSerializable]
        public CMSType cmstype;
        /// <summary>Digest of the signatures, such as "SHA256".</summary>
        [CustomSerializable]
        public string signAlgorithm;

        /// <summary>
        /// SignConfig.Clone copies this reference, so clones share one LogReg and one notifyStatus.
        /// </summary>
        public LogReg LogReg = new LogReg(null);
        /// <summary>Told of each file's progress.</summary>
        public DelegateNotifyStatus notifyStatus;

        public SignConfig()
        {
            genericConfig = new GenericConfig();
            certConfig = new CertConfig();
            timeStampConfig = new TimeStampConfig();
            // The plain PdfConfig() leaves showStampSign false. Fix and the defaulting constructor
            // use PdfConfig(true) instead.
            pdfConfig = new PdfConfig();
        }

        public SignConfig(bool doDefaultInitialization) : this()
        {
            if (doDefaultInitialization)
            {
                genericConfig.SetDefaultValues();
                // This replaces the PdfConfig made by this() so that the stamp defaults apply.
                pdfConfig = new PdfConfig(true);
                certConfig.cancelIfCertExpired = true;
                certConfig.cancelIfCertRevoked = true;
                // Without the flag, signatureType and cmstype stay at enum value 0 and
                // signAlgorithm stays null, until Fix sets the algorithm.
                signatureType = SignatureType.CmsDetached;
                cmstype = CMSType.CAdES_BES;
                signAlgorithm = "SHA256";
            }
        }

        public void change_status(string path, status st)
        {
            change_status(path, st, null);
        }

        public void change_status(string path, status st, string errorDetail)
        {
            // With no subscriber, status changes are dropped without error.
            if (notifyStatus != null)
                notifyStatus(path, st, errorDetail);
        }

        /// <summary>
        /// Fills what an older or partial file left out.
        /// </summary>
        public void Fix()
        {
            // A missing genericConfig is created before genericConfig.Fix() runs, so that call
            // never sees null.
            if (genericConfig == null)
            {
                genericConfig = new GenericConfig();
                genericConfig.SetDefaultValues();
            }
            genericConfig.Fix();
            // Sections that are present are kept as loaded, even if their fields are at type
            // defaults.
            if (certConfig == null)
                certConfig = new CertConfig();
            if (timeStampConfig == null)
                timeStampConfig = new TimeStampConfig();
            if (pdfConfig == null)
                pdfConfig = new PdfConfig(true);
            if (Utils.isEmpty(signAlgorithm))
                signAlgorithm = "SHA256";
        }

        public SignConfig Clone()
        {
            // Clone calls Clone on each section, so any null section throws here. Run Fix first on
            // a loaded config.
            SignConfig c = (SignConfig)MemberwiseClone();
            c.genericConfig = genericConfig.Clone();
            c.certConfig = certConfig.Clone();
            c.timeStampConfig = timeStampConfig.Clone();
            c.pdfConfig = pdfConfig.Clone();
            return c;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
