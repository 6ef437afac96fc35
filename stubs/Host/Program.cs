// Stand-in for the host application that loads the FTP plug-in: an MDI window that starts the
// plug-in and does the host's part of its calls, logging each to its list and the console.
// Command line: [-DEV] [logger type names...] [-send <server Uri> <user> <password> <folder> <files...>]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using DalleRex.Data;
using DalleRex.PlugIn;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args));
        }
    }

    class HostForm : Form, IHostBI
    {
        private readonly IPlugBI m_PlugIn = new FtpPlugin.FtpPlugin();
        private readonly ListBox m_Log = new ListBox { Dock = DockStyle.Bottom, Height = 160, HorizontalScrollbar = true };
        private readonly string[] m_LoggerNames;
        private readonly string[] m_Send;

        public HostForm(string[] args)
        {
            int send = Array.IndexOf(args, "-send");
            m_LoggerNames = args.Take(send < 0 ? args.Length : send).Where(arg => !arg.StartsWith("-")).ToArray();
            m_Send = send < 0 ? null : args.Skip(send + 1).ToArray();
            Text = "Data Logger Host";
            IsMdiContainer = true;
            Size = new Size(1000, 800);
            MenuStrip menu = new MenuStrip();
            menu.Items.Add("Options...", null, delegate { ShowOptions(); });
            Controls.Add(m_Log);
            m_PlugIn.Host = this;
            m_PlugIn.Init();
            Controls.AddRange(m_PlugIn.ToolBars);
            Controls.Add(menu);
            MainMenuStrip = menu;
            Shown += delegate
            {
                m_PlugIn.Exec(new PlugCmd(this, "", "postinitall", null));
                SendFiles();
            };
            FormClosed += delegate { m_PlugIn.Term(); };
        }

        private void Log(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(Log), text);
                return;
            }
            Console.WriteLine(text);
            m_Log.Items.Add(text);
            m_Log.TopIndex = m_Log.Items.Count - 1;
        }

        private void ShowOptions()
        {
            PWTabPage[] pages = m_PlugIn.PropertyPages;
            using (Form dialog = new Form { Text = "Options", Size = new Size(560, 420) })
            {
                TabControl tabs = new TabControl { Dock = DockStyle.Fill };
                tabs.TabPages.AddRange(pages);
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                dialog.Controls.Add(tabs);
                dialog.Controls.Add(ok);
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (PWTabPage page in pages)
                        m_PlugIn.ApplyProperties(this, new PlugInPropertiesEventArgs(page));
                    Log("Options applied");
                }
            }
        }

        private void SendFiles()
        {
            if (m_Send == null)
                return;
            List<FTPMessage> messages = m_Send.Skip(4).Select(file => new FTPMessage("", File.ReadAllBytes(file), "", FTPMessage.FtpDataType.Invalid, file, "", "")).ToList();
            object[] args = { new Uri(m_Send[0]), new NetworkCredential(m_Send[1], m_Send[2]), m_Send[3], messages };
            Log("sendmessages returned " + m_PlugIn.Exec(new PlugCmd(this, "", "sendmessages", args)));
        }

        #region IHostBI

        public void Message(string message)
        {
            Log("Message: " + message);
        }

        public void WarningMessage(string message)
        {
            Log("Warning: " + message);
        }

        public void ErrorMessage(string message)
        {
            Log("Error: " + message);
        }

        public void Execute(PlugCmd cmd)
        {
            FTPMessage m = cmd.ArgIn as FTPMessage;
            if (cmd.Cmd == "newftpfile" && m != null)
                Log(string.Format("newftpfile: type {0}, serial {1}, {2} {3}, {4}, {5} bytes", m.LoggerType, m.SerialNumber, m.DataType, m.PreIdentifier, m.FullPath, m.Data.Length));
        }

        public void ExecuteReturn(PlugCmd cmd, out ArrayList replies)
        {
            replies = new ArrayList();
            if (cmd.Cmd == "getftpnames")
            {
                foreach (string name in m_LoggerNames)
                    replies.Add(new PlugCmd(this, "", cmd.Cmd, null) { ArgOut = name });
            }
        }

        public void CreatePlugInForm(IPlugBI plugIn, int formID, object data, PlugInFormFlags flags)
        {
            Form form = plugIn.CreateForm(formID, data) as Form;
            if (form == null)
                return;
            form.MdiParent = this;
            form.Show();
        }

        public AppInfo GetAppInfo()
        {
            return new AppInfo { FormTop = this };
        }

        #endregion
    }
}
