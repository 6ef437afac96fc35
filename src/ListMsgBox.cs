/*
 * Builds a window with a list box filling the area above an OK button docked at the bottom. The
 * constructor splits every given text at line breaks so each line gets its own row, and OK closes
 * the window.
 */
using System;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
    /// <summary>A dialog that lists lines of text, each line of a text on a row of its own.</summary>
    public class ListMsgBox : Form
    {
        public ListMsgBox(string[] lines, string caption)
        {
            InitializeComponent();
            foreach (string line in lines)
            {
                // Null texts are skipped. An empty text still adds one empty row, because Split
                // with None keeps empty parts.
                if (line != null)
                    lstLines.Items.AddRange(line.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.None));
            }
            this.Text = caption;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.lstLines = new System.Windows.Forms.ListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstLines
            // 
            this.lstLines.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstLines.HorizontalScrollbar = true;
            this.lstLines.Name = "lstLines";
            // 
            // btnOK
            // 
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // ListMsgBox
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(560, 260);
            this.Controls.Add(this.lstLines);
            this.Controls.Add(this.btnOK);
            this.Name = "ListMsgBox";
            this.ResumeLayout(false);
        }

        private ListBox lstLines;
        private Button btnOK;
    }
}
