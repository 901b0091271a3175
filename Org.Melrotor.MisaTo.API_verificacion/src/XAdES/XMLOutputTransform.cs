using System.Xml;

namespace Org.Melrotor.MisaTo.API_verificacion.XAdES
{
    /// <summary>
    /// Stores either an XML node type or a byte array that represents the document that needs to be
    /// processed (signed or verified) by a XMLTransform.
    /// </summary>
    public class XMLOutputTransform
    {
        /// <summary>
        /// Holds either a node list or a byte buffer; each setter clears the other.
        /// </summary>
        private XmlNodeList xnl;
        private byte[] buffer;
        /// <summary>
        /// Set only by the byte-array constructor; the setters never change it, so after
        /// SetXMLNodeList on a buffer instance isBuffer still returns true.
        /// </summary>
        private bool isBuf = false;
        /// <summary>
        /// Return true if the internal object is a buffer or false if it is a node.
        /// </summary>
        /// <returns>true if buffer</returns>
        public bool isBuffer()
        {
            return isBuf;
        }
        /// <summary>
        /// Gets the xnl (null if not configured).
        /// </summary>
        /// <returns>The xnl.</returns>
        public XmlNodeList getNodeList()
        {
            return xnl;
        }
        /// <summary>
        /// Gets the buffer (null if not configured).
        /// </summary>
        /// <returns>The buffer.</returns>
        public byte[] getBuffer()
        {
            return buffer;
        }
        /// <summary>
        /// Sets a node in this object.
        /// </summary>
        /// <param name="xnl">xnl.</param>
        public void SetXMLNodeList(XmlNodeList xnl)
        {
            this.buffer = null;
            this.xnl = xnl;
        }
        /// <summary>
        /// Sets a buffer in this object.
        /// </summary>
        /// <param name="buffer">buffer.</param>
        public void SetBuffer(byte[] buffer)
        {
            this.buffer = buffer;
            this.xnl = null;
        }

        public XMLOutputTransform()
        {
            this.buffer = null;
            this.xnl = null;
            this.isBuf = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Org.Melrotor.MisaTo.API_verificacion.XAdES.XMLOutputTransform"/> class.
        /// </summary>
        /// <param name="buffer">buffer.</param>
        public XMLOutputTransform(byte[] buffer) : this()
        {
            this.isBuf = true;
            SetBuffer(buffer);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Org.Melrotor.MisaTo.API_verificacion.XAdES.XMLOutputTransform"/> class.
        /// </summary>
        /// <param name="xnl">xnl.</param>
        public XMLOutputTransform(XmlNodeList xnl):this()
        {
            SetXMLNodeList(xnl);
        }
    }
}
