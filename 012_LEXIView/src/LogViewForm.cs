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
        private ListBox m_LogListBox;

        public LogViewForm()
        {
            InitializeComponent();

            Mogre.LogManager.Singleton.DefaultLog.MessageLogged += new Mogre.LogListener.MessageLoggedHandler(OnMessageLogged);
        }

        private void OnMessageLogged(string message, Mogre.LogMessageLevel lml, bool maskDebug, string logName)
        {
            m_LogListBox.Items.Add(message);
            m_LogListBox.TopIndex = m_LogListBox.Items.Count - 1;
        }

        private void InitializeComponent()
        {
            this.m_LogListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // m_LogListBox
            // 
            this.m_LogListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_LogListBox.HorizontalScrollbar = true;
            this.m_LogListBox.IntegralHeight = false;
            this.m_LogListBox.Name = "m_LogListBox";
            this.m_LogListBox.TabIndex = 0;
            // 
            // LogViewForm
            // 
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.m_LogListBox);
            this.DockableAreas = WeifenLuo.WinFormsUI.DockAreas.Float | WeifenLuo.WinFormsUI.DockAreas.DockLeft | WeifenLuo.WinFormsUI.DockAreas.DockRight | WeifenLuo.WinFormsUI.DockAreas.Document;
            this.HideOnClose = true;
            this.Name = "LogViewForm";
            this.TabText = "Log";
            this.Text = "Log";
            this.ResumeLayout(false);
        }
    }
}
