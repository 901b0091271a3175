using System.Configuration;

namespace MisaTo.Properties
{
    /// <summary>
    /// The settings type of version 1, whose user.config Program.tryMigrageV1 reads. Only the
    /// names and the types of its values matter.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string uniqueID
        {
            get { return (string)this["uniqueID"]; }
            set { this["uniqueID"] = value; }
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
