/*
 * Dockable panel with one Camera Light checkbox, checked at start. Toggling it sets the viewport's
 * camera light from the checkbox state and then calls MainForm.Render.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI;

namespace LEXIView
{
    /// <summary>
    /// Panel for the scene lights: switches the viewport's camera light on and off.
    /// </summary>
    public class LightsForm : DockContent
    {
        private MainForm m_MainForm;
        private CheckBox m_CameraLightCheckBox;

        public LightsForm(MainForm mainForm)
        {
            m_MainForm = mainForm;

            InitializeComponent();
        }

        /// <summary>
        /// Write-only. Null, as on closing, disables the light controls.
        /// </summary>
        public Mogre.Root OgreRoot
        {
            // Any non-null root enables the checkbox; the root itself is not kept.
            set { m_CameraLightCheckBox.Enabled = value != null; }
        }

        private void CameraLightCheckBox_OnCheckedChanged(object sender, EventArgs e)
        {
            m_MainForm.RenderForm.Viewport.CameraLightLit = m_CameraLightCheckBox.Checked;
            m_MainForm.Render();
        }

        private void InitializeComponent()
        {
            this.m_CameraLightCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_CameraLightCheckBox
            // 
            this.m_CameraLightCheckBox.AutoSize = true;
            this.m_CameraLightCheckBox.Checked = true;
            this.m_CameraLightCheckBox.Location = new System.Drawing.Point(12, 12);
            this.m_CameraLightCheckBox.Name = "m_CameraLightCheckBox";
            this.m_CameraLightCheckBox.TabIndex = 0;
            this.m_CameraLightCheckBox.Text = "Camera Light";
            this.m_CameraLightCheckBox.CheckedChanged += new System.EventHandler(this.CameraLightCheckBox_OnCheckedChanged);
            // 
            // LightsForm
            // 
            this.ClientSize = new System.Drawing.Size(290, 271);
            this.Controls.Add(this.m_CameraLightCheckBox);
            this.DockableAreas = WeifenLuo.WinFormsUI.DockAreas.Float | WeifenLuo.WinFormsUI.DockAreas.DockLeft | WeifenLuo.WinFormsUI.DockAreas.DockRight | WeifenLuo.WinFormsUI.DockAreas.Document;
            this.HideOnClose = true;
            this.Name = "LightsForm";
            this.TabText = "Lights";
            this.Text = "Lights";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
