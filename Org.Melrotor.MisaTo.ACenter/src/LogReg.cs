/*
 * Appends lines of UTF-8 text to a log file and keeps one FileStream open between calls; the
 * file's path is stored in the shared settings. Log opens the file the first time it is needed,
 * creating missing parent folders, and either appends to an existing file or creates a new one. It
 * flushes after every line. Turning active off closes the stream, and the next Log after logging
 * is turned back on reopens it. The path setter turns active off and on around a path change, so
 * later writes go to the new file.
 */
using System;
using System.Text;
using System.IO;
using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo.ACenter
{
    static class LogReg
    {
        private static bool logIsActive = true;
        private static bool logIsOpened = false;
        private static FileStream logFile = null;
        private static UTF8Encoding encoder = new UTF8Encoding();

        public static String getDefaultPath()
        {
            String path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Char separatorChar = Path.DirectorySeparatorChar;
            return path + separatorChar + "MisaTo.log";
        }
        private static String getPath()
        {
            // An empty PathLOG is replaced by MisaTo.log in the user's documents folder and
            // stored in the settings.
            if (Utils.isEmpty(Program.settings.gconfig.PathLOG))
            {
                Program.settings.gconfig.PathLOG = getDefaultPath();
            }
            return Program.settings.gconfig.PathLOG;
        }

        public static String path
        {
            get
            {
                return getPath();
            }
            set
            {
                // Only a changed path has any effect, so setting the same path leaves an open
                // stream as it is.
                if (!value.Equals(getPath()))
                {
                    if (active == true)
                    {
                        active = false;
                        Program.settings.gconfig.PathLOG = value;
                        active = true;
                    }
                    else
                    {
                        Program.settings.gconfig.PathLOG = value;
                    }
                }
            }
        }
        public static bool active
        {
            set
            {
                // Only a change from true to false closes the stream. A change from false to true
                // just sets the flag, and Log opens the file when it next writes.
                if (logIsActive == true && value == false)
                {
                    if (logIsOpened)
                    {
                        logFile.Close();
                        logFile = null;
                        logIsOpened = false;
                    }
                }

                logIsActive = value;
            }
            get { return logIsActive; }
        }
        public static void Log(string data)
        {
            // si no estamos guardando log, salimos
            if (logIsActive == false) return;

            // si no hay path, salimos
            if (Utils.isEmpty(getPath()))
                return;

            // Every I/O failure is caught below, so Log never throws to its caller. If opening
            // fails, logIsOpened stays false and the next call tries to open the file again.
            try
            {
                // abrimos el archivo si no estaba abierto
                if (logFile == null || !logIsOpened)
                {
                    if (!Directory.Exists(Directory.GetParent(getPath()).ToString()))
                        CryptoUtils.createRecursiveFolder(Directory.GetParent(getPath()).ToString());

                    if (File.Exists(getPath()))
                        logFile = new FileStream(getPath(), FileMode.Append);
                    else
                        logFile = new FileStream(getPath(), FileMode.CreateNew);

                    logIsOpened = true;
                }
                // lo adecuamos si fuera necesario y añadimos la linea al log
                byte[] buf = encoder.GetBytes(data + "\r\n");

                // escribimos en el archivo
                logFile.Write(buf, 0, buf.Length);
                logFile.Flush();
            }
            catch (Exception excp)
            {
                excp.Message.ToString();
            }
        }
    }
}
