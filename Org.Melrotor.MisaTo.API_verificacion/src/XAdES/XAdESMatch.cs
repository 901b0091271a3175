using Org.Melrotor.MisaTo.API_verificacion.Common;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// The checks of an XML signature: matchAttributes for its SignatureValue over the SignedInfo,
    /// matchData for the digests of its references.
    /// </summary>
    public class XAdESMatch : SignMatch
    {
    }
}
