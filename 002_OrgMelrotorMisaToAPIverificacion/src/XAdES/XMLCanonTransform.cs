using System.Xml;
using System.Security.Cryptography;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// Accepts any transform node and returns null as its output, so callers must handle a null
    /// result.
    /// </summary>
    internal class XMLCanonTransform : XMLTransform
    {
        internal XMLCanonTransform()
        {
        }

        protected override bool Initialize(XmlNode node, XMLReference reference)
        {
            return true;
        }

        public override XMLOutputTransform getXmlTransform(XMLOutputTransform xnl)
        {
            return null;
        }
    }
}
