/*
 * Connects an FTP manager to a plugin host. The constructor builds settings, the manager, a log
 * and a toolbar, but the event handlers are attached only in Init and detached in Term. Received
 * files are classified by substrings of their path and passed to the host as "newftpfile"
 * commands, and manager errors become host messages at three levels. The host drives transfers
 * through Exec: "postinitall" starts the manager when enabled, and "sendmessages" uploads a
 * message list. The property page, the download form and this class share the same settings and
 * manager instances, and applying properties saves the settings and restarts the manager.
 */
using Valmebex;
using Valmebex.Communications.FTP;
using Valmebex.Utilities;
using DalleRex.PlugIn;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Valmebex.Communications.FTP.Storage;


namespace FtpPlugin
{
    public class FtpPlugin : IPlugBI
    {
      
        #region Core
        /// <summary>
        /// Assigned only through the Host property and null until the host sets it; the event
        /// handlers use Host without a null check, while GetFTPLoggerNames does check it.
        /// </summary>
        private IHostBI m_host;

        #endregion Core

        #region Private Attributes

        #region Plugin Private Attributes

        private FtpManager m_FtpManager;
        private FtpLog m_FtpLog;
        private FtpSettings m_FtpSettings;
        private PWToolBar m_Toolbar;
        /// <summary>
        /// Single-element array returned by ToolBars, built in the same step as m_Toolbar, so the
        /// two are either both null or both set.
        /// </summary>
        private PWToolBar[] m_ToolbarContainer;
        private ToolStripButton btnCheckMessages;
        private string m_strPlugID = "FTP Manager";
        /// <summary>
        /// Index 0 holds the folder image that the toolbar button selects through ImageIndex 0.
        /// </summary>
        private ImageList m_ImageList = new ImageList();
        /// <summary>
        /// Set only by Init when a "-dev" argument is present; Term reads it so that MessageLog is
        /// unsubscribed only when it was subscribed.
        /// </summary>
        private bool m_IsDevMode;
        /// <summary>
        /// Filled on "postinitall"; empty when there is no host or no reply carries a string.
        /// </summary>
        public string[] LoggerNames;

        #endregion Plugin Private Attributes

        #endregion Private Attributes

        #region Properties

        public FtpLog Log { get { return m_FtpLog; } }

        #region Event Handlers

        /// <summary>
        /// Subscribed only in dev mode, so the log stays empty otherwise.
        /// </summary>
        private void m_FtpManager_MessageLog(ValmebexFtp.MessageLogSession session, FtpClientSettings settings, FtpClient.MessageState state, DateTime dt, string message)
        {
            m_FtpLog.Add(settings, session, state, dt, message);
        }

        #endregion

        private void m_FtpManager_FileReceived(object sender, ValmebexFtpStorage file)
        {
            // Everything, including the host call, runs under a lock on the file object, so other
            // code locking the same instance waits until the host has handled it.
            lock (file)
            {
                // Reported as a failure only when no data arrived; a file with cached data and an
                // Error set still goes on to the host.
                if (file.Cache.Length == 0 && file.Error != null)
                {
                   Host.WarningMessage(file.FullPath + " " + Language.srReceived + " " + file.Error.Message);
                   return;
                }
                Host.Message(file.FullPath + " " + Language.srReceived);
                string strPreIdentifier="";
                // For example, a path ".../Alarm/x.csv" yields Alarm and the prefix "ALARM", while
                // LogData, Command and Invalid keep the empty prefix.
                DalleRex.Data.FTPMessage.FtpDataType fileDataType = GetFileDataType(file.FullPath);
                if (fileDataType == DalleRex.Data.FTPMessage.FtpDataType.Alarm)
                {
                   
                        strPreIdentifier = "ALARM";
                }
                else if (fileDataType == DalleRex.Data.FTPMessage.FtpDataType.AlarmClear)
                {
                  
                        strPreIdentifier = "ALMCLR";
                }
                DalleRex.Data.FTPMessage message = new DalleRex.Data.FTPMessage(file.SerialNumberFolder, file.GetData(), file.LoggerTypeFolder, fileDataType, file.FullPath, file.DestinationFullPath, strPreIdentifier);
                message.Details = file.Details;
                PlugCmd cmd = new PlugCmd(this, "", "newftpfile", message);
                // The command's result is not checked; the host decides what to do with the
                // message.
                m_host.Execute(cmd);
            }
        }
       
        private void m_FtpManager_ErrorOccurred(object sender, FtpMessage error)
        {
            // Error types other than these three produce no message.
            switch (error.ErrorType)
            {
                case FtpMessage.FtpErrorType.Exception:
                    Host.ErrorMessage(String.Format("{0}\r\n{1}\r\n{2}\r\n\r\n{3}",
                        error.FtpClientInfo.ServerName, error.Message, error.Exception.Message, error.Exception.StackTrace));
                    break;
                case FtpMessage.FtpErrorType.ConfigError:
                    Host.WarningMessage(error.Message);
                    break;
                case FtpMessage.FtpErrorType.Information:
                    Host.Message(error.Message);
                    break;
            }
        }

        public bool IsDevMode
        {
            get { return m_IsDevMode; }
        }

        #endregion Properties

        public FtpPlugin()
        {
            // This handler covers the whole application domain, not just this plugin, until Term.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            m_FtpSettings = new FtpSettings();
            // Built with the interval and client settings current at construction; nothing
            // transfers until PostInitAll starts it.
            m_FtpManager = new FtpManager(m_FtpSettings.Interval, m_FtpSettings.ClientSettings);
            m_FtpLog = new FtpLog();
            
            m_ImageList.Images.Add(Images.Folder7);
            

           

            CreateToolbar();
        }


        #region Helper/Unexposed Methods

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The dialog lists the exception's message and stack trace as two entries.
            ListMsgBox msg = new ListMsgBox(new string[] { ((Exception)e.ExceptionObject).Message, ((Exception)e.ExceptionObject).StackTrace }, "Unhandled Exception");
            msg.ShowDialog();
        }

        private DalleRex.Data.FTPMessage.FtpDataType GetFileDataType(string fullPath)
        {
            // Checks run in order and the first match wins, all on the lower-cased path: a path
            // containing both "logdata" and "alarm" is LogData, and "/ALMCLR/f.txt" matches
            // neither "alarm" nor "almeco", so it reaches AlarmClear.
            if (fullPath.ToLower().Contains("logdata")) return DalleRex.Data.FTPMessage.FtpDataType.LogData;

            if (fullPath.ToLower().Contains("alarm") || fullPath.ToLower().Contains("almeco")) return DalleRex.Data.FTPMessage.FtpDataType.Alarm;

            if (fullPath.ToLower().Contains("almclr")) return DalleRex.Data.FTPMessage.FtpDataType.AlarmClear;
            // Matches "cmd" anywhere in the path, including inside folder names.
            if (fullPath.ToLower().Contains("cmd")) return DalleRex.Data.FTPMessage.FtpDataType.Command;
            return DalleRex.Data.FTPMessage.FtpDataType.Invalid;
        }

        private void PostInitAll()
        {
            // When FTP is disabled, no transfer is started.
            if (m_FtpSettings.IsEnabled == true)
            {
                m_FtpManager.StartAll();
            }
        }

        private void CreateToolbar()
        {
            // The guard keeps repeated calls from creating a second button and attaching the click
            // handler twice.
            if (m_Toolbar == null)
            {
                btnCheckMessages = new System.Windows.Forms.ToolStripButton();
                btnCheckMessages.ImageIndex = 0;
                btnCheckMessages.ToolTipText = Language.srFtpDownloadTooltip;

                m_Toolbar = new DalleRex.PlugIn.PWToolBar();
                m_Toolbar.Width = 100;
                m_Toolbar.Name = "FtpDownloadBar";
                m_Toolbar.Items.Add(btnCheckMessages);
                m_Toolbar.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                m_Toolbar.ItemClicked += new ToolStripItemClickedEventHandler(m_Toolbar_ItemClicked);
                m_Toolbar.ImageList = m_ImageList;

                m_ToolbarContainer = new PWToolBar[] { m_Toolbar };
            }
        }

        private void m_Toolbar_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Form ID 1 is the only ID CreateForm answers, which yields the download form.
            this.m_host.CreatePlugInForm(this, 1, sender, PlugInFormFlags.None);
        }

        private void ftpUpload_ErrorOccurred(object sender, FtpMessage error)
        {
            m_FtpManager_ErrorOccurred(sender, error);
        }

        private string[] GetFTPLoggerNames()
        {
            List<string> names = new List<string>();
            if (Host != null)
            {
                PlugCmd cmd = new PlugCmd(this, "", "getftpnames", null);
                ArrayList cmds;
                // The host fills cmds with the reply commands; only replies whose ArgOut is a
                // string contribute a name.
                Host.ExecuteReturn(cmd, out cmds);

                foreach (PlugCmd c in cmds)
                {
                    if (c.ArgOut is string)
                        names.Add((string)c.ArgOut);
                }
            }
            return names.ToArray();
        }

        #endregion Helper/Unexposed Methods

        #region IPlugBI Members

        public string PlugID
        {
            get { return m_strPlugID; }
        }

        public string Name
        {
            get { return m_strPlugID; }
        }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public IHostBI Host
        {
            get
            {
                return this.m_host;
            }
            set
            {
                this.m_host = value;
            }
        }

        public void Init()
        {
            string[] args = Environment.GetCommandLineArgs();
            foreach (string arg in args)
            {
                // Matching is case-insensitive and stops at the first match, so the dev handler is
                // attached once.
                if (arg.ToUpper() == "-DEV")
                {
                    m_IsDevMode = true;
                    m_FtpManager.MessageLog += new ValmebexFtp.MessageLog(m_FtpManager_MessageLog);
                    break;
                }
            }
            m_FtpManager.NewFileReceived += new ValmebexFtp.FileReceivedEventHandler(m_FtpManager_FileReceived);
            m_FtpManager.ErrorOccurred += new ValmebexFtp.ErrorOccurredEventHandler(m_FtpManager_ErrorOccurred);
        }

        public void Term()
        {
            m_FtpManager.Shutdown();
            // Removing with a new delegate works because delegates with the same target and method
            // compare equal.
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            m_FtpManager.NewFileReceived -= new ValmebexFtp.FileReceivedEventHandler(m_FtpManager_FileReceived);
            m_FtpManager.ErrorOccurred -= new ValmebexFtp.ErrorOccurredEventHandler(m_FtpManager_ErrorOccurred);
            if (m_IsDevMode == true)
            {
                m_FtpManager.MessageLog -= new ValmebexFtp.MessageLog(m_FtpManager_MessageLog);
            }
        }

        public bool Support(string Action)
        {
            // No action is advertised as supported; commands are handled only through Exec.
            return false;
        }

        public bool Exec(PlugCmd Cmd)
        {
            bool bRtn = false;
            // Lower-casing makes command names case-insensitive; unknown commands leave the result
            // false.
            switch (Cmd.Cmd.ToLower())
            {
                case "postinitall":
                    PostInitAll();
                    bRtn = true;
                    // Returns true even when FTP is disabled and nothing started.
                    LoggerNames = GetFTPLoggerNames();
                    break;

                case "sendmessages":
                    // ArgIn must be an object array holding a Uri, NetworkCredential, folder
                    // string and FTPMessage list in that order; a wrong element type throws
                    // InvalidCastException, while a non-array ArgIn just returns false.
                    if (Cmd.ArgIn is object[])
                    {
                        object[] args = (object[])Cmd.ArgIn;
                        Uri uri = (Uri)args[0];
                        NetworkCredential nc = (NetworkCredential)args[1];
                        string folder = (string)args[2];
                        List<DalleRex.Data.FTPMessage> data = (List<DalleRex.Data.FTPMessage>)args[3];



                        // FindServer picks the client settings matching the address and
                        // credentials, and the upload's result becomes the command's result.
                        bRtn = m_FtpManager.Upload(FtpManager.FindServer(uri, nc, m_FtpSettings.ClientSettings), data, folder);
                    }
                    break;
            }

            return bRtn;
        }

        public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
            // The page control is expected to be the FtpProperties created in PropertyPages; its
            // current settings replace the stored object.
            FtpSettings settings = (e.PWTabPageControl.PropertyPageControl as FtpProperties).CurrentFtpSettings;
            this.m_FtpSettings = settings;
            m_FtpSettings.Save();

            // Restarting applies the new settings, and the toolbar is shown only while FTP is
            // enabled.
            m_FtpManager.Restart(m_FtpSettings);

            m_Toolbar.Visible = m_FtpSettings.IsEnabled;
        }

        public IPlugInForm CreateForm(int iPlugInFormID, object objData)
        {
            if (iPlugInFormID == 1)
                return new FtpDownloadFrm(m_FtpSettings, m_FtpManager, this, m_IsDevMode);
            else
                return null;
        }

        public PWTabPage[] PropertyPages
        {
            get
            {

                // Settings are reloaded from storage each time the pages are requested, so the
                // page always starts from the saved values.
                m_FtpSettings.Load();

                PWTabPage PropertyPage = new PWTabPage(
                   Language.srFtpSetup,
                   this,
                   new FtpProperties(m_FtpSettings, m_FtpManager, this));
                return new PWTabPage[] { PropertyPage };
            }
        }

        public PWStatusBarPanel[] StatusBarPanels
        {
            // The plugin contributes no status bar panels, menu items or context menu items.
            get { return null; }
        }

        public PWToolBar[] ToolBars
        {
            get
            {
                if (m_Toolbar == null) CreateToolbar();
                // Visibility is refreshed on every request so it tracks the enabled flag.
                if (m_FtpSettings != null)
                {
                    m_Toolbar.Visible = m_FtpSettings.IsEnabled;
                }
                return m_ToolbarContainer;
            }
        }

        public PWMenuItem[] MenuItems
        {
            get { return null; }
        }

        public PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, DalleRex.Data.PWObject objPWObject)
        {
            return null;
        }

        #endregion
    }
}
