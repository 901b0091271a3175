using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    /// <summary>
    /// Small helpers shared by the program, the plugins and the libraries.
    /// </summary>
    public static class Utils
    {
        public static bool isEmpty(string cad)
        {
            return cad == null || cad.Equals("");
        }

        /// <summary>
        /// Closes the stream when there is one; errors while closing are swallowed.
        /// </summary>
        public static void tryClose(Stream s)
        {
            if (s == null)
                return;
            try { s.Close(); }
            catch { }
        }

        /// <summary>
        /// Null, empty or "auto" keeps the system's UI culture; any other value is taken as a
        /// culture name such as "fr". An unknown name throws CultureNotFoundException. silent is
        /// the program's silent start, which shows no window either way.
        /// </summary>
        public static void setupCulture(string language, bool silent)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            if (!isEmpty(language) && !language.ToLower().Equals("auto"))
            {
                culture = CultureInfo.GetCultureInfo(language.ToLower());
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture.Name);
                CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture;
            }
            Lang.setLang(new Language(culture));
        }

        /// <summary>
        /// Raises the limit of simultaneous connections to one server (TSA, OCSP, CRL) and allows
        /// TLS 1.2.
        /// </summary>
        public static void setupConnectionConfig()
        {
            ServicePointManager.DefaultConnectionLimit = 20;
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Spaces and dots become '_' and the characters \ / : * ? " &lt; &gt; | are dropped.
        /// </summary>
        public static string makeValidName(string name)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in name)
            {
                if (c == ' ' || c == '.')
                    sb.Append('_');
                else if ("\\/:*?\"<>|".IndexOf(c) < 0)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Upper-case hexadecimal, two digits a byte.
        /// </summary>
        public static string ToHex(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}
