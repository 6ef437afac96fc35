// Stand-in for the host application's plug-in interface: only the types and members that the
// FTP plug-in uses. The host application itself is not part of this project.
using System;
using System.Collections;
using System.Windows.Forms;
using DalleRex.Data;

namespace DalleRex.PlugIn
{
    public interface IPlugBI
    {
        string PlugID { get; }
        string Name { get; }
        string Version { get; }
        IHostBI Host { get; set; }
        void Init();
        void Term();
        bool Support(string Action);
        bool Exec(PlugCmd Cmd);
        void ApplyProperties(object sender, PlugInPropertiesEventArgs e);
        IPlugInForm CreateForm(int iPlugInFormID, object objData);
        PWTabPage[] PropertyPages { get; }
        PWStatusBarPanel[] StatusBarPanels { get; }
        PWToolBar[] ToolBars { get; }
        PWMenuItem[] MenuItems { get; }
        PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, PWObject objPWObject);
    }

    public interface IHostBI
    {
        void Message(string message);
        void WarningMessage(string message);
        void ErrorMessage(string message);
        void Execute(PlugCmd cmd);
        void ExecuteReturn(PlugCmd cmd, out ArrayList replies);
        void CreatePlugInForm(IPlugBI plugIn, int formID, object data, PlugInFormFlags flags);
        AppInfo GetAppInfo();
    }

    public interface IPlugInForm
    {
        IPlugBI SourcePlugIn { get; }
        bool CloseAfterCreate { get; }
        PWStatusBarPanel[] StatusBarPanels { get; }
        PWToolBar[] ToolBars { get; }
        PWTabPage[] PropertyPages { get; }
        void ApplyProperties(object sender, PlugInPropertiesEventArgs e);
    }

    public class AppInfo
    {
        public Form FormTop { get; set; }
    }

    public class PlugCmd
    {
        public PlugCmd(object sender, string target, string cmd, object argIn)
        {
            Cmd = cmd;
            ArgIn = argIn;
        }

        public string Cmd { get; private set; }
        public object ArgIn { get; private set; }
        public object ArgOut { get; set; }
    }

    public enum PlugInFormFlags { None }

    public class PWToolBar : ToolStrip { }

    public class PWTabPage : TabPage
    {
        public PWTabPage(string text, IPlugBI plugIn, Control propertyPageControl) : base(text)
        {
            PropertyPageControl = propertyPageControl;
            propertyPageControl.Dock = DockStyle.Fill;
            Controls.Add(propertyPageControl);
        }

        public Control PropertyPageControl { get; private set; }
    }

    public class PWStatusBarPanel { }

    public class PWMenuItem { }

    public class PWContextMenuItem { }

    public class PlugInPropertiesEventArgs : EventArgs
    {
        public PlugInPropertiesEventArgs(PWTabPage page)
        {
            PWTabPageControl = page;
        }

        public PWTabPage PWTabPageControl { get; private set; }
    }
}
