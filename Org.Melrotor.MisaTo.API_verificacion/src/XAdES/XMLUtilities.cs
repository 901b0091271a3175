using System.Xml;
using Org.BouncyCastle.Utilities;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    public static class XMLUtilities
    {
        public static XmlDocument getXmlDocument(XmlNode node)
        {
            return node is XmlDocument ? (XmlDocument)node : node.OwnerDocument;
        }

        /// <summary>
        /// The XPath of the element whose Id (or ID, id) is the given one; with subtree, of its
        /// node-set as a same-document reference names it: the element, its descendants, their
        /// attributes and namespaces, without comments.
        /// </summary>
        public static string getIdXPath(string id, bool subtree)
        {
            string element = "//*[@Id='" + id + "' or @ID='" + id + "' or @id='" + id + "']";
            if (!subtree)
                return element;
            return "(" + element + "/descendant-or-self::node() | " + element + "/descendant-or-self::*/@* | "
                + element + "/descendant-or-self::*/namespace::*)[not(self::comment())]";
        }

        public static bool CompareArray(byte[] a, byte[] b)
        {
            return Arrays.AreEqual(a, b);
        }
    }
}
