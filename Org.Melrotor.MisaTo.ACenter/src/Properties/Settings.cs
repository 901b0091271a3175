/*
 * Stores the older per-user values through ApplicationSettingsBase, each under the name given in
 * its indexer. Default returns one shared instance.
 */
using System.Configuration;

namespace Org.Melrotor.MisaTo.ACenter.Properties
{
    /// <summary>
    /// The per-user settings of earlier versions, read once to build global.xml.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that concurrent callers of Default share it with
        /// synchronized access.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>True until the run that upgrades the settings clears it.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool callUpgrade
        {
            get { return (bool)this["callUpgrade"]; }
            set { this["callUpgrade"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RunVersion
        {
            get { return (string)this["RunVersion"]; }
            set { this["RunVersion"] = value; }
        }

        /// <summary>
        /// The default "auto" is non-empty, so MigrateConfig copies at least "auto" into the
        /// language.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("auto")]
        public string selLanguage
        {
            get { return (string)this["selLanguage"]; }
            set { this["selLanguage"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string uniqueID
        {
            get { return (string)this["uniqueID"]; }
            set { this["uniqueID"] = value; }
        }

        /// <summary>
        /// Defaults to False, and MigrateConfig copies it as is.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool enabledLOG
        {
            get { return (bool)this["enabledLOG"]; }
            set { this["enabledLOG"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PathLOG
        {
            get { return (string)this["PathLOG"]; }
            set { this["PathLOG"] = value; }
        }

        /// <summary>
        /// Defaults to True, so update warnings stay on unless the old settings turned them off.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool enabledUpdates
        {
            get { return (bool)this["enabledUpdates"]; }
            set { this["enabledUpdates"] = value; }
        }
    }
}
