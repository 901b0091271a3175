using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Org.Melrotor.MisaTo.PluginBase;

namespace Org.Melrotor.MisaTo.ACenter
{
    /// <summary>
    /// Finds the plugins: every non-abstract PluginConnect subclass in the DLLs of the given
    /// folders, created through its static getInstance and initialized with the main window.
    /// When two plugins share a name, the one loaded first stays.
    /// </summary>
    static class Loader
    {
        private static Dictionary<string, PluginConnect.PluginInfo> plugins = new Dictionary<string, PluginConnect.PluginInfo>();

        public static void LoadPlugins(List<string> dirs, MainSuite suite)
        {
            LoadPlugins(dirs, suite, false);
        }

        /// <summary>
        /// external marks the folders named by the registry. A plugin that fails to load is logged.
        /// </summary>
        public static void LoadPlugins(List<string> dirs, MainSuite suite, bool external)
        {
            foreach (string dir in dirs)
            {
                if (!Directory.Exists(dir))
                    continue;
                foreach (string file in Directory.GetFiles(dir, "*.dll"))
                {
                    Type[] types;
                    try
                    {
                        types = Assembly.LoadFrom(file).GetTypes();
                    }
                    catch (Exception e)
                    {
                        LogReg.Log(DateTime.Now.ToString() + " : " + file + " : " + e.Message);
                        continue;
                    }
                    foreach (Type t in types)
                    {
                        if (t.IsAbstract || !typeof(PluginConnect).IsAssignableFrom(t))
                            continue;
                        try
                        {
                            MethodInfo getInstance = t.GetMethod("getInstance", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                            PluginConnect p = (PluginConnect)getInstance.Invoke(null, null);
                            p.initializePlugin(suite);
                            string name = p.getPluginName();
                            if (!plugins.ContainsKey(name))
                            {
                                PluginConnect.PluginInfo info = new PluginConnect.PluginInfo();
                                info.plugin = p;
                                plugins.Add(name, info);
                            }
                        }
                        catch (Exception e)
                        {
                            LogReg.Log(DateTime.Now.ToString() + " : " + t.FullName + " : " + e.Message);
                        }
                    }
                }
            }
        }

        public static Dictionary<string, PluginConnect.PluginInfo> getPluginsInfo()
        {
            return plugins;
        }
    }
}
