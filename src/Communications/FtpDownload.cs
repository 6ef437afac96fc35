using System;
using System.Collections.Generic;
using System.Threading;

namespace Valmebex.Communications.FTP
{
    /// <summary>
    /// The download window's own connection to one server, and manual downloads over it. Its
    /// events are raised by the FtpManager that owns it.
    /// </summary>
    public class FtpDownload
    {
        public delegate void FilesToDownloadEventHandler(object sender, int fileCount);

        private readonly FtpManager m_Manager;
        private FtpClient m_Client;
        private Exception m_LastException;
        private volatile bool m_Cancel;

        internal FtpDownload(FtpManager manager)
        {
            m_Manager = manager;
        }

        public bool IsManualConnected
        {
            get { return m_Client != null; }
        }

        public Exception GetLastException()
        {
            return m_LastException;
        }

        public void ConnectForManualDownload(FtpClientSettings settings)
        {
            CloseManualDownload();
            FtpClient client = new FtpClient(settings, ValmebexFtp.MessageLogSession.Manual, m_Manager);
            try
            {
                client.Connect();
                m_Client = client;
            }
            catch (Exception ex)
            {
                client.Dispose();
                m_LastException = ex;
            }
        }

        /// <summary>The folder's files and folders ("" is the root); empty when it could not be listed.</summary>
        public List<ValmebexFtpStorage> ListDownloadDirectory(string folder)
        {
            FtpClient client = m_Client;
            try
            {
                if (client != null)
                    return client.List(folder);
            }
            catch (Exception ex)
            {
                m_LastException = ex;
            }
            return new List<ValmebexFtpStorage>();
        }

        /// <summary>
        /// On a worker thread: fetches the serial numbers' files, unread and archived, whose time
        /// lies within start..end. FilesToDownload gives their count first, then each file is raised
        /// through ManualDownloadFileReceived and, when all have come uncancelled, handed on.
        /// </summary>
        public void ManualDownload(string loggerType, List<string> serialNumbers, DateTime start, DateTime end)
        {
            m_Cancel = false;
            FtpClient client = m_Client;
            new Thread(delegate ()
            {
                List<ValmebexFtpStorage> files = new List<ValmebexFtpStorage>();
                foreach (string serial in serialNumbers)
                {
                    foreach (string folder in new string[] { FtpClient.PathCombine(loggerType, serial), FtpClient.ArchiveFolder(loggerType, serial) })
                        files.AddRange(ListDownloadDirectory(folder).FindAll(delegate (ValmebexFtpStorage file)
                        {
                            return !file.IsDirectory && file.Modified >= start && file.Modified <= end;
                        }));
                }
                m_Manager.OnFilesToDownload(files.Count);
                foreach (ValmebexFtpStorage file in files)
                {
                    if (m_Cancel)
                        break;
                    client.Fetch(file);
                    m_Manager.OnManualDownloadFileReceived(file);
                }
                if (!m_Cancel)
                    m_Manager.HandOnManualQueue();
            }) { IsBackground = true, Name = "Manual Download" }.Start();
        }

        public void CancelManualDownload()
        {
            m_Cancel = true;
        }

        public void CloseManualDownload()
        {
            m_Cancel = true;
            FtpClient client = m_Client;
            m_Client = null;
            if (client != null)
                client.Dispose();
        }
    }
}
