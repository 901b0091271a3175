/*
 * An XPath extension function taking no arguments that always returns, as a node set, the node
 * list given at construction, so an expression can refer to that fixed list.
 */
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Org.Melrotor.MisaTo.API_verificacion.XAdES;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES.MS
{
    /// <summary>
    /// This class handles argument's passing to XPathTransform's functions
    /// </summary>
    public class XmlDSigContextFunction : IXsltContextFunction
    {
        private XmlNodeList xnl;
        public XmlDSigContextFunction(XmlNodeList xnl)
        {
            this.xnl = xnl;
        }
        
        public XPathResultType[] ArgTypes
        {
            get { return new XPathResultType[0]; }
        }

        /// <summary>
        /// Arguments and context are ignored; a new iterator is made on each call so every
        /// evaluation starts from the first node.
        /// </summary>
        public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
        {
            return new XPathNodeIteratorNodeList(xnl);
        }

        public int Maxargs
        {
            get { return 0; }
        }

        public int Minargs
        {
            get { return 0; }
        }

        public XPathResultType ReturnType
        {
            get { return XPathResultType.NodeSet; }
        }
    }
}
