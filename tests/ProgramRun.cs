/*
 * Starts the built MisaTo.exe under Mono as a child process, with HOME and the XDG folders pointed
 * into a fresh temporary home. Each ProgramRun therefore has configuration and data folders of its
 * own. Root is found by walking up from the test's folder to MisaTo.sln, and Bin is its bin
 * folder. RunIn waits for the exit, keeps the combined output in Output and returns the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Org.Melrotor.MisaTo.Tests
{
    /// <summary>
    /// Runs the built program (bin/MisaTo.exe) under Mono, with a home folder of its own so its
    /// configuration starts empty.
    /// </summary>
    public class ProgramRun
    {
        public static readonly string Root = FindRoot();
        public static readonly string Bin = Path.Combine(Root, "bin");

        public readonly string Home;
        /// <summary>
        /// Standard output followed by standard error of the last run.
        /// </summary>
        public string Output;
        /// <summary>More variables for the program's environment.</summary>
        public readonly System.Collections.Generic.Dictionary<string, string> Environment = new System.Collections.Generic.Dictionary<string, string>();

        public ProgramRun()
        {
            // The GUID keeps the homes of different runs apart; nothing here removes the folder.
            Home = Path.Combine(Path.GetTempPath(), "misato-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
        }

        public string ConfigFolder
        {
            // Built on the XDG_CONFIG_HOME that RunIn sets, so the tests find global.xml and
            // firma.xml here.
            get { return Path.Combine(Home, ".config", "Melrotor Systems", "MisaTo"); }
        }

        public string GlobalXml
        {
            get { return Path.Combine(ConfigFolder, "global.xml"); }
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up one folder at a time; TrimEnd drops a trailing separator, which would
            // otherwise make GetDirectoryName return the same folder.
            while (!File.Exists(Path.Combine(dir, "MisaTo.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        /// <summary>
        /// Runs MisaTo.exe with the arguments (under xvfb-run when there is no display) and
        /// returns its exit code; a run still going after the timeout is killed.
        /// </summary>
        public int Run(string args, int timeoutMs = 60000)
        {
            return RunIn(Bin, args, timeoutMs);
        }

        public int RunIn(string folder, string args, int timeoutMs = 60000)
        {
            // Without DISPLAY, xvfb-run -a gives the program a virtual X server on a free display
            // number.
            bool display = !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("DISPLAY"));
            ProcessStartInfo psi = new ProcessStartInfo(display ? "mono" : "xvfb-run",
                (display ? "" : "-a mono ") + "\"" + Path.Combine(folder, "MisaTo.exe") + "\" " + args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.EnvironmentVariables["HOME"] = Home;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Home, ".config");
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Home, ".local", "share");
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Applied after the fixed variables, so Environment can override them.
            foreach (var variable in Environment)
                psi.EnvironmentVariables[variable.Key] = variable.Value;
            using (Process p = Process.Start(psi))
            {
                // Both streams are read while the process runs, so neither pipe can fill up and
                // block the program.
                var stdout = p.StandardOutput.ReadToEndAsync();
                var stderr = p.StandardError.ReadToEndAsync();
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    // Waits again after Kill so ExitCode can be read.
                    p.WaitForExit();
                }
                Output = stdout.Result + stderr.Result;
                return p.ExitCode;
            }
        }
    }
}
