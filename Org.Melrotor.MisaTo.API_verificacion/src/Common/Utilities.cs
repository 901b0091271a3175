using System.IO;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    public static class Utilities
    {
        /// <summary>
        /// Closes the stream; a failure to close is ignored.
        /// </summary>
        public static void tryClose(Stream stream)
        {
            try { stream.Close(); }
            catch { }
        }
    }
}
