/*
 * Holds the built-in timestamp authority definitions and a working list copied from them.
 * initSystemTSA refills listaSystemTSA with clones, so edits to the working list leave the
 * definitions untouched. Name lookups read only the definitions.
 */
using System;
using System.Collections.Generic;

namespace Org.Melrotor.MisaTo.Firma
{
    public static class SystemTSA
    {
        // Nombre, UUID, URL, Usuario, Contraseña ofuscada, nonce True, certReq True, politica (default null)
        static TSAServerData systemTSA1_def = new TSAServerData("MisaTo TSA - ACCV", "MIID1", "https://tsa.example/tsa/", "<TSA_USER_1>", "<TSA_PASSWORD_1>", true, true, null);
        static TSAServerData systemTSA2_def = new TSAServerData("MisaTo TSA - IZENPE", "MIID2", "https://tsa.example/tsa/", "<TSA_USER_2>", "<TSA_PASSWORD_2>", true, true, null);

        static List<TSAServerData> lista_def = new List<TSAServerData> { systemTSA1_def, systemTSA2_def };

        public static List<TSAServerData> listaSystemTSA = new List<TSAServerData>();
        /// <summary>
        /// This must match a uniq value in lista_def, or getDefaultTSAName returns null.
        /// </summary>
        static string uuidDefault = "MIID1";

        public static void initSystemTSA()
        {
            listaSystemTSA.Clear();
            foreach (TSAServerData a in lista_def)
            {
                listaSystemTSA.Add(a.Clone());
            }
        }

        public static String getDefaultTSAName()
        {
            return getTSAName(uuidDefault);
        }

        /// <summary>
        /// Scans every definition without stopping, so if uniq values repeat, the last match wins.
        /// No match returns null.
        /// </summary>
        public static string getTSAName(string uuid)
        {
            string res = null;

            foreach (TSAServerData a in lista_def)
            {
                if (a.uniq == uuid)
                {
                    res = a.Nombre;
                }
            }

            return res;
        }

        public static string getDefaultUUID()
        {
            return uuidDefault;
        }
    }
}
