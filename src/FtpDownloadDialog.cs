/*
 * Asks the user to confirm a manual download, listing the logger type, the selected serial numbers
 * and a period line. Both public constructors only build the period text and pass it to the
 * private one. OK and Cancel set the DialogResult that ShowDialog returns.
 */
using System;
using System.Windows.Forms;

namespace FtpPlugin
{
    /// <summary>Asks to confirm a manual download: the logger type, the serial numbers and the dates.</summary>
    public class FtpDownloadDialog : Form
    {
        /// <summary>
        /// The "g" format gives the short date and short time in the current culture.
        /// </summary>
        public FtpDownloadDialog(string loggerType, ListView.SelectedListViewItemCollection serialNumbers, DateTime start, DateTime end)
            : this(loggerType, serialNumbers, "From " + start.ToString("g") + " to " + end.ToString("g"))
        {
        }

        /// <summary>
        /// When readAll is false, the period line stays empty.
        /// </summary>
        public FtpDownloadDialog(string loggerType, ListView.SelectedListViewItemCollection serialNumbers, bool readAll)
            : this(loggerType, serialNumbers, readAll ? "All data" : string.Empty)
        {
        }

        private FtpDownloadDialog(string loggerType, ListView.SelectedListViewItemCollection serialNumbers, string period)
        {
            InitializeComponent();
            lblLoggerType.Text = "Download the data of these " + loggerType + " loggers?";
            // Copies only each selected item's Text, so the dialog does not hold the caller's list
            // items.
            foreach (ListViewItem item in serialNumbers)
                lstSerialNumbers.Items.Add(item.Text);
            lblPeriod.Text = period;
        }

        private void InitializeComponent()
        {
            this.lblLoggerType = new System.Windows.Forms.Label();
            this.lstSerialNumbers = new System.Windows.Forms.ListBox();
            this.lblPeriod = new System.Windows.Forms.Label();
            this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblLoggerType
            // 
            this.lblLoggerType.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLoggerType.Name = "lblLoggerType";
            this.lblLoggerType.Size = new System.Drawing.Size(320, 28);
            // 
            // lstSerialNumbers
            // 
            this.lstSerialNumbers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstSerialNumbers.Name = "lstSerialNumbers";
            // 
            // lblPeriod
            // 
            this.lblPeriod.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblPeriod.Name = "lblPeriod";
            this.lblPeriod.Size = new System.Drawing.Size(320, 28);
            // 
            // pnlButtons
            // 
            this.pnlButtons.AutoSize = true;
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.pnlButtons.Name = "pnlButtons";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            // 
            // FtpDownloadDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(320, 260);
            this.Controls.Add(this.lstSerialNumbers);
            this.Controls.Add(this.lblLoggerType);
            this.Controls.Add(this.lblPeriod);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FtpDownloadDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Language.srDownloadingFiles;
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label lblLoggerType;
        private ListBox lstSerialNumbers;
        private Label lblPeriod;
        private FlowLayoutPanel pnlButtons;
        private Button btnCancel;
        private Button btnOK;
    }
}
