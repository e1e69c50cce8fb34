/*
 * Read-only, unwrapped text window that appends each message of Ogre's default log as one line.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI;

namespace LEXIView
{
    /// <summary>
    /// Document window listing the lines written to Ogre's default log.
    /// </summary>
    public class LogViewForm : DockContent
    {
        private TextBox m_LogTextBox;

        public LogViewForm()
        {
            InitializeComponent();

            // The subscription is made in the constructor, so only messages logged after the form
            // is created appear.
            Mogre.LogManager.Singleton.DefaultLog.MessageLogged += new Mogre.LogListener.MessageLoggedHandler(OnMessageLogged);
        }

        private void OnMessageLogged(string message, Mogre.LogMessageLevel lml, bool maskDebug, string logName)
        {
            m_LogTextBox.AppendText(message + Environment.NewLine);
        }

        private void InitializeComponent()
        {
            this.m_LogTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_LogTextBox
            // 
            this.m_LogTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_LogTextBox.Multiline = true;
            this.m_LogTextBox.Name = "m_LogTextBox";
            this.m_LogTextBox.ReadOnly = true;
            this.m_LogTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.m_LogTextBox.TabIndex = 0;
            this.m_LogTextBox.WordWrap = false;
            // 
            // LogViewForm
            // 
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.m_LogTextBox);
            this.DockableAreas = WeifenLuo.WinFormsUI.DockAreas.Float | WeifenLuo.WinFormsUI.DockAreas.DockLeft | WeifenLuo.WinFormsUI.DockAreas.DockRight | WeifenLuo.WinFormsUI.DockAreas.Document;
            this.HideOnClose = true;
            this.Name = "LogViewForm";
            this.TabText = "Log";
            this.Text = "Log";
            this.ResumeLayout(false);
        }
    }
}
