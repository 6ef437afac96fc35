using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using DalleRex.Data;

namespace Valmebex.Communications.FTP
{
    /// <summary>
    /// Polls the configured servers on a worker thread, hands each unread file on through
    /// NewFileReceived and archives it on the server, and stores messages on a server.
    /// Events are raised on worker threads.
    /// </summary>
    public class FtpManager
    {
        /// <summary>Folders on a server that hold no serial numbers. The first is where fetched files are archived.</summary>
        public static List<string> FtpSystemFolders = new List<string> { "Archive" };

        private int m_Interval;
        private List<FtpClientSettings> m_Clients;
        private Thread m_PollThread;
        private readonly ManualResetEvent m_Stop = new ManualResetEvent(false);
        // The servers whose unread files are being downloaded.
        private readonly List<FtpClientSettings> m_Downloading = new List<FtpClientSettings>();
        // Manually fetched files not yet handed on.
        private readonly Queue<ValmebexFtpStorage> m_ManualQueue = new Queue<ValmebexFtpStorage>();

        public event ValmebexFtp.MessageLog MessageLog;
        public event ValmebexFtp.FileReceivedEventHandler NewFileReceived;
        public event ValmebexFtp.ErrorOccurredEventHandler ErrorOccurred;
        public event ValmebexFtp.ManualDownloadFileReceivedEventHandler ManualDownloadFileReceived;
        public event FtpDownload.FilesToDownloadEventHandler FilesToDownload;

        public FtpManager(int interval, List<FtpClientSettings> clients)
        {
            m_Interval = interval;
            m_Clients = clients;
            FtpDownload = new FtpDownload(this);
        }

        public FtpDownload FtpDownload { get; private set; }

        public void StartAll()
        {
            if (m_PollThread != null)
                return;
            m_Stop.Reset();
            m_PollThread = new Thread(Poll) { IsBackground = true, Name = "FTP Poll" };
            m_PollThread.Start();
        }

        public void Shutdown()
        {
            m_Stop.Set();
            if (m_PollThread != null)
                m_PollThread.Join();
            m_PollThread = null;
        }

        public void Restart(FtpSettings settings)
        {
            Shutdown();
            m_Interval = settings.Interval;
            m_Clients = settings.ClientSettings;
            if (settings.IsEnabled)
                StartAll();
        }

        private void Poll()
        {
            do
            {
                foreach (FtpClientSettings settings in m_Clients.ToArray())
                {
                    if (BeginDownload(settings))
                        DownloadUnread(settings, null);
                }
            } while (!m_Stop.WaitOne(m_Interval * 1000));
        }

        private bool BeginDownload(FtpClientSettings settings)
        {
            lock (m_Downloading)
            {
                if (m_Downloading.Contains(settings))
                    return false;
                m_Downloading.Add(settings);
                return true;
            }
        }

        private void EndDownload(FtpClientSettings settings, FtpClient client)
        {
            if (client != null)
                client.Dispose();
            lock (m_Downloading)
                m_Downloading.Remove(settings);
        }

        /// <summary>
        /// Fetches every file under &lt;logger type&gt;/&lt;serial number&gt;/ and hands it on, then ends
        /// the download that BeginDownload began. A null client connects first.
        /// </summary>
        private void DownloadUnread(FtpClientSettings settings, FtpClient client)
        {
            try
            {
                if (client == null)
                {
                    client = new FtpClient(settings, ValmebexFtp.MessageLogSession.Automatic, this);
                    client.Connect();
                }
                foreach (ValmebexFtpStorage type in client.List(""))
                {
                    if (!type.IsDirectory)
                        continue;
                    foreach (ValmebexFtpStorage serial in client.List(type.FullPath))
                    {
                        if (!serial.IsDirectory || FtpSystemFolders.Contains(serial.Name))
                            continue;
                        foreach (ValmebexFtpStorage file in client.List(serial.FullPath))
                        {
                            if (file.IsDirectory)
                                continue;
                            client.Fetch(file);
                            NewFileReceived?.Invoke(this, file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new FtpMessage(FtpMessage.FtpErrorType.Exception, settings, "Could not download the unread files", ex));
            }
            finally
            {
                EndDownload(settings, client);
            }
        }

        /// <summary>
        /// Starts a download of the server's unread files at once. isDownloading is true when one is
        /// already running. False when the server cannot be reached.
        /// </summary>
        public bool ForceNewDataCheck(FtpClientSettings settings, out bool isDownloading)
        {
            isDownloading = !BeginDownload(settings);
            if (isDownloading)
                return true;
            FtpClient client = new FtpClient(settings, ValmebexFtp.MessageLogSession.Automatic, this);
            try
            {
                client.Connect();
            }
            catch (Exception)
            {
                EndDownload(settings, client);
                return false;
            }
            new Thread(delegate () { DownloadUnread(settings, client); }) { IsBackground = true, Name = "FTP Check" }.Start();
            return true;
        }

        /// <summary>The configured server with the Uri's host and port and the credential's user name, else null.</summary>
        public static FtpClientSettings FindServer(Uri uri, NetworkCredential credential, List<FtpClientSettings> clients)
        {
            return clients.Find(delegate (FtpClientSettings client)
            {
                return string.Equals(client.ServerName, uri.Host, StringComparison.OrdinalIgnoreCase) && client.Port == uri.Port && client.UserName == credential.UserName;
            });
        }

        /// <summary>Stores each message's data on the server as folder/&lt;file name of its FullPath&gt;. True when all were stored.</summary>
        public bool Upload(FtpClientSettings settings, List<FTPMessage> messages, string folder)
        {
            if (settings == null)
            {
                ErrorOccurred?.Invoke(this, new FtpMessage(FtpMessage.FtpErrorType.ConfigError, null, "No FTP server is set up for these messages", null));
                return false;
            }
            try
            {
                using (FtpClient client = new FtpClient(settings, ValmebexFtp.MessageLogSession.Upload, this))
                {
                    client.Connect();
                    foreach (FTPMessage message in messages)
                        client.Upload(message.Data, FtpClient.PathCombine(folder, Path.GetFileName(message.FullPath)));
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new FtpMessage(FtpMessage.FtpErrorType.Exception, settings, "Could not send the messages", ex));
                return false;
            }
        }

        public void ClearManualDownloadQueue()
        {
            lock (m_ManualQueue)
                m_ManualQueue.Clear();
        }

        internal void OnMessageLog(ValmebexFtp.MessageLogSession session, FtpClientSettings settings, FtpClient.MessageState state, string message)
        {
            MessageLog?.Invoke(session, settings, state, DateTime.Now, message);
        }

        internal void OnFilesToDownload(int fileCount)
        {
            FilesToDownload?.Invoke(this, fileCount);
        }

        internal void OnManualDownloadFileReceived(ValmebexFtpStorage file)
        {
            ManualDownloadFileReceived?.Invoke(this, file);
            lock (m_ManualQueue)
                m_ManualQueue.Enqueue(file);
        }

        /// <summary>Hands the queued manually fetched files on through NewFileReceived, in the order they came.</summary>
        internal void HandOnManualQueue()
        {
            while (true)
            {
                ValmebexFtpStorage file;
                lock (m_ManualQueue)
                {
                    if (m_ManualQueue.Count == 0)
                        return;
                    file = m_ManualQueue.Dequeue();
                }
                NewFileReceived?.Invoke(this, file);
            }
        }
    }
}
