using System;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    /// <summary>
    /// The libraries' logger: hands each line to the delegate it was made with (the host's log
    /// through PluginConnect.Log). Without a delegate nothing is written.
    /// </summary>
    public class LogReg
    {
        public delegate void LogLine(string line);

        private readonly LogLine logLine;

        public LogReg(LogLine logLine)
        {
            this.logLine = logLine;
        }

        public void Log(string line)
        {
            if (logLine != null)
                logLine(DateTime.Now.ToString() + " : " + line);
        }

        public void Log(Exception e)
        {
            Log(e.ToString());
        }
    }
}
