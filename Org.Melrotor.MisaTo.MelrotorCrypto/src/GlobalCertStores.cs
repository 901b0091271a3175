using System.Collections.Generic;
using Org.BouncyCastle.X509;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    /// <summary>
    /// Certificates the program gives every plugin for chain building: extra holds those read
    /// from Certs/Extra beside the program.
    /// </summary>
    public class GlobalCertStores
    {
        public List<X509Certificate> extra = new List<X509Certificate>();
    }
}
