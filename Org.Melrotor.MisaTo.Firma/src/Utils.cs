/*
 * Helpers for the signing front end: choosing the thread culture from the saved language setting,
 * cleaning file names, and selecting a signing certificate through StoreManager, then checking its
 * chain against flags built from the signing configuration. preLoadCert opens the selector
 * prefilled with saved certificate info, while SelCertificate can either prompt or only recheck.
 * getCertName, obtainCertSel and setupCryptoConf read the shared Principal.manageCert, so it must
 * be set before they are called.
 */
using System;
using System.Collections;
using System.Text;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using System.Windows.Forms;
using Org.BouncyCastle.X509;
using Org.BouncyCastle;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.Melrotor.MisaTo.PluginBase;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Globalization;
using System.Threading;
using Org.BouncyCastle.Asn1.Esf;
using Org.Melrotor.MisaTo.Firma.Properties;
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.API_Firma.Crypto;

namespace Org.Melrotor.MisaTo.Firma
{
    /// <summary>
    /// Utilidades del proyecto
    /// </summary>
    class Utils 
    {
        /// <summary>
        /// Crypto settings passed to signing code; its manager, and so signerBC, stays null until
        /// setupCryptoConf runs.
        /// </summary>
        public CryptoConfig conf = new CryptoConfig();

        public MainControl main;

        public mySelCertificate callback;


        public delegate void mySelCertificate(StoreManager.SelResult result);

        private Form formporpase;
  
        private int sign_count;
        private ArrayList file_list;


        /// <summary>
        /// Returns a lowercase two-letter language code. An empty setting, or "auto" in any case,
        /// falls back to the current thread culture, so a French system gives "fr". Any other
        /// stored value is lowercased, so "EN" becomes "en".
        /// </summary>
        public static string getCulture()
        {
            if (isEmpty(Settings.Default.selLanguage) || Settings.Default.selLanguage.ToLower().Equals("auto"))
            {
                return Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            }
            else
            {
                return Settings.Default.selLanguage.ToLower();
            }
        }

        /// <summary>
        /// Sets both the UI and formatting cultures of the current thread only, so it must run on
        /// the thread that creates the localized forms, before they are built.
        /// </summary>
        public static void setupCulture(string selectedLanguage) {
            if (isEmpty(selectedLanguage) || ("" +selectedLanguage).ToLower().Equals("auto"))
            {
                // In auto mode a Spanish system keeps its own culture, and any other system
                // language is switched to English.
                if (!Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.Equals("es"))
                {

                    //Si el sistema no está en español establecemos siempre en inglés
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                }
            }
            else
            {
                // For an explicit choice the saved setting decides: "en" in any case selects
                // English, and every other value selects Spanish (Spain).
                if (Settings.Default.selLanguage.ToLower().Equals("en"))
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                }
                else
                {
                     Thread.CurrentThread.CurrentUICulture = new CultureInfo("es");
                     Thread.CurrentThread.CurrentCulture = new CultureInfo("es-ES");
                }
            }
        }


        /// <summary>
        /// True only for null or the exact empty string; text made only of whitespace counts as not
        /// empty.
        /// </summary>
        public static bool isEmpty(string cad) {
            if (cad == null) {
                return true;
            }
            if (cad.Equals(""))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Either shows the certificate picker or, with onlyCheck, takes the store's current
        /// selection as chosen, then runs store.checkCert. A picker result other than selectionok
        /// is returned unchanged, and a failed check becomes cancel.
        /// </summary>
        public StoreManager.SelResult SelCertificate(StoreManager store,bool onlyCheck,Form f, SignConfig sc, FirmaConfiguration fc )
        {
            bool ret = false;
            StoreManager.SelResult selResult;
            if (!onlyCheck)
            {
                selResult = store.selCert(f,null, fc.onlineChecksOnCertSel);
            }
            else
            {
                selResult = StoreManager.SelResult.selectionok;
            }
            if(selResult == StoreManager.SelResult.selectionok)
            {
                // Mask of chain problems that abort the selection. With only cancelIfCertExpired
                // set it holds NOT_TIME_NESTED | NOT_TIME_VALID; with no option set it stays zero.
                ManageCert._ChainFlagsEnum cancelErrors = 0;
                if (sc.certConfig.cancelIfCertExpired)
                {
                    cancelErrors |= ManageCert._ChainFlagsEnum.CERT_TRUST_IS_NOT_TIME_NESTED | ManageCert._ChainFlagsEnum.CERT_TRUST_IS_NOT_TIME_VALID;
                }

                if (sc.certConfig.cancelIfCertRevoked)
                {
                    cancelErrors |= ManageCert._ChainFlagsEnum.CERT_TRUST_IS_OFFLINE_REVOCATION | ManageCert._ChainFlagsEnum.CERT_TRUST_REVOCATION_STATUS_UNKNOWN | ManageCert._ChainFlagsEnum.CERT_TRUST_IS_REVOKED;
                }

                if (sc.certConfig.cancelIfBadPurpose)
                {
                    cancelErrors |= ManageCert._ChainFlagsEnum.CERT_TRUST_IS_NOT_VALID_FOR_USAGE;
                }

                if (sc.certConfig.cancelIfNoRevocation)
                {
                    cancelErrors |= ManageCert._ChainFlagsEnum.CERT_TRUST_NO_OCSP_RESPONSE | ManageCert._ChainFlagsEnum.CERT_TRUST_NO_ISSUANCE_CHAIN_POLICY;
                }

                ManageCert._ChainFlagsEnum checkAllErrors;
                // Which problems are examined depends on whether online checks are allowed during
                // selection: ALL_ERRORS when they are, ALL_ERRORS_OFFLINE when not.
                if (fc.onlineChecksOnCertSel)
                {
                    checkAllErrors = ManageCert._ChainFlagsEnum.ALL_ERRORS;
                }
                else
                {
                    checkAllErrors = ManageCert._ChainFlagsEnum.ALL_ERRORS_OFFLINE;
                }

                ret = store.checkCert(cancelErrors, checkAllErrors, f);            
            }
            else
            {
                return selResult;
            }


            if (ret)
            {
                return selResult;
            }
            else
            {
                return StoreManager.SelResult.cancel;
            }
        }
        
        /// <summary>
        /// Elimina los caracteres 
        /// no validos
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string makeValidName(string name)
        {
            // Turns spaces and dots into underscores and drops characters Windows forbids in file
            // names, so "my doc.v2" gives "my_doc_v2" and "a/b:c" gives "abc". A null name throws.
            StringBuilder sb = new StringBuilder();
            
            for (int i = 0; i < name.Length; i++)
            {
                if (" .".Contains(name[i] + ""))
                {
                    sb.Append('_');
                }
                else if ("\\/:*?\"<>|".Contains(name[i] + ""))
                {
                    //Nada
                }
                else
                {
                    sb.Append(name[i]);
                }

            }

            return sb.ToString();
        }

        /// <summary>
        /// Opens the picker prefilled from the saved certificate info, using a new StoreManager
        /// wired to Principal.pkcs11Control, the plugin log and the global extra stores. Returns
        /// the chosen manager, or null unless the result is selectionok.
        /// </summary>
        public ManageCert preLoadCert(FirmaConfiguration firmaConfiguration,Form f, Boolean activeChecks)
        {
            StoreManager.preloadInfo pinfo = firmaConfiguration.infoCert;
            if (pinfo == null)
            {
                //by default, not do nothing. Opening empty fields
                pinfo = new StoreManager.preloadInfo("", "", "", "", 0);
            }
            StoreManager st = new StoreManager(Principal.pkcs11Control);
            st.LogReg = new LogReg(PluginConnect.Log);
            st.extraStore = Principal.globalCertStores;
            StoreManager.SelResult res = st.selCert(f,pinfo, activeChecks);
            if (res != StoreManager.SelResult.selectionok)
            {
                return null;
            }
            return st.mgr;
        }

        public string getCertName()
        {
            // Converts the certificate held by Principal.manageCert to .NET form and returns its
            // subject distinguished name.
            X509Certificate2 cert = CryptoUtils.X509_BC2MS(Principal.manageCert.GetCertificate().certificate);
            return cert.SubjectName.Name;
        }

        public X509Certificate2 obtainCertSel()
        {
            return CryptoUtils.X509_BC2MS(Principal.manageCert.GetCertificate().certificate);

        }

        public void setupCryptoConf()
        {
            // Copies the reference only, so if Principal.manageCert is later reassigned, conf
            // keeps the old manager until this runs again.
            conf.manageCert = Principal.manageCert;
        }

    }
}
