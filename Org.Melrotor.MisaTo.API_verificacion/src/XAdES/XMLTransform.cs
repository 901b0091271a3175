/*
 * Base class for ds:Transform handlers. Create reads the Algorithm attribute, maps its URI to a
 * kind through algAsoc and builds the matching subclass. It copies the prefix and namespace
 * manager from the reference's owner, then runs Initialize. It returns null for a missing
 * attribute, an unknown URI or a failed Initialize. Each subclass turns one XMLOutputTransform
 * into the next through getXmlTransform.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    internal abstract class XMLTransform
    {
        public XmlNode node;
        public XMLReference reference;
        protected string prefix;

        protected XmlNamespaceManager nsMgr;

        /// <summary>
        /// Full canonicalization URI, so the subclass can tell the exclusive and with-comments
        /// variants apart.
        /// </summary>
        public string canonTransform;

        public abstract XMLOutputTransform getXmlTransform(XMLOutputTransform node);

        public static XMLTransform Create(XmlNode node, XMLReference reference)
        {
            XmlNode attrAlg = node.SelectSingleNode("@Algorithm");
            if (attrAlg == null) return null;
            String argAlgorithm = attrAlg.InnerText;
            if (!algAsoc.ContainsKey(argAlgorithm)) return null;
            String transformName = algAsoc[attrAlg.InnerText];

            XMLTransform transform = null;
            switch (transformName)
            {
                case "XMLXPathTransform":
                    transform = new XMLXPathTransform();
                    break;
                case "XMLEnvelopedTransform":
                    // The XPath is true only for nodes outside the Signature element that holds
                    // this transform: the union adds that signature to the count only when it is
                    // not already an ancestor.
                    transform = new XMLXPathTransform("count(ancestor-or-self::" +
                        reference.reference.myPrefix + "Signature | here()/ancestor::" + reference.reference.myPrefix +
                        "Signature[1]) > count(ancestor-or-self::" + reference.reference.myPrefix + "Signature)");
                    break;
                case "XMLCanon":
                case "XMLCanonExc":
                case "XMLCanonComm":
                case "XMLCanonExcComm":
                    transform = new XMLCanonTransform();
                    transform.canonTransform = argAlgorithm;
                    break;
                case "XMLbase64Transform":
                    transform = new XMLBase64Transform();
                    break;
            }

            if (transform == null) return null;

            // Set before Initialize so that subclasses can use them while initializing.
            transform.prefix = reference.reference.myPrefix;
            transform.nsMgr = reference.reference.nsMgr;

            if (!transform.Initialize(node, reference)) return null;

            return transform;
        }

        protected virtual Boolean Initialize(XmlNode node, XMLReference reference)
        {
            this.node = node;
            this.reference = reference;
            return true;
        }

        /// <summary>
        /// Returns the first node when it is in the same document as this transform's node.
        /// Otherwise it looks up reference.uriOK by id in that node's document. It returns null for
        /// a null or empty list or a missing uriOK.
        /// </summary>
        protected XmlNode getNodeList(XmlNodeList xnl)
        {
            if (xnl == null) return null;
            if (xnl.Count == 0) return null;
            if (XMLUtilities.getXmlDocument(xnl[0]) == XMLUtilities.getXmlDocument(node)) return xnl[0];
            if (reference.uriOK == null) return null;
            return XMLUtilities.getXmlDocument(xnl[0]).SelectSingleNode(XMLUtilities.getIdXPath(reference.uriOK, false));
        }

        /// <summary>
        /// Keys are whole URIs matched exactly; the four canonicalization kinds share one class.
        /// </summary>
        private static Dictionary<string, string> algAsoc = new Dictionary<string, string>{ 
            {"http://www.w3.org/TR/1999/REC-xpath-19991116","XMLXPathTransform"},
            {"http://www.w3.org/2000/09/xmldsig#enveloped-signature","XMLEnvelopedTransform"},
            {"http://www.w3.org/TR/2001/REC-xml-c14n-20010315","XMLCanon"},
            {"http://www.w3.org/2001/10/xml-exc-c14n#","XMLCanonExc"},
            {"http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments","XMLCanonComm"},
            {"http://www.w3.org/2001/10/xml-exc-c14n#WithComments","XMLCanonExcComm"},
            {"http://www.w3.org/2000/09/xmldsig#base64","XMLbase64Transform"}};
    }
}
