using System.Configuration;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.Options;

namespace Org.Melrotor.MisaTo.ACenter
{
    /// <summary>
    /// The program's settings in global.xml, written by CustomXmlSettingsProvider once
    /// Program points it at the file.
    /// </summary>
    [SettingsProvider(typeof(CustomXmlSettingsProvider))]
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        public GlobalConfig gconfig
        {
            get { return (GlobalConfig)this["gconfig"]; }
            set { this["gconfig"] = value; }
        }
    }
}
