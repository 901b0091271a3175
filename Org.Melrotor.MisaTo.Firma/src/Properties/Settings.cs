using System.Configuration;

namespace Org.Melrotor.MisaTo.Firma.Properties
{
    /// <summary>
    /// The per-user settings of earlier versions, moved into SignConfig and FirmaConfiguration by
    /// MigrateConfig on the first run.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Online revocation checks when the certificate is chosen.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool activeChecks
        {
            get { return (bool)this["activeChecks"]; }
            set { this["activeChecks"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cancExpCert
        {
            get { return (bool)this["cancExpCert"]; }
            set { this["cancExpCert"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool cancNoRev
        {
            get { return (bool)this["cancNoRev"]; }
            set { this["cancNoRev"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool cancNoTime
        {
            get { return (bool)this["cancNoTime"]; }
            set { this["cancNoTime"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cancRevCert
        {
            get { return (bool)this["cancRevCert"]; }
            set { this["cancRevCert"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int certType
        {
            get { return (int)this["certType"]; }
            set { this["certType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool checkOnStart
        {
            get { return (bool)this["checkOnStart"]; }
            set { this["checkOnStart"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8192")]
        public int csizeConf
        {
            get { return (int)this["csizeConf"]; }
            set { this["csizeConf"] = value; }
        }

        /// <summary>CAdES-XL signatures.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool extendedSignature
        {
            get { return (bool)this["extendedSignature"]; }
            set { this["extendedSignature"] = value; }
        }

        /// <summary>CAdES-C signatures.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool onlyReferencesSignature
        {
            get { return (bool)this["onlyReferencesSignature"]; }
            set { this["onlyReferencesSignature"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string hashCert
        {
            get { return (string)this["hashCert"]; }
            set { this["hashCert"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string locatPDF
        {
            get { return (string)this["locatPDF"]; }
            set { this["locatPDF"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string logSignPath
        {
            get { return (string)this["logSignPath"]; }
            set { this["logSignPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool noSignLog
        {
            get { return (bool)this["noSignLog"]; }
            set { this["noSignLog"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int modeExpression
        {
            get { return (int)this["modeExpression"]; }
            set { this["modeExpression"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("%n_%f%x")]
        public string expression
        {
            get { return (string)this["expression"]; }
            set { this["expression"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string motivPDF
        {
            get { return (string)this["motivPDF"]; }
            set { this["motivPDF"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool nativPDF
        {
            get { return (bool)this["nativPDF"]; }
            set { this["nativPDF"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string nSerie
        {
            get { return (string)this["nSerie"]; }
            set { this["nSerie"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool onlyImage4PDF
        {
            get { return (bool)this["onlyImage4PDF"]; }
            set { this["onlyImage4PDF"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string outputFolder
        {
            get { return (string)this["outputFolder"]; }
            set { this["outputFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string passPDF
        {
            get { return (string)this["passPDF"]; }
            set { this["passPDF"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PDF_imagePath
        {
            get { return (string)this["PDF_imagePath"]; }
            set { this["PDF_imagePath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int PDF_pagePosition
        {
            get { return (int)this["PDF_pagePosition"]; }
            set { this["PDF_pagePosition"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int PDF_pageSpecific
        {
            get { return (int)this["PDF_pageSpecific"]; }
            set { this["PDF_pageSpecific"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public float PDF_relh
        {
            get { return (float)this["PDF_relh"]; }
            set { this["PDF_relh"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("40")]
        public float PDF_relw
        {
            get { return (float)this["PDF_relw"]; }
            set { this["PDF_relw"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public float PDF_relx
        {
            get { return (float)this["PDF_relx"]; }
            set { this["PDF_relx"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public float PDF_rely
        {
            get { return (float)this["PDF_rely"]; }
            set { this["PDF_rely"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("842")]
        public int PDF_sizeh
        {
            get { return (int)this["PDF_sizeh"]; }
            set { this["PDF_sizeh"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("595")]
        public int PDF_sizew
        {
            get { return (int)this["PDF_sizew"]; }
            set { this["PDF_sizew"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string pKId
        {
            get { return (string)this["pKId"]; }
            set { this["pKId"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int selPosition
        {
            get { return (int)this["selPosition"]; }
            set { this["selPosition"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool showSign
        {
            get { return (bool)this["showSign"]; }
            set { this["showSign"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string sName
        {
            get { return (string)this["sName"]; }
            set { this["sName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string startFolder
        {
            get { return (string)this["startFolder"]; }
            set { this["startFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public int timeCacheR
        {
            get { return (int)this["timeCacheR"]; }
            set { this["timeCacheR"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool useOnlyDSPurpose
        {
            get { return (bool)this["useOnlyDSPurpose"]; }
            set { this["useOnlyDSPurpose"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool useTimeStamp
        {
            get { return (bool)this["useTimeStamp"]; }
            set { this["useTimeStamp"] = value; }
        }

        /// <summary>The user's TSA servers of older versions (Migration.TSAServerData).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string tsaValues
        {
            get { return (string)this["tsaValues"]; }
            set { this["tsaValues"] = value; }
        }

        /// <summary>Set until the TSA list has been migrated.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool migrateTSA
        {
            get { return (bool)this["migrateTSA"]; }
            set { this["migrateTSA"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("auto")]
        public string selLanguage
        {
            get { return (string)this["selLanguage"]; }
            set { this["selLanguage"] = value; }
        }
    }
}
