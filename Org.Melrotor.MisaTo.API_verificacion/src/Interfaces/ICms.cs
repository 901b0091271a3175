using System.Collections.Generic;
using Org.BouncyCastle.X509;

namespace Org.Melrotor.MisaTo.API_verificacion.Interfaces
{
    /// <summary>
    /// A signature structure whose signers are checked: a CMS structure or an XML signature.
    /// </summary>
    public interface ICms
    {
        /// <summary>
        /// The certificates it carries and those of the structures that enclose it.
        /// </summary>
        List<X509Certificate> getAllInternalX509Recursive();
    }
}
