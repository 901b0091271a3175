// Stand-in for GNU gettext's C# runtime (see GettextResourceSet.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace GNU.Gettext
{
    /// <summary>
    /// Finds the catalog of a culture in &lt;culture&gt;/&lt;baseName&gt;.resources.dll beside
    /// the program (first the specific culture, then its neutral one) and looks texts up in it.
    /// A text with no translation is returned as it is.
    /// </summary>
    public class GettextResourceManager
    {
        private readonly string baseName;
        private readonly Dictionary<string, GettextResourceSet> sets = new Dictionary<string, GettextResourceSet>();

        public GettextResourceManager(string baseName)
        {
            this.baseName = baseName;
        }

        public string GetString(string msgid, CultureInfo culture)
        {
            for (CultureInfo c = culture; c != null && c.Name != ""; c = c.Parent)
            {
                GettextResourceSet set = GetResourceSet(c.Name);
                string translated = set == null ? null : set.GetString(msgid);
                if (translated != null)
                    return translated;
            }
            return msgid;
        }

        private GettextResourceSet GetResourceSet(string cultureName)
        {
            lock (sets)
            {
                GettextResourceSet set;
                if (!sets.TryGetValue(cultureName, out set))
                {
                    set = LoadResourceSet(cultureName);
                    sets[cultureName] = set;
                }
                return set;
            }
        }

        private GettextResourceSet LoadResourceSet(string cultureName)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string file = Path.Combine(Path.Combine(dir, cultureName), baseName + ".resources.dll");
            if (!File.Exists(file))
                return null;
            string typeName = baseName + "." + baseName.Replace('.', '_') + "_" + cultureName.Replace('-', '_');
            Type type = Assembly.LoadFrom(file).GetType(typeName);
            return type == null ? null : (GettextResourceSet)Activator.CreateInstance(type);
        }
    }
}
