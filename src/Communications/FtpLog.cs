using System;
using System.Collections.Generic;

namespace Valmebex.Communications.FTP
{
    /// <summary>The FTP requests and replies kept for the Diagnostics window, one row of text each.</summary>
    public class FtpLog
    {
        private readonly List<string[]> m_Entries = new List<string[]>();

        /// <summary>The row for one entry: time, server, session, state and message.</summary>
        public static string[] Entry(FtpClientSettings settings, ValmebexFtp.MessageLogSession session, FtpClient.MessageState state, DateTime dt, string message)
        {
            return new string[] { dt.ToString("HH:mm:ss.fff"), settings.ServerName, session.ToString(), state.ToString(), message };
        }

        public void Add(FtpClientSettings settings, ValmebexFtp.MessageLogSession session, FtpClient.MessageState state, DateTime dt, string message)
        {
            lock (m_Entries)
                m_Entries.Add(Entry(settings, session, state, dt, message));
        }

        public string[][] Entries
        {
            get { lock (m_Entries) return m_Entries.ToArray(); }
        }
    }
}
