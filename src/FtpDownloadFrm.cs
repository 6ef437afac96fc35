/*
 * Lets the user pick an FTP server, browse its folders and start a manual download of the chosen
 * folders over a date range, with progress shown in a status strip. When the form is shown it
 * connects on a thread-pool thread. RefreshScreen then starts a thread that lists the root and
 * keeps only directories named after the plug-in's logger names. Selecting one of those tree nodes
 * starts another thread that lists its subfolders into the list view. Worker threads reach the
 * controls only through methods that re-post themselves with BeginInvoke. The manager's
 * FilesToDownload event sets the progress maximum, and each ManualDownloadFileReceived event
 * advances the bar. A download ends when the bar fills, on cancel, or when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using DalleRex.Data;
using Valmebex.Communications.FTP;
using Valmebex.Communications.FTP.Storage;
using DalleRex.PlugIn;

namespace FtpPlugin
{
	public class FtpDownloadFrm : System.Windows.Forms.Form,IPlugInForm
	{
        /// <summary>
        /// Delegate types matching the methods and event handlers that may be called from a worker
        /// thread, so each can queue itself again on the UI thread through BeginInvoke.
        /// </summary>
        private delegate void VoidInvokeRequired();
        private delegate void LoadTreeViewDelegate(List<TreeNode> node, bool enable);
        private delegate void LoadListViewDelegate(List<ListViewItem> items, bool enable);
        private delegate void UpdateProgressMax(object sender, int fileCount);

        /// <summary>
        /// Files reported with a non-null Error during the current manual download. Cleared when a
        /// download starts and again after ManualDownloadFinished has shown them.
        /// </summary>
        private System.Collections.Generic.List<Valmebex.Communications.FTP.ValmebexFtpStorage> m_ManualErrors = new System.Collections.Generic.List<Valmebex.Communications.FTP.ValmebexFtpStorage>();
        private delegate void UpdateProgressText(object sender, Valmebex.Communications.FTP.ValmebexFtpStorage file);
        private System.Threading.ManualResetEvent m_ResetEvent = new ManualResetEvent(false);

		public FtpDownloadFrm(FtpSettings a_FtpSettings, FtpManager a_ftpManager, IPlugBI a_SourcePlugIn, bool isDevMode)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_FtpSettings = a_FtpSettings;
			m_ftpManager = a_ftpManager;	
            m_SourcePlugIn = a_SourcePlugIn;
            m_IsDevMode = isDevMode;
            
            // Events are subscribed and the controls filled only when FTP is enabled and at least
            // one client setting exists. Otherwise the whole layout panel is disabled and no
            // server can be picked. FormClosing removes both handlers again.
            if (a_FtpSettings.IsEnabled && a_FtpSettings.ClientSettings.Count > 0)
            {
                m_ftpManager.ManualDownloadFileReceived += new Valmebex.Communications.FTP.ValmebexFtp.ManualDownloadFileReceivedEventHandler(m_ftpManager_ManualDownloadFileReceived);
                m_ftpManager.FilesToDownload += new Valmebex.Communications.FTP.FtpDownload.FilesToDownloadEventHandler(m_ftpManager_FilesToDownload);
                btnDiagnostics.Visible = isDevMode;
                PopulateControl();
            }
            else
                tableLayoutPanel1.Enabled = false;
		}

        private void PopulateControl()
        {
            cmbServer.DataSource = m_FtpSettings.ClientSettings;
            // Indexing [0] relies on the constructor's Count > 0 check.
            cmbServer.SelectedItem = m_FtpSettings.ClientSettings[0];
            dtpEnd.Value = System.DateTime.Now;
            // The default range runs from one month before now to now. btnDownload_Click later
            // widens both ends to whole days.
            dtpStart.Value = dtpEnd.Value.AddMonths(-1);
            // Stays off until list items are selected and no download is running.
            btnDownload.Enabled = false;
        }

        private void FtpDownloadFrm_Shown(object sender, EventArgs e)
        {
            FtpClientSettings selectedServer;
            if (cmbServer.SelectedItem != null)
            {
                selectedServer = (FtpClientSettings)cmbServer.SelectedItem;
                // The blocking connect runs off the UI thread. The server is read from the combo
                // box before queueing, because the worker must not touch the control.
                // RefreshScreen is then called from the worker, which is why it marshals itself.
                System.Threading.ThreadPool.QueueUserWorkItem(delegate { m_ftpManager.FtpDownload.ConnectForManualDownload(selectedServer); RefreshScreen();});
            }
        }

        /// <summary>
        /// While a manual connection is open, the tree, server list, new-data button and list are
        /// switched off. They stay off until the listing thread hands its result to LoadTreeView,
        /// which re-enables them.
        /// </summary>
        private void RefreshScreen()
        {
            if (this.InvokeRequired)
            {
                VoidInvokeRequired d = new VoidInvokeRequired(RefreshScreen);
                // BeginInvoke only queues the call and returns, so the pool thread does not wait
                // for the UI.
                this.BeginInvoke(d);
            }
            else
            {
                treeLoggerTypes.Enabled = !m_ftpManager.FtpDownload.IsManualConnected;
                cmbServer.Enabled = !m_ftpManager.FtpDownload.IsManualConnected;
                btnDownloadNewData.Enabled = !m_ftpManager.FtpDownload.IsManualConnected;
                lsvFileDetails.Enabled = !m_ftpManager.FtpDownload.IsManualConnected;

                if (cmbServer.SelectedItem != null)
                {
                    loadThread = new Thread(new ParameterizedThreadStart(LoadLoggerTypes));
                    loadThread.Name = "Load Tree Items";
                    // The listing starts from the folder name "". Each refresh starts a new thread,
                    // and every one is kept in loadThreads so that closing the form aborts them all.
                    loadThread.Start("");
                    loadThreads.Add(loadThread);
                }
            }
        }

        /// <summary>
        /// Clearing the list selection stops a download from using folder names left over from the
        /// previously selected type, and normally turns the download button off. The tree stays
        /// disabled until LoadListView re-enables it, so no second listing can be requested in the
        /// meantime.
        /// </summary>
        private void treeLoggerTypes_AfterSelect(object sender, TreeViewEventArgs e)
        {
            foreach (ListViewItem item in lsvFileDetails.SelectedItems)
            {
                item.Selected = false;
            }

            btnDownload.Enabled = lsvFileDetails.SelectedItems.Count > 0;
            treeLoggerTypes.Enabled = false;
            LoadLoggerSerialNumbers();
        }

        /// <summary>
        /// Starts a listing of the selected node's folder on a new thread. With no node selected,
        /// the list is left disabled.
        /// </summary>
        private void LoadLoggerSerialNumbers()
        {
            lsvFileDetails.Enabled = false;
            if (treeLoggerTypes.SelectedNode != null)
            {
                loadThread = new Thread(new ParameterizedThreadStart(LoadLoggers));
                loadThread.Name = "LoadItems";
                // The Tag was set to the directory entry in LoadLoggerTypes, so its FullPath is
                // the folder to list.
                loadThread.Start((treeLoggerTypes.SelectedNode.Tag as FtpStorage).FullPath);
                loadThreads.Add(loadThread);
            }
        }

        /// <summary>
        /// Runs on the UI thread. The IsDisposed check covers a listing thread that finishes after
        /// the form has been closed.
        /// </summary>
        private void LoadTreeView(List<TreeNode> items, bool enable)
        {
            if (this.InvokeRequired)
            {
                LoadTreeViewDelegate d = new LoadTreeViewDelegate(LoadTreeView);
                this.BeginInvoke(d, new object[] { items, enable });
            }
            else if (!this.IsDisposed)
            {
                //Tree Nodes
                treeLoggerTypes.Nodes.Clear();
                treeLoggerTypes.Nodes.AddRange(items.ToArray());
                treeLoggerTypes.Enabled = enable;
                cmbServer.Enabled = enable;
                btnDownloadNewData.Enabled = enable;
                treeLoggerTypes.ExpandAll();
                treeLoggerTypes.SelectedNode = treeLoggerTypes.TopNode;

                lsvFileDetails.Items.Clear();

                // An empty tree while still connected means nothing is there to download. An empty
                // tree after the connection dropped is shown as a failure, with the manager's last
                // exception message.
                if (items.Count > 0)
                    LoadLoggerSerialNumbers();
                else
                {
                    if (m_ftpManager.FtpDownload.IsManualConnected)
                        MessageBox.Show(this, Language.srNoMessagesToDownload, Language.srFtpSetup, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    else
                        MessageBox.Show(this, Language.srFailedToConnect + " (" + m_ftpManager.FtpDownload.GetLastException().Message + ")", Language.srFtpSetup, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Fills the list on the UI thread. An empty result only raises a message when the
        /// connection is gone; an empty list while connected is silent.
        /// </summary>
        private void LoadListView(List<ListViewItem> items, bool enable)
        {
            if (this.InvokeRequired)
            {
                LoadListViewDelegate d = new LoadListViewDelegate(LoadListView);
                this.BeginInvoke(d, new object[] { items, enable });
            }
            else
            {
                //Logger SerialNumbers
                lsvFileDetails.Items.Clear();
                lsvFileDetails.Items.AddRange(items.ToArray());
                lsvFileDetails.Enabled = enable;
                treeLoggerTypes.Enabled = enable;

                if (items.Count <= 0 && !m_ftpManager.FtpDownload.IsManualConnected)
                    MessageBox.Show(this, Language.srFailedToConnect + " (" + m_ftpManager.FtpDownload.GetLastException().Message + ")", Language.srFtpSetup, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Runs on a worker thread. It keeps directories whose name equals one of the plug-in's
        /// LoggerNames under List.Contains, which is a case-sensitive match, and skips plain files.
        /// For example, directories A and B with LoggerNames {A} give the single node A.
        /// </summary>
        private void LoadLoggerTypes(object FolderName)
        {
            List<TreeNode> nodes = new List<TreeNode>();
            List<Valmebex.Communications.FTP.ValmebexFtpStorage> files = m_ftpManager.FtpDownload.ListDownloadDirectory((string)FolderName);
            List<string> loggerTypes = new List<string>((m_SourcePlugIn as FtpPlugin).LoggerNames);

            foreach (Valmebex.Communications.FTP.Storage.FtpStorage item in files)
            {
                if (item.IsDirectory)
                {
                    if(loggerTypes.Contains(item.Name))
                        nodes.Add(new TreeNode(item.Name) { Tag = item });
                }
            }
            // The result goes through LoadTreeView, which marshals to the UI thread.
            LoadTreeView(nodes, true);
        }

        /// <summary>
        /// Runs on a worker thread. It adds each subdirectory of the given path to the list as an
        /// item with image 0, except those whose name matches an entry in
        /// FtpManager.FtpSystemFolders.
        /// </summary>
        private void LoadLoggers(object FolderName)
        {
            List<ListViewItem> items = new List<ListViewItem>();
            foreach (Valmebex.Communications.FTP.Storage.FtpStorage dir in m_ftpManager.FtpDownload.ListDownloadDirectory((string)FolderName))
            {
                if (dir.IsDirectory)
                {
                    if (!FtpManager.FtpSystemFolders.Exists(delegate(string systemFolder) { return dir.Name == systemFolder; }))
                        items.Add(new ListViewItem(dir.Name, 0));
                }
            }

            LoadListView(items, true);
        }

        private List<TreeNode> SelectedNodes()
        {
            List<TreeNode> nodes = new List<TreeNode>();
            foreach (TreeNode item in treeLoggerTypes.Nodes)
            {
                if (item.Checked)
                    nodes.Add(item);
            }
            return nodes;
        }

        private void cmbServer_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Unlike the Shown handler, this connect runs on the UI thread, so the form waits for
            // it before refreshing.
            if (cmbServer.SelectedItem != null)
                m_ftpManager.FtpDownload.ConnectForManualDownload((FtpClientSettings)cmbServer.SelectedItem);

            RefreshScreen();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshScreen();
        }

        private void lsvFileDetails_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Downloading is allowed only with at least one selected item and no manual download
            // in progress.
            btnDownload.Enabled = !m_IsDownloadingManual && lsvFileDetails.SelectedItems.Count > 0;
        }

        private void chkReadAll_CheckedChanged(object sender, EventArgs e)
        {
            // When reading everything, the date range is ignored, so both pickers are disabled.
            dtpEnd.Enabled = dtpStart.Enabled = (!chkReadAll.Checked);
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection selectedItems = lsvFileDetails.SelectedItems;
			bool readAll = chkReadAll.Checked;

			//Always load from the start of the day to the end of the day
			dtpStart.Value = new DateTime(dtpStart.Value.Year, dtpStart.Value.Month, dtpStart.Value.Day, 0, 0, 0);
			// For example, a start of 14:30 becomes 00:00:00 that day, and an end of 09:10 becomes
			// 23:59:59 its day. The widened values are written back into the pickers, so the
			// dialog and the manager both see them.
			dtpEnd.Value = new DateTime(dtpEnd.Value.Year, dtpEnd.Value.Month, dtpEnd.Value.Day, 23, 59, 59);

			if (selectedItems.Count > 0)
			{
				FtpDownloadDialog downloadFrm;
				if (!readAll)
					downloadFrm = new FtpDownloadDialog(this.treeLoggerTypes.SelectedNode.Text, selectedItems, dtpStart.Value, dtpEnd.Value);
				else
					downloadFrm = new FtpDownloadDialog(this.treeLoggerTypes.SelectedNode.Text, selectedItems, readAll);

				// Only OK starts the download; the dialog is disposed either way.
				if (downloadFrm.ShowDialog(this) == DialogResult.OK)
				{
                    lblStatus.Text = Language.srDownloadingFiles;
					List<string> loggerSerialNumbers = new List<string>();
					foreach (ListViewItem itm in selectedItems)
					{
						loggerSerialNumbers.Add(itm.Text);
					}

					// Read-all passes the widest range DateTime allows instead of the pickers'
					// values.
					DateTime startDate = (chkReadAll.Checked) ? DateTime.MinValue : dtpStart.Value;
					DateTime endDate = (chkReadAll.Checked) ? DateTime.MaxValue : dtpEnd.Value;
					// A zero maximum with a marquee style shows activity with no count.
					// m_ftpManager_FilesToDownload later sets the real file count.
					prgStatus.Maximum = 0;
					prgStatus.Style = ProgressBarStyle.Marquee;
                    m_ManualErrors.Clear();
                    // The controls are locked and the error list emptied before the manager is
                    // asked to start, so the event handlers see this download's state.
                    ManualDownloadState(true);
					m_ftpManager.FtpDownload.ManualDownload(treeLoggerTypes.SelectedNode.Text, loggerSerialNumbers, startDate, endDate);
					
				}
				downloadFrm.Dispose();
			}
			else
				MessageBox.Show(Language.srNoDataSelected);

		}

        /// <summary>
        /// Called with false from cancel, form closing and a zero file count; in that case the
        /// manager's download is cancelled and its queue cleared. Called with true when the
        /// progress bar fills. Either way, collected errors are shown non-modally, one line per
        /// file as name, tab and message, and the controls are unlocked.
        /// </summary>
        private void ManualDownloadFinished(bool ranToFinish)
        {
            if (!ranToFinish)
            {
                m_ftpManager.FtpDownload.CancelManualDownload();
                m_ftpManager.ClearManualDownloadQueue();
            }

            string[] error = new string[m_ManualErrors.Count];

            
            if (m_ManualErrors.Count > 0)
            {
                m_ManualErrors.ForEach(delegate(ValmebexFtpStorage ftpFile)
                {
                    int index = m_ManualErrors.IndexOf(ftpFile);
                    error[index] = ftpFile.Name + "\t" + ftpFile.Error.Message;
                });

                Valmebex.Utilities.ListMsgBox errorList = new Valmebex.Utilities.ListMsgBox(error, Language.srDownloadingFiles);
                errorList.Show(this);
                m_ManualErrors.Clear();
            }
            //Clear Progress Bar
            ManualDownloadState(false);
        }

        /// <summary>
        /// The one place that switches the download flag together with the buttons that depend on
        /// it. The status strip items are visible only while downloading.
        /// </summary>
        private void ManualDownloadState(bool isDownloading)
        {
            m_IsDownloadingManual = isDownloading;
            btnCancelDownload.Enabled = isDownloading;
            btnDownloadNewData.Enabled = !isDownloading;
			btnDownload.Enabled = !isDownloading && lsvFileDetails.SelectedItems.Count > 0;
            btnUpdate.Enabled = !isDownloading;

            this.lblStatus.Visible = isDownloading;
            this.prgStatus.Visible = isDownloading;
            this.lblStatusCaption.Visible = isDownloading;
        }

        /// <summary>
        /// Marshals to the UI thread, then switches the bar from marquee to a count. It advances
        /// the bar without passing Maximum and records failed files. For example, with Maximum 3,
        /// the third call brings Value to 3 and ends the download as run to finish.
        /// </summary>
        void m_ftpManager_ManualDownloadFileReceived(object sender, ValmebexFtpStorage file)
        {
            if (this.InvokeRequired)
            {
                UpdateProgressText d = new UpdateProgressText(m_ftpManager_ManualDownloadFileReceived);
                this.BeginInvoke(d, new object[] { sender, file });
            }
            else
            {
                this.lblStatus.Text = Language.srProcessing;
                prgStatus.Style = ProgressBarStyle.Continuous;
                if (prgStatus.Value < prgStatus.Maximum)
                    prgStatus.Value++;

                if (file.Error == null)
                    lblStatusCaption.Text = Valmebex.Communications.FTP.FtpClient.PathCombine(file.Path, file.Name);
                else
                {
                    lblStatusCaption.Text = file.Name + "   " + file.Error.Message;
                    m_ManualErrors.Add(file);
                }

                if (prgStatus.Maximum == prgStatus.Value)
                    ManualDownloadFinished(true);
            }
        }

        /// <summary>
        /// Sets the bar's maximum from the manager's count. A count of 0 ends the download at once
        /// as not run to finish, which also cancels it and clears the manager's queue.
        /// </summary>
        void m_ftpManager_FilesToDownload(object sender, int fileCount)
        {
            if (this.InvokeRequired)
            {
                UpdateProgressMax d = new UpdateProgressMax(m_ftpManager_FilesToDownload);
                this.BeginInvoke(d, new object[] { sender, fileCount });
            }
            else
            {
                prgStatus.Maximum = fileCount;
                if (prgStatus.Maximum == 0)
                    ManualDownloadFinished(false);
            }
        }
		#region Implementation of IPlugInForm

        /// <summary>
        /// Explicit IPlugInForm members for the host: the source plug-in, no closing after
        /// creation, no status bar panels or property pages (null), an empty toolbar array, and no
        /// action on ApplyProperties.
        /// </summary>
        IPlugBI IPlugInForm.SourcePlugIn
		{
			get { return m_SourcePlugIn; }
		}

        bool IPlugInForm.CloseAfterCreate
		{
			get { return false; }
		}

        PWStatusBarPanel[] IPlugInForm.StatusBarPanels
		{
			get { return null; }
		}

        PWToolBar[] IPlugInForm.ToolBars
		{
			get { return new PWToolBar[0]; }
		}

        PWTabPage[] IPlugInForm.PropertyPages
		{
			get { return null; }
		}

        void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}
		#endregion

        private void FtpDownloadFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Ends any running download as not finished, and only then detaches the handlers. A
            // new delegate works for -= because delegates compare equal by target and method.
            ManualDownloadFinished(false);
            m_ftpManager.ManualDownloadFileReceived -= new Valmebex.Communications.FTP.ValmebexFtp.ManualDownloadFileReceivedEventHandler(m_ftpManager_ManualDownloadFileReceived);
            m_ftpManager.FilesToDownload -= new Valmebex.Communications.FTP.FtpDownload.FilesToDownloadEventHandler(m_ftpManager_FilesToDownload);
            if (m_Diagnosticsfrm != null)
                m_Diagnosticsfrm.Dispose();

            // The manual connection is closed only when a server was selectable, which matches
            // when the constructor enabled the form.
            if (cmbServer.SelectedItem != null)
                m_ftpManager.FtpDownload.CloseManualDownload();

            // Every listing thread started by this form is aborted, including ones that have
            // already finished.
            foreach (Thread thread in loadThreads)
                thread.Abort();
        }

        private void btnDownloadNewData_Click(object sender, EventArgs e)
        {
            bool isDownloading;
            // A false return is reported as a failed connection. Otherwise the out value picks
            // between the two messages about unread data.
            if (m_ftpManager.ForceNewDataCheck((FtpClientSettings)cmbServer.SelectedItem, out isDownloading))
                MessageBox.Show(isDownloading ? Language.srUnreadMessagesBeingDownloaded : Language.srDownloadUnreadMessagesStarted, Language.srCheckUnreadMessages, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(Language.srFailedToConnect, Language.srCheckUnreadMessages, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void btnDiagnostics_Click(object sender, EventArgs e)
        {
            // Each click creates a new diagnostics window as an MDI child of the host's top form.
            // The field keeps only the most recent one, which FormClosing and Dispose dispose.
            m_Diagnosticsfrm = new DiagnosticsFrm(m_SourcePlugIn, m_ftpManager, m_FtpSettings);
            m_Diagnosticsfrm.MdiParent = m_SourcePlugIn.Host.GetAppInfo().FormTop;
            m_Diagnosticsfrm.Show();
        }

        private void btnCancelDownload_Click(object sender, EventArgs e)
        {
            this.ManualDownloadFinished(false);
        }

        protected override void
        Dispose( bool disposing )
        {
            // The diagnostics window is disposed whatever the disposing flag, before the designer
            // components.
            if (m_Diagnosticsfrm != null)
                m_Diagnosticsfrm.Dispose();

            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer-built layout. Besides placing the controls, it attaches every handler of this
		/// form, including Shown, FormClosing, AfterSelect and the button clicks.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FtpDownloadFrm));
            this.splitFolder = new System.Windows.Forms.SplitContainer();
            this.treeLoggerTypes = new System.Windows.Forms.TreeView();
            this.imgLstSmall = new System.Windows.Forms.ImageList(this.components);
            this.lsvFileDetails = new System.Windows.Forms.ListView();
            this.imgLstLarge = new System.Windows.Forms.ImageList(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.dtpEnd = new System.Windows.Forms.DateTimePicker();
            this.dtpStart = new System.Windows.Forms.DateTimePicker();
            this.lblStart = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbServer = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkReadAll = new System.Windows.Forms.CheckBox();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnDownloadNewData = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.btnDiagnostics = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnCancelDownload = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.prgStatus = new System.Windows.Forms.ToolStripProgressBar();
            this.lblStatusCaption = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitFolder.Panel1.SuspendLayout();
            this.splitFolder.Panel2.SuspendLayout();
            this.splitFolder.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitFolder
            // 
            resources.ApplyResources(this.splitFolder, "splitFolder");
            this.tableLayoutPanel1.SetColumnSpan(this.splitFolder, 5);
            this.splitFolder.Name = "splitFolder";
            // 
            // splitFolder.Panel1
            // 
            resources.ApplyResources(this.splitFolder.Panel1, "splitFolder.Panel1");
            this.splitFolder.Panel1.Controls.Add(this.treeLoggerTypes);
            // 
            // splitFolder.Panel2
            // 
            resources.ApplyResources(this.splitFolder.Panel2, "splitFolder.Panel2");
            this.splitFolder.Panel2.Controls.Add(this.lsvFileDetails);
            // 
            // treeLoggerTypes
            // 
            resources.ApplyResources(this.treeLoggerTypes, "treeLoggerTypes");
            this.treeLoggerTypes.FullRowSelect = true;
            this.treeLoggerTypes.HideSelection = false;
            this.treeLoggerTypes.ImageList = this.imgLstSmall;
            this.treeLoggerTypes.Name = "treeLoggerTypes";
            this.treeLoggerTypes.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeLoggerTypes_AfterSelect);
            // 
            // imgLstSmall
            // 
            this.imgLstSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstSmall.ImageStream")));
            this.imgLstSmall.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstSmall.Images.SetKeyName(0, "Site.ico");
            this.imgLstSmall.Images.SetKeyName(1, "Folder7 Blue.ico");
            this.imgLstSmall.Images.SetKeyName(2, "Folder7.ico");
            // 
            // lsvFileDetails
            // 
            resources.ApplyResources(this.lsvFileDetails, "lsvFileDetails");
            this.lsvFileDetails.HideSelection = false;
            this.lsvFileDetails.LargeImageList = this.imgLstLarge;
            this.lsvFileDetails.Name = "lsvFileDetails";
            this.lsvFileDetails.SmallImageList = this.imgLstSmall;
            this.lsvFileDetails.UseCompatibleStateImageBehavior = false;
            this.lsvFileDetails.View = System.Windows.Forms.View.List;
            this.lsvFileDetails.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lsvFileDetails_ItemSelectionChanged);
            // 
            // imgLstLarge
            // 
            this.imgLstLarge.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imgLstLarge, "imgLstLarge");
            this.imgLstLarge.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.splitFolder, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.dtpEnd, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.dtpStart, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblStart, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.cmbServer, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkReadAll, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnUpdate, 4, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnDownloadNewData, 4, 4);
            this.tableLayoutPanel1.Controls.Add(this.btnRefresh, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnDiagnostics, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnDownload, 5, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnCancelDownload, 5, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // dtpEnd
            // 
            resources.ApplyResources(this.dtpEnd, "dtpEnd");
            this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpEnd.Name = "dtpEnd";
            // 
            // dtpStart
            // 
            resources.ApplyResources(this.dtpStart, "dtpStart");
            this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpStart.Name = "dtpStart";
            // 
            // lblStart
            // 
            resources.ApplyResources(this.lblStart, "lblStart");
            this.lblStart.Name = "lblStart";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cmbServer
            // 
            resources.ApplyResources(this.cmbServer, "cmbServer");
            this.tableLayoutPanel1.SetColumnSpan(this.cmbServer, 3);
            this.cmbServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbServer.FormattingEnabled = true;
            this.cmbServer.Name = "cmbServer";
            this.cmbServer.SelectionChangeCommitted += new System.EventHandler(this.cmbServer_SelectionChangeCommitted);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // chkReadAll
            // 
            resources.ApplyResources(this.chkReadAll, "chkReadAll");
            this.chkReadAll.Checked = true;
            this.chkReadAll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkReadAll.Name = "chkReadAll";
            this.chkReadAll.UseVisualStyleBackColor = true;
            this.chkReadAll.CheckedChanged += new System.EventHandler(this.chkReadAll_CheckedChanged);
            // 
            // btnUpdate
            // 
            resources.ApplyResources(this.btnUpdate, "btnUpdate");
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.UseVisualStyleBackColor = true;
            // 
            // btnDownloadNewData
            // 
            resources.ApplyResources(this.btnDownloadNewData, "btnDownloadNewData");
            this.btnDownloadNewData.Name = "btnDownloadNewData";
            this.btnDownloadNewData.UseVisualStyleBackColor = true;
            this.btnDownloadNewData.Click += new System.EventHandler(this.btnDownloadNewData_Click);
            // 
            // btnRefresh
            // 
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnDiagnostics
            // 
            resources.ApplyResources(this.btnDiagnostics, "btnDiagnostics");
            this.btnDiagnostics.Name = "btnDiagnostics";
            this.btnDiagnostics.UseVisualStyleBackColor = true;
            this.btnDiagnostics.Click += new System.EventHandler(this.btnDiagnostics_Click);
            // 
            // btnDownload
            // 
            resources.ApplyResources(this.btnDownload, "btnDownload");
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnCancelDownload
            // 
            resources.ApplyResources(this.btnCancelDownload, "btnCancelDownload");
            this.btnCancelDownload.Name = "btnCancelDownload";
            this.btnCancelDownload.UseVisualStyleBackColor = true;
            this.btnCancelDownload.Click += new System.EventHandler(this.btnCancelDownload_Click);
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.prgStatus,
            this.lblStatusCaption});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // prgStatus
            // 
            resources.ApplyResources(this.prgStatus, "prgStatus");
            this.prgStatus.Name = "prgStatus";
            // 
            // lblStatusCaption
            // 
            resources.ApplyResources(this.lblStatusCaption, "lblStatusCaption");
            this.lblStatusCaption.Name = "lblStatusCaption";
            // 
            // FtpDownloadFrm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FtpDownloadFrm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FtpDownloadFrm_FormClosing);
            this.Shown += new System.EventHandler(this.FtpDownloadFrm_Shown);
            this.splitFolder.Panel1.ResumeLayout(false);
            this.splitFolder.Panel2.ResumeLayout(false);
            this.splitFolder.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		private FtpSettings m_FtpSettings;
		private FtpManager m_ftpManager;
        /// <summary>
        /// The most recently started listing thread. Earlier ones are only reachable through
        /// loadThreads.
        /// </summary>
        private Thread loadThread;
        /// <summary>
        /// Every listing thread started by RefreshScreen or LoadLoggerSerialNumbers, kept so
        /// FormClosing can abort them.
        /// </summary>
        private List<Thread> loadThreads = new List<Thread>();
        private IPlugBI m_SourcePlugIn;
        private bool m_IsDevMode;
        private DiagnosticsFrm m_Diagnosticsfrm;
		/// <summary>
		/// True between ManualDownloadState(true) and ManualDownloadState(false). It blocks the
		/// download button while a download runs.
		/// </summary>
		private bool m_IsDownloadingManual;
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private DateTimePicker dtpEnd;
        private DateTimePicker dtpStart;
        private Label lblStart;
        private Label label1;
        private ComboBox cmbServer;
        private Label label2;
        private ListView lsvFileDetails;
        private Label label3;
        private Button btnUpdate;
        private Button btnDownload;
        private TreeView treeLoggerTypes;
        private SplitContainer splitFolder;
        private Button btnRefresh;
        private ImageList imgLstSmall;
        private ImageList imgLstLarge;
        private CheckBox chkReadAll;
        private Button btnDownloadNewData;
        private Button btnDiagnostics;
        private Button btnCancelDownload;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel lblStatus;
        private ToolStripProgressBar prgStatus;
        private ToolStripStatusLabel lblStatusCaption;
	}
}
