using System;

namespace LEXIView
{
	partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.m_MenuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadMeshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ReloadMeshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_LockedViewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_WireframeMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_AxesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BoundingMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BonesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_BoneAxesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_ResetCameraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ResetMeshOrientationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ViewLightsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_LogViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_SettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_AnimationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MeshInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ToolStrip = new System.Windows.Forms.ToolStrip();
            this.m_LockButton = new System.Windows.Forms.ToolStripButton();
            this.m_WireframeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.m_AxesButton = new System.Windows.Forms.ToolStripButton();
            this.m_BoundingButton = new System.Windows.Forms.ToolStripButton();
            this.m_BonesButton = new System.Windows.Forms.ToolStripButton();
            this.m_StatusStrip = new System.Windows.Forms.StatusStrip();
            this.m_CamPosToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_DockPanel = new WeifenLuo.WinFormsUI.DockPanel();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_AutoUpdateViewportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuStrip.SuspendLayout();
            this.m_ToolStrip.SuspendLayout();
            this.m_StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_MenuStrip
            // 
            this.m_MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.editToolStripMenuItem,
            this.toolStripMenuItem1});
            this.m_MenuStrip.Location = new System.Drawing.Point(0, 0);
            this.m_MenuStrip.Name = "m_MenuStrip";
            this.m_MenuStrip.Size = new System.Drawing.Size(1016, 24);
            this.m_MenuStrip.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadMeshToolStripMenuItem,
            this.m_ReloadMeshToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // loadMeshToolStripMenuItem
            // 
            this.loadMeshToolStripMenuItem.Name = "loadMeshToolStripMenuItem";
            this.loadMeshToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.loadMeshToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.loadMeshToolStripMenuItem.Text = "Load mesh";
            this.loadMeshToolStripMenuItem.Click += new System.EventHandler(this.OnLoadMesh);
            // 
            // m_ReloadMeshToolStripMenuItem
            // 
            this.m_ReloadMeshToolStripMenuItem.Enabled = false;
            this.m_ReloadMeshToolStripMenuItem.Name = "m_ReloadMeshToolStripMenuItem";
            this.m_ReloadMeshToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.m_ReloadMeshToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.m_ReloadMeshToolStripMenuItem.Text = "Reload Mesh";
            this.m_ReloadMeshToolStripMenuItem.Click += new System.EventHandler(this.OnReloadMesh);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(173, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.OnExit);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_LockedViewMenu,
            this.m_WireframeMenu,
            this.m_AxesMenu,
            this.m_BoundingMenu,
            this.m_BonesMenu,
            this.m_BoneAxesMenu,
            this.toolStripSeparator2,
            this.m_ResetCameraToolStripMenuItem,
            this.m_ResetMeshOrientationToolStripMenuItem,
            this.toolStripSeparator3,
            this.m_AutoUpdateViewportToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.optionsToolStripMenuItem.Text = "View";
            // 
            // m_LockedViewMenu
            // 
            this.m_LockedViewMenu.CheckOnClick = true;
            this.m_LockedViewMenu.Enabled = false;
            this.m_LockedViewMenu.Name = "m_LockedViewMenu";
            this.m_LockedViewMenu.Size = new System.Drawing.Size(196, 22);
            this.m_LockedViewMenu.Text = "Locked Camera";
            this.m_LockedViewMenu.CheckedChanged += new System.EventHandler(this.LockButton_OnCheckedChanged);
            // 
            // m_WireframeMenu
            // 
            this.m_WireframeMenu.CheckOnClick = true;
            this.m_WireframeMenu.Name = "m_WireframeMenu";
            this.m_WireframeMenu.Size = new System.Drawing.Size(196, 22);
            this.m_WireframeMenu.Text = "Wireframe";
            this.m_WireframeMenu.CheckedChanged += new System.EventHandler(this.WireFrameButton_OnCheckedChanged);
            // 
            // m_AxesMenu
            // 
            this.m_AxesMenu.CheckOnClick = true;
            this.m_AxesMenu.Name = "m_AxesMenu";
            this.m_AxesMenu.Size = new System.Drawing.Size(196, 22);
            this.m_AxesMenu.Text = "Show Axes";
            this.m_AxesMenu.CheckedChanged += new System.EventHandler(this.AxesButton_OnCheckedChanged);
            // 
            // m_BoundingMenu
            // 
            this.m_BoundingMenu.CheckOnClick = true;
            this.m_BoundingMenu.Enabled = false;
            this.m_BoundingMenu.Name = "m_BoundingMenu";
            this.m_BoundingMenu.Size = new System.Drawing.Size(196, 22);
            this.m_BoundingMenu.Text = "Show Boundingboxes";
            this.m_BoundingMenu.CheckedChanged += new System.EventHandler(this.BoundingButton_OnCheckedChanged);
            // 
            // m_BonesMenu
            // 
            this.m_BonesMenu.CheckOnClick = true;
            this.m_BonesMenu.Enabled = false;
            this.m_BonesMenu.Name = "m_BonesMenu";
            this.m_BonesMenu.Size = new System.Drawing.Size(196, 22);
            this.m_BonesMenu.Text = "Show Bones";
            this.m_BonesMenu.CheckedChanged += new System.EventHandler(this.BonesButton_OnCheckedChanged);
            // 
            // m_BoneAxesMenu
            // 
            this.m_BoneAxesMenu.CheckOnClick = true;
            this.m_BoneAxesMenu.Enabled = false;
            this.m_BoneAxesMenu.Name = "m_BoneAxesMenu";
            this.m_BoneAxesMenu.Size = new System.Drawing.Size(196, 22);
            this.m_BoneAxesMenu.Text = "Show Bone Axes";
            this.m_BoneAxesMenu.CheckedChanged += new System.EventHandler(this.BoneAxesButton_OnCheckedChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(193, 6);
            // 
            // m_ResetCameraToolStripMenuItem
            // 
            this.m_ResetCameraToolStripMenuItem.Name = "m_ResetCameraToolStripMenuItem";
            this.m_ResetCameraToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.m_ResetCameraToolStripMenuItem.Text = "Reset camera position";
            this.m_ResetCameraToolStripMenuItem.Click += new System.EventHandler(this.ResetCamera_OnClick);
            // 
            // m_ResetMeshOrientationToolStripMenuItem
            // 
            this.m_ResetMeshOrientationToolStripMenuItem.Name = "m_ResetMeshOrientationToolStripMenuItem";
            this.m_ResetMeshOrientationToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.m_ResetMeshOrientationToolStripMenuItem.Text = "Reset mesh orientation";
            this.m_ResetMeshOrientationToolStripMenuItem.Click += new System.EventHandler(this.ResetMesh_OnClick);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ViewLightsMenuItem,
            this.m_LogViewMenuItem,
            this.m_SettingsToolStripMenuItem,
            this.m_AnimationToolStripMenuItem,
            this.m_MeshInfoToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.editToolStripMenuItem.Text = "Window";
            // 
            // m_ViewLightsMenuItem
            // 
            this.m_ViewLightsMenuItem.CheckOnClick = true;
            this.m_ViewLightsMenuItem.Name = "m_ViewLightsMenuItem";
            this.m_ViewLightsMenuItem.Size = new System.Drawing.Size(133, 22);
            this.m_ViewLightsMenuItem.Text = "Lights";
            this.m_ViewLightsMenuItem.CheckedChanged += new System.EventHandler(this.ViewLightsMenuItem_OnCheckedChanged);
            // 
            // m_LogViewMenuItem
            // 
            this.m_LogViewMenuItem.CheckOnClick = true;
            this.m_LogViewMenuItem.Name = "m_LogViewMenuItem";
            this.m_LogViewMenuItem.Size = new System.Drawing.Size(133, 22);
            this.m_LogViewMenuItem.Text = "Log";
            this.m_LogViewMenuItem.CheckedChanged += new System.EventHandler(this.LogMenuItem_OnCheckedChanged);
            // 
            // m_SettingsToolStripMenuItem
            // 
            this.m_SettingsToolStripMenuItem.CheckOnClick = true;
            this.m_SettingsToolStripMenuItem.Name = "m_SettingsToolStripMenuItem";
            this.m_SettingsToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.m_SettingsToolStripMenuItem.Text = "Settings";
            this.m_SettingsToolStripMenuItem.CheckedChanged += new System.EventHandler(this.SettingsMenuItem_OnCheckedChanged);
            // 
            // m_AnimationToolStripMenuItem
            // 
            this.m_AnimationToolStripMenuItem.CheckOnClick = true;
            this.m_AnimationToolStripMenuItem.Name = "m_AnimationToolStripMenuItem";
            this.m_AnimationToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.m_AnimationToolStripMenuItem.Text = "Animation";
            this.m_AnimationToolStripMenuItem.CheckedChanged += new System.EventHandler(this.AnimationMenuItem_OnCheckedChanged);
            // 
            // m_MeshInfoToolStripMenuItem
            // 
            this.m_MeshInfoToolStripMenuItem.CheckOnClick = true;
            this.m_MeshInfoToolStripMenuItem.Name = "m_MeshInfoToolStripMenuItem";
            this.m_MeshInfoToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.m_MeshInfoToolStripMenuItem.Text = "Mesh Info";
            this.m_MeshInfoToolStripMenuItem.CheckedChanged += new System.EventHandler(this.MeshInfoItem_OnCheckedChanged);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(40, 20);
            this.toolStripMenuItem1.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // m_ToolStrip
            // 
            this.m_ToolStrip.ImageScalingSize = new System.Drawing.Size(26, 26);
            this.m_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_LockButton,
            this.m_WireframeToolStripButton,
            this.m_AxesButton,
            this.m_BoundingButton,
            this.m_BonesButton});
            this.m_ToolStrip.Location = new System.Drawing.Point(0, 24);
            this.m_ToolStrip.Name = "m_ToolStrip";
            this.m_ToolStrip.Size = new System.Drawing.Size(1016, 33);
            this.m_ToolStrip.TabIndex = 1;
            // 
            // m_LockButton
            // 
            this.m_LockButton.CheckOnClick = true;
            this.m_LockButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_LockButton.Enabled = false;
            this.m_LockButton.Image = ((System.Drawing.Image)(resources.GetObject("m_LockButton.Image")));
            this.m_LockButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_LockButton.Name = "m_LockButton";
            this.m_LockButton.Size = new System.Drawing.Size(30, 30);
            this.m_LockButton.Text = "Lock LookAt";
            this.m_LockButton.CheckedChanged += new System.EventHandler(this.LockButton_OnCheckedChanged);
            // 
            // m_WireframeToolStripButton
            // 
            this.m_WireframeToolStripButton.CheckOnClick = true;
            this.m_WireframeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_WireframeToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("m_WireframeToolStripButton.Image")));
            this.m_WireframeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_WireframeToolStripButton.Name = "m_WireframeToolStripButton";
            this.m_WireframeToolStripButton.Size = new System.Drawing.Size(30, 30);
            this.m_WireframeToolStripButton.Text = "Wireframe";
            this.m_WireframeToolStripButton.CheckedChanged += new System.EventHandler(this.WireFrameButton_OnCheckedChanged);
            // 
            // m_AxesButton
            // 
            this.m_AxesButton.CheckOnClick = true;
            this.m_AxesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_AxesButton.Image = ((System.Drawing.Image)(resources.GetObject("m_AxesButton.Image")));
            this.m_AxesButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_AxesButton.Name = "m_AxesButton";
            this.m_AxesButton.Size = new System.Drawing.Size(30, 30);
            this.m_AxesButton.Text = "Show Axes";
            this.m_AxesButton.CheckedChanged += new System.EventHandler(this.AxesButton_OnCheckedChanged);
            // 
            // m_BoundingButton
            // 
            this.m_BoundingButton.CheckOnClick = true;
            this.m_BoundingButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BoundingButton.Enabled = false;
            this.m_BoundingButton.Image = ((System.Drawing.Image)(resources.GetObject("m_BoundingButton.Image")));
            this.m_BoundingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_BoundingButton.Name = "m_BoundingButton";
            this.m_BoundingButton.Size = new System.Drawing.Size(30, 30);
            this.m_BoundingButton.Text = "Show Bounding Box";
            this.m_BoundingButton.CheckedChanged += new System.EventHandler(this.BoundingButton_OnCheckedChanged);
            // 
            // m_BonesButton
            // 
            this.m_BonesButton.CheckOnClick = true;
            this.m_BonesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BonesButton.Enabled = false;
            this.m_BonesButton.Image = ((System.Drawing.Image)(resources.GetObject("m_BonesButton.Image")));
            this.m_BonesButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_BonesButton.Name = "m_BonesButton";
            this.m_BonesButton.Size = new System.Drawing.Size(30, 30);
            this.m_BonesButton.Text = "Show Bones";
            this.m_BonesButton.CheckedChanged += new System.EventHandler(this.BonesButton_OnCheckedChanged);
            // 
            // m_StatusStrip
            // 
            this.m_StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_CamPosToolStripStatusLabel});
            this.m_StatusStrip.Location = new System.Drawing.Point(0, 719);
            this.m_StatusStrip.Name = "m_StatusStrip";
            this.m_StatusStrip.Size = new System.Drawing.Size(1016, 22);
            this.m_StatusStrip.TabIndex = 2;
            this.m_StatusStrip.Text = "statusStrip1";
            // 
            // m_CamPosToolStripStatusLabel
            // 
            this.m_CamPosToolStripStatusLabel.Name = "m_CamPosToolStripStatusLabel";
            this.m_CamPosToolStripStatusLabel.Size = new System.Drawing.Size(52, 17);
            this.m_CamPosToolStripStatusLabel.Text = "Cam Pos:";
            // 
            // m_DockPanel
            // 
            this.m_DockPanel.ActiveAutoHideContent = null;
            this.m_DockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_DockPanel.DockBottomPortion = 0.3;
            this.m_DockPanel.DockLeftPortion = 0.3D;
            this.m_DockPanel.DockRightPortion = 0.3;
            this.m_DockPanel.DockTopPortion = 0.3;
            this.m_DockPanel.DocumentStyle = WeifenLuo.WinFormsUI.DocumentStyles.DockingWindow;
            this.m_DockPanel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.m_DockPanel.Location = new System.Drawing.Point(0, 57);
            this.m_DockPanel.Name = "m_DockPanel";
            this.m_DockPanel.Size = new System.Drawing.Size(1016, 662);
            this.m_DockPanel.TabIndex = 3;
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(193, 6);
            // 
            // m_AutoUpdateViewportToolStripMenuItem
            // 
            this.m_AutoUpdateViewportToolStripMenuItem.Name = "m_AutoUpdateViewportToolStripMenuItem";
            this.m_AutoUpdateViewportToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.m_AutoUpdateViewportToolStripMenuItem.Text = "Auto Update Viewport";
            this.m_AutoUpdateViewportToolStripMenuItem.Click += new System.EventHandler(this.OnAutoUpdateClicked);
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1016, 741);
            this.Controls.Add(this.m_DockPanel);
            this.Controls.Add(this.m_StatusStrip);
            this.Controls.Add(this.m_ToolStrip);
            this.Controls.Add(this.m_MenuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.m_MenuStrip;
            this.Name = "MainForm";
            this.Text = "LEXIView";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.m_MenuStrip.ResumeLayout(false);
            this.m_MenuStrip.PerformLayout();
            this.m_ToolStrip.ResumeLayout(false);
            this.m_ToolStrip.PerformLayout();
            this.m_StatusStrip.ResumeLayout(false);
            this.m_StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStrip m_ToolStrip;
        private System.Windows.Forms.StatusStrip m_StatusStrip;
        private System.Windows.Forms.MenuStrip m_MenuStrip;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadMeshToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton m_LockButton;
        private System.Windows.Forms.ToolStripMenuItem m_ViewLightsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_LogViewMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private WeifenLuo.WinFormsUI.DockPanel m_DockPanel;
        private Mogre.Root m_OgreRoot;
        private RenderForm m_RenderForm;
        private LogViewForm m_LogViewForm;
        private LightsForm m_LightsForm;
        private WeifenLuo.WinFormsUI.DeserializeDockContent m_DeserializedDockContent;
        private System.Windows.Forms.ToolStripMenuItem m_ReloadMeshToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_SettingsToolStripMenuItem;
        private SettingsForm m_SettingsForm;

        public event EventHandler PreMeshLoadEvent;
        public event EventHandler MeshLoadedEvent;
        public event EventHandler MeshUnLoadEvent;

        private Mogre.SceneNode m_LoadedMeshSceneNode;
        private Mogre.SceneNode m_AxesSceneNode;
        private Mogre.SceneNode m_CenterSceneNode;

        private System.Collections.Generic.Dictionary<Mogre.TagPoint, Mogre.Node> m_BoneVisualizers = new System.Collections.Generic.Dictionary<Mogre.TagPoint, Mogre.Node>();
        private System.Collections.Generic.List<string> m_BoneVisualizerEntities = new System.Collections.Generic.List<string>();

        private string m_sMeshFileName;
        private string m_sLaunchOpenFileName;
        private string m_sMeshName;

        public string MeshName
        {
            get { return m_sMeshName; }
        }

        private System.Windows.Forms.ToolStripButton m_AxesButton;
        private System.Windows.Forms.ToolStripButton m_BonesButton;
        private AnimationForm m_AnimationForm;
        private System.Windows.Forms.ToolStripMenuItem m_AnimationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_MeshInfoToolStripMenuItem;
        private MeshInfoForm m_MeshInfoForm;
        private System.Windows.Forms.ToolStripButton m_BoundingButton;
        private float m_WorldScaleFactor;

        public RenderForm RenderForm
        {
            get { return m_RenderForm; }
        }
        private System.Windows.Forms.ToolStripStatusLabel m_CamPosToolStripStatusLabel;
        private System.Windows.Forms.ToolStripButton m_WireframeToolStripButton;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_LockedViewMenu;
        private System.Windows.Forms.ToolStripMenuItem m_WireframeMenu;
        private System.Windows.Forms.ToolStripMenuItem m_AxesMenu;
        private System.Windows.Forms.ToolStripMenuItem m_BoundingMenu;
        private System.Windows.Forms.ToolStripMenuItem m_BonesMenu;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem m_ResetCameraToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ResetMeshOrientationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_BoneAxesMenu;

        public float WorldScaleFactor
        {
            get { return m_WorldScaleFactor; }
        }

        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem m_AutoUpdateViewportToolStripMenuItem;
    }
}
