using System.Collections.Generic;
using System.Xml;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// One ds:Reference of a signature: the node-set its URI names, in this document, run
    /// through its transforms and digested.
    /// </summary>
    internal class XMLReference
    {
        private const string C14N = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";

        public SignatureObject reference;
        public XmlNode node;
        /// <summary>
        /// The id a "#id" URI names; null for the whole document.
        /// </summary>
        public string uriOK;
        public List<XMLTransform> transforms = new List<XMLTransform>();
        public string digestMethod;
        public string digestValue;
        public byte[] computed;

        public XMLReference(XmlNode node, SignatureObject reference)
        {
            this.node = node;
            this.reference = reference;
            string p = reference.myPrefix;
            foreach (XmlNode t in node.SelectNodes(p + "Transforms/" + p + "Transform", reference.nsMgr))
                transforms.Add(XMLTransform.Create(t, this));
            digestMethod = node.SelectSingleNode(p + "DigestMethod/@Algorithm", reference.nsMgr).Value;
            digestValue = node.SelectSingleNode(p + "DigestValue", reference.nsMgr).InnerText;
        }

        /// <summary>
        /// True when the digest of the referenced data is the signed one. An unknown transform,
        /// a URI outside this document, or one naming nothing, fails.
        /// </summary>
        public bool check()
        {
            XmlNode uri = node.SelectSingleNode("@URI");
            XmlDocument doc = XMLUtilities.getXmlDocument(node);
            XMLOutputTransform data;
            if (uri == null || uri.Value == "")
                data = new XMLOutputTransform(doc.SelectNodes("(//. | //@* | //namespace::*)[not(self::comment())]"));
            else if (uri.Value.StartsWith("#"))
            {
                uriOK = uri.Value.Substring(1);
                data = new XMLOutputTransform(doc.SelectNodes(XMLUtilities.getIdXPath(uriOK, true)));
                // An id that names no element fails.
                if (data.getNodeList().Count == 0)
                    return false;
            }
            else
                return false;
            foreach (XMLTransform t in transforms)
            {
                data = t == null ? null : t.getXmlTransform(data);
                if (data == null)
                    return false;
            }
            if (data.getBuffer() == null)
                data = new XMLCanonTransform() { canonTransform = C14N }.getXmlTransform(data);
            XMLDigest digest = new XMLDigest(digestMethod, digestValue);
            computed = digest.doDigest(data.getBuffer());
            return digest.compare(computed);
        }
    }
}
