/*
 * Holds the plug-in's user-facing English texts as compile-time constants in one static class.
 * Callers refer to a text by name instead of repeating the literal, so wording changes are made
 * here.
 */
namespace FtpPlugin
{
    /// <summary>The plug-in's texts.</summary>
    internal static class Language
    {
        public const string srReceived = "received";
        public const string srFtpDownloadTooltip = "FTP download";
        public const string srFtpSetup = "FTP Setup";
        public const string srNoMessagesToDownload = "There are no messages to download.";
        public const string srFailedToConnect = "Could not connect to the FTP server";
        public const string srNoDataSelected = "Select the serial numbers to download.";
        public const string srDownloadingFiles = "Downloading files";
        public const string srProcessing = "Processing";
        public const string srUnreadMessagesBeingDownloaded = "The unread messages are already being downloaded.";
        public const string srDownloadUnreadMessagesStarted = "The download of the unread messages has started.";
        public const string srCheckUnreadMessages = "Check Unread Messages";
    }
}
