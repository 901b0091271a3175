using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Org.Melrotor.MisaTo.Firma.Migration
{
    /// <summary>
    /// A TSA server as older versions kept it in the tsaValues setting: an XML list of these.
    /// </summary>
    public class TSAServerData
    {
        public string Nombre;
        public string URL;
        public string Usuario;
        public string Password;
        public bool Nonce;
        public bool CertReq;
        public string Politica;
        public bool DeSistema;
        /// <summary>The server that was chosen.</summary>
        public bool ElElegido;

        public static List<TSAServerData> MyDeSerialize(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<TSAServerData>));
            using (StringReader reader = new StringReader(xml))
                return (List<TSAServerData>)serializer.Deserialize(reader);
        }

        public Firma.TSAServerData ToNormalTSAServerData()
        {
            return new Firma.TSAServerData(Nombre, System.Guid.NewGuid().ToString(), URL, Usuario, Password, Nonce, CertReq, Politica);
        }
    }
}
