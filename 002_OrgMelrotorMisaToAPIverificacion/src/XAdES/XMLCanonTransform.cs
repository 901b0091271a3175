using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// Canonicalizes the nodes or octets given as canonTransform says: inclusive or exclusive,
    /// with or without comments.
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
            bool comments = canonTransform.EndsWith("#WithComments");
            Transform transform = canonTransform.Contains("exc-c14n") ? (Transform)new XmlDsigExcC14NTransform(comments) : new XmlDsigC14NTransform(comments);
            if (xnl.getBuffer() != null)
                transform.LoadInput(new MemoryStream(xnl.getBuffer()));
            else
                transform.LoadInput(xnl.getNodeList());
            MemoryStream output = new MemoryStream();
            ((Stream)transform.GetOutput(typeof(Stream))).CopyTo(output);
            return new XMLOutputTransform(output.ToArray());
        }
    }
}
