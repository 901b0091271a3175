using System;
using System.Collections.Generic;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;

namespace Org.Melrotor.MisaTo.Firma
{
    /// <summary>
    /// A timestamp server (TSA). The built-in ones (SystemTSA) are DeSistema and cannot be
    /// changed by the user.
    /// </summary>
    [CustomSerializable]
    public class TSAServerData
    {
        [CustomSerializable]
        public string name;
        /// <summary>Identifies the server whatever its name.</summary>
        [CustomSerializable]
        public string uniq;
        [CustomSerializable]
        public string URL;
        [CustomSerializable]
        public string user;
        [CustomSerializable]
        public string password;
        [CustomSerializable]
        public bool nonce;
        [CustomSerializable]
        public bool certReq;
        /// <summary>OID of the policy asked for, or null.</summary>
        [CustomSerializable]
        public string policy;

        private TSAServerData()
        {
        }

        public TSAServerData(string name, string uniq, string URL, string user, string password, bool nonce, bool certReq, string policy)
        {
            this.name = name;
            this.uniq = uniq;
            this.URL = URL;
            this.user = user;
            this.password = password;
            this.nonce = nonce;
            this.certReq = certReq;
            this.policy = policy;
        }

        public string Nombre
        {
            get { return name; }
        }

        public bool DeSistema
        {
            get { return SystemTSA.getTSAName(uniq) != null; }
        }

        public TSAServerData Clone()
        {
            return (TSAServerData)MemberwiseClone();
        }

        /// <summary>
        /// The servers the user can choose from, and the chosen one.
        /// </summary>
        [CustomSerializable]
        public class GrupoServidores
        {
            [CustomSerializable]
            private List<TSAServerData> servidores;
            /// <summary>uniq of the chosen server.</summary>
            [CustomSerializable]
            private string elegido;

            private GrupoServidores()
            {
            }

            public GrupoServidores(List<TSAServerData> servidores)
            {
                this.servidores = new List<TSAServerData>();
                foreach (TSAServerData s in servidores)
                    this.servidores.Add(s.Clone());
                Fix();
            }

            /// <summary>
            /// The servers by name; the built-in ones only with includeSystem.
            /// </summary>
            public Dictionary<string, TSAServerData> getListaServidores(bool includeSystem)
            {
                Dictionary<string, TSAServerData> byName = new Dictionary<string, TSAServerData>();
                foreach (TSAServerData s in servidores)
                    if (includeSystem || !s.DeSistema)
                        byName[s.Nombre] = s;
                return byName;
            }

            public void setStablishedTSA(TSAServerData tsa)
            {
                elegido = tsa.uniq;
            }

            /// <summary>
            /// The chosen server, or the default built-in one when the chosen is gone.
            /// </summary>
            public TSAServerData getStablishedTSA()
            {
                TSAServerData found = servidores.Find(delegate(TSAServerData s) { return s.uniq == elegido; });
                return found != null ? found : servidores.Find(delegate(TSAServerData s) { return s.uniq == SystemTSA.getDefaultUUID(); });
            }

            /// <summary>
            /// Puts the built-in servers back as SystemTSA has them, keeps the user's, and
            /// chooses the default server when the chosen one is not in the list.
            /// </summary>
            public void Fix()
            {
                if (servidores == null)
                    servidores = new List<TSAServerData>();
                servidores.RemoveAll(delegate(TSAServerData s) { return s == null || s.DeSistema; });
                foreach (TSAServerData s in SystemTSA.listaSystemTSA)
                    servidores.Add(s.Clone());
                if (!servidores.Exists(delegate(TSAServerData s) { return s.uniq == elegido; }))
                    elegido = SystemTSA.getDefaultUUID();
            }

            public GrupoServidores Clone()
            {
                GrupoServidores g = new GrupoServidores(servidores);
                g.elegido = elegido;
                return g;
            }
        }
    }
}
