/*
 * Edits an FtpSettings object in the options dialog. The constructor loads its enabled flag,
 * interval and servers into the controls. The grid gets one row per server, with columns for
 * address, port, user name and password. CurrentFtpSettings writes the edited values back into
 * that same object and returns it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DalleRex.PlugIn;
using Valmebex.Communications.FTP;

namespace FtpPlugin
{
    /// <summary>The FTP setup page of the host's options dialog: enabled, interval and the servers.</summary>
    public class FtpProperties : UserControl
    {
        private FtpSettings m_FtpSettings;

        public FtpProperties(FtpSettings a_FtpSettings, FtpManager a_FtpManager, IPlugBI a_SourcePlugIn)
        {
            InitializeComponent();
            m_FtpSettings = a_FtpSettings;
            chkEnabled.Checked = a_FtpSettings.IsEnabled;
            // InitializeComponent has already set the range to 1..86400, so a stored interval
            // outside it throws ArgumentOutOfRangeException.
            nudInterval.Value = a_FtpSettings.Interval;
            foreach (FtpClientSettings server in a_FtpSettings.ClientSettings)
                dgvServers.Rows.Add(server.ServerName, server.Port, server.UserName, server.Password);
        }

        /// <summary>The settings as edited on the page.</summary>
        public FtpSettings CurrentFtpSettings
        {
            get
            {
                // Commits the cell still being edited, so its typed value is read below.
                dgvServers.EndEdit();
                m_FtpSettings.IsEnabled = chkEnabled.Checked;
                m_FtpSettings.Interval = (int)nudInterval.Value;
                // Builds a new list rather than clearing the old one, so a list handed out
                // earlier, such as the one a running FtpManager polls, stays unchanged.
                m_FtpSettings.ClientSettings = new List<FtpClientSettings>();
                foreach (DataGridViewRow row in dgvServers.Rows)
                {
                    // Skips the grid's empty placeholder row. Convert.ToInt32 accepts either the
                    // int from loading or typed text such as "21", and turns an empty cell into 0.
                    if (!row.IsNewRow)
                        m_FtpSettings.ClientSettings.Add(new FtpClientSettings { ServerName = (string)row.Cells[0].Value, Port = Convert.ToInt32(row.Cells[1].Value), UserName = (string)row.Cells[2].Value, Password = (string)row.Cells[3].Value });
                }
                // Returns the constructor's object, so the caller's settings are changed in place.
                return m_FtpSettings;
            }
        }

        private void InitializeComponent()
        {
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.lblInterval = new System.Windows.Forms.Label();
            this.nudInterval = new System.Windows.Forms.NumericUpDown();
            this.lblServers = new System.Windows.Forms.Label();
            this.dgvServers = new System.Windows.Forms.DataGridView();
            this.colServerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPort = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colUserName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.nudInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvServers)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.AutoSize = true;
            this.chkEnabled.Location = new System.Drawing.Point(8, 8);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Text = "Download from the FTP servers";
            // 
            // lblInterval
            // 
            this.lblInterval.AutoSize = true;
            this.lblInterval.Location = new System.Drawing.Point(8, 40);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Text = "Check every (seconds):";
            // 
            // nudInterval
            // 
            this.nudInterval.Location = new System.Drawing.Point(180, 38);
            this.nudInterval.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.nudInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudInterval.Name = "nudInterval";
            this.nudInterval.Size = new System.Drawing.Size(80, 20);
            // 
            // lblServers
            // 
            this.lblServers.AutoSize = true;
            this.lblServers.Location = new System.Drawing.Point(8, 72);
            this.lblServers.Name = "lblServers";
            this.lblServers.Text = "Servers:";
            // 
            // dgvServers
            // 
            this.dgvServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvServers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colServerName,
            this.colPort,
            this.colUserName,
            this.colPassword});
            this.dgvServers.Location = new System.Drawing.Point(8, 92);
            this.dgvServers.Name = "dgvServers";
            this.dgvServers.Size = new System.Drawing.Size(464, 200);
            // 
            // colServerName
            // 
            this.colServerName.HeaderText = "Server address";
            this.colServerName.Name = "colServerName";
            // 
            // colPort
            // 
            this.colPort.HeaderText = "Port";
            this.colPort.Name = "colPort";
            // 
            // colUserName
            // 
            this.colUserName.HeaderText = "User name";
            this.colUserName.Name = "colUserName";
            // 
            // colPassword
            // 
            this.colPassword.HeaderText = "Password";
            this.colPassword.Name = "colPassword";
            // 
            // FtpProperties
            // 
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.lblInterval);
            this.Controls.Add(this.nudInterval);
            this.Controls.Add(this.lblServers);
            this.Controls.Add(this.dgvServers);
            this.Name = "FtpProperties";
            this.Size = new System.Drawing.Size(480, 300);
            ((System.ComponentModel.ISupportInitialize)(this.nudInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvServers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CheckBox chkEnabled;
        private Label lblInterval;
        private NumericUpDown nudInterval;
        private Label lblServers;
        private DataGridView dgvServers;
        private DataGridViewTextBoxColumn colServerName;
        private DataGridViewTextBoxColumn colPort;
        private DataGridViewTextBoxColumn colUserName;
        private DataGridViewTextBoxColumn colPassword;
    }
}
