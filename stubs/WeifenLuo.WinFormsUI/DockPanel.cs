// Plain stand-in for the DockPanel Suite 1.x docking library so the project's code runs here:
// documents are the tabs of a TabControl; right auto-hide contents are tabs on a strip at the
// right edge, and a click slides the content out beside it (a splitter sets its width). No drag
// docking or floating windows. SaveAsXml/LoadFromXml keep each content's persist string and state.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace WeifenLuo.WinFormsUI
{
    public class DockPanel : Panel
    {
        private TabControl m_Documents = new TabControl();
        private Splitter m_Splitter = new Splitter();
        private Panel m_AutoHidePanel = new Panel();
        private Panel m_AutoHideStrip = new Panel();
        private List<DockContent> m_AutoHideTabs = new List<DockContent>();
        // Every content docked here (hidden ones too), in the order it came; SaveAsXml writes this list.
        private List<DockContent> m_Contents = new List<DockContent>();
        private DockContent m_ActiveAutoHideContent;
        private double m_DockRightPortion = 0.25;

        public DockPanel()
        {
            m_Documents.Dock = DockStyle.Fill;
            m_Splitter.Dock = DockStyle.Right;
            m_Splitter.Visible = false;
            m_Splitter.SplitterMoved += new SplitterEventHandler(OnSplitterMoved);
            m_AutoHidePanel.Dock = DockStyle.Right;
            m_AutoHidePanel.Visible = false;
            m_AutoHideStrip.Dock = DockStyle.Right;
            m_AutoHideStrip.Visible = false;
            m_AutoHideStrip.Paint += new PaintEventHandler(OnAutoHideStripPaint);
            m_AutoHideStrip.MouseClick += new MouseEventHandler(OnAutoHideStripClick);
            // Docking lays out the last added first: strip at the edge, then the slid-out panel, splitter, documents.
            Controls.Add(m_Documents);
            Controls.Add(m_Splitter);
            Controls.Add(m_AutoHidePanel);
            Controls.Add(m_AutoHideStrip);
        }

        /// <summary>
        /// Kept as set: documents are always tabs, and only the right edge docks here.
        /// </summary>
        public DocumentStyles DocumentStyle { get; set; }
        public double DockBottomPortion { get; set; }
        public double DockLeftPortion { get; set; }
        public double DockTopPortion { get; set; }

        /// <summary>
        /// Width of a slid-out right auto-hide content, as a share of the panel's width.
        /// </summary>
        public double DockRightPortion
        {
            get { return m_DockRightPortion; }
            set { m_DockRightPortion = value; }
        }

        /// <summary>
        /// The auto-hide content slid out now; null folds it back into the strip.
        /// </summary>
        public DockContent ActiveAutoHideContent
        {
            get { return m_ActiveAutoHideContent; }
            set
            {
                if (m_ActiveAutoHideContent != null)
                    m_ActiveAutoHideContent.Visible = false;
                m_ActiveAutoHideContent = value;
                if (value != null)
                {
                    m_AutoHidePanel.Width = (int)(Width * m_DockRightPortion);
                    value.Visible = true;
                }
                m_AutoHidePanel.Visible = value != null;
                m_Splitter.Visible = value != null;
                m_AutoHideStrip.Invalidate();
            }
        }

        public void SaveAsXml(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.Unicode;
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement("DockPanel");
                writer.WriteAttributeString("DockRightPortion", m_DockRightPortion.ToString(CultureInfo.InvariantCulture));
                foreach (DockContent content in m_Contents)
                {
                    writer.WriteStartElement("Content");
                    writer.WriteAttributeString("PersistString", content.GetType().ToString());
                    writer.WriteAttributeString("DockState", content.DockState.ToString());
                    writer.WriteAttributeString("IsHidden", content.IsHidden.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Docks each content the callback returns for a saved persist string as it was saved;
        /// strings it returns null for are skipped.
        /// </summary>
        public void LoadFromXml(string fileName, DeserializeDockContent deserializeContent)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            m_DockRightPortion = double.Parse(root.GetAttribute("DockRightPortion"), CultureInfo.InvariantCulture);
            foreach (XmlElement element in root.SelectNodes("Content"))
            {
                DockContent content = deserializeContent(element.GetAttribute("PersistString"));
                if (content == null)
                    continue;
                DockState state = (DockState)Enum.Parse(typeof(DockState), element.GetAttribute("DockState"));
                content.Attach(this, state, bool.Parse(element.GetAttribute("IsHidden")));
            }
        }

        internal void Register(DockContent content)
        {
            if (!m_Contents.Contains(content))
                m_Contents.Add(content);
        }

        internal void Place(DockContent content)
        {
            content.Dock = DockStyle.Fill;
            if (content.DockState == DockState.Document)
            {
                TabPage page = new TabPage(content.TabText);
                page.Controls.Add(content);
                content.Visible = true;
                m_Documents.TabPages.Add(page);
            }
            else
            {
                content.Visible = false;
                m_AutoHidePanel.Controls.Add(content);
                m_AutoHideTabs.Add(content);
                m_AutoHideStrip.Width = Font.Height + 8;
                m_AutoHideStrip.Visible = true;
                m_AutoHideStrip.Invalidate();
            }
        }

        internal void Remove(DockContent content)
        {
            if (content.DockState == DockState.Document)
            {
                TabPage page = (TabPage)content.Parent;
                page.Controls.Remove(content);
                m_Documents.TabPages.Remove(page);
                page.Dispose();
                // Mono leaves the tab that takes the removed one's place selected but not shown: select it anew.
                int index = m_Documents.SelectedIndex;
                m_Documents.SelectedIndex = -1;
                m_Documents.SelectedIndex = index;
                return;
            }
            if (m_ActiveAutoHideContent == content)
                ActiveAutoHideContent = null;
            m_AutoHidePanel.Controls.Remove(content);
            m_AutoHideTabs.Remove(content);
            m_AutoHideStrip.Visible = m_AutoHideTabs.Count > 0;
            m_AutoHideStrip.Invalidate();
        }

        internal void Activate(DockContent content)
        {
            if (content.DockState == DockState.Document)
                m_Documents.SelectedTab = (TabPage)content.Parent;
            else
                ActiveAutoHideContent = content;
        }

        // One tab per auto-hide content, top down, as long as its text.
        private Rectangle[] GetAutoHideTabBounds()
        {
            Rectangle[] bounds = new Rectangle[m_AutoHideTabs.Count];
            int top = 2;
            for (int i = 0; i < bounds.Length; i++)
            {
                int length = TextRenderer.MeasureText(m_AutoHideTabs[i].TabText, Font).Width + 8;
                bounds[i] = new Rectangle(2, top, m_AutoHideStrip.Width - 5, length);
                top += length + 4;
            }
            return bounds;
        }

        // Text turned a quarter right (Mono garbles the vertical text of a ToolStrip and of StringFormat).
        private void OnAutoHideStripPaint(object sender, PaintEventArgs e)
        {
            Rectangle[] bounds = GetAutoHideTabBounds();
            for (int i = 0; i < bounds.Length; i++)
            {
                if (m_AutoHideTabs[i] == m_ActiveAutoHideContent)
                    e.Graphics.FillRectangle(SystemBrushes.ControlLightLight, bounds[i]);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds[i]);
                e.Graphics.TranslateTransform(bounds[i].Right - 2, bounds[i].Top + 4);
                e.Graphics.RotateTransform(90);
                e.Graphics.DrawString(m_AutoHideTabs[i].TabText, Font, SystemBrushes.ControlText, 0, 0);
                e.Graphics.ResetTransform();
            }
        }

        private void OnAutoHideStripClick(object sender, MouseEventArgs e)
        {
            Rectangle[] bounds = GetAutoHideTabBounds();
            for (int i = 0; i < bounds.Length; i++)
            {
                if (bounds[i].Contains(e.Location))
                {
                    ActiveAutoHideContent = m_ActiveAutoHideContent == m_AutoHideTabs[i] ? null : m_AutoHideTabs[i];
                    return;
                }
            }
        }

        private void OnSplitterMoved(object sender, SplitterEventArgs e)
        {
            if (Width > 0)
                m_DockRightPortion = m_AutoHidePanel.Width / (double)Width;
        }
    }
}
