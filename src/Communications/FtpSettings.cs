using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Valmebex.Communications.FTP
{
    /// <summary>
    /// The plug-in's stored settings, kept in one XML file in the user's application data folder.
    /// A new FtpSettings holds what is stored, or the defaults (disabled, no servers) when nothing is.
    /// </summary>
    public class FtpSettings
    {
        // Set while the stored file is read, so the copy that XmlSerializer creates does not read it again.
        [ThreadStatic]
        private static bool s_Reading;

        public FtpSettings()
        {
            Interval = 60;
            ClientSettings = new List<FtpClientSettings>();
            if (!s_Reading)
                Load();
        }

        public bool IsEnabled { get; set; }

        /// <summary>Seconds between two polls of the servers.</summary>
        public int Interval { get; set; }

        public List<FtpClientSettings> ClientSettings { get; set; }

        private static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FtpPlugin", "FtpSettings.xml"); }
        }

        public void Load()
        {
            if (!File.Exists(FilePath))
                return;
            s_Reading = true;
            try
            {
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    FtpSettings stored = (FtpSettings)new XmlSerializer(typeof(FtpSettings)).Deserialize(stream);
                    IsEnabled = stored.IsEnabled;
                    Interval = stored.Interval;
                    ClientSettings = stored.ClientSettings;
                }
            }
            finally
            {
                s_Reading = false;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (FileStream stream = File.Create(FilePath))
                new XmlSerializer(typeof(FtpSettings)).Serialize(stream, this);
        }
    }

    /// <summary>One configured FTP server.</summary>
    public class FtpClientSettings
    {
        public FtpClientSettings()
        {
            Port = 21;
        }

        /// <summary>The server's address.</summary>
        public string ServerName { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public override string ToString()
        {
            return ServerName;
        }
    }
}
