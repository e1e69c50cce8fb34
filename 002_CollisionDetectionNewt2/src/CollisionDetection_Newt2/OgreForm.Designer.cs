namespace CollisionDetection_Newt2
{
    partial class OgreForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.detectionCBox = new System.Windows.Forms.CheckBox();
            this.outBox = new System.Windows.Forms.TextBox();
            this.debugLinesCBox = new System.Windows.Forms.CheckBox();
            this.freezeCBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // detectionCBox
            // 
            this.detectionCBox.AutoSize = true;
            this.detectionCBox.BackColor = System.Drawing.Color.Black;
            this.detectionCBox.Checked = true;
            this.detectionCBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.detectionCBox.ForeColor = System.Drawing.Color.White;
            this.detectionCBox.Location = new System.Drawing.Point(13, 13);
            this.detectionCBox.Name = "detectionCBox";
            this.detectionCBox.Size = new System.Drawing.Size(110, 17);
            this.detectionCBox.TabIndex = 0;
            this.detectionCBox.Text = "collision detection";
            this.detectionCBox.UseVisualStyleBackColor = false;
            // 
            // outBox
            // 
            this.outBox.BackColor = System.Drawing.SystemColors.Window;
            this.outBox.Location = new System.Drawing.Point(129, 11);
            this.outBox.Name = "outBox";
            this.outBox.Size = new System.Drawing.Size(517, 20);
            this.outBox.TabIndex = 1;
            this.outBox.Text = "detection info";
            // 
            // debugLinesCBox
            // 
            this.debugLinesCBox.AutoSize = true;
            this.debugLinesCBox.BackColor = System.Drawing.Color.Black;
            this.debugLinesCBox.Checked = true;
            this.debugLinesCBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.debugLinesCBox.ForeColor = System.Drawing.Color.White;
            this.debugLinesCBox.Location = new System.Drawing.Point(13, 36);
            this.debugLinesCBox.Name = "debugLinesCBox";
            this.debugLinesCBox.Size = new System.Drawing.Size(109, 17);
            this.debugLinesCBox.TabIndex = 2;
            this.debugLinesCBox.Text = "show debugLines";
            this.debugLinesCBox.UseVisualStyleBackColor = false;
            // 
            // freezeCBox
            // 
            this.freezeCBox.AutoSize = true;
            this.freezeCBox.Location = new System.Drawing.Point(652, 13);
            this.freezeCBox.Name = "freezeCBox";
            this.freezeCBox.Size = new System.Drawing.Size(90, 17);
            this.freezeCBox.TabIndex = 3;
            this.freezeCBox.Text = "freeze display";
            this.freezeCBox.UseVisualStyleBackColor = true;
            this.freezeCBox.CheckedChanged += new System.EventHandler(this.freezeCBox_CheckedChanged);
            // 
            // OgreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(792, 573);
            this.Controls.Add(this.freezeCBox);
            this.Controls.Add(this.debugLinesCBox);
            this.Controls.Add(this.outBox);
            this.Controls.Add(this.detectionCBox);
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "OgreForm";
            this.Text = "OgreForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.CheckBox detectionCBox;
        private System.Windows.Forms.TextBox outBox;
        private System.Windows.Forms.CheckBox debugLinesCBox;
        private System.Windows.Forms.CheckBox freezeCBox;
    }
}
