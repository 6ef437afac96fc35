/*
 * Provides the test fixture: TestHost records the plug-in's calls into the host, and
 * PlugInTestBase gives each test its own pyftpdlib server on a free loopback port, its own
 * settings folder, helpers to put files and start the plug-in, and teardown. A test calls Put and
 * Start, then polls with WaitFor; Dispose ends the plug-in, kills the server and deletes the
 * temporary folder. Parallel runs are turned off for the assembly, which matters because each test
 * sets the process-wide XDG_CONFIG_HOME.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DalleRex.Data;
using DalleRex.PlugIn;
using Valmebex.Communications.FTP;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FtpPluginTests
{
    /// <summary>The host's side of the plug-in's calls, recorded for the tests.</summary>
    public class TestHost : IHostBI
    {
        /// <summary>
        /// Each entry is prefixed M, W or E by kind, which tests match with StartsWith; writers
        /// lock on the host because plug-in threads add entries.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        public readonly List<FTPMessage> Files = new List<FTPMessage>();
        /// <summary>
        /// Returned for every ExecuteReturn, whatever the command; a test may replace it before
        /// Start.
        /// </summary>
        public string[] LoggerNames = { "TypeA" };

        public void Message(string message) { lock (this) Messages.Add("M " + message); }
        public void WarningMessage(string message) { lock (this) Messages.Add("W " + message); }
        public void ErrorMessage(string message) { lock (this) Messages.Add("E " + message); }

        /// <summary>
        /// Only newftpfile commands are recorded, and the cast throws if ArgIn is not an
        /// FTPMessage.
        /// </summary>
        public void Execute(PlugCmd cmd)
        {
            if (cmd.Cmd == "newftpfile")
                lock (this) Files.Add((FTPMessage)cmd.ArgIn);
        }

        public void ExecuteReturn(PlugCmd cmd, out ArrayList replies)
        {
            replies = new ArrayList();
            foreach (string name in LoggerNames)
                replies.Add(new PlugCmd(this, "", cmd.Cmd, null) { ArgOut = name });
        }

        /// <summary>
        /// Does nothing, since the tests create forms by calling CreateForm themselves.
        /// </summary>
        public void CreatePlugInForm(IPlugBI plugIn, int formID, object data, PlugInFormFlags flags) { }

        /// <summary>
        /// FormTop is left null.
        /// </summary>
        public AppInfo GetAppInfo() { return new AppInfo(); }
    }

    /// <summary>
    /// Each test gets a pyftpdlib server on a free port over its own folder, and its own settings
    /// folder; the plug-in is started as the host starts it and ended with the test.
    /// </summary>
    public abstract class PlugInTestBase : IDisposable
    {
        /// <summary>
        /// One unique temporary folder per test holds both the FTP root and the settings, so
        /// Dispose removes everything with one delete.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Process m_Server;
        protected readonly int Port;
        protected readonly TestHost Host = new TestHost();
        protected FtpPlugin.FtpPlugin PlugIn;

        protected PlugInTestBase()
        {
            Directory.CreateDirectory(Root);
            // On Linux .NET takes the application-data folder from XDG_CONFIG_HOME, so settings
            // saved there land in this test's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(m_Dir, "config"));
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the server to use.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The -w option grants write access, which moving and storing files need, and -d
            // serves Root; standard error is read asynchronously so the server's log never fills
            // the pipe.
            m_Server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -u user -P pass -w -d " + Root) { UseShellExecute = false, RedirectStandardError = true });
            m_Server.BeginErrorReadLine();
            // Retries a TCP connect until the server accepts, so no test talks to a server still
            // starting; after 15 seconds it throws.
            Assert(WaitFor(delegate
            {
                try { using (new TcpClient("127.0.0.1", Port)) return true; }
                catch (SocketException) { return false; }
            }), "the FTP server did not start");
        }

        protected string Root { get { return Path.Combine(m_Dir, "ftp"); } }

        protected FtpClientSettings Server(string password = "pass")
        {
            return new FtpClientSettings { ServerName = "127.0.0.1", Port = Port, UserName = "user", Password = password };
        }

        protected FtpManager Manager
        {
            // Reads the plug-in's private m_FtpManager field by reflection; if that field is
            // renamed, GetField returns null and every test using Manager fails.
            get { return (FtpManager)typeof(FtpPlugin.FtpPlugin).GetField("m_FtpManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(PlugIn); }
        }

        /// <summary>
        /// Creates missing folders; the optional time sets the last-write time, which the manual
        /// download test uses as the file's date.
        /// </summary>
        protected void Put(string path, string text, DateTime? time = null)
        {
            string full = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
            if (time.HasValue)
                File.SetLastWriteTime(full, time.Value);
        }

        /// <summary>Stores the settings and starts the plug-in as the host does.</summary>
        protected void Start(bool enabled, int interval, params FtpClientSettings[] servers)
        {
            // Saved before the plug-in is created, so the settings are in place when it starts.
            new FtpSettings { IsEnabled = enabled, Interval = interval, ClientSettings = servers.ToList() }.Save();
            PlugIn = new FtpPlugin.FtpPlugin { Host = Host };
            PlugIn.Init();
            // Sent after Init, the same order HostForm uses once its window is shown.
            PlugIn.Exec(new PlugCmd(Host, "", "postinitall", null));
        }

        /// <summary>Runs the message loop until the condition holds, for 15 seconds at most.</summary>
        protected static bool WaitFor(Func<bool> condition)
        {
            // 300 rounds with a 50 ms sleep make the 15 seconds; DoEvents lets window updates and
            // calls marshalled to this thread run while waiting.
            for (int i = 0; i < 300; i++)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>
        /// Throws so that a failed server start stops the test inside the constructor.
        /// </summary>
        private static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }

        public void Dispose()
        {
            // PlugIn is still null when a test ends before calling Start.
            if (PlugIn != null)
                PlugIn.Term();
            // The server is stopped before its folder is deleted.
            m_Server.Kill();
            Directory.Delete(m_Dir, true);
        }
    }
}
