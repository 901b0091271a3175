using System.Collections.Generic;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace Org.Melrotor.MisaTo.PKCS11_proxy
{
    /// <summary>
    /// The PKCS#11 modules (smart card libraries) that the program has loaded.
    /// </summary>
    public class PKCS11Control
    {
        private static readonly Pkcs11InteropFactories factories = new Pkcs11InteropFactories();

        public readonly List<IPkcs11Library> modules = new List<IPkcs11Library>();

        public void resetModules()
        {
            foreach (IPkcs11Library module in modules)
                module.Dispose();
            modules.Clear();
        }

        /// <summary>
        /// Loads each library of the list; one that cannot be loaded is skipped. A null list
        /// loads nothing.
        /// </summary>
        public void LoadConfigModules(List<string> libraries)
        {
            if (libraries == null)
                return;
            foreach (string library in libraries)
            {
                try
                {
                    modules.Add(factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, library, AppType.MultiThreaded));
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
