/*
 * Copies the older per-user settings into a GlobalConfig. Language and unique ID are copied only
 * when non-empty, otherwise the GlobalConfig keeps its own.
 */
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration.Options;

namespace Org.Melrotor.MisaTo.ACenter
{
    /// <summary>
    /// Moves the values of the older per-user settings into the new GlobalConfig.
    /// </summary>
    public class MigrateConfig
    {
        public static void migrate(GlobalConfig gc)
        {
            Properties.Settings @default = Properties.Settings.Default;
            if (!Utils.isEmpty(@default.selLanguage))
                gc.language = @default.selLanguage;
            if (!Utils.isEmpty(@default.uniqueID))
                gc.uniqueID = @default.uniqueID;
            // These three are copied unconditionally, so their old defaults overwrite any value gc
            // held.
            gc.enabledLOG = @default.enabledLOG;
            gc.PathLOG = @default.PathLOG;
            gc.enabledUpdates = @default.enabledUpdates;
        }
    }
}
