/*
 * Docked Ogre panel that previews the skeletal, morph and pose animations of the entity
 * "LoadedMesh" in the scene manager "SceneManager". The main form's mesh events drive it: before a
 * load it builds a zero-length "manual" pose animation and one weight slider per pose; after the
 * load it fills the three combo boxes; on unload it clears everything. Choosing a combo entry
 * enables an AnimationState. Play sets a playing flag and starts a 20 ms timer that keeps calling
 * Render, while UpdateCurrentAnimation, hooked to the root's FrameStarted, advances the playing
 * states and moves their trackbars. OgreRoot must be assigned before any mesh is loaded, because
 * the load and selection handlers call m_OgreRoot.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Mogre;
using MetaControls;
using SyriTec;
using WeifenLuo.WinFormsUI;

namespace LEXIView
{
    public class AnimationForm : DockContent
    {
        /// <summary>
        /// Owns the timer and is disposed with the form in Dispose.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Runs every 20 ms while any animation plays, and each tick only calls Render. Play
        /// buttons turn it on. Pause, stop, selection changes and unload turn it off.
        /// </summary>
        private System.Windows.Forms.Timer m_Timer;
        private TabControl m_TabControl;
        private TabPage m_TabPageSkeletal;
        private TrackBar m_TrackBarSkel;
        private ComboBox m_ComboBoxSkel;
        private TextBox m_RateTextBoxSkel;
        private Button m_PlayButtonSkel;
        private Label m_RateLabelSkel;
        private Button m_StopButtonSkel;
        private Button m_PauseButtonSkel;
        private TabPage m_TabPageMorph;
        private TrackBar m_TrackBarMorph;
        private ComboBox m_ComboBoxMorph;
        private TextBox m_RateTextBoxMorph;
        private Button m_PlayButtonMorph;
        private Label m_RateLabelMorph;
        private Button m_StopButtonMorph;
        private Button m_PauseButtonMorph;
        private GroupBox m_GroupBoxAnimationInterpolation;
        private RadioButton m_SkelSplineInterpolation;
        private RadioButton m_SkelLinearInterpolation;
        private CheckBox m_SkelLoopAnimation;
        /// <summary>
        /// Raises the pre-load, loaded and unload events, and supplies MeshName and Render.
        /// </summary>
        private MainForm m_MainForm;
        /// <summary>
        /// Assigned through the OgreRoot setter and used to find the scene manager and the loaded
        /// entity.
        /// </summary>
        private Root m_OgreRoot;
        /// <summary>
        /// Each state below is null while its combo box shows "&lt;None&gt;" or no mesh is loaded,
        /// and UpdateCurrentAnimation skips null states.
        /// </summary>
        public AnimationState m_SkelAnimState;
        public AnimationState m_MorphAnimState;
        public AnimationState m_PoseAnimState;
        /// <summary>
        /// State of the "manual" pose animation, enabled at time 0 so slider weights take effect.
        /// It is null for meshes without poses, which makes OnWeightsChanged return early.
        /// </summary>
        public AnimationState m_PoseManualState;
        /// <summary>
        /// Keyframe last used by OnPreMeshLoaded or OnWeightsChanged. It is a working variable; the
        /// per-target keyframes live in m_lManualPoseKeyFrames.
        /// </summary>
        public VertexPoseKeyFrame m_ManualPoseKeyFrame;
        /// <summary>
        /// A playing flag is true only between Play and the next Pause, Stop, selection change or
        /// unload.
        /// </summary>
        private bool m_bSkelPlaying;
        private bool m_bMorphPlaying;
        private bool m_bPosePlaying;
        /// <summary>
        /// Multipliers applied to frame time. For example, 2.0 advances 0.04 s per frame at the
        /// 0.02 s clamp.
        /// </summary>
        private float m_fSkelAnimationRate = 1.0f;
        private float m_fMorphAnimationRate = 1.0f;
        private float m_fPoseAnimationRate = 1.0f;
        /// <summary>
        /// Pose names in mesh iteration order, so a name's index equals the pose index passed to
        /// AddPoseReference.
        /// </summary>
        private List<string> m_PoseNames = new List<string>();
        /// <summary>
        /// One pose keyframe of the "manual" animation for each pose target, keyed by Pose.Target.
        /// </summary>
        Dictionary<ushort, VertexPoseKeyFrame> m_lManualPoseKeyFrames =
            new Dictionary<ushort, VertexPoseKeyFrame>();
        /// <summary>
        /// Lists the selected skeletal animation's length and one "Bone: name(keyframes)" node per
        /// node track.
        /// </summary>
        private TreeView AnimationTreeView;
        private TabPage m_TabPagePose;
        /// <summary>
        /// Shows one float slider per pose, range 0 to 1, built from meta objects in
        /// OnPreMeshLoaded.
        /// </summary>
        private MetaControl m_PoseMetaControl;
        private Button m_ResetPosesButton;
        private GroupBox m_PoseGroupBox;
        private CheckBox m_PoseLoopAnimation;
        private ComboBox m_ComboBoxPose;
        private TextBox m_RateTextBoxPose;
        private Button m_PlayButtonPose;
        private Label label1;
        private Button m_StopButtonPose;
        private Button m_PauseButtonPose;
        private TrackBar m_TrackBarPose;

        /// <summary>
        /// Standard designer dispose that also releases the timer through components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Each trackbar spans 0 to 1000, scaled to the animation length. Rate
        /// boxes react on Validated rather than on each keystroke. Both loop boxes start checked,
        /// and linear interpolation starts selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnimationForm));
            this.m_Timer = new System.Windows.Forms.Timer(this.components);
            this.m_TabControl = new System.Windows.Forms.TabControl();
            this.m_TabPageSkeletal = new System.Windows.Forms.TabPage();
            this.AnimationTreeView = new System.Windows.Forms.TreeView();
            this.m_SkelLoopAnimation = new System.Windows.Forms.CheckBox();
            this.m_GroupBoxAnimationInterpolation = new System.Windows.Forms.GroupBox();
            this.m_SkelSplineInterpolation = new System.Windows.Forms.RadioButton();
            this.m_SkelLinearInterpolation = new System.Windows.Forms.RadioButton();
            this.m_ComboBoxSkel = new System.Windows.Forms.ComboBox();
            this.m_RateTextBoxSkel = new System.Windows.Forms.TextBox();
            this.m_PlayButtonSkel = new System.Windows.Forms.Button();
            this.m_RateLabelSkel = new System.Windows.Forms.Label();
            this.m_StopButtonSkel = new System.Windows.Forms.Button();
            this.m_PauseButtonSkel = new System.Windows.Forms.Button();
            this.m_TrackBarSkel = new System.Windows.Forms.TrackBar();
            this.m_TabPageMorph = new System.Windows.Forms.TabPage();
            this.m_ComboBoxMorph = new System.Windows.Forms.ComboBox();
            this.m_RateTextBoxMorph = new System.Windows.Forms.TextBox();
            this.m_PlayButtonMorph = new System.Windows.Forms.Button();
            this.m_RateLabelMorph = new System.Windows.Forms.Label();
            this.m_StopButtonMorph = new System.Windows.Forms.Button();
            this.m_PauseButtonMorph = new System.Windows.Forms.Button();
            this.m_TrackBarMorph = new System.Windows.Forms.TrackBar();
            this.m_TabPagePose = new System.Windows.Forms.TabPage();
            this.m_PoseLoopAnimation = new System.Windows.Forms.CheckBox();
            this.m_ComboBoxPose = new System.Windows.Forms.ComboBox();
            this.m_RateTextBoxPose = new System.Windows.Forms.TextBox();
            this.m_PlayButtonPose = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.m_StopButtonPose = new System.Windows.Forms.Button();
            this.m_PauseButtonPose = new System.Windows.Forms.Button();
            this.m_TrackBarPose = new System.Windows.Forms.TrackBar();
            this.m_PoseGroupBox = new System.Windows.Forms.GroupBox();
            this.m_PoseMetaControl = new MetaControls.MetaControl();
            this.m_ResetPosesButton = new System.Windows.Forms.Button();
            this.m_TabControl.SuspendLayout();
            this.m_TabPageSkeletal.SuspendLayout();
            this.m_GroupBoxAnimationInterpolation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TrackBarSkel)).BeginInit();
            this.m_TabPageMorph.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TrackBarMorph)).BeginInit();
            this.m_TabPagePose.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TrackBarPose)).BeginInit();
            this.m_PoseGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Timer
            // 
            this.m_Timer.Interval = 20;
            this.m_Timer.Tick += new System.EventHandler(this.Timer_OnTick);
            // 
            // m_TabControl
            // 
            this.m_TabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TabControl.Controls.Add(this.m_TabPageSkeletal);
            this.m_TabControl.Controls.Add(this.m_TabPageMorph);
            this.m_TabControl.Controls.Add(this.m_TabPagePose);
            this.m_TabControl.Location = new System.Drawing.Point(0, 0);
            this.m_TabControl.Name = "m_TabControl";
            this.m_TabControl.SelectedIndex = 0;
            this.m_TabControl.Size = new System.Drawing.Size(236, 470);
            this.m_TabControl.TabIndex = 9;
            // 
            // m_TabPageSkeletal
            // 
            this.m_TabPageSkeletal.Controls.Add(this.AnimationTreeView);
            this.m_TabPageSkeletal.Controls.Add(this.m_SkelLoopAnimation);
            this.m_TabPageSkeletal.Controls.Add(this.m_GroupBoxAnimationInterpolation);
            this.m_TabPageSkeletal.Controls.Add(this.m_ComboBoxSkel);
            this.m_TabPageSkeletal.Controls.Add(this.m_RateTextBoxSkel);
            this.m_TabPageSkeletal.Controls.Add(this.m_PlayButtonSkel);
            this.m_TabPageSkeletal.Controls.Add(this.m_RateLabelSkel);
            this.m_TabPageSkeletal.Controls.Add(this.m_StopButtonSkel);
            this.m_TabPageSkeletal.Controls.Add(this.m_PauseButtonSkel);
            this.m_TabPageSkeletal.Controls.Add(this.m_TrackBarSkel);
            this.m_TabPageSkeletal.Location = new System.Drawing.Point(4, 22);
            this.m_TabPageSkeletal.Name = "m_TabPageSkeletal";
            this.m_TabPageSkeletal.Padding = new System.Windows.Forms.Padding(3);
            this.m_TabPageSkeletal.Size = new System.Drawing.Size(228, 444);
            this.m_TabPageSkeletal.TabIndex = 0;
            this.m_TabPageSkeletal.Text = "Skeletal";
            this.m_TabPageSkeletal.UseVisualStyleBackColor = true;
            // 
            // AnimationTreeView
            // 
            this.AnimationTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.AnimationTreeView.Location = new System.Drawing.Point(9, 193);
            this.AnimationTreeView.Name = "AnimationTreeView";
            this.AnimationTreeView.Size = new System.Drawing.Size(211, 243);
            this.AnimationTreeView.TabIndex = 11;
            this.AnimationTreeView.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.AnimationTreeView_NodeMouseHover);
            this.AnimationTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.AnimationTreeView_AfterSelect);
            this.AnimationTreeView.Leave += new System.EventHandler(this.AnimationTreeView_Leave);
            // 
            // m_SkelLoopAnimation
            // 
            this.m_SkelLoopAnimation.AutoSize = true;
            this.m_SkelLoopAnimation.Checked = true;
            this.m_SkelLoopAnimation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_SkelLoopAnimation.Location = new System.Drawing.Point(9, 95);
            this.m_SkelLoopAnimation.Name = "m_SkelLoopAnimation";
            this.m_SkelLoopAnimation.Size = new System.Drawing.Size(99, 17);
            this.m_SkelLoopAnimation.TabIndex = 10;
            this.m_SkelLoopAnimation.Text = "Loop Animation";
            this.m_SkelLoopAnimation.UseVisualStyleBackColor = true;
            this.m_SkelLoopAnimation.CheckedChanged += new System.EventHandler(this.m_SkelLoopAnimation_CheckedChanged);
            // 
            // m_GroupBoxAnimationInterpolation
            // 
            this.m_GroupBoxAnimationInterpolation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_GroupBoxAnimationInterpolation.Controls.Add(this.m_SkelSplineInterpolation);
            this.m_GroupBoxAnimationInterpolation.Controls.Add(this.m_SkelLinearInterpolation);
            this.m_GroupBoxAnimationInterpolation.Location = new System.Drawing.Point(8, 118);
            this.m_GroupBoxAnimationInterpolation.Name = "m_GroupBoxAnimationInterpolation";
            this.m_GroupBoxAnimationInterpolation.Size = new System.Drawing.Size(212, 68);
            this.m_GroupBoxAnimationInterpolation.TabIndex = 9;
            this.m_GroupBoxAnimationInterpolation.TabStop = false;
            this.m_GroupBoxAnimationInterpolation.Text = "Interpolation Mode";
            // 
            // m_SkelSplineInterpolation
            // 
            this.m_SkelSplineInterpolation.AutoSize = true;
            this.m_SkelSplineInterpolation.Location = new System.Drawing.Point(7, 43);
            this.m_SkelSplineInterpolation.Name = "m_SkelSplineInterpolation";
            this.m_SkelSplineInterpolation.Size = new System.Drawing.Size(54, 17);
            this.m_SkelSplineInterpolation.TabIndex = 1;
            this.m_SkelSplineInterpolation.Text = "Spline";
            this.m_SkelSplineInterpolation.UseVisualStyleBackColor = true;
            this.m_SkelSplineInterpolation.CheckedChanged += new System.EventHandler(this.m_SkelSplineInterpolation_CheckedChanged);
            // 
            // m_SkelLinearInterpolation
            // 
            this.m_SkelLinearInterpolation.AutoSize = true;
            this.m_SkelLinearInterpolation.Checked = true;
            this.m_SkelLinearInterpolation.Location = new System.Drawing.Point(7, 20);
            this.m_SkelLinearInterpolation.Name = "m_SkelLinearInterpolation";
            this.m_SkelLinearInterpolation.Size = new System.Drawing.Size(54, 17);
            this.m_SkelLinearInterpolation.TabIndex = 0;
            this.m_SkelLinearInterpolation.TabStop = true;
            this.m_SkelLinearInterpolation.Text = "Linear";
            this.m_SkelLinearInterpolation.UseVisualStyleBackColor = true;
            this.m_SkelLinearInterpolation.CheckedChanged += new System.EventHandler(this.m_SkelLinearInterpolation_CheckedChanged);
            // 
            // m_ComboBoxSkel
            // 
            this.m_ComboBoxSkel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ComboBoxSkel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxSkel.FormattingEnabled = true;
            this.m_ComboBoxSkel.Location = new System.Drawing.Point(3, 3);
            this.m_ComboBoxSkel.Name = "m_ComboBoxSkel";
            this.m_ComboBoxSkel.Size = new System.Drawing.Size(219, 21);
            this.m_ComboBoxSkel.TabIndex = 0;
            this.m_ComboBoxSkel.SelectedIndexChanged += new System.EventHandler(this.SkelComboBox_OnSelectedChanged);
            // 
            // m_RateTextBoxSkel
            // 
            this.m_RateTextBoxSkel.Location = new System.Drawing.Point(78, 63);
            this.m_RateTextBoxSkel.MaxLength = 6;
            this.m_RateTextBoxSkel.Name = "m_RateTextBoxSkel";
            this.m_RateTextBoxSkel.Size = new System.Drawing.Size(41, 20);
            this.m_RateTextBoxSkel.TabIndex = 8;
            this.m_RateTextBoxSkel.Text = "1.0";
            this.m_RateTextBoxSkel.Validated += new System.EventHandler(this.SkelRateTextBox_OnTextChanged);
            // 
            // m_PlayButtonSkel
            // 
            this.m_PlayButtonSkel.Enabled = false;
            this.m_PlayButtonSkel.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_PlayButtonSkel.Location = new System.Drawing.Point(8, 60);
            this.m_PlayButtonSkel.Name = "m_PlayButtonSkel";
            this.m_PlayButtonSkel.Size = new System.Drawing.Size(28, 28);
            this.m_PlayButtonSkel.TabIndex = 1;
            this.m_PlayButtonSkel.Text = "4";
            this.m_PlayButtonSkel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.m_PlayButtonSkel.UseVisualStyleBackColor = true;
            this.m_PlayButtonSkel.Click += new System.EventHandler(this.SkelPlayButton_OnClick);
            // 
            // m_RateLabelSkel
            // 
            this.m_RateLabelSkel.AutoSize = true;
            this.m_RateLabelSkel.Location = new System.Drawing.Point(42, 66);
            this.m_RateLabelSkel.Name = "m_RateLabelSkel";
            this.m_RateLabelSkel.Size = new System.Drawing.Size(30, 13);
            this.m_RateLabelSkel.TabIndex = 6;
            this.m_RateLabelSkel.Text = "Rate";
            // 
            // m_StopButtonSkel
            // 
            this.m_StopButtonSkel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_StopButtonSkel.Enabled = false;
            this.m_StopButtonSkel.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_StopButtonSkel.Location = new System.Drawing.Point(192, 60);
            this.m_StopButtonSkel.Name = "m_StopButtonSkel";
            this.m_StopButtonSkel.Size = new System.Drawing.Size(28, 28);
            this.m_StopButtonSkel.TabIndex = 3;
            this.m_StopButtonSkel.Text = "<";
            this.m_StopButtonSkel.UseVisualStyleBackColor = true;
            this.m_StopButtonSkel.Click += new System.EventHandler(this.SkelStopButton_OnClick);
            // 
            // m_PauseButtonSkel
            // 
            this.m_PauseButtonSkel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PauseButtonSkel.Enabled = false;
            this.m_PauseButtonSkel.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_PauseButtonSkel.Location = new System.Drawing.Point(158, 60);
            this.m_PauseButtonSkel.Name = "m_PauseButtonSkel";
            this.m_PauseButtonSkel.Size = new System.Drawing.Size(28, 28);
            this.m_PauseButtonSkel.TabIndex = 2;
            this.m_PauseButtonSkel.Text = ";";
            this.m_PauseButtonSkel.UseVisualStyleBackColor = true;
            this.m_PauseButtonSkel.Click += new System.EventHandler(this.SkelPauseButton_OnClick);
            // 
            // m_TrackBarSkel
            // 
            this.m_TrackBarSkel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TrackBarSkel.Enabled = false;
            this.m_TrackBarSkel.LargeChange = 50;
            this.m_TrackBarSkel.Location = new System.Drawing.Point(3, 26);
            this.m_TrackBarSkel.Maximum = 1000;
            this.m_TrackBarSkel.Name = "m_TrackBarSkel";
            this.m_TrackBarSkel.Size = new System.Drawing.Size(222, 45);
            this.m_TrackBarSkel.TabIndex = 4;
            this.m_TrackBarSkel.TickFrequency = 100;
            this.m_TrackBarSkel.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.m_TrackBarSkel.ValueChanged += new System.EventHandler(this.SkelTrackBar_OnValueChanged);
            // 
            // m_TabPageMorph
            // 
            this.m_TabPageMorph.Controls.Add(this.m_ComboBoxMorph);
            this.m_TabPageMorph.Controls.Add(this.m_RateTextBoxMorph);
            this.m_TabPageMorph.Controls.Add(this.m_PlayButtonMorph);
            this.m_TabPageMorph.Controls.Add(this.m_RateLabelMorph);
            this.m_TabPageMorph.Controls.Add(this.m_StopButtonMorph);
            this.m_TabPageMorph.Controls.Add(this.m_PauseButtonMorph);
            this.m_TabPageMorph.Controls.Add(this.m_TrackBarMorph);
            this.m_TabPageMorph.Location = new System.Drawing.Point(4, 22);
            this.m_TabPageMorph.Name = "m_TabPageMorph";
            this.m_TabPageMorph.Padding = new System.Windows.Forms.Padding(3);
            this.m_TabPageMorph.Size = new System.Drawing.Size(228, 444);
            this.m_TabPageMorph.TabIndex = 1;
            this.m_TabPageMorph.Text = "Morph";
            this.m_TabPageMorph.UseVisualStyleBackColor = true;
            // 
            // m_ComboBoxMorph
            // 
            this.m_ComboBoxMorph.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ComboBoxMorph.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxMorph.FormattingEnabled = true;
            this.m_ComboBoxMorph.Location = new System.Drawing.Point(3, 3);
            this.m_ComboBoxMorph.Name = "m_ComboBoxMorph";
            this.m_ComboBoxMorph.Size = new System.Drawing.Size(219, 21);
            this.m_ComboBoxMorph.TabIndex = 9;
            this.m_ComboBoxMorph.SelectedIndexChanged += new System.EventHandler(this.MorphComboBox_OnSelectedChanged);
            // 
            // m_RateTextBoxMorph
            // 
            this.m_RateTextBoxMorph.Location = new System.Drawing.Point(78, 63);
            this.m_RateTextBoxMorph.MaxLength = 6;
            this.m_RateTextBoxMorph.Name = "m_RateTextBoxMorph";
            this.m_RateTextBoxMorph.Size = new System.Drawing.Size(41, 20);
            this.m_RateTextBoxMorph.TabIndex = 15;
            this.m_RateTextBoxMorph.Text = "1.0";
            this.m_RateTextBoxMorph.Validated += new System.EventHandler(this.MorphRateTextBox_OnTextChanged);
            // 
            // m_PlayButtonMorph
            // 
            this.m_PlayButtonMorph.Enabled = false;
            this.m_PlayButtonMorph.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_PlayButtonMorph.Location = new System.Drawing.Point(8, 60);
            this.m_PlayButtonMorph.Name = "m_PlayButtonMorph";
            this.m_PlayButtonMorph.Size = new System.Drawing.Size(28, 28);
            this.m_PlayButtonMorph.TabIndex = 10;
            this.m_PlayButtonMorph.Text = "4";
            this.m_PlayButtonMorph.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.m_PlayButtonMorph.UseVisualStyleBackColor = true;
            this.m_PlayButtonMorph.Click += new System.EventHandler(this.MorphPlayButton_OnClick);
            // 
            // m_RateLabelMorph
            // 
            this.m_RateLabelMorph.AutoSize = true;
            this.m_RateLabelMorph.Location = new System.Drawing.Point(42, 66);
            this.m_RateLabelMorph.Name = "m_RateLabelMorph";
            this.m_RateLabelMorph.Size = new System.Drawing.Size(30, 13);
            this.m_RateLabelMorph.TabIndex = 14;
            this.m_RateLabelMorph.Text = "Rate";
            // 
            // m_StopButtonMorph
            // 
            this.m_StopButtonMorph.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_StopButtonMorph.Enabled = false;
            this.m_StopButtonMorph.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_StopButtonMorph.Location = new System.Drawing.Point(192, 60);
            this.m_StopButtonMorph.Name = "m_StopButtonMorph";
            this.m_StopButtonMorph.Size = new System.Drawing.Size(28, 28);
            this.m_StopButtonMorph.TabIndex = 12;
            this.m_StopButtonMorph.Text = "<";
            this.m_StopButtonMorph.UseVisualStyleBackColor = true;
            this.m_StopButtonMorph.Click += new System.EventHandler(this.MorphStopButton_OnClick);
            // 
            // m_PauseButtonMorph
            // 
            this.m_PauseButtonMorph.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PauseButtonMorph.Enabled = false;
            this.m_PauseButtonMorph.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_PauseButtonMorph.Location = new System.Drawing.Point(158, 60);
            this.m_PauseButtonMorph.Name = "m_PauseButtonMorph";
            this.m_PauseButtonMorph.Size = new System.Drawing.Size(28, 28);
            this.m_PauseButtonMorph.TabIndex = 11;
            this.m_PauseButtonMorph.Text = ";";
            this.m_PauseButtonMorph.UseVisualStyleBackColor = true;
            this.m_PauseButtonMorph.Click += new System.EventHandler(this.MorphPauseButton_OnClick);
            // 
            // m_TrackBarMorph
            // 
            this.m_TrackBarMorph.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TrackBarMorph.Enabled = false;
            this.m_TrackBarMorph.LargeChange = 50;
            this.m_TrackBarMorph.Location = new System.Drawing.Point(3, 26);
            this.m_TrackBarMorph.Maximum = 1000;
            this.m_TrackBarMorph.Name = "m_TrackBarMorph";
            this.m_TrackBarMorph.Size = new System.Drawing.Size(222, 45);
            this.m_TrackBarMorph.TabIndex = 13;
            this.m_TrackBarMorph.TickFrequency = 100;
            this.m_TrackBarMorph.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.m_TrackBarMorph.ValueChanged += new System.EventHandler(this.MorphTrackBar_OnValueChanged);
            // 
            // m_TabPagePose
            // 
            this.m_TabPagePose.Controls.Add(this.m_PoseLoopAnimation);
            this.m_TabPagePose.Controls.Add(this.m_ComboBoxPose);
            this.m_TabPagePose.Controls.Add(this.m_RateTextBoxPose);
            this.m_TabPagePose.Controls.Add(this.m_PlayButtonPose);
            this.m_TabPagePose.Controls.Add(this.label1);
            this.m_TabPagePose.Controls.Add(this.m_StopButtonPose);
            this.m_TabPagePose.Controls.Add(this.m_PauseButtonPose);
            this.m_TabPagePose.Controls.Add(this.m_TrackBarPose);
            this.m_TabPagePose.Controls.Add(this.m_PoseGroupBox);
            this.m_TabPagePose.Controls.Add(this.m_ResetPosesButton);
            this.m_TabPagePose.Location = new System.Drawing.Point(4, 22);
            this.m_TabPagePose.Name = "m_TabPagePose";
            this.m_TabPagePose.Padding = new System.Windows.Forms.Padding(3);
            this.m_TabPagePose.Size = new System.Drawing.Size(228, 444);
            this.m_TabPagePose.TabIndex = 2;
            this.m_TabPagePose.Text = "Pose";
            this.m_TabPagePose.UseVisualStyleBackColor = true;
            // 
            // m_PoseLoopAnimation
            // 
            this.m_PoseLoopAnimation.AutoSize = true;
            this.m_PoseLoopAnimation.Checked = true;
            this.m_PoseLoopAnimation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_PoseLoopAnimation.Location = new System.Drawing.Point(9, 95);
            this.m_PoseLoopAnimation.Name = "m_PoseLoopAnimation";
            this.m_PoseLoopAnimation.Size = new System.Drawing.Size(99, 17);
            this.m_PoseLoopAnimation.TabIndex = 18;
            this.m_PoseLoopAnimation.Text = "Loop Animation";
            this.m_PoseLoopAnimation.UseVisualStyleBackColor = true;
            this.m_PoseLoopAnimation.CheckedChanged += new System.EventHandler(this.m_PoseLoopAnimation_CheckedChanged);
            // 
            // m_ComboBoxPose
            // 
            this.m_ComboBoxPose.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ComboBoxPose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxPose.FormattingEnabled = true;
            this.m_ComboBoxPose.Location = new System.Drawing.Point(3, 3);
            this.m_ComboBoxPose.Name = "m_ComboBoxPose";
            this.m_ComboBoxPose.Size = new System.Drawing.Size(219, 21);
            this.m_ComboBoxPose.TabIndex = 11;
            this.m_ComboBoxPose.SelectedIndexChanged += new System.EventHandler(this.m_ComboBoxPose_SelectedIndexChanged);
            // 
            // m_RateTextBoxPose
            // 
            this.m_RateTextBoxPose.Location = new System.Drawing.Point(78, 63);
            this.m_RateTextBoxPose.MaxLength = 6;
            this.m_RateTextBoxPose.Name = "m_RateTextBoxPose";
            this.m_RateTextBoxPose.Size = new System.Drawing.Size(41, 20);
            this.m_RateTextBoxPose.TabIndex = 17;
            this.m_RateTextBoxPose.Text = "1.0";
            this.m_RateTextBoxPose.Validated += new System.EventHandler(this.RateTextBoxPose_OnTextChanged);
            // 
            // m_PlayButtonPose
            // 
            this.m_PlayButtonPose.Enabled = false;
            this.m_PlayButtonPose.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_PlayButtonPose.Location = new System.Drawing.Point(8, 60);
            this.m_PlayButtonPose.Name = "m_PlayButtonPose";
            this.m_PlayButtonPose.Size = new System.Drawing.Size(28, 28);
            this.m_PlayButtonPose.TabIndex = 12;
            this.m_PlayButtonPose.Text = "4";
            this.m_PlayButtonPose.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.m_PlayButtonPose.UseVisualStyleBackColor = true;
            this.m_PlayButtonPose.Click += new System.EventHandler(this.PosePlayButton_OnClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(42, 66);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Rate";
            // 
            // m_StopButtonPose
            // 
            this.m_StopButtonPose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_StopButtonPose.Enabled = false;
            this.m_StopButtonPose.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_StopButtonPose.Location = new System.Drawing.Point(192, 60);
            this.m_StopButtonPose.Name = "m_StopButtonPose";
            this.m_StopButtonPose.Size = new System.Drawing.Size(28, 28);
            this.m_StopButtonPose.TabIndex = 14;
            this.m_StopButtonPose.Text = "<";
            this.m_StopButtonPose.UseVisualStyleBackColor = true;
            this.m_StopButtonPose.Click += new System.EventHandler(this.PoseStopButton_OnClick);
            // 
            // m_PauseButtonPose
            // 
            this.m_PauseButtonPose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PauseButtonPose.Enabled = false;
            this.m_PauseButtonPose.Font = new System.Drawing.Font("Webdings", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.m_PauseButtonPose.Location = new System.Drawing.Point(158, 60);
            this.m_PauseButtonPose.Name = "m_PauseButtonPose";
            this.m_PauseButtonPose.Size = new System.Drawing.Size(28, 28);
            this.m_PauseButtonPose.TabIndex = 13;
            this.m_PauseButtonPose.Text = ";";
            this.m_PauseButtonPose.UseVisualStyleBackColor = true;
            this.m_PauseButtonPose.Click += new System.EventHandler(this.PosePauseButton_OnClick);
            // 
            // m_TrackBarPose
            // 
            this.m_TrackBarPose.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TrackBarPose.Enabled = false;
            this.m_TrackBarPose.LargeChange = 50;
            this.m_TrackBarPose.Location = new System.Drawing.Point(3, 26);
            this.m_TrackBarPose.Maximum = 1000;
            this.m_TrackBarPose.Name = "m_TrackBarPose";
            this.m_TrackBarPose.Size = new System.Drawing.Size(222, 45);
            this.m_TrackBarPose.TabIndex = 15;
            this.m_TrackBarPose.TickFrequency = 100;
            this.m_TrackBarPose.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.m_TrackBarPose.ValueChanged += new System.EventHandler(this.PoseTrackBar_OnValueChanged);
            // 
            // m_PoseGroupBox
            // 
            this.m_PoseGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PoseGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.m_PoseGroupBox.Controls.Add(this.m_PoseMetaControl);
            this.m_PoseGroupBox.Location = new System.Drawing.Point(9, 121);
            this.m_PoseGroupBox.Name = "m_PoseGroupBox";
            this.m_PoseGroupBox.Size = new System.Drawing.Size(213, 289);
            this.m_PoseGroupBox.TabIndex = 2;
            this.m_PoseGroupBox.TabStop = false;
            this.m_PoseGroupBox.Text = "Poses:";
            // 
            // m_PoseMetaControl
            // 
            this.m_PoseMetaControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PoseMetaControl.Location = new System.Drawing.Point(6, 13);
            this.m_PoseMetaControl.Name = "m_PoseMetaControl";
            this.m_PoseMetaControl.Size = new System.Drawing.Size(201, 270);
            this.m_PoseMetaControl.TabIndex = 0;
            this.m_PoseMetaControl.Text = "metaControl1";
            // 
            // m_ResetPosesButton
            // 
            this.m_ResetPosesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_ResetPosesButton.Location = new System.Drawing.Point(9, 415);
            this.m_ResetPosesButton.Name = "m_ResetPosesButton";
            this.m_ResetPosesButton.Size = new System.Drawing.Size(101, 23);
            this.m_ResetPosesButton.TabIndex = 1;
            this.m_ResetPosesButton.Text = "Reset Weights";
            this.m_ResetPosesButton.UseVisualStyleBackColor = true;
            this.m_ResetPosesButton.Click += new System.EventHandler(this.m_ResetPosesButton_Click);
            // 
            // AnimationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(236, 470);
            this.Controls.Add(this.m_TabControl);
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(204, 150);
            this.Name = "AnimationForm";
            this.TabText = "Animation";
            this.Text = "Animation";
            this.m_TabControl.ResumeLayout(false);
            this.m_TabPageSkeletal.ResumeLayout(false);
            this.m_TabPageSkeletal.PerformLayout();
            this.m_GroupBoxAnimationInterpolation.ResumeLayout(false);
            this.m_GroupBoxAnimationInterpolation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TrackBarSkel)).EndInit();
            this.m_TabPageMorph.ResumeLayout(false);
            this.m_TabPageMorph.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TrackBarMorph)).EndInit();
            this.m_TabPagePose.ResumeLayout(false);
            this.m_TabPagePose.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TrackBarPose)).EndInit();
            this.m_PoseGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Rebuilds the tree for one skeletal animation, between BeginUpdate and EndUpdate so the
        /// view redraws once.
        /// </summary>
        private void FillAnimationTreeView(Animation anim)
        {
            AnimationTreeView.BeginUpdate();
            AnimationTreeView.Nodes.Clear();

            // The root node carries the animation name, and its children carry the length and the
            // node tracks.
            TreeNode animationRootNode = AnimationTreeView.Nodes.Add(anim.Name);

            //add length data
            animationRootNode.Nodes.Add("Length: " + anim.Length.ToString());
            //add node track data
            int nNodeTrackCount = anim.NumNodeTracks;
            // Animations without node tracks show only the length node.
            if (nNodeTrackCount > 0)
            {
                TreeNode nodeTracksNode = animationRootNode.Nodes.Add("NodeTracks(" + nNodeTrackCount.ToString() + ")");
                foreach (NodeAnimationTrack track in anim.GetNodeTrackIterator())
                {
                    // This text format is parsed back by AnimationTreeView_AfterSelect, which
                    // strips the 6-character "Bone: " prefix and cuts at the first "(". A change
                    // here must be matched there.
                    nodeTracksNode.Nodes.Add("Bone: " + track.AssociatedNode.Name + "(" +
                                                       track.NumKeyFrames.ToString() + ")");
                }
            }

            AnimationTreeView.EndUpdate();
        }

        /// <summary>
        /// InitializeComponent must run before the handler is attached, because it creates
        /// m_PoseMetaControl.
        /// </summary>
        public AnimationForm(MainForm mainForm)
        {
            m_MainForm = mainForm;
            InitializeComponent();
            m_PoseMetaControl.OnDataChanged += 
                new MetaControls.DataChangeHandler(OnWeightsChanged);
            m_MainForm.PreMeshLoadEvent += new System.EventHandler(OnPreMeshLoaded);
            m_MainForm.MeshLoadedEvent += new System.EventHandler(OnMeshLoaded);
            m_MainForm.MeshUnLoadEvent +=new EventHandler(OnMeshUnLoad);

            // The global default matches the Linear radio button, which starts checked.
            Animation.DefaultInterpolationMode = Animation.InterpolationMode.IM_LINEAR;
        }

        /// <summary>
        /// Write-only. Each assignment stores the root and adds UpdateCurrentAnimation as a
        /// FrameStarted handler.
        /// </summary>
        public Root OgreRoot
        {
            set
            {
                m_OgreRoot = value;
                m_OgreRoot.FrameStarted += new FrameListener.FrameStartedHandler(UpdateCurrentAnimation);
            }
        }

        /// <summary>
        /// Gives other code access to the render timer.
        /// </summary>
        public System.Windows.Forms.Timer RenderTimer
        {
            get { return m_Timer; }
        }

        /// <summary>
        /// Returns all three tabs to their no-mesh state and drops every animation state reference
        /// so the frame handler skips them.
        /// </summary>
        void OnMeshUnLoad(object sender, EventArgs e)
        {
            m_bSkelPlaying = false;
            // Clearing the selection can raise SelectedIndexChanged. That handler's null branch
            // disables the current state before the items go away.
            m_ComboBoxSkel.SelectedItem = null;
            m_ComboBoxSkel.Items.Clear();
            m_PlayButtonSkel.Enabled = false;
            m_PauseButtonSkel.Enabled = false;
            m_StopButtonSkel.Enabled = false;
            m_TrackBarSkel.Enabled = false;
            m_TrackBarSkel.Value = 0;

            m_bMorphPlaying = false;
            m_ComboBoxMorph.SelectedItem = null;
            m_ComboBoxMorph.Items.Clear();
            m_PlayButtonMorph.Enabled = false;
            m_PauseButtonMorph.Enabled = false;
            m_StopButtonMorph.Enabled = false;
            m_TrackBarMorph.Enabled = false;
            m_TrackBarMorph.Value = 0;

            m_bPosePlaying = false;
            m_ComboBoxPose.SelectedItem = null;
            m_ComboBoxPose.Items.Clear();
            m_PlayButtonPose.Enabled = false;
            m_PauseButtonPose.Enabled = false;
            m_StopButtonPose.Enabled = false;
            m_TrackBarPose.Enabled = false;
            m_TrackBarPose.Value = 0;

            // All playing flags are already false, so no render ticks are needed.
            m_Timer.Enabled = false;

            m_SkelAnimState = null;
            m_MorphAnimState = null;
            m_PoseAnimState = null;
            m_PoseManualState = null;
            m_ManualPoseKeyFrame = null;

            m_PoseNames.Clear();
            // An empty meta object removes every pose slider, and an empty data object clears
            // their values.
            m_PoseMetaControl.CreateFromMeta(new CDDObject());
            m_PoseMetaControl.SetData(new CDDObject());
            m_lManualPoseKeyFrames.Clear();
            AnimationTreeView.Nodes.Clear();
        }

        /// <summary>
        /// Runs before the mesh entity exists, so it reads the mesh through MeshManager by name. It
        /// adds a zero-length animation "manual" with a pose track and keyframe at time 0 for each
        /// pose target. Every pose is referenced on its target's keyframe with weight 0, and a
        /// slider is created per pose.
        /// </summary>
        void OnPreMeshLoaded(object sender, EventArgs e)
        {
            // Clears data left from a previous mesh, because the dictionary must start empty for
            // the ContainsKey checks below.
            m_PoseNames.Clear();
            m_PoseMetaControl.CreateFromMeta(new CDDObject());
            m_PoseMetaControl.SetData(new CDDObject());
            m_lManualPoseKeyFrames.Clear();
            AnimationTreeView.Nodes.Clear();

            MeshPtr srcMesh = (MeshPtr)MeshManager.Singleton.GetByName(m_MainForm.MeshName);
            // Meshes without poses get no "manual" animation, so OnMeshLoaded leaves
            // m_PoseManualState null.
            if (srcMesh.GetPoseList().Count > 0)
            {
                Animation anim = srcMesh.CreateAnimation("manual", 0.0f);

                List<CDDObject> metaList = new List<CDDObject>();
                ushort target = 0;
                foreach (Pose currPose in srcMesh.GetPoseIterator())
                {
                    VertexAnimationTrack track;

                    // For the first pose no track exists yet and the else branch creates one.
                    // Later poses reuse their target's keyframe or create a new track. For poses A
                    // and B on target 1 and C on target 2: A creates track 1, B reuses it, and C
                    // creates track 2.
                    if (anim.NumVertexTracks > 0)
                    {
                        foreach (VertexAnimationTrack vectTrack in anim.GetVertexTrackIterator() )
                        {
                            if (vectTrack.AnimationType == VertexAnimationType.VAT_POSE)
                            {
                                if (!m_lManualPoseKeyFrames.ContainsKey(currPose.Target))
                                {
                                    track = anim.CreateVertexTrack(currPose.Target, 
                                        VertexAnimationType.VAT_POSE);
                                    m_ManualPoseKeyFrame = track.CreateVertexPoseKeyFrame(0.0f); ;
                                    m_lManualPoseKeyFrames.Add(currPose.Target, m_ManualPoseKeyFrame);
                                }
                                else
                                {
                                    m_ManualPoseKeyFrame = m_lManualPoseKeyFrames[currPose.Target];
                                }
                            }
                        }
                    }
                    else
                    {
                        track = anim.CreateVertexTrack(currPose.Target,
                                 VertexAnimationType.VAT_POSE);
                        m_ManualPoseKeyFrame = track.CreateVertexPoseKeyFrame(0.0f); ;
                        m_lManualPoseKeyFrames.Add(currPose.Target, m_ManualPoseKeyFrame);
                    }

                    CDDObject postMetaObject = new CDDObject();
                    float defValue = 0.0f;
                    // target counts poses, not pose targets, so the n-th pose is referenced as
                    // index n. OnWeightsChanged relies on this through m_PoseNames.IndexOf.
                    m_ManualPoseKeyFrame.AddPoseReference(target++, defValue);
                    m_PoseNames.Add(currPose.Name);
                    // ID is the pose name, and it comes back as the key in OnWeightsChanged.
                    postMetaObject.SetString("ID", currPose.Name);
                    postMetaObject.SetString("Type", "float");
                    postMetaObject.SetString("Group", "Poses");
                    postMetaObject.SetString("Caption", currPose.Name);
                    postMetaObject.SetFloat("MinValue", 0.0f);
                    postMetaObject.SetFloat("MaxValue", 1.0f);
                    postMetaObject.SetFloat("Default", defValue);

                    metaList.Add(postMetaObject);
                    CDDObject metaControlObject = new CDDObject();
                    metaControlObject.SetDDList("MetaList", metaList);
                    // Called after every pose with the growing list, so after the loop the control
                    // holds one slider per pose.
                    m_PoseMetaControl.CreateFromMeta(metaControlObject);
                }
            }
        }

        /// <summary>
        /// Fills the combo boxes once the entity exists. Index 0 is always "&lt;None&gt;", which
        /// every selection handler treats as no animation.
        /// </summary>
        void OnMeshLoaded(object sender, EventArgs e)
        {
            m_ComboBoxSkel.Items.Add("<None>");
            m_ComboBoxMorph.Items.Add("<None>");
            m_ComboBoxPose.Items.Add("<None>");

            SceneManager sceneManager = m_OgreRoot.GetSceneManager("SceneManager");
            Entity ent = sceneManager.GetEntity("LoadedMesh");
            MeshPtr srcMesh = ent.GetMesh();
            // Skeletal animations are listed in skeleton order, by name.
            if (ent.HasSkeleton)
            {
                for (ushort i = 0; i < ent.Skeleton.NumAnimations; ++i)
                {
                    m_ComboBoxSkel.Items.Add(ent.Skeleton.GetAnimation(i).Name);
                }
            }

            // Pose and morph lists are filled only when the entity reports vertex animation.
            if (ent.HasVertexAnimation)
            {
                // The "manual" state stays enabled at time 0 for the whole session, so the pose
                // weights keep applying. It exists only when OnPreMeshLoaded created the
                // "manual" animation, that is for a mesh with poses; a morph-only mesh has none.
                if (srcMesh.HasAnimation("manual"))
                {
                    m_PoseManualState = ent.GetAnimationState("manual");
                    m_PoseManualState.TimePosition = 0.0f;
                    m_PoseManualState.Enabled = true;
                }

                // Sorts the mesh's own animations by vertex track type. HasAnimation leaves out
                // names that the mesh does not define, and "manual" is skipped because it is
                // driven by the sliders.
                foreach (AnimationState it in ent.AllAnimationStates.GetAnimationStateIterator())
                {
                    if ((it.AnimationName != "manual") && 
                        (srcMesh.HasAnimation(it.AnimationName)))
                    {
                        Animation anim = srcMesh.GetAnimation(it.AnimationName);
                        if (anim.NumVertexTracks > 0)
                        {
                            //either a pos or morph
                            foreach (VertexAnimationTrack posItr in anim.GetVertexTrackIterator() )
                            {
                                if (posItr.AnimationType == VertexAnimationType.VAT_POSE)
                                {
                                    // An animation with several pose tracks would otherwise be
                                    // listed once per track.
                                    if (!m_ComboBoxPose.Items.Contains(it.AnimationName))
                                    {
                                        m_ComboBoxPose.Items.Add(it.AnimationName);
                                    }
                                }
                                else
                                {
                                    // Tracks that are neither pose nor morph add nothing.
                                    if ((posItr.AnimationType == VertexAnimationType.VAT_MORPH) && 
                                        !m_ComboBoxMorph.Items.Contains(it.AnimationName))
                                    {
                                        m_ComboBoxMorph.Items.Add(it.AnimationName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any selection change stops skeletal playback. "&lt;None&gt;" or no selection disables
        /// the state and the controls. Otherwise the old state is rewound and disabled, and the new
        /// one is enabled at time 0 with the loop setting, in the stopped layout.
        /// </summary>
        private void SkelComboBox_OnSelectedChanged(object sender, EventArgs e)
        {
            m_bSkelPlaying = false;
            if ((sender as ComboBox).SelectedItem == null || (sender as ComboBox).SelectedIndex == 0)
            {
                m_PlayButtonSkel.Enabled = false;
                m_PauseButtonSkel.Enabled = false;
                m_StopButtonSkel.Enabled = false;
                m_TrackBarSkel.Enabled = false;
                m_TrackBarSkel.Value = 0;
                if ( m_SkelAnimState != null )
                    m_SkelAnimState.Enabled = false;
                m_SkelAnimState = null;
                m_MainForm.Render();
            }
            else
            {
                //reset and disable the current state 
                if (m_SkelAnimState != null)
                {
                    m_SkelAnimState.TimePosition = 0.0f;
                    m_SkelAnimState.Enabled = false;
                }

                //if we aren't using a morph animation state, disable the render timer
                if (!m_bMorphPlaying)
                    m_Timer.Enabled = false;

                SceneManager sceneManager = m_OgreRoot.GetSceneManager("SceneManager");
                Entity ent = sceneManager.GetEntity("LoadedMesh");
                // The combo text is the animation name, which is also the entity's animation state
                // name.
                m_SkelAnimState = ent.GetAnimationState((sender as ComboBox).SelectedItem as string);
                m_SkelAnimState.TimePosition = 0.0f;
                m_SkelAnimState.Enabled = true;
                m_SkelAnimState.Loop = m_SkelLoopAnimation.Checked;
                m_TrackBarSkel.Enabled = true;
                // With the trackbar enabled, a change to 0 reaches SkelTrackBar_OnValueChanged,
                // which sets the time to 0 again.
                m_TrackBarSkel.Value = 0;
                m_PlayButtonSkel.Enabled = true;
                m_PauseButtonSkel.Enabled = false;
                m_StopButtonSkel.Enabled = false;

                // Uses the skeleton's animation of the same name, so the tree shows the bones this
                // state moves.
                FillAnimationTreeView(ent.Skeleton.GetAnimation(m_SkelAnimState.AnimationName));
                AnimationTreeView.ExpandAll();
                m_MainForm.Render();
            }
        }

        /// <summary>
        /// Same flow as the skeletal handler, without the loop setting or the tree view.
        /// </summary>
        private void MorphComboBox_OnSelectedChanged(object sender, EventArgs e)
        {
            m_bMorphPlaying = false;
            if ((sender as ComboBox).SelectedItem == null || (sender as ComboBox).SelectedIndex == 0)
            {
                m_PlayButtonMorph.Enabled = false;
                m_PauseButtonMorph.Enabled = false;
                m_StopButtonMorph.Enabled = false;
                m_TrackBarMorph.Enabled = false;
                m_TrackBarMorph.Value = 0;
                if ( m_MorphAnimState != null )
                    m_MorphAnimState.Enabled = false;
                m_MorphAnimState = null;
                m_MainForm.Render();
            }
            else
            {
                //reset and disable the current state 
                if (m_MorphAnimState != null)
                {
                    m_MorphAnimState.TimePosition = 0.0f;
                    m_MorphAnimState.Enabled = false;
                }

                //if we aren't using a skeletal animation state, disable the render timer
                if (!m_bSkelPlaying)
                    m_Timer.Enabled = false;

                SceneManager sceneManager = m_OgreRoot.GetSceneManager("SceneManager");
                Entity ent = sceneManager.GetEntity("LoadedMesh");
                m_MorphAnimState = ent.GetAnimationState((sender as ComboBox).SelectedItem as string);
                m_MorphAnimState.TimePosition = 0.0f;
                m_MorphAnimState.Enabled = true;
                m_TrackBarMorph.Enabled = true;
                m_TrackBarMorph.Value = 0;
                m_PlayButtonMorph.Enabled = true;
                m_PauseButtonMorph.Enabled = false;
                m_StopButtonMorph.Enabled = false;
                m_MainForm.Render();
            }
        }

        /// <summary>
        /// Same flow as the morph handler, for the pose-animation tab.
        /// </summary>
        private void m_ComboBoxPose_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            m_bPosePlaying = false;
            if ((sender as ComboBox).SelectedItem == null || (sender as ComboBox).SelectedIndex == 0)
            {
                m_PlayButtonPose.Enabled = false;
                m_PauseButtonPose.Enabled = false;
                m_StopButtonPose.Enabled = false;
                m_TrackBarPose.Enabled = false;
                m_TrackBarPose.Value = 0;
                if ( m_PoseAnimState != null )
                    m_PoseAnimState.Enabled = false;
                m_PoseAnimState = null;
                m_MainForm.Render();
            }
            else
            {
                //reset and disable the current state 
                if (m_PoseAnimState != null)
                {
                    m_PoseAnimState.TimePosition = 0.0f;
                    m_PoseAnimState.Enabled = false;
                }

                //if we aren't using a skeletal animation state, disable the render timer
                if (!m_bSkelPlaying)
                    m_Timer.Enabled = false;

                SceneManager sceneManager = m_OgreRoot.GetSceneManager("SceneManager");
                Entity ent = sceneManager.GetEntity("LoadedMesh");
                m_PoseAnimState = ent.GetAnimationState((sender as ComboBox).SelectedItem as string);
                m_PoseAnimState.TimePosition = 0.0f;
                m_PoseAnimState.Enabled = true;
                m_TrackBarPose.Enabled = true;
                m_TrackBarPose.Value = 0;
                m_PlayButtonPose.Enabled = true;
                m_PauseButtonPose.Enabled = false;
                m_StopButtonPose.Enabled = false;
                m_MainForm.Render();
            }
        }

        /// <summary>
        /// Called by the slider control with the changed slider's ID, which is the pose name. The
        /// name's index in m_PoseNames is the pose index used in AddPoseReference. For poses
        /// [Smile, Blink] on target 1, moving Blink to 0.5 updates the target-1 keyframe's
        /// reference 1 to 0.5.
        /// </summary>
        public void OnWeightsChanged(string sKey)
        {
            if (m_PoseManualState == null)
            {
                return;
            }
            CDDObject object1 = m_PoseMetaControl.GetData();
            float new_weight = object1.GetFloat(sKey);
            ushort poseIndex = (ushort)m_PoseNames.IndexOf(sKey);
            MeshPtr srcMesh = (MeshPtr)MeshManager.Singleton.GetByName(m_MainForm.MeshName);
            Pose p = srcMesh.GetPose( poseIndex );
            m_ManualPoseKeyFrame = m_lManualPoseKeyFrames[p.Target];
            m_ManualPoseKeyFrame.UpdatePoseReference(poseIndex, new_weight);
            // Marks the parent state set dirty so the new weight is applied, even though the
            // manual state's time never changes.
            m_PoseManualState.Parent._notifyDirty();
            m_MainForm.Render();
        }

        /// <summary>
        /// Disabling the trackbar marks the state as playing. UpdateCurrentAnimation then writes
        /// the trackbar position, and the trackbar's own handler ignores those writes.
        /// </summary>
        private void SkelPlayButton_OnClick(object sender, EventArgs e)
        {
            m_bSkelPlaying = true;
            m_PlayButtonSkel.Enabled = false;
            m_TrackBarSkel.Enabled = false;
            m_PauseButtonSkel.Enabled = true;
            m_StopButtonSkel.Enabled = true;
            m_MainForm.Render();
            // The timer keeps rendering every 20 ms, and each frame's FrameStarted advances the
            // playing states.
            m_Timer.Enabled = true;
        }

        private void MorphPlayButton_OnClick(object sender, EventArgs e)
        {
            m_bMorphPlaying = true;
            m_PlayButtonMorph.Enabled = false;
            m_TrackBarMorph.Enabled = false;
            m_PauseButtonMorph.Enabled = true;
            m_StopButtonMorph.Enabled = true;
            m_MainForm.Render();
            m_Timer.Enabled = true;
        }

        private void PosePlayButton_OnClick(object sender, EventArgs e)
        {
            m_bPosePlaying = true;
            m_PlayButtonPose.Enabled = false;
            m_TrackBarPose.Enabled = false;
            m_PauseButtonPose.Enabled = true;
            m_StopButtonPose.Enabled = true;
            m_MainForm.Render();
            m_Timer.Enabled = true;
        }

        /// <summary>
        /// Keeps the time position and re-enables the trackbar for scrubbing from the paused point.
        /// Stop stays enabled so the user can still rewind.
        /// </summary>
        private void SkelPauseButton_OnClick(object sender, EventArgs e)
        {
            m_bSkelPlaying = false;
            // The timer keeps running only while morph playback still needs it.
            if (!m_bMorphPlaying)
                m_Timer.Enabled = false;

            m_TrackBarSkel.Enabled = true;
            m_PlayButtonSkel.Enabled = true;
            m_PauseButtonSkel.Enabled = false;
            m_StopButtonSkel.Enabled = true;
        }

        /// <summary>
        /// Same as skeletal pause, except that only skeletal playback keeps the timer running.
        /// </summary>
        private void MorphPauseButton_OnClick(object sender, EventArgs e)
        {
            m_bMorphPlaying = false;
            if (!m_bSkelPlaying)
                m_Timer.Enabled = false;

            m_TrackBarMorph.Enabled = true;
            m_PlayButtonMorph.Enabled = true;
            m_PauseButtonMorph.Enabled = false;
            m_StopButtonMorph.Enabled = true;
        }

        /// <summary>
        /// Pause for the pose tab. As with morph, only skeletal playback keeps the timer running.
        /// </summary>
        private void PosePauseButton_OnClick(object sender, EventArgs e)
        {
            m_bPosePlaying = false;
            if (!m_bSkelPlaying)
                m_Timer.Enabled = false;

            m_TrackBarPose.Enabled = true;
            m_PlayButtonPose.Enabled = true;
            m_PauseButtonPose.Enabled = false;
            m_StopButtonPose.Enabled = true;
        }

        /// <summary>
        /// Rewinds to 0 and returns the controls to the stopped layout. UpdateCurrentAnimation also
        /// calls this when a non-looping animation reaches its end.
        /// </summary>
        private void SkelStopButton_OnClick(object sender, EventArgs e)
        {
            m_bSkelPlaying = false;
            // The state can be null when stop runs for a cleared selection.
            if (m_SkelAnimState != null)
                m_SkelAnimState.TimePosition = 0.0f;

            if (!m_bMorphPlaying)
                m_Timer.Enabled = false;
            m_TrackBarSkel.Enabled = true;
            m_TrackBarSkel.Value = 0;
            m_PlayButtonSkel.Enabled = true;
            m_PauseButtonSkel.Enabled = false;
            m_StopButtonSkel.Enabled = false;

            m_MainForm.Render();
        }

        /// <summary>
        /// Morph stop. Unlike the skeletal and pose stops, no end-of-animation check in
        /// UpdateCurrentAnimation calls it.
        /// </summary>
        private void MorphStopButton_OnClick(object sender, EventArgs e)
        {
            m_bMorphPlaying = false;
            if (m_MorphAnimState != null)
                m_MorphAnimState.TimePosition = 0.0f;

            if (!m_bSkelPlaying)
                m_Timer.Enabled = false;
            m_TrackBarMorph.Enabled = true;
            m_TrackBarMorph.Value = 0;
            m_PlayButtonMorph.Enabled = true;
            m_PauseButtonMorph.Enabled = false;
            m_StopButtonMorph.Enabled = false;

            m_MainForm.Render();
        }

        /// <summary>
        /// Pose stop. UpdateCurrentAnimation calls it when a non-looping pose animation reaches its
        /// end.
        /// </summary>
        private void PoseStopButton_OnClick(object sender, EventArgs e)
        {
            m_bPosePlaying = false;
            if (m_PoseAnimState != null)
                m_PoseAnimState.TimePosition = 0.0f;

            if (!m_bSkelPlaying)
                m_Timer.Enabled = false;
            m_TrackBarPose.Enabled = true;
            m_TrackBarPose.Value = 0;
            m_PlayButtonPose.Enabled = true;
            m_PauseButtonPose.Enabled = false;
            m_StopButtonPose.Enabled = false;

            m_MainForm.Render();
        }

        /// <summary>
        /// FrameStarted handler. It advances each playing state by the clamped frame time times its
        /// rate, and maps its time onto the 0–1000 trackbar while the trackbar is disabled. For
        /// example, time 1.5 of length 3 gives 500.
        /// </summary>
        private bool UpdateCurrentAnimation(FrameEvent evt)
        {
            // Capped at 0.02 s, the timer interval, so a long idle gap does not jump the
            // animation. After 0.5 s idle, only 0.02 s is added.
            float timeAmount = evt.timeSinceLastFrame;

            // To ensure smooth transition of time from idle to active animation...
            if (timeAmount > 0.02f)
                timeAmount = 0.02f;

            // The end check runs before AddTime, and Stop clears the playing flag, so a finished
            // non-looping animation is not advanced again.
            if (m_SkelAnimState != null)
            {
                //detect if the animation is finished
                if (!m_SkelAnimState.Loop && (m_SkelAnimState.TimePosition >= m_SkelAnimState.Length))
                {
                    this.SkelStopButton_OnClick(this, null);
                }

                //update time position of animation state if playing
                if (m_bSkelPlaying)
                    m_SkelAnimState.AddTime(timeAmount * m_fSkelAnimationRate);

                //update trackbar if it needs update
                if (!m_TrackBarSkel.Enabled)
                {
                    // Only while disabled, meaning playing. When the user is scrubbing, the
                    // trackbar is the source and this write is skipped.
                    m_TrackBarSkel.Value = (int)(1000 * (m_SkelAnimState.TimePosition / m_SkelAnimState.Length));
                }
            }

            // Morph states have no end check, so a non-looping morph stays at its end until
            // stopped.
            if (m_MorphAnimState != null)
            {
                //update time position of animation state if playing
                if (m_bMorphPlaying)
                    m_MorphAnimState.AddTime(timeAmount * m_fMorphAnimationRate);

                //update trackbar if it needs update
                if (!m_TrackBarMorph.Enabled)
                {
                    m_TrackBarMorph.Value = (int)(1000 * (m_MorphAnimState.TimePosition / m_MorphAnimState.Length));
                }
            }

            // Same sequence as the skeletal block, using the pose state, flag and rate.
            if (m_PoseAnimState != null)
            {
                //detect if the animation is finished
                if (!m_PoseAnimState.Loop && (m_PoseAnimState.TimePosition >= m_PoseAnimState.Length))
                {
                    this.PoseStopButton_OnClick(this, null);
                }

                //update time position of animation state if playing
                if (m_bPosePlaying)
                    m_PoseAnimState.AddTime(timeAmount * m_fPoseAnimationRate);

                //update trackbar if it needs update
                if (!m_TrackBarPose.Enabled)
                {
                    m_TrackBarPose.Value = (int)(1000 * (m_PoseAnimState.TimePosition / m_PoseAnimState.Length));
                }
            }
            // Returning true lets Ogre keep rendering frames.
            return true;
        }

        /// <summary>
        /// Only forces a frame; time advances in UpdateCurrentAnimation.
        /// </summary>
        private void Timer_OnTick(object sender, EventArgs e)
        {
            m_MainForm.Render();
        }

        /// <summary>
        /// The Enabled guard separates user scrubs from programmatic updates, which happen while
        /// the trackbar is disabled. For example, value 250 on a 4 s animation sets the time to 1.0
        /// s.
        /// </summary>
        private void SkelTrackBar_OnValueChanged(object sender, EventArgs e)
        {
            if (m_TrackBarSkel.Enabled)
            {
                m_SkelAnimState.TimePosition = (float)m_TrackBarSkel.Value * m_SkelAnimState.Length / 1000.0f;
                m_MainForm.Render();
            }
        }

        /// <summary>
        /// Morph scrub, using the same 0–1000 scale and guard as the skeletal trackbar.
        /// </summary>
        private void MorphTrackBar_OnValueChanged(object sender, EventArgs e)
        {
            if (m_TrackBarMorph.Enabled)
            {
                m_MorphAnimState.TimePosition = (float)m_TrackBarMorph.Value * m_MorphAnimState.Length / 1000.0f;
                m_MainForm.Render();
            }
        }

        /// <summary>
        /// Pose scrub, using the same 0–1000 scale and guard.
        /// </summary>
        private void PoseTrackBar_OnValueChanged(object sender, EventArgs e)
        {
            if (m_TrackBarPose.Enabled)
            {
                m_PoseAnimState.TimePosition = (float)m_TrackBarPose.Value * m_PoseAnimState.Length / 1000.0f;
                m_MainForm.Render();
            }
        }

        private void SkelRateTextBox_OnTextChanged(object sender, EventArgs e)
        {
            // The text is parsed with the current culture; text that is not a number leaves the
            // rate unchanged. The text is then rewritten in normalized form, for example "1.50"
            // becomes "1.5", and bad text shows the kept rate again. A rate of 0 freezes playback
            // while the state still counts as playing.
            float rate;
            if (float.TryParse(m_RateTextBoxSkel.Text, out rate))
            {
                m_fSkelAnimationRate = rate;
            }
            m_RateTextBoxSkel.Text = m_fSkelAnimationRate.ToString();
        }

        /// <summary>
        /// Same parsing and rewrite as the skeletal rate box.
        /// </summary>
        private void MorphRateTextBox_OnTextChanged(object sender, EventArgs e)
        {
            float rate;
            if (float.TryParse(m_RateTextBoxMorph.Text, out rate))
            {
                m_fMorphAnimationRate = rate;
            }
            m_RateTextBoxMorph.Text = m_fMorphAnimationRate.ToString();
        }

        /// <summary>
        /// Same parsing and rewrite as the skeletal rate box.
        /// </summary>
        private void RateTextBoxPose_OnTextChanged(object sender, System.EventArgs e)
        {
            float rate;
            if (float.TryParse(m_RateTextBoxPose.Text, out rate))
            {
                m_fPoseAnimationRate = rate;
            }
            m_RateTextBoxPose.Text = m_fPoseAnimationRate.ToString();
        }

        /// <summary>
        /// CheckedChanged fires for both the button turning off and the one turning on, so Checked
        /// limits the work to the newly chosen mode. It changes the global default and the current
        /// skeletal animation. With no animation selected, the click has no effect.
        /// </summary>
        private void m_SkelLinearInterpolation_CheckedChanged(object sender, EventArgs e)
        {
            if (m_SkelLinearInterpolation.Checked && m_SkelAnimState != null)
            {
                Animation.DefaultInterpolationMode = Animation.InterpolationMode.IM_LINEAR;
                SceneManager sceneManager = m_OgreRoot.GetSceneManager("SceneManager");
                Entity ent = sceneManager.GetEntity("LoadedMesh");
                Animation currentPlayingAnim = ent.Skeleton.GetAnimation(m_SkelAnimState.AnimationName);
                currentPlayingAnim.SetInterpolationMode(Animation.InterpolationMode.IM_LINEAR);
            }
        }

        /// <summary>
        /// Spline counterpart of the linear handler, with the same guard.
        /// </summary>
        private void m_SkelSplineInterpolation_CheckedChanged(object sender, EventArgs e)
        {
            if (m_SkelSplineInterpolation.Checked && m_SkelAnimState != null)
            {
                Animation.DefaultInterpolationMode = Animation.InterpolationMode.IM_SPLINE;
                SceneManager sceneManager = m_OgreRoot.GetSceneManager("SceneManager");
                Entity ent = sceneManager.GetEntity("LoadedMesh");
                Animation currentPlayingAnim = ent.Skeleton.GetAnimation(m_SkelAnimState.AnimationName);
                currentPlayingAnim.SetInterpolationMode(Animation.InterpolationMode.IM_SPLINE);
            }
        }


        /// <summary>
        /// Applies the loop flag to the current skeletal state. A new selection reads the checkbox
        /// in SkelComboBox_OnSelectedChanged.
        /// </summary>
        private void m_SkelLoopAnimation_CheckedChanged(object sender, EventArgs e)
        {
            if (m_SkelAnimState != null)
                m_SkelAnimState.Loop = m_SkelLoopAnimation.Checked;
        }

        /// <summary>
        /// Applies the loop flag to the current pose state only.
        /// </summary>
        private void m_PoseLoopAnimation_CheckedChanged(object sender, EventArgs e)
        {
            if (m_PoseAnimState != null)
                m_PoseAnimState.Loop = m_PoseLoopAnimation.Checked;
        }

        /// <summary>
        /// Replaces the slider data with an empty object.
        /// </summary>
        private void m_ResetPosesButton_Click(object sender, EventArgs e)
        {
            m_PoseMetaControl.SetData(new CDDObject());
        }

        private void AnimationTreeView_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {

        }

        /// <summary>
        /// Parses the bone name from a "Bone: name(count)" node and moves a single "BoneHighlight"
        /// axes entity onto that bone. For example, "Bone: Spine(12)" yields "Spine". Other nodes
        /// are ignored.
        /// </summary>
        private void AnimationTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SceneManager sceneManager = m_OgreRoot.GetSceneManager("SceneManager");
            Entity ent = sceneManager.GetEntity("LoadedMesh");

            string selectedBoneName = e.Node.Text;
            if (selectedBoneName.StartsWith("Bone: "))
            {
                int strIndex = selectedBoneName.IndexOf("(");
                // Substring starts after the 6-character prefix and ends before "(".
                selectedBoneName = selectedBoneName.Substring(6, strIndex - 6);
                Entity boneAttach = null;
                // The highlight is created once and reused. It is detached first so it sits on one
                // bone at a time.
                if (sceneManager.HasEntity("BoneHighlight"))
                {
                    boneAttach = sceneManager.GetEntity("BoneHighlight");
                    ent.DetachObjectFromBone(boneAttach);
                }
                else
                {
                    boneAttach = sceneManager.CreateEntity("BoneHighlight", "Axes.mesh");
                }
                ent.AttachObjectToBone(selectedBoneName, boneAttach);
                m_MainForm.Render();
            }
        }

        /// <summary>
        /// Removes the highlight when focus leaves the tree. The entity is kept for the next
        /// selection.
        /// </summary>
        private void AnimationTreeView_Leave(object sender, EventArgs e)
        {
            SceneManager sceneManager = m_OgreRoot.GetSceneManager("SceneManager");
            Entity ent = sceneManager.GetEntity("LoadedMesh");
            if (sceneManager.HasEntity("BoneHighlight"))
            {
                Entity boneAttach = sceneManager.GetEntity("BoneHighlight");
                ent.DetachObjectFromBone(boneAttach);
            }
        }
    }
}
