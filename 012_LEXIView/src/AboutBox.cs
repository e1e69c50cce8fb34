/*
 * Fixed-size About dialog with the name and description; its one button serves as both accept and
 * cancel and closes it with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace LEXIView
{
    /// <summary>
    /// Help ▸ About: the program's name and what it does.
    /// </summary>
    public class AboutBox : Form
    {
        private Label m_ProductLabel;
        private Label m_DescriptionLabel;
        private Button m_OkButton;

        public AboutBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.m_ProductLabel = new System.Windows.Forms.Label();
            this.m_DescriptionLabel = new System.Windows.Forms.Label();
            this.m_OkButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_ProductLabel
            // 
            this.m_ProductLabel.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.m_ProductLabel.Location = new System.Drawing.Point(12, 12);
            this.m_ProductLabel.Name = "m_ProductLabel";
            this.m_ProductLabel.Size = new System.Drawing.Size(270, 20);
            this.m_ProductLabel.Text = "LEXIView";
            // 
            // m_DescriptionLabel
            // 
            this.m_DescriptionLabel.Location = new System.Drawing.Point(12, 36);
            this.m_DescriptionLabel.Name = "m_DescriptionLabel";
            this.m_DescriptionLabel.Size = new System.Drawing.Size(270, 40);
            this.m_DescriptionLabel.Text = "Viewer for Ogre meshes, their materials, skeletons and animations.";
            // 
            // m_OkButton
            // 
            this.m_OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_OkButton.Location = new System.Drawing.Point(207, 84);
            this.m_OkButton.Name = "m_OkButton";
            this.m_OkButton.Size = new System.Drawing.Size(75, 23);
            this.m_OkButton.TabIndex = 0;
            this.m_OkButton.Text = "OK";
            // 
            // AboutBox
            // 
            this.AcceptButton = this.m_OkButton;
            this.CancelButton = this.m_OkButton;
            this.ClientSize = new System.Drawing.Size(294, 119);
            this.Controls.Add(this.m_ProductLabel);
            this.Controls.Add(this.m_DescriptionLabel);
            this.Controls.Add(this.m_OkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About LEXIView";
            this.ResumeLayout(false);
        }
    }
}
