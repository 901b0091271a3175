/*
 * Turns the previous step's output into base64-decoded octets. A buffer is read as ASCII text;
 * otherwise the values of the text, CDATA and whitespace nodes of the node-set are joined in
 * order, with comments skipped. Convert.FromBase64String ignores whitespace, so line breaks in the
 * text are accepted, while any other invalid text throws.
 */
using System;
using System.Text;
using System.Xml;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// Decodes base64: the octets given, or the text of the nodes given.
    /// </summary>
    internal class XMLBase64Transform : XMLTransform
    {
        public override XMLOutputTransform getXmlTransform(XMLOutputTransform xnl)
        {
            string text;
            if (xnl.getBuffer() != null)
            {
                text = Encoding.ASCII.GetString(xnl.getBuffer());
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                foreach (XmlNode n in xnl.getNodeList())
                    if (n is XmlCharacterData && !(n is XmlComment))
                        sb.Append(n.Value);
                text = sb.ToString();
            }
            return new XMLOutputTransform(Convert.FromBase64String(text));
        }
    }
}
