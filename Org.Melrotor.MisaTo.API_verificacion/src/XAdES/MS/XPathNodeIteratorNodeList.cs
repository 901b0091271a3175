/*
 * Wraps an XmlNodeList as an XPathNodeIterator so XPath code can return ordinary DOM nodes.
 * position starts at -1, before the first node. MoveNext advances it until Count, and Current
 * builds a navigator over the node at position. CurrentPosition reports the position counting from
 * one, and Clone copies the position so the copy resumes at the same node.
 */
using System.Xml;
using System.Xml.XPath;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES.MS
{
    /// <summary>
    /// The nodes of a list as the node-set an XPath function returns.
    /// </summary>
    public class XPathNodeIteratorNodeList : XPathNodeIterator
    {
        private XmlNodeList xnl;
        private int position = -1;

        public XPathNodeIteratorNodeList(XmlNodeList xnl)
        {
            this.xnl = xnl;
        }

        public override XPathNodeIterator Clone()
        {
            return new XPathNodeIteratorNodeList(xnl) { position = position };
        }

        public override XPathNavigator Current
        {
            get { return xnl[position].CreateNavigator(); }
        }

        public override int CurrentPosition
        {
            get { return position + 1; }
        }

        public override int Count
        {
            get { return xnl.Count; }
        }

        public override bool MoveNext()
        {
            if (position + 1 >= xnl.Count)
                return false;
            position++;
            return true;
        }
    }
}
