// Plain stand-in for the DockPanel Suite 1.x docking library so the project's code runs here:
// a DockContent is a borderless Form hosted inside its DockPanel (TopLevel = false).
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI
{
    public class DockContent : Form
    {
        private DockPanel m_DockPanel;
        private DockState m_DockState;
        private bool m_IsHidden = true;
        private string m_TabText;

        public DockContent()
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
        }

        internal DockState DockState
        {
            get { return m_DockState; }
        }

        internal bool IsHidden
        {
            get { return m_IsHidden; }
        }

        /// <summary>
        /// Kept as set: nothing in this stand-in closes a content (there is no close button).
        /// </summary>
        public bool HideOnClose { get; set; }

        /// <summary>
        /// Text of the content's tab; the form's Text until one is set.
        /// </summary>
        public string TabText
        {
            get { return m_TabText ?? Text; }
            set { m_TabText = value; }
        }

        /// <summary>
        /// Kept as set: a content stays where it is shown (no drag docking).
        /// </summary>
        public DockAreas DockableAreas { get; set; }

        public void Show(DockPanel dockPanel, DockState dockState)
        {
            Attach(dockPanel, dockState, false);
            if (dockState == DockState.Document)
                Activate();
        }

        /// <summary>
        /// Shows a hidden content again where it was docked, and activates it.
        /// </summary>
        public new void Show()
        {
            if (m_IsHidden)
            {
                m_IsHidden = false;
                m_DockPanel.Place(this);
            }
            Activate();
        }

        public new void Hide()
        {
            if (!m_IsHidden)
            {
                m_IsHidden = true;
                m_DockPanel.Remove(this);
            }
        }

        /// <summary>
        /// Selects a document's tab, or slides an auto-hide content out.
        /// </summary>
        public new void Activate()
        {
            if (!m_IsHidden)
                m_DockPanel.Activate(this);
        }

        internal void Attach(DockPanel dockPanel, DockState dockState, bool hidden)
        {
            if (!m_IsHidden)
                m_DockPanel.Remove(this);
            m_DockPanel = dockPanel;
            m_DockState = dockState;
            m_IsHidden = hidden;
            dockPanel.Register(this);
            if (!hidden)
                dockPanel.Place(this);
        }
    }
}
