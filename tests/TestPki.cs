/*
 * Builds the shared test PKI once per process, in the static constructor that runs on first use.
 * Two PKIs are made under a temp folder keyed by process id. A CRL server, an OCSP responder and a
 * TSA stub are started on fixed localhost ports, each logging to server-port.log in Dir. The
 * "down" PKI gets DownPort and DownPort + 1 as its OCSP and CRL ports, and nothing is started
 * there. The servers are killed when the process exits or the domain unloads. The remaining
 * helpers give file paths, certificates from the .p12 files, a ready ManageCert, and Tool for
 * running commands in Dir.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;

namespace Org.Melrotor.MisaTo.Tests
{
    /// <summary>
    /// The test PKI (pki/make-pki.sh), made once a run, with its CRL server, OCSP responder and
    /// TSA on 127.0.0.1. A second PKI ("Down") points at ports where nothing answers.
    /// </summary>
    public static class TestPki
    {
        /// <summary>
        /// These ports must be free on the machine, including DownPort + 1 (18091), which the down
        /// PKI uses for its CRL.
        /// </summary>
        public const int CrlPort = 18080, OcspPort = 18081, TsaPort = 18082, DownPort = 18090;
        public static readonly string Dir;
        public static readonly string DownDir;
        /// <summary>
        /// The started servers are kept here so the exit handler can kill them.
        /// </summary>
        private static readonly List<Process> servers = new List<Process>();

        static TestPki()
        {
            // The process id in the name gives each test process its own PKI.
            string root = Path.Combine(Path.GetTempPath(), "misato-pki-" + Process.GetCurrentProcess().Id);
            Dir = Path.Combine(root, "up");
            DownDir = Path.Combine(root, "down");
            string script = Path.Combine(ProgramRun.Root, "tests", "pki", "make-pki.sh");
            // Run waits for each script to finish, but does not check its exit code.
            Run("bash", "\"" + script + "\" \"" + Dir + "\"", null);
            // The environment string has the form NAME=VALUE;NAME=VALUE.
            Run("bash", "\"" + script + "\" \"" + DownDir + "\"", "OCSP_PORT=" + DownPort + ";CRL_PORT=" + (DownPort + 1));
            Start("python3", "-m http.server " + CrlPort + " --bind 127.0.0.1 --directory \"" + Dir + "\"", CrlPort);
            // Start sets the working directory to Dir, so the relative paths of the index, the
            // responder key and the CA resolve there.
            Start("openssl", "ocsp -index db/index.txt -port " + OcspPort + " -rsigner ocsp.crt -rkey ocsp.key -CA ca.crt -ignore_err", OcspPort);
            Start("python3", "\"" + Path.Combine(ProgramRun.Root, "stubs", "tsa", "tsa_server.py") + "\" " + TsaPort + " tsa.crt tsa.key ca.crt", TsaPort);
            // A server that has already exited throws on Kill, and that error is ignored.
            EventHandler stop = delegate
            {
                foreach (Process p in servers)
                    try { p.Kill(); } catch { }
            };
            AppDomain.CurrentDomain.ProcessExit += stop;
            AppDomain.CurrentDomain.DomainUnload += stop;
        }

        public static string TsaUrl
        {
            get { return "http://127.0.0.1:" + TsaPort + "/"; }
        }

        private static void Run(string file, string args, string env)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false };
            if (env != null)
                foreach (string kv in env.Split(';'))
                    psi.EnvironmentVariables[kv.Split('=')[0]] = kv.Split('=')[1];
            using (Process p = Process.Start(psi))
                p.WaitForExit();
        }

        private static void Start(string file, string args, int port)
        {
            // Standard input is redirected as well, so a server never reads the test runner's
            // console.
            ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = Dir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            Process p = Process.Start(psi);
            StreamWriter log = new StreamWriter(Path.Combine(Dir, "server-" + port + ".log")) { AutoFlush = true };
            // Both handlers write to one writer and can fire on different threads, hence the lock.
            p.OutputDataReceived += (s, e) => { lock (log) log.WriteLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { lock (log) log.WriteLine(e.Data); };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            servers.Add(p);
            // Ready once the port listens. It is not probed by connecting: openssl's responder
            // spins forever on a connection closed before its request.
            for (int i = 0; i < 100; i++)
            {
                // Active TCP listeners are polled up to 100 times, 100 ms apart, about ten
                // seconds. If the port never appears, the method returns anyway.
                foreach (System.Net.IPEndPoint listener in System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners())
                    if (listener.Port == port)
                        return;
                Thread.Sleep(100);
            }
        }

        public static string File(string name)
        {
            return Path.Combine(Dir, name);
        }

        public static X509Certificate2 Certificate(string name, bool down = false)
        {
            // Exportable keeps the private key usable by code that exports it, such as signing
            // with .NET types.
            return new X509Certificate2(Path.Combine(down ? DownDir : Dir, name + ".p12"), "test", X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// A certificate manager for a signer of the PKI, its CA among the extra certificates.
        /// </summary>
        public static ManageCert Manager(string name, bool down = false)
        {
            ManageCert mgr = new ManageCert();
            mgr.SetCertificate(Certificate(name, down));
            mgr.ExtraStore.Add(new X509Certificate2(Path.Combine(down ? DownDir : Dir, "ca.crt")));
            // The chain is built only after the CA is added, so it can reach the CA.
            mgr.BuildChain();
            return mgr;
        }

        /// <summary>
        /// Runs a command in the PKI folder and returns its exit code and output.
        /// </summary>
        public static int Tool(string file, string args, out string output)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = Dir, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                // Standard error is drained asynchronously while standard output is read, so
                // neither pipe can fill and block the tool. The output holds all of stdout
                // followed by stderr, not interleaved.
                var err = p.StandardError.ReadToEndAsync();
                output = p.StandardOutput.ReadToEnd() + err.Result;
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
