/*
 * Exercises the FTP plug-in end to end against the local FTP server that PlugInTestBase starts for
 * each test. A test puts files under the server root, starts the plug-in with stored settings,
 * then checks what reached the TestHost as files and messages and what is left on the server.
 * Downloads and window updates finish later, so checks go through WaitFor, which pumps the message
 * loop. The tests cover automatic polling, a refused login, sending, applying the options page,
 * the download window, manual download and a forced check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using DalleRex.Data;
using DalleRex.PlugIn;
using Valmebex.Communications.FTP;
using Xunit;

namespace FtpPluginTests
{
    public class PlugInTests : PlugInTestBase
    {
        [Fact]
        public void AutomaticDownload_HandsEachUnreadFileOnOnceByThePathRules()
        {
            // The test expects one type per file name: a logdata name is LogData even with ALARM
            // inside it, names starting with ALARM_, ALMCLR_ and CMD_ give Alarm, AlarmClear and
            // Command, and any other name gives Invalid.
            Put("TypeA/S1/logdata_ALARM_1.csv", "1,2");
            Put("TypeA/S2/ALARM_2.csv", "a");
            Put("TypeA/S2/ALMCLR_3.csv", "c");
            Put("TypeA/S2/CMD_4.txt", "d");
            Put("TypeA/S2/other.txt", "e");
            // A link out of the server's root is listed but cannot be fetched.
            System.Diagnostics.Process.Start("ln", "-s /etc/hostname " + Path.Combine(Root, "TypeA/S2/logdata_bad.csv")).WaitForExit();
            Start(true, 1, Server());

            // TestHost answers every ExecuteReturn with its LoggerNames, which default to TypeA,
            // so the plug-in should report just that type.
            Assert.Equal(new[] { "TypeA" }, PlugIn.LoggerNames);
            // Enabled settings show the toolbar; the options-page test checks that disabled
            // settings hide it.
            Assert.True(PlugIn.ToolBars[0].Visible);
            // The link outside the root yields a warning naming its server path, while the other
            // five files still arrive.
            Assert.True(WaitFor(() => Host.Files.Count == 5 && Host.Messages.Any(m => m.StartsWith("W /TypeA/S2/logdata_bad.csv"))));
            // Waits on past the first download so that a file handed on a second time would raise
            // the count above 5.
            System.Threading.Thread.Sleep(2500);
            Assert.Equal(5, Host.Files.Count);

            // ToDictionary throws on a repeated file name, so this step also fails if the same
            // file were handed on twice.
            var byName = Host.Files.ToDictionary(f => Path.GetFileName(f.FullPath));
            FTPMessage logData = byName["logdata_ALARM_1.csv"];
            // Serial number and logger type come from the folder path TypeA/S1, and the
            // destination keeps the file name under TypeA/Archive/S1.
            Assert.Equal(new object[] { "S1", "TypeA", FTPMessage.FtpDataType.LogData, "", "1,2", "/TypeA/Archive/S1/logdata_ALARM_1.csv" },
                new object[] { logData.SerialNumber, logData.LoggerType, logData.DataType, logData.PreIdentifier, Encoding.ASCII.GetString(logData.Data), logData.DestinationFullPath });
            Assert.Equal(new object[] { FTPMessage.FtpDataType.Alarm, "ALARM" }, new object[] { byName["ALARM_2.csv"].DataType, byName["ALARM_2.csv"].PreIdentifier });
            Assert.Equal(new object[] { FTPMessage.FtpDataType.AlarmClear, "ALMCLR" }, new object[] { byName["ALMCLR_3.csv"].DataType, byName["ALMCLR_3.csv"].PreIdentifier });
            Assert.Equal(FTPMessage.FtpDataType.Command, byName["CMD_4.txt"].DataType);
            Assert.Equal(FTPMessage.FtpDataType.Invalid, byName["other.txt"].DataType);
            Assert.True(File.Exists(Path.Combine(Root, "TypeA/Archive/S1/logdata_ALARM_1.csv")));
            // S2 must be left holding only the link that could not be fetched, so the four fetched
            // files were taken out of it.
            Assert.Equal(new[] { "logdata_bad.csv" }, Directory.GetFileSystemEntries(Path.Combine(Root, "TypeA/S2")).Select(Path.GetFileName));
        }

        [Fact]
        public void ServerThatRefusesTheLogin_GivesTheHostAnError()
        {
            // Server("wrong") keeps the right user but gives a bad password; the error is expected
            // to start with the server address.
            Start(true, 60, Server("wrong"));
            Assert.True(WaitFor(() => Host.Messages.Any(m => m.StartsWith("E 127.0.0.1"))));
        }

        [Fact]
        public void SendMessages_StoresOnTheConfiguredServerOnly()
        {
            Start(false, 60, Server());
            // The stored name comes from the FullPath's file name, a.txt, placed under the remote
            // folder passed below.
            var messages = new List<FTPMessage> { new FTPMessage("", Encoding.ASCII.GetBytes("hello"), "", FTPMessage.FtpDataType.Invalid, "/local/a.txt", "", "") };
            // The argument array is, in order, the server Uri, the credential, the remote folder
            // and the message list.
            Func<int, string, bool> send = (port, user) => PlugIn.Exec(new PlugCmd(Host, "", "sendmessages",
                new object[] { new Uri("ftp://127.0.0.1:" + port), new NetworkCredential(user, "pass"), "out/box", messages }));

            Assert.True(send(Port, "user"));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(Root, "out/box/a.txt")));
            // Another user on the same server, then a port the configured server does not use:
            // both sends must return false.
            Assert.False(send(Port, "other"));
            Assert.False(send(Port + 1, "user"));
            // At least one of the refused sends is reported to the host as a warning.
            Assert.Contains(Host.Messages, m => m.StartsWith("W "));
        }

        [Fact]
        public void ApplyProperties_SavesThePageAndRestartsPolling()
        {
            // Disabled with no servers, so nothing polls and the toolbar stays hidden until the
            // page is applied.
            Start(false, 60);
            Assert.False(PlugIn.ToolBars[0].Visible);
            Put("TypeA/S1/logdata_1.csv", "1");
            // The page's controls are found by name, so renaming chkEnabled, nudInterval or
            // dgvServers breaks this test; grid columns are server, port, user and password.
            PWTabPage page = PlugIn.PropertyPages[0];
            ((CheckBox)page.PropertyPageControl.Controls["chkEnabled"]).Checked = true;
            ((NumericUpDown)page.PropertyPageControl.Controls["nudInterval"]).Value = 30;
            ((DataGridView)page.PropertyPageControl.Controls["dgvServers"]).Rows.Add("127.0.0.1", Port, "user", "pass");
            PlugIn.ApplyProperties(Host, new PlugInPropertiesEventArgs(page));

            // A new FtpSettings is expected to read back what ApplyProperties saved in this test's
            // settings folder.
            FtpSettings stored = new FtpSettings();
            Assert.Equal(new object[] { true, 30, "127.0.0.1", Port, "user", "pass" },
                new object[] { stored.IsEnabled, stored.Interval, stored.ClientSettings[0].ServerName, stored.ClientSettings[0].Port, stored.ClientSettings[0].UserName, stored.ClientSettings[0].Password });
            Assert.True(PlugIn.ToolBars[0].Visible);
            // Polling restarted with the new server must find the one file put before applying.
            Assert.True(WaitFor(() => Host.Files.Count == 1));
        }

        [Fact]
        public void DownloadWindow_ListsTheHostsLoggerTypesAndTheirSerialNumbers()
        {
            // Set before Start so the window gets both types; Other is on the server but not named
            // by the host and must not appear.
            Host.LoggerNames = new[] { "TypeA", "TypeB" };
            Put("TypeA/Archive/S0/f.csv", "0");
            Put("TypeA/S1/f.csv", "1");
            Put("TypeB/S2/f.csv", "2");
            Put("Other/S3/f.csv", "3");
            Start(true, 60, Server());
            using (Form form = (Form)PlugIn.CreateForm(1, null))
            {
                form.Show();
                TreeView tree = (TreeView)form.Controls.Find("treeLoggerTypes", true)[0];
                ListView serials = (ListView)form.Controls.Find("lsvFileDetails", true)[0];
                // Both lists fill only after the window is shown, so the test waits for them.
                Assert.True(WaitFor(() => tree.Nodes.Count == 2 && serials.Items.Count > 0));
                Assert.Equal(new[] { "TypeA", "TypeB" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Only S1 is listed: S0 lies only under Archive, and the TypeB and Other serials
                // are absent.
                Assert.Equal(new[] { "S1" }, serials.Items.Cast<ListViewItem>().Select(i => i.Text));
                form.Close();
            }
            // A closed window gets no more download events: a later manual download still reaches the host.
            Manager.FtpDownload.ConnectForManualDownload(Server());
            // MinValue to MaxValue accepts every date, and S0 is fetched from the Archive folder
            // even though the closed window no longer lists it.
            Manager.FtpDownload.ManualDownload("TypeA", new List<string> { "S0" }, DateTime.MinValue, DateTime.MaxValue);
            Assert.True(WaitFor(() => Host.Files.Exists(f => f.SerialNumber == "S0")));
        }

        [Fact]
        public void ManualDownload_FetchesTheChosenSerialsWithinTheDatesAndHandsThemOn()
        {
            // Files are dated at this fixed time, and the download below spans one day on either
            // side of it.
            DateTime march = new DateTime(2026, 3, 10, 12, 0, 0);
            Put("TypeA/S1/in1.csv", "1", march);
            Put("TypeA/Archive/S2/in2.csv", "2", march);
            // Dated a year earlier, so outside the range; it must stay on the server.
            Put("TypeA/S1/old.csv", "0", march.AddYears(-1));
            // S3 was not among the chosen serials, so it stays too.
            Put("TypeA/S3/in3.csv", "3", march);
            Start(false, 60, Server());
            List<string> events = new List<string>();
            // The handlers lock because they may run on another thread; the expected order is the
            // count first, then each file as it arrives.
            Manager.FilesToDownload += (sender, count) => { lock (events) events.Add("count " + count); };
            Manager.ManualDownloadFileReceived += (sender, file) => { lock (events) events.Add(file.Name); };

            Manager.FtpDownload.ConnectForManualDownload(Server());
            Assert.True(Manager.FtpDownload.IsManualConnected);
            Manager.FtpDownload.ManualDownload("TypeA", new List<string> { "S1", "S2" }, march.AddDays(-1), march.AddDays(1));
            Assert.True(WaitFor(() => Host.Files.Count == 2));
            // Two files match, in1 from S1 and in2 from S2's Archive folder, so count 2 comes
            // before both names.
            Assert.Equal(new[] { "count 2", "in1.csv", "in2.csv" }, events);
            Assert.Equal(new[] { "in1.csv", "in2.csv" }, Host.Files.Select(f => Path.GetFileName(f.FullPath)));
            // A file fetched manually from a serial folder is moved to the archive, as with
            // automatic download.
            Assert.True(File.Exists(Path.Combine(Root, "TypeA/Archive/S1/in1.csv")));
            Assert.True(File.Exists(Path.Combine(Root, "TypeA/S1/old.csv")));
            Assert.True(File.Exists(Path.Combine(Root, "TypeA/S3/in3.csv")));
        }

        [Fact]
        public void ForceNewDataCheck_StartsADownloadOrSaysTheServerCannotBeReached()
        {
            Put("TypeA/S1/logdata_1.csv", "1");
            Start(false, 60, Server());
            bool isDownloading;

            // True means the server was reached; isDownloading false means no download was already
            // running, so this call started one.
            Assert.True(Manager.ForceNewDataCheck(Server(), out isDownloading));
            Assert.False(isDownloading);
            Assert.True(WaitFor(() => Host.Files.Count == 1));
            FtpClientSettings closed = Server();
            // Points at a port where the test's server does not listen, so the check must return
            // false.
            closed.Port = Port + 1;
            Assert.False(Manager.ForceNewDataCheck(closed, out isDownloading));
        }
    }
}
