// Stand-in for the host application's common data types: only what the FTP plug-in uses.
namespace DalleRex.Data
{
    /// <summary>A file fetched from an FTP server, as the plug-in hands it to the host, or a message to send.</summary>
    public class FTPMessage
    {
        public enum FtpDataType { LogData, Alarm, AlarmClear, Command, Invalid }

        public FTPMessage(string serialNumber, byte[] data, string loggerType, FtpDataType dataType, string fullPath, string destinationFullPath, string preIdentifier)
        {
            SerialNumber = serialNumber;
            Data = data;
            LoggerType = loggerType;
            DataType = dataType;
            FullPath = fullPath;
            DestinationFullPath = destinationFullPath;
            PreIdentifier = preIdentifier;
        }

        public string SerialNumber { get; }
        public byte[] Data { get; }
        public string LoggerType { get; }
        public FtpDataType DataType { get; }
        public string FullPath { get; }
        public string DestinationFullPath { get; }
        public string PreIdentifier { get; }
        public string Details { get; set; }
    }

    public class PWObject { }
}
