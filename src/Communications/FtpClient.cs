using System;
using System.Collections.Generic;
using System.IO;
using FluentFTP;

namespace Valmebex.Communications.FTP
{
    /// <summary>
    /// One connection to a configured server. Each request and reply is raised through the
    /// manager's MessageLog. Calls are made one at a time, so threads may share a connection.
    /// </summary>
    public class FtpClient : IDisposable
    {
        public enum MessageState { Request, Reply }

        private readonly FluentFTP.FtpClient m_Client;

        public FtpClient(FtpClientSettings settings, ValmebexFtp.MessageLogSession session, FtpManager manager)
        {
            m_Client = new FluentFTP.FtpClient(settings.ServerName, settings.UserName, settings.Password, settings.Port);
            m_Client.LegacyLogger = delegate (FtpTraceLevel level, string message)
            {
                MessageState state = message.StartsWith("Command:") ? MessageState.Request : MessageState.Reply;
                if (state == MessageState.Request || message.StartsWith("Response:"))
                    manager.OnMessageLog(session, settings, state, message.Substring(message.IndexOf(':') + 1).Trim());
            };
        }

        public static string PathCombine(string path, string name)
        {
            return path.TrimEnd('/') + "/" + name;
        }

        /// <summary>The folder that a logger's fetched files are moved to: /&lt;type&gt;/&lt;archive folder&gt;/&lt;serial number&gt;.</summary>
        internal static string ArchiveFolder(string loggerType, string serialNumber)
        {
            return PathCombine(PathCombine("/" + loggerType, FtpManager.FtpSystemFolders[0]), serialNumber);
        }

        public void Connect()
        {
            lock (m_Client)
                m_Client.Connect();
        }

        public List<ValmebexFtpStorage> List(string folder)
        {
            List<ValmebexFtpStorage> items = new List<ValmebexFtpStorage>();
            lock (m_Client)
            {
                foreach (FtpListItem item in m_Client.GetListing(folder))
                    items.Add(new ValmebexFtpStorage(item.FullName, item.Type == FtpObjectType.Directory, item.Modified.ToLocalTime(), item.Size));
            }
            return items;
        }

        /// <summary>
        /// Fetches the file into its Cache and, when it is unread, moves it into the archive folder
        /// of its logger type, so it is not fetched again. A failure leaves the Cache empty and sets Error.
        /// </summary>
        public void Fetch(ValmebexFtpStorage file)
        {
            string archive = ArchiveFolder(file.LoggerTypeFolder, file.SerialNumberFolder);
            try
            {
                byte[] data;
                lock (m_Client)
                {
                    if (!m_Client.DownloadBytes(out data, file.FullPath))
                        throw new IOException("Could not fetch " + file.FullPath);
                    if (file.Path != archive)
                    {
                        m_Client.CreateDirectory(archive);
                        m_Client.MoveFile(file.FullPath, PathCombine(archive, file.Name), FtpRemoteExists.Overwrite);
                    }
                }
                file.DestinationFullPath = PathCombine(archive, file.Name);
                file.Cache = data;
            }
            catch (Exception ex)
            {
                file.Error = ex;
            }
        }

        /// <summary>Stores the data as the file at path, creating its folder.</summary>
        public void Upload(byte[] data, string path)
        {
            lock (m_Client)
            {
                if (m_Client.UploadBytes(data, path, FtpRemoteExists.Overwrite, true) != FtpStatus.Success)
                    throw new IOException("Could not store " + path);
            }
        }

        public void Dispose()
        {
            lock (m_Client)
                m_Client.Dispose();
        }
    }
}
