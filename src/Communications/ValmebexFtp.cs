using System;
using Valmebex.Communications.FTP.Storage;

namespace Valmebex.Communications.FTP
{
    /// <summary>
    /// The delegate types of the FTP library's events, and the kinds of session its message log
    /// tells apart.
    /// </summary>
    public static class ValmebexFtp
    {
        public enum MessageLogSession { Automatic, Manual, Upload }

        public delegate void MessageLog(MessageLogSession session, FtpClientSettings settings, FtpClient.MessageState state, DateTime dt, string message);
        public delegate void FileReceivedEventHandler(object sender, ValmebexFtpStorage file);
        public delegate void ManualDownloadFileReceivedEventHandler(object sender, ValmebexFtpStorage file);
        public delegate void ErrorOccurredEventHandler(object sender, FtpMessage error);
    }

    /// <summary>
    /// A file on a server, as listed, with what fetching it gave: its data in Cache, or the Error
    /// that stopped it and an empty Cache. Paths run from the FTP user's root:
    /// /&lt;logger type&gt;[/&lt;archive folder&gt;]/&lt;serial number&gt;/&lt;file&gt;.
    /// </summary>
    public class ValmebexFtpStorage : FtpStorage
    {
        public ValmebexFtpStorage(string fullPath, bool isDirectory, DateTime modified, long size) : base(fullPath, isDirectory)
        {
            Modified = modified;
            Details = size + " bytes, " + modified.ToString("G");
            Cache = new byte[0];
        }

        public DateTime Modified { get; private set; }
        public string Details { get; private set; }
        public byte[] Cache { get; internal set; }
        public Exception Error { get; internal set; }
        public string DestinationFullPath { get; internal set; }

        public string Path { get { return FullPath.Substring(0, FullPath.LastIndexOf('/')); } }
        public string LoggerTypeFolder { get { return FullPath.Split('/')[1]; } }
        public string SerialNumberFolder { get { return Path.Substring(Path.LastIndexOf('/') + 1); } }

        public byte[] GetData()
        {
            return Cache;
        }
    }

    /// <summary>What the library reports through ErrorOccurred.</summary>
    public class FtpMessage
    {
        public enum FtpErrorType { Exception, ConfigError, Information }

        public FtpMessage(FtpErrorType errorType, FtpClientSettings ftpClientInfo, string message, Exception exception)
        {
            ErrorType = errorType;
            FtpClientInfo = ftpClientInfo;
            Message = message;
            Exception = exception;
        }

        public FtpErrorType ErrorType { get; private set; }
        public FtpClientSettings FtpClientInfo { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
    }
}

namespace Valmebex.Communications.FTP.Storage
{
    /// <summary>A file or folder on a server.</summary>
    public class FtpStorage
    {
        public FtpStorage(string fullPath, bool isDirectory)
        {
            FullPath = fullPath;
            IsDirectory = isDirectory;
        }

        public string FullPath { get; private set; }
        public bool IsDirectory { get; private set; }
        public string Name { get { return FullPath.Substring(FullPath.LastIndexOf('/') + 1); } }
    }
}
