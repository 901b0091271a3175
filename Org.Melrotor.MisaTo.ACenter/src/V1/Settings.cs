/*
 * Reads the user.config values written by version 1. The settings file stores values in a section
 * named after the class's full name, here MisaTo.Properties.Settings. For that reason the
 * namespace and the class name must stay exactly as written, or nothing is read. Every property is
 * user-scoped and has a DefaultSettingValue. A value absent from user.config therefore reads as
 * that default and cannot be told apart from a stored default. Default shares one synchronized
 * instance.
 */
using System.Configuration;

namespace MisaTo.Properties
{
    /// <summary>
    /// The settings type of version 1, whose user.config Program.tryMigrateV1 reads. Only the
    /// names and the types of its values matter: the program's and the sign plugin's that are
    /// carried over.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Defaults to empty, so an empty string also means the value was never stored.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string uniqueID
        {
            get { return (string)this["uniqueID"]; }
            set { this["uniqueID"] = value; }
        }

        /// <summary>
        /// Defaults to "auto", as in Properties.Settings.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("auto")]
        public string selLanguage
        {
            get { return (string)this["selLanguage"]; }
            set { this["selLanguage"] = value; }
        }
        /// <summary>
        /// These four string settings default to empty.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string motivPDF
        {
            get { return (string)this["motivPDF"]; }
            set { this["motivPDF"] = value; }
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
        public string outputFolder
        {
            get { return (string)this["outputFolder"]; }
            set { this["outputFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string startFolder
        {
            get { return (string)this["startFolder"]; }
            set { this["startFolder"] = value; }
        }

        /// <summary>
        /// A missing value reads as True here.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool nativPDF
        {
            get { return (bool)this["nativPDF"]; }
            set { this["nativPDF"] = value; }
        }

        /// <summary>
        /// A missing value reads as False.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool useTimeStamp
        {
            get { return (bool)this["useTimeStamp"]; }
            set { this["useTimeStamp"] = value; }
        }

        /// <summary>
        /// Both certificate settings default to True.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cancExpCert
        {
            get { return (bool)this["cancExpCert"]; }
            set { this["cancExpCert"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cancRevCert
        {
            get { return (bool)this["cancRevCert"]; }
            set { this["cancRevCert"] = value; }
        }

        /// <summary>
        /// The default string "0" becomes the int 0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int modeExpression
        {
            get { return (int)this["modeExpression"]; }
            set { this["modeExpression"] = value; }
        }
    }
}
