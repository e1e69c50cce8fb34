/*
 * Runs a scene for viewing a stage's images. OnEnter starts music, loads the stage settings, sets
 * a 1024 by 768 orthographic camera, builds a background rectangle and an ImageLayerController,
 * hooks window mouse events and installs its own overlay UI context. OnEndFrame reads keys while
 * no fade runs, and turns a completed fade into either a fader reset or a scene exit, depending on
 * m_exitMode. Mouse button and move events reach the layer controller only when the overlay UI did
 * not claim them. OnExit releases music, background, controller and hooks.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using log4net;
using LogManager = log4net.LogManager;
using Mogre;
using SdlDotNet.Audio;
using LanvoRio.Media.Data;
using LanvoRio.Media.RealTimeScene;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.Input;
using LanvoRio.SmallTactics.Visual;
using LanvoRio.SmallTactics.UI;

namespace LanvoRio.SmallTactics.Scene
{
    public class ImageBrowseScene: IRealTimeScene
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public string Name { get; set; }

        /// <summary>
        /// Set by ReadStageSettings; it is -1 until a stage has been read.
        /// </summary>
        private int m_stageNumber = -1;
        private StageSettingsType m_stageSettings;

        private ManualObject m_backgroundScreen;

        private ImageLayerController m_layerController;

        /// <summary>
        /// Exit makes the next completed fade leave the scene; None makes it only reset the fader.
        /// </summary>
        private enum ExitMode { None, Exit };
        private ExitMode m_exitMode;

        /// <summary>
        /// True on entry so OnEndFrame skips all work on the first rendered frame.
        /// </summary>
        private bool m_isFirstRenderFrame = true;
        private Size m_dragThresholdArea = new Size(6, 6);
        private Point m_mouseLeftButtonPressedPoint = Point.Empty;
        
        private Vector2 m_ogreMouseCoords = new Vector2(512, 384);

        /// <summary>
        /// Created on the first OnEnter and kept across visits, so its buttons and their MouseUp
        /// handlers are added only once.
        /// </summary>
        private OverlayUIContext m_uiContext = null;
        private StaticControl m_backButton = null;
        private StaticControl m_resetButton = null;

        public void OnEnter(SceneEnterEventArgs e)
        {
            try
            {
                m_isFirstRenderFrame = true;

                CreateAndPlayBGM();
                // Settings must be loaded before CreateImageLayerController, which hands
                // m_stageSettings to Initialize; the stage number arrives as a double and is
                // truncated to int, so 3.0 gives 3.
                ReadStageSettings((int)(double)e.SceneParams["StageNumber"]);

                // The 1024 by 768 view matches the background rectangle and puts the image centre
                // at 512, 384.
                VisualUtil.SetupOrthoCamera(AppContext.OgreWindow.Camera, 1024F, 768F, 10000F);
                SceneManager sceneManager = AppContext.OgreWindow.SceneManager;
                
                this.CreateBackgrowndImage(sceneManager);
                this.CreateImageLayerController(sceneManager);
                this.RegisterEventHandlers();

                if (m_uiContext == null)
                {
                    m_uiContext = new OverlayUIContext();

                    m_backButton = new StaticControl("Application/Elements/ImageBrowse/Button/Back");
                    m_resetButton = new StaticControl("Application/Elements/ImageBrowse/Button/Reset");

                    m_uiContext.AddControl(m_backButton);
                    m_uiContext.AddControl(m_resetButton);

                    m_backButton.MouseUp += backButton_MouseUp;
                    m_resetButton.MouseUp += resetButton_MouseUp;
                }

                // Re-enabled on each entry because TransitToPreviousScene disables it; installing
                // it as OverlayUI.Context routes overlay mouse hits to the Back and Reset buttons.
                m_uiContext.Enabled = true;
                OverlayUI.Context = m_uiContext;

                m_exitMode = ExitMode.None;

                OverlayManager.Singleton.GetByName("Application/Overlays/ImageBrowse").Show();

                UpdateImageScaleDisplay();

                AppVisualContext.BeginFadeIn();
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown in a message box; the scene stays in whatever
                // partial state it reached.
                string message = string.Format("Exception: {0}", ex.ToString());
                logger.Error(message);
                MessageBox.Show(message);
            }
        }

        private void CreateAndPlayBGM()
        {
            // An empty file-name constant means no music; otherwise the sound is read from
            // resources and started.
            if (!string.IsNullOrEmpty(Constants.ImageBrowseScene_BgmFileName))
            {
                AppAudioContext.Bgm = new Sound(ResourceUtil.ReadAsBytes(Constants.ImageBrowseScene_BgmFileName));
                AppAudioContext.Bgm.Play(true);
            }
        }

        private void ReadStageSettings(int stageNumber)
        {
            m_stageNumber = stageNumber;
            string stageSettingsFilename = AppContext.GetStageSettingsFileName(m_stageNumber);
            m_stageSettings = StageSettingsUtil.Load(stageSettingsFilename);
        }

        /// <summary>
        /// The rectangle has the same 1024 by 768 size as the camera set in OnEnter and hangs on a
        /// new child of the root node, which DestroyBackgroundImage later removes.
        /// </summary>
        private void CreateBackgrowndImage(SceneManager sceneManager)
        {
            m_backgroundScreen =
                VisualUtil.CreateRectangleManualObject(
                    sceneManager, "ImageBrowseScene.BackgroundImage", Constants.Material_ImageBrowseScene_Background,
                    1024F, 768F, GenerateVertexOrigin.LeftBottom);
            sceneManager.RootSceneNode.CreateChildSceneNode().AttachObject(m_backgroundScreen);
        }

        /// <summary>
        /// ImageScale is set before Initialize, and the base node goes to the view centre 512, 384
        /// at z 100; DoImageBrowseReset restores this same position and scale.
        /// </summary>
        private void CreateImageLayerController(SceneManager sceneManager)
        {
            m_layerController = new ImageLayerController();
            m_layerController.ImageScale = Constants.ImageBrowseScene_InitialScale;
            m_layerController.Initialize(sceneManager, sceneManager.RootSceneNode, m_stageSettings);
            m_layerController.ImageBaseNode.Position = new Vector3(
                512, 384, 100);
        }

        /// <summary>
        /// Each subscription has a matching removal in UnRegisterEventHandlers, called from OnExit,
        /// so handlers do not pile up across visits.
        /// </summary>
        private void RegisterEventHandlers()
        {
            AppContext.OgreWindow.MouseMove += OgreWindow_MouseMove;
            AppContext.OgreWindow.MouseDown += OgreWindow_MouseDown;
            AppContext.OgreWindow.MouseUp += OgreWindow_MouseUp;
            AppContext.OgreWindow.MouseWheel += OgreWindow_MouseWheel;
        }

        public void OnBeginFrame(SceneFrameEventArgs e)
        {
        }

        public void OnEndFrame(SceneFrameEventArgs e)
        {
            if (m_isFirstRenderFrame)
            {
                // マウスアップイベントやマウスムーブイベントの中でフェードの開始判定を行うEditorLobbySceneでは終了時に
                // 必要な情報が取れないので、レンダリングが始まってから一度継続の判定を行う。
                m_isFirstRenderFrame = false;
                return;
            }

            if (AppVisualContext.ScreenFader.State != ScreenFaderState.None)
            {
                // フェード中はキー入力を受け付けない
            }
            else
            {
                if (AppInputContext.Button_Escape.HasDownEdge)
                {
                    TransitToPreviousScene();
                }
                // The scale caption is refreshed after both zoom and wipe.
                if (AppInputContext.Button_Zoom.HasDownEdge)
                {
                    m_layerController.DoZoom();
                    this.UpdateImageScaleDisplay();
                }
                if (AppInputContext.Button_Wipe.HasDownEdge)
                {
                    m_layerController.DoWipe();
                    this.UpdateImageScaleDisplay();
                }
                if (AppInputContext.Button_ImageBrowseReset.HasDownEdge)
                {
                    this.DoImageBrowseReset();
                }
            }

            // シーン遷移イベント
            // フェードアウトが完了して、かつ画像操作ボタンが押されてるケースでは、ほかのシーンへ移動する
            // フェードアウトが完了して、かつ画像操作ボタンが押されていないならば、常駐しているシーン内のトランジションを実行
            if (AppVisualContext.ScreenFader.State == ScreenFaderState.FadingCompleted)
            {
                // None means the finished fade was not started by TransitToPreviousScene, so the
                // fader is only reset; Exit hands control back through e.Exit.
                switch (m_exitMode)
                {
                    case ExitMode.None: AppVisualContext.ScreenFader.Reset(); break;
                    case ExitMode.Exit: e.Exit(null); break;
                }
            }

            // The fader and layer controller advance on every frame after the first, including
            // frames with a fade running.
            AppVisualContext.ScreenFader.Update(e.DeltaSinceLastFrame);
            m_layerController.Update(e.DeltaSinceLastFrame);
        }
        
        public void OnExit(SceneExitEventArgs e)
        {
            // Releases music, background, controller and mouse hooks, then hides the overlay;
            // m_uiContext is kept and reused by the next OnEnter.
            DestroyBGM();
            DestroyBackgroundImage();
            DestroyImageLayerController();
            UnRegisterEventHandlers();

            OverlayManager.Singleton.GetByName("Application/Overlays/ImageBrowse").Hide();
        }

        private void DestroyBGM()
        {
            if (AppAudioContext.Bgm != null)
            {
                AppAudioContext.Bgm.Close();
                AppAudioContext.Bgm = null;
            }
        }

        private void DestroyBackgroundImage()
        {
            if (m_backgroundScreen != null)
            {
                // The parent node is read before the manual object is destroyed, so the node can
                // still be found and removed afterward.
                SceneNode backgroundScreenNode = m_backgroundScreen.ParentSceneNode;
                VisualUtil.DestroyManualObject(m_backgroundScreen);
                VisualUtil.DestroySceneNode(backgroundScreenNode);
                m_backgroundScreen = null;
            }
        }

        private void UnRegisterEventHandlers()
        {
            AppContext.OgreWindow.MouseMove -= OgreWindow_MouseMove;
            AppContext.OgreWindow.MouseDown -= OgreWindow_MouseDown;
            AppContext.OgreWindow.MouseUp -= OgreWindow_MouseUp;
            AppContext.OgreWindow.MouseWheel -= OgreWindow_MouseWheel;
        }

        private void DestroyImageLayerController()
        {
            if (m_layerController != null)
            {
                m_layerController.Terminate();
                m_layerController = null;
            }
        }

        /// <summary>
        /// Each window handler first checks whether the overlay UI claimed the same event, so a
        /// click on Back or Reset does not also reach the layer controller.
        /// </summary>
        private void OgreWindow_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_uiContext.MouseUpHandled)
            {
                return;
            }

            m_layerController.InjectMouseUp(sender, e);
        }
        
        private void OgreWindow_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_uiContext.MouseDownHandled)
            {
                return;
            }

            m_layerController.InjectMouseDown(sender, e);
        }

        private void OgreWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_uiContext.MouseMoveHandled)
            {
                return;
            }

            m_layerController.InjectMouseMove(sender, e);
        }

        /// <summary>
        /// Wheel input always reaches the layer controller, even over a button, and the scale
        /// caption is redrawn afterward.
        /// </summary>
        private void OgreWindow_MouseWheel(object sender, MouseEventArgs e)
        {
            m_layerController.InjectMouseWheel(sender, e);
            this.UpdateImageScaleDisplay();
        }

        /// <summary>
        /// Formats with two decimals, so a scale of 1.5 reads as 1.50 after the label.
        /// </summary>
        private void UpdateImageScaleDisplay()
        {
            OverlayManager.Singleton
                .GetOverlayElement("Application/Elements/ImageBrowse/ImageScaleText").Caption =
                    string.Format("拡大率:{0:0.00}", m_layerController.ImageScale);
        }

        private Vector2 WindowCoordsToViewPortCoords(Point windowCoords)
        {
            float x = AppContext.OgreWindow.Camera.OrthoWindowWidth / AppContext.OgreWindow.ClientSize.Width * windowCoords.X;
            float y = AppContext.OgreWindow.Camera.OrthoWindowHeight / AppContext.OgreWindow.ClientSize.Height * (AppContext.OgreWindow.ClientSize.Height - windowCoords.Y);

            return new Vector2(x, y);
        }

        /// <summary>
        /// The Back button and the Escape key both lead to TransitToPreviousScene.
        /// </summary>
        private void backButton_MouseUp(OverlayElement element, int x, int y, MOIS.MouseButtonID buttonId)
        {
            this.TransitToPreviousScene();
        }

        private void resetButton_MouseUp(OverlayElement element, int x, int y, MOIS.MouseButtonID buttonId)
        {
            this.DoImageBrowseReset();
        }

        /// <summary>
        /// Shared by the Reset button and the reset key. Restores the position and initial scale
        /// that CreateImageLayerController set, then rewrites the caption as
        /// UpdateImageScaleDisplay does.
        /// </summary>
        private void DoImageBrowseReset()
        {
            this.m_layerController.DoReset();
            this.m_layerController.ImageBaseNode.Position = new Vector3(
                512, 384, 100);
            this.m_layerController.ImageScale = Constants.ImageBrowseScene_InitialScale;
            OverlayManager.Singleton
                .GetOverlayElement("Application/Elements/ImageBrowse/ImageScaleText").Caption =
                    string.Format("拡大率:{0:0.00}", m_layerController.ImageScale);
        }

        /// <summary>
        /// Starts the exit: the mode makes OnEndFrame call e.Exit once the fade-out completes, and
        /// disabling the UI context stops the buttons from firing again while fading.
        /// </summary>
        private void TransitToPreviousScene()
        {
            m_exitMode = ExitMode.Exit;
            AppVisualContext.BeginFadeOut();
            AppAudioContext.FadeOut();
            AppAudioContext.NumberInput.Play();
            m_uiContext.Enabled = false;
        }
    }
}
