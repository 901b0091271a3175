// Stand-in for GNU gettext's C# runtime (namespace GNU.Gettext), which no package registry
// serves. Written from its callers: the compiled catalog 003 (MisaTo_fr) and Lang in 006.
using System.Collections;
using System.Resources;

namespace GNU.Gettext
{
    /// <summary>
    /// One language's catalog. A compiled catalog fills Table in ReadResources and sets
    /// TableInitialized.
    /// </summary>
    public class GettextResourceSet : ResourceSet
    {
        protected bool TableInitialized;

        public GettextResourceSet()
        {
            Table = null;
        }

        protected override void ReadResources()
        {
            TableInitialized = true;
        }

        /// <summary>
        /// The translation of msgid, or null when the catalog has none.
        /// </summary>
        public override string GetString(string msgid)
        {
            ReadResources();
            return Table == null ? null : Table[msgid] as string;
        }
    }
}
