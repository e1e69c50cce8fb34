/*
 * Dockable document window whose whole client area is an OGREViewport, reached through Viewport,
 * as LightsForm does via MainForm.RenderForm.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI;

namespace LEXIView
{
    /// <summary>
    /// Document window holding the Ogre viewport.
    /// </summary>
    public class RenderForm : DockContent
    {
        private OGREViewport m_Viewport;

        public RenderForm()
        {
            InitializeComponent();
        }

        public OGREViewport Viewport
        {
            get { return m_Viewport; }
        }

        private void InitializeComponent()
        {
            this.m_Viewport = new OGREViewport();
            this.SuspendLayout();
            // 
            // m_Viewport
            // 
            this.m_Viewport.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Viewport.Name = "m_Viewport";
            this.m_Viewport.TabIndex = 0;
            // 
            // RenderForm
            // 
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.m_Viewport);
            this.DockableAreas = WeifenLuo.WinFormsUI.DockAreas.Document;
            this.Name = "RenderForm";
            this.TabText = "Render";
            this.Text = "Render";
            this.ResumeLayout(false);
        }
    }
}
