/*
 * Implements the XPath filter transform for XMLReference. Initialize takes the expression from the
 * constructor or from the transform's XPath child, and getXmlTransform evaluates it against each
 * node of the input node-set. Prefixes come from the signature's namespace manager and from the
 * declarations in scope at the expression node. DSigContext resolves here() to that node. The kept
 * nodes go back as a NodeList, in input order, for the next transform or for canonicalization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Org.Melrotor.MisaTo.API_verificacion.XAdES.MS;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// The XPath filter of XML-DSig: keeps each node of the input for which the expression,
    /// evaluated with that node as context, is true. here() is the node of the transform.
    /// </summary>
    internal class XMLXPathTransform : XMLTransform
    {
        private string expression;
        private XmlNode expressionNode;

        internal XMLXPathTransform()
        {
        }

        internal XMLXPathTransform(string expression)
        {
            this.expression = expression;
        }

        /// <summary>
        /// Without a given expression, the text of the XPath child is used and expressionNode
        /// becomes that child; with one, expressionNode stays the Transform node. A missing XPath
        /// child returns false.
        /// </summary>
        protected override bool Initialize(XmlNode node, XMLReference reference)
        {
            base.Initialize(node, reference);
            expressionNode = node;
            if (expression != null)
                return true;
            expressionNode = node.SelectSingleNode(prefix + "XPath", nsMgr);
            if (expressionNode == null)
                return false;
            expression = expressionNode.InnerText;
            return true;
        }

        public override XMLOutputTransform getXmlTransform(XMLOutputTransform xnl)
        {
            // A filter applies only to a node-set. Octet input gives null, which
            // XMLReference.check treats as a failed reference.
            if (xnl.getNodeList() == null)
                return null;
            DSigContext context = new DSigContext(new NodeList(new List<XmlNode>() { expressionNode }));
            // Only named prefixes are copied; the default namespace and the reserved xml and xmlns
            // entries are skipped.
            foreach (string p in nsMgr)
                if (p.Length > 0 && p != "xml" && p != "xmlns")
                    context.AddNamespace(p, nsMgr.LookupNamespace(p));
            // The XPath element's own namespace declarations name its prefixes.
            foreach (KeyValuePair<string, string> ns in expressionNode.CreateNavigator().GetNamespacesInScope(XmlNamespaceScope.ExcludeXml))
                if (ns.Key.Length > 0)
                    context.AddNamespace(ns.Key, ns.Value);
            // Wrapping the expression in boolean() turns any result into true or false by XPath
            // rules: a node-set is true when not empty and a number when not zero. For example,
            // with count(ds:X) a node is kept when it has a ds:X child.
            XPathExpression compiled = XPathExpression.Compile("boolean(" + expression + ")");
            compiled.SetContext(context);
            List<XmlNode> kept = new List<XmlNode>();
            // Each node is the context of its own evaluation, and kept nodes stay in input order.
            foreach (XmlNode n in xnl.getNodeList())
                if ((bool)n.CreateNavigator().Evaluate(compiled))
                    kept.Add(n);
            return new XMLOutputTransform(new NodeList(kept));
        }

        private class NodeList : XmlNodeList
        {
            private List<XmlNode> nodes;

            public NodeList(List<XmlNode> nodes)
            {
                this.nodes = nodes;
            }

            public override int Count
            {
                get { return nodes.Count; }
            }

            public override XmlNode Item(int index)
            {
                return nodes[index];
            }

            public override IEnumerator GetEnumerator()
            {
                return nodes.GetEnumerator();
            }
        }

        /// <summary>
        /// Resolves the expression's prefixes and its here() function.
        /// </summary>
        private class DSigContext : XsltContext
        {
            private XmlNodeList here;

            public DSigContext(XmlNodeList here) : base(new NameTable())
            {
                this.here = here;
            }

            public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
            {
                // Only a function named here is known, whatever its prefix; any other name
                // resolves to null.
                return name == "here" ? new XmlDSigContextFunction(here) : null;
            }

            public override IXsltContextVariable ResolveVariable(string prefix, string name)
            {
                return null;
            }

            public override int CompareDocument(string baseUri, string nextbaseUri)
            {
                return 0;
            }

            /// <summary>
            /// Whitespace-only text nodes stay visible to the expression.
            /// </summary>
            public override bool PreserveWhitespace(XPathNavigator node)
            {
                return true;
            }

            public override bool Whitespace
            {
                get { return true; }
            }
        }
    }
}
