using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Org.Melrotor.MisaTo.PluginBase.Delegates;

namespace Org.Melrotor.MisaTo.PluginBase
{
    /// <summary>
    /// Base of every plugin. The host creates each subclass through its static getInstance,
    /// initializes it with the main window and talks to it by property names.
    /// </summary>
    public abstract class PluginConnect
    {
        public class ButtonInfo
        {
            public Button button;
            public double priority;
            /// <summary>
            /// Name handed to beforeShow and getAltTitle; null means the plugin's own name.
            /// </summary>
            public string pluginName;
        }

        public class PluginInfo
        {
            public PluginConnect plugin;
            public Dictionary<string, string> data = new Dictionary<string, string>();
            public string version;
        }

        private static Proc<string> logFunction;

        public static void setupLog(Proc<string> log)
        {
            logFunction = log;
        }

        public static void Log(string line)
        {
            if (logFunction != null)
                logFunction(line);
        }

        /// <summary>
        /// Bit field: 8 marks a theme plugin, 16 a plugin that takes part in upgrades.
        /// </summary>
        public virtual int type
        {
            get { return 0; }
        }

        public abstract void initializePlugin(Control reference);
        public abstract Control getMainForm(Form f);
        public abstract ButtonInfo getButton();
        public abstract Control getMenu();
        public abstract string getTitle();
        public abstract string getPluginName();
        public abstract Object getProperty(string propertyName);
        public abstract void setProperty(string propertyName, Object value);
    }
}
