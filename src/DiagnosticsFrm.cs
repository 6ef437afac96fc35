/*
 * Shows the plug-in's FTP message log as one list row per entry: time, server, session, state and
 * message. The constructor first copies the rows already kept in the source plug-in's Log, then
 * subscribes to the manager's MessageLog so later requests and replies are appended live. Rows
 * from either source pass through AddEntry, which moves work from worker threads onto the UI
 * thread. Dispose removes the subscription.
 */
using System;
using System.Windows.Forms;
using DalleRex.PlugIn;
using Valmebex.Communications.FTP;

namespace FtpPlugin
{
    /// <summary>Lists the plug-in's FTP message log, and the new entries as they come.</summary>
    public class DiagnosticsFrm : Form
    {
        /// <summary>
        /// Lets BeginInvoke call AddEntry again on the UI thread with the same row.
        /// </summary>
        private delegate void AddEntryDelegate(string[] entry);

        private FtpManager m_FtpManager;

        public DiagnosticsFrm(IPlugBI a_SourcePlugIn, FtpManager a_FtpManager, FtpSettings a_FtpSettings)
        {
            InitializeComponent();
            m_FtpManager = a_FtpManager;
            foreach (string[] entry in (a_SourcePlugIn as FtpPlugin).Log.Entries)
                AddEntry(entry);
            m_FtpManager.MessageLog += new ValmebexFtp.MessageLog(m_FtpManager_MessageLog);
        }

        /// <summary>
        /// Formats with FtpLog.Entry, so live rows have the same columns as the stored ones.
        /// </summary>
        private void m_FtpManager_MessageLog(ValmebexFtp.MessageLogSession session, FtpClientSettings settings, FtpClient.MessageState state, DateTime dt, string message)
        {
            AddEntry(FtpLog.Entry(settings, session, state, dt, message));
        }

        private void AddEntry(string[] entry)
        {
            // Entries come on worker threads and are added on the UI thread.
            if (this.InvokeRequired)
                this.BeginInvoke(new AddEntryDelegate(AddEntry), new object[] { entry });
            else
                lsvLog.Items.Add(new ListViewItem(entry)).EnsureVisible();
        }

        protected override void Dispose(bool disposing)
        {
            // A new delegate over the same target and method compares equal, so this removes the
            // handler added in the constructor.
            m_FtpManager.MessageLog -= new ValmebexFtp.MessageLog(m_FtpManager_MessageLog);
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lsvLog = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // lsvLog
            // 
            this.lsvLog.Columns.Add("Time", 90);
            this.lsvLog.Columns.Add("Server", 110);
            this.lsvLog.Columns.Add("Session", 80);
            this.lsvLog.Columns.Add("State", 60);
            this.lsvLog.Columns.Add("Message", 400);
            this.lsvLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvLog.FullRowSelect = true;
            this.lsvLog.Name = "lsvLog";
            this.lsvLog.View = System.Windows.Forms.View.Details;
            // 
            // DiagnosticsFrm
            // 
            this.ClientSize = new System.Drawing.Size(760, 360);
            this.Controls.Add(this.lsvLog);
            this.Name = "DiagnosticsFrm";
            this.Text = "FTP Diagnostics";
            this.ResumeLayout(false);
        }

        private ListView lsvLog;
    }
}
