using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// Canonicalizes the nodes or octets given as canonTransform says: inclusive or exclusive,
    /// with or without comments, exclusive with the prefixes of its InclusiveNamespaces.
    /// </summary>
    internal class XMLCanonTransform : XMLTransform
    {
        private string prefixList;

        internal XMLCanonTransform()
        {
        }

        protected override bool Initialize(XmlNode node, XMLReference reference)
        {
            XmlNode list = node.SelectSingleNode("*[local-name()='InclusiveNamespaces']/@PrefixList");
            if (list != null)
                prefixList = list.Value;
            return true;
        }

        public override XMLOutputTransform getXmlTransform(XMLOutputTransform xnl)
        {
            bool comments = canonTransform.EndsWith("#WithComments");
            bool exclusive = canonTransform.Contains("exc-c14n");
            Transform transform = exclusive ? (Transform)new XmlDsigExcC14NTransform(comments, prefixList) : new XmlDsigC14NTransform(comments);
            if (xnl.getBuffer() != null)
                transform.LoadInput(new MemoryStream(xnl.getBuffer()));
            else if (exclusive && prefixList != null)
                transform.LoadInput(asDocument(xnl.getNodeList()));
            else
                transform.LoadInput(xnl.getNodeList());
            MemoryStream output = new MemoryStream();
            ((Stream)transform.GetOutput(typeof(Stream))).CopyTo(output);
            return new XMLOutputTransform(output.ToArray());
        }

        /// <summary>
        /// The node-set as a document of its own: the c14n of a node list renders only the
        /// namespaces its elements use, never the listed ones. The first (topmost) node becomes
        /// the document, the listed prefixes it inherits declared on it, the nodes outside the
        /// set left out.
        /// </summary>
        private XmlDocument asDocument(XmlNodeList xnl)
        {
            HashSet<XmlNode> set = new HashSet<XmlNode>();
            foreach (XmlNode n in xnl)
                set.Add(n);
            XmlNode top = xnl[0];
            XmlDocument copy = top as XmlDocument;
            if (copy != null)
            {
                copy = (XmlDocument)copy.CloneNode(true);
                prune(top, copy, set);
                return copy;
            }
            copy = new XmlDocument() { PreserveWhitespace = true };
            XmlElement element = (XmlElement)copy.AppendChild(copy.ImportNode(top, true));
            prune(top, element, set);
            foreach (string prefix in prefixList.Split(new char[] { ' ', '\t', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string p = prefix == "#default" ? "" : prefix;
                string name = p.Length == 0 ? "xmlns" : "xmlns:" + p;
                string ns = top.GetNamespaceOfPrefix(p);
                if (ns.Length > 0 && !element.HasAttribute(name))
                    element.SetAttribute(name, ns);
            }
            return copy;
        }

        /// <summary>
        /// Removes from the copy the children and attributes whose originals are not in the set.
        /// </summary>
        private static void prune(XmlNode original, XmlNode copy, HashSet<XmlNode> set)
        {
            for (int i = original.ChildNodes.Count - 1; i >= 0; i--)
            {
                if (set.Contains(original.ChildNodes[i]))
                    prune(original.ChildNodes[i], copy.ChildNodes[i], set);
                else
                    copy.RemoveChild(copy.ChildNodes[i]);
            }
            if (original.Attributes != null)
                for (int i = original.Attributes.Count - 1; i >= 0; i--)
                    if (!set.Contains(original.Attributes[i]) && original.Attributes[i].NamespaceURI != "http://www.w3.org/2000/xmlns/")
                        copy.Attributes.RemoveAt(i);
        }
    }
}
