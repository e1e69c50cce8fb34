/*
 * Runs the stage-selection screen. On entry it reads each stage's settings file and adds a
 * not-cleared record for any stage id the shared stage map lacks. It then builds an orthographic
 * 1024x768 view with a background rectangle and one preview rectangle per loaded stage, and wires
 * overlay buttons and keyboard keys to the same slide and transition methods. Sliding starts
 * paired translate animations on two PreviewImageHolder objects, which accept a new animation only
 * in Standby and return to Standby when it ends. Each transition sets an exit mode and starts a
 * fade; when the fade completes, OnEndFrame builds the next-scene arguments and exits, and OnExit
 * removes what OnEnter created.
 */
namespace LanvoRio.SmallTactics.Scene
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using log4net;
    using LogManager = log4net.LogManager;
    using Mogre;
    using MOIS;
    using Ca = LanvoRio.SmallTactics.Audio.AppAudioContext;
    using Ci = LanvoRio.SmallTactics.Input.AppInputContext;
    using Dbg = System.Diagnostics;
    using Scn = LanvoRio.SmallTactics.Scene;
    using UI = LanvoRio.SmallTactics.UI;
    using Vs = LanvoRio.SmallTactics.Visual;
    using Vu = LanvoRio.SmallTactics.Visual.VisualUtil;
    using RealTimeScene = Media.RealTimeScene;
    using Visual;
    using AppContext = LanvoRio.SmallTactics.AppContext;

    /// <summary>
    /// Implements the real-time scene callbacks. m_currentStageSelection is never reset in OnEnter,
    /// so if the same instance is entered again, the previously selected list position is kept.
    /// </summary>
    public class StageSelectionScene : RealTimeScene.IRealTimeScene
    {
        /// <summary>
        /// Set by the transition methods and read only after a fade completes. With None, a
        /// completed fade is just reset and the scene keeps running.
        /// </summary>
        private enum ExitMode { None, ToStageScene, ToTutorialScene, ToImageBrowseScene, Exit }
        private static readonly ILog logger
            = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ExitMode m_exitMode;
        private ManualObject m_backgroundScreen;
        private ManualObject m_galBackground;
        /// <summary>
        /// Position in m_previewImageHolderList, not a stage number taken from the settings. It is
        /// passed on as StageNumber and used by GetStageId to look up the cleared state.
        /// </summary>
        private int m_currentStageSelection;
        private MessageWindow m_profileWindow
            = new MessageWindow("Application/Overlays/StageSelectionScene/ProfileWindow",
                                "Application/Elements/StageSelectionScene/ProfileWindow");
        private MessageWindow m_stageDescriptionWindow
            = new MessageWindow("Application/Overlays/StageSelectionScene/StageDescriptionWindow",
                                "Application/Elements/StageSelectionScene/StageDescriptionWindow");
        /// <summary>
        /// Filled in OnEnter in stage-index order, holding only stages whose settings loaded, and
        /// emptied in OnExit.
        /// </summary>
        private List<Scn.PreviewImageHolder> m_previewImageHolderList = new List<Scn.PreviewImageHolder>();
        private UI.StaticControl m_leftArrow;
        private UI.StaticControl m_rightArrow;
        private UI.StaticControl m_beginStageButton;
        private UI.StaticControl m_imageBrowseButton;
        private UI.StaticControl m_backButton;
        /// <summary>
        /// Created on the first entry only and then reused, so the controls and their MouseUp
        /// handlers are attached once even when OnEnter runs again.
        /// </summary>
        private UI.OverlayUIContext m_uiContext;
        /// <summary>
        /// Makes OnEndFrame skip all input and fader handling on the first frame after each entry.
        /// </summary>
        private bool m_isFirstRenderFrame = true;

        public string Name { get; set; }

        public void OnEnter(RealTimeScene.SceneEnterEventArgs e)
        {
            m_isFirstRenderFrame = true;
            SceneManager sceneManager = AppContext.OgreWindow.SceneManager;
            // The ortho camera matches the 1024x768 coordinate space that every rectangle and
            // position below is laid out in.
            VisualUtil.SetupOrthoCamera(AppContext.OgreWindow.Camera, 1024f, 768f, 10000f);

            // A full-screen rectangle with its origin at the bottom-left, so it exactly covers the
            // 1024x768 view.
            m_backgroundScreen
                = Vu.CreateRectangleManualObject(
                        sceneManager,
                        "StageSelectionScene.BackgroundImage",
                        Constants.Material_StageSelectionScene_Background,
                        1024.0f,
                        768.0f,
                        Vs.GenerateVertexOrigin.LeftBottom);
            SceneNode backgroundImageSceneNode
                = sceneManager.RootSceneNode.CreateChildSceneNode();
            backgroundImageSceneNode.AttachObject(m_backgroundScreen);

            // Tries stage indices 0 to NumStages-1. A stage whose file fails to read or
            // deserialize is logged and skipped, so the list can hold fewer entries than NumStages
            // and the later stages move down one position.
            for (int stageCount = Constants.NumStages, i = 0; i < stageCount; i++)
            {
                try
                {
                    string stageSettingsFileName = AppContext.GetStageSettingsFileName(i);
                    StageSettingsType stageSettings
                        = (StageSettingsType)LanvoRio.Data.SerializationUtil.Deserialize(
                                    Media.Data.ResourceUtil.ReadAsBytes(stageSettingsFileName),
                                    typeof(StageSettingsType));
                    var previewImageHolder = new Scn.PreviewImageHolder();
                    previewImageHolder.StageSettings = stageSettings;
                    m_previewImageHolderList.Add(previewImageHolder);
                }
                catch (Exception ex)
                {
                    logger.Error("Exception: " + ex.ToString());
                }
            }

            // Adds a Cleared=false record only for ids not yet in the map, so clear progress
            // already stored in AppContext survives re-entry. Stages that share an id share one
            // record.
            foreach (var previewImageHolder in m_previewImageHolderList)
            {
                if (!AppContext.StageContextMap.ContainsKey(previewImageHolder.StageSettings.id))
                {
                    AppContext.StageContextMap[previewImageHolder.StageSettings.id] =
                        new StageContext()
                        {
                            Id = previewImageHolder.StageSettings.id,
                            Cleared = false
                        };
                }
            }

            int currentStageSelection = m_currentStageSelection;
            for (int i = 0; i < m_previewImageHolderList.Count; i++)
            {
                var previewImageHolder = m_previewImageHolderList[i];
                // The selected preview is centered at (298,373,100). The off-screen slots are one
                // screen width away: left is (-726,373,100) and right is (1322,373,100).
                Vector3 centerPosition = new Vector3(298, 373, 100);
                Vector3 leftPosition = centerPosition - new Vector3(1024, 0, 0);
                Vector3 rightPosition = centerPosition + new Vector3(1024, 0, 0);
                // Previews are drawn at half the size given in the settings, so a 400x600 image
                // becomes a 200x300 rectangle.
                float scale = 1f / 2f;
                // Object and animation names are built from the preview material name, so they
                // stay distinct only as long as each stage's material name does.
                var manualObject
                    = Vu.CreateRectangleManualObject(
                            sceneManager,
                            "StageSelectionScene.GalPreviewImage[" + previewImageHolder.StageSettings.PreviewImage.materialName + "]",
                            previewImageHolder.StageSettings.PreviewImage.materialName,
                            previewImageHolder.StageSettings.PreviewImage.width * scale,
                            previewImageHolder.StageSettings.PreviewImage.height * scale,
                            Vs.GenerateVertexOrigin.Center);
                var node = sceneManager.RootSceneNode.CreateChildSceneNode();
                node.AttachObject(manualObject);
                // Only the selected preview starts at center at full size. The others are shrunk
                // to 1/1024 at the origin, and they show at full size once a slide animation runs,
                // because those animations key the scale to 1.
                if (i == currentStageSelection)
                {
                    manualObject.ParentNode.Position = centerPosition;
                }
                else
                {
                    float smallScale = 1f / 1024f;
                    manualObject.ParentNode.SetScale(smallScale, smallScale, smallScale);
                    manualObject.ParentNode.Position = new Vector3(0, 0, 0);
                }
                previewImageHolder.PreviewImageManualObject = manualObject;

                // Four 0.5-second linear animations per preview cover every slide move, into or
                // out of the center from either side, and all drive the same scene node.
                previewImageHolder.CenterToLeftAnimState
                    = CreateTranslateAnimation(
                            sceneManager,
                            previewImageHolder.PreviewImageManualObject.ParentSceneNode,
                            "StageSelectionScene.PreviewImageHolder[" + previewImageHolder.StageSettings.PreviewImage.materialName + "].CenterToLeft",
                            0.5f,
                            Animation.InterpolationMode.IM_LINEAR,
                            centerPosition,
                            leftPosition);

                previewImageHolder.LeftToCenterAnimState
                    = CreateTranslateAnimation(
                            sceneManager,
                            previewImageHolder.PreviewImageManualObject.ParentSceneNode,
                            "StageSelectionScene.PreviewImageHolder[" + previewImageHolder.StageSettings.PreviewImage.materialName + "].LeftToCenter",
                            0.5f,
                            Animation.InterpolationMode.IM_LINEAR,
                            leftPosition,
                            centerPosition);

                previewImageHolder.RightToCenterAnimState
                    = CreateTranslateAnimation(
                            sceneManager,
                            previewImageHolder.PreviewImageManualObject.ParentSceneNode,
                            "StageSelectionScene.PreviewImageHolder[" + previewImageHolder.StageSettings.PreviewImage.materialName + "].RightToCenter",
                            0.5f,
                            Animation.InterpolationMode.IM_LINEAR,
                            rightPosition,
                            centerPosition);

                previewImageHolder.CenterToRightAnimState
                    = CreateTranslateAnimation(
                            sceneManager,
                            previewImageHolder.PreviewImageManualObject.ParentSceneNode,
                            "StageSelectionScene.PreviewImageHolder[" + previewImageHolder.StageSettings.PreviewImage.materialName + "].CenterToRight",
                            0.5f,
                            Animation.InterpolationMode.IM_LINEAR,
                            centerPosition,
                            rightPosition);
            }

            // Music plays only if a file name is configured; Play(true) makes it loop until OnExit
            // closes it.
            if (!string.IsNullOrEmpty(Constants.StageSelectScene_BgmFileName))
            {
                Ca.Bgm = new SdlDotNet.Audio.Sound(Media.Data.ResourceUtil.ReadAsBytes(Constants.StageSelectScene_BgmFileName));
                Ca.Bgm.Play(true);
            }

            if (m_uiContext == null)
            {
                m_uiContext = new UI.OverlayUIContext();

                m_leftArrow
                    = new UI.StaticControl("Application/Elements/StageSelectionScene/LeftArrow");
                m_rightArrow
                    = new UI.StaticControl("Application/Elements/StageSelectionScene/RightArrow");
                m_beginStageButton
                    = new UI.StaticControl("Application/Elements/StageSelectionScene/Button/BeginStage");
                m_imageBrowseButton
                    = new UI.StaticControl("Application/Elements/StageSelectionScene/Button/ImageBrowse");
                m_backButton
                    = new UI.StaticControl("Application/Elements/StageSelectionScene/Button/Back");

                m_uiContext.AddControl(m_leftArrow);
                m_uiContext.AddControl(m_rightArrow);
                m_uiContext.AddControl(m_beginStageButton);
                m_uiContext.AddControl(m_imageBrowseButton);
                m_uiContext.AddControl(m_backButton);
                m_leftArrow.MouseUp += leftArrow_MouseUp;
                m_rightArrow.MouseUp += rightArrow_MouseUp;
                m_beginStageButton.MouseUp += beginStageButton_MouseUp;
                m_imageBrowseButton.MouseUp += imageBrowseButton_MouseUp;
                m_backButton.MouseUp += backButton_MouseUp;
            }
            // Re-enabled on every entry, because each transition method disables it.
            m_uiContext.Enabled = true;
            UI.OverlayUI.Context = m_uiContext;

            m_exitMode = ExitMode.None;
            OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene").Show();
            // The cleared stamp is shown only for a cleared stage. The lookup depends on the map
            // record ensured above.
            if (AppContext.StageContextMap[GetStageId(m_currentStageSelection)].Cleared)
            {
                OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene/ClearedStamp").Show();
            }
            UpdateMessageWindow(m_previewImageHolderList[m_currentStageSelection].StageSettings);
            m_profileWindow.Position = Constants.StageSelectionScene_ProfileWindowPosition;
            m_profileWindow.Size = Constants.StageSelectionScene_ProfileWindowSize;
            m_profileWindow.NextPromptVisible = false;
            m_profileWindow.Caption = "プロフィール";
            // Both windows start their show transition here, and OnEndFrame reads no keys until
            // both report Showed.
            m_profileWindow.BeginShowing();
            m_stageDescriptionWindow.Position = Constants.StageSelectionScene_StageDescriptionPosition;
            m_stageDescriptionWindow.Size = Constants.StageSelectionScene_StageDescriptionSize;
            m_stageDescriptionWindow.NextPromptVisible = false;
            m_stageDescriptionWindow.Caption = "ステージ説明";
            m_stageDescriptionWindow.BeginShowing();
            // The fade-in must finish (fader state None) before keyboard input is handled.
            Vs.AppVisualContext.BeginFadeIn();
        }

        /// <summary>
        /// Unlike the keyboard path in OnEndFrame, these mouse handlers check no fader or window
        /// state themselves.
        /// </summary>
        private void leftArrow_MouseUp(
            Mogre.OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            SlideEasierStage();
        }

        private void rightArrow_MouseUp(
            Mogre.OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            SlideHarderStage();
        }

        private void beginStageButton_MouseUp(
            Mogre.OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            TransitToStage();
        }

        private void imageBrowseButton_MouseUp(
            Mogre.OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            TransitToImageBrowseScene();
        }

        private void backButton_MouseUp(
            Mogre.OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            TransitToPreviousScene();
        }

        /// <summary>
        /// Nothing to do here; all per-frame work happens in OnEndFrame.
        /// </summary>
        public void OnBeginFrame(RealTimeScene.SceneFrameEventArgs e)
        {
        }

        public void OnEndFrame(RealTimeScene.SceneFrameEventArgs e)
        {
            try
            {
                // On the first frame after entry, the flag is cleared and the frame does nothing
                // else: no input, no fader check, no updates.
                if (m_isFirstRenderFrame) { m_isFirstRenderFrame = false; return; }
                // Keys are read only when no fade is running and both windows are fully shown. The
                // else-if chain acts on at most one key per frame, and Space/Enter take precedence
                // over the others.
                if (Vs.AppVisualContext.ScreenFader.State == Vs.ScreenFaderState.None
                    && m_profileWindow.State == Vs.MessageWindowState.Showed
                    && m_stageDescriptionWindow.State == Vs.MessageWindowState.Showed)
                {
                    if (Ci.Button_Space.HasDownEdge || Ci.Button_Enter.HasDownEdge)
                    {
                        TransitToStage();
                    }
                    else if (Ci.Button_Escape.HasDownEdge)
                    {
                        TransitToPreviousScene();
                    }
                    else if (Ci.Button_Right.HasDownEdge)
                    {
                        SlideHarderStage();
                    }
                    else if (Ci.Button_Left.HasDownEdge)
                    {
                        SlideEasierStage();
                    }
                    else if (Ci.Button_ImageBrowse.HasDownEdge)
                    {
                        TransitToImageBrowseScene();
                    }
                }
                // Once a fade completes, the exit mode set by a transition method picks the next
                // scene. A completed fade with mode None is only reset.
                if (Vs.AppVisualContext.ScreenFader.State == Vs.ScreenFaderState.FadingCompleted)
                {
                    Dictionary<string, object> nextSceneArguments = new Dictionary<string, object>();
                    switch (m_exitMode)
                    {
                        case ExitMode.None:
                            Vs.AppVisualContext.ScreenFader.Reset();
                            break;

                        case ExitMode.ToStageScene:
                            nextSceneArguments.Add("NextScene", "StageScene");
                            // StageNumber is the list position. It equals the stage index only if
                            // every earlier stage file loaded.
                            nextSceneArguments.Add("StageNumber", m_currentStageSelection);
                            e.Exit(nextSceneArguments);
                            break;

                        case ExitMode.ToTutorialScene:
                            nextSceneArguments.Add("NextScene", "TutorialScene");
                            e.Exit(nextSceneArguments);
                            break;

                        case ExitMode.ToImageBrowseScene:
                            nextSceneArguments.Add("NextScene", "ImageBrowseScene");
                            nextSceneArguments.Add("StageNumber", m_currentStageSelection);
                            e.Exit(nextSceneArguments);
                            break;

                        case ExitMode.Exit:
                            nextSceneArguments.Add("NextScene", "Exit");
                            e.Exit(nextSceneArguments);
                            break;
                    }
                }
                // The fader, both windows and all previews advance every frame, including the
                // frame on which an exit was requested.
                Vs.AppVisualContext.ScreenFader.Update(e.DeltaSinceLastFrame);
                m_profileWindow.UpdateFrame(e.DeltaSinceLastFrame);
                m_stageDescriptionWindow.UpdateFrame(e.DeltaSinceLastFrame);
                foreach (var previewImageHolder in m_previewImageHolderList)
                {
                    previewImageHolder.UpdateFrame(e.DeltaSinceLastFrame);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// All transitions follow one pattern: record the exit mode, hide the stamp and windows,
        /// start the fade-out, fade the audio, play the NumberInput sound, and disable mouse UI.
        /// The actual exit happens later in OnEndFrame.
        /// </summary>
        private void TransitToStage()
        {
            m_exitMode = ExitMode.ToStageScene;
            BeginHidingVisuals();
            Ca.FadeOut();
            Ca.NumberInput.Play();
            m_uiContext.Enabled = false;
        }

        private void SlideHarderStage()
        {
            // Does nothing while the current preview is still animating, so a new slide cannot
            // start before the last one finishes. With only one loaded stage the next index equals
            // the current one, and BeginAnimation refuses that second call because the holder is
            // already Animating.
            if (m_previewImageHolderList[m_currentStageSelection].State == Scn.PreviewImageHolderState.Standby)
            {
                // The outgoing preview moves to the left while the incoming one arrives from the
                // right.
                m_previewImageHolderList[m_currentStageSelection].BeginAnimation(Scn.PreviewImageHolderAnimationMode.CenterToLeft);
                // Moving right wraps from the last loaded stage to index 0 by modulo. With 5 stages,
                // index 4 becomes (4+1)%5 = 0.
                int nextStageSelection = (m_currentStageSelection + 1) % m_previewImageHolderList.Count;
                m_previewImageHolderList[nextStageSelection].BeginAnimation(Scn.PreviewImageHolderAnimationMode.RightToCenter);
                UpdateMessageWindow(m_previewImageHolderList[nextStageSelection].StageSettings);
                // The stamp is shown or hidden to match the cleared state of the incoming stage.
                if (AppContext.StageContextMap[GetStageId(nextStageSelection)].Cleared)
                {
                    OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene/ClearedStamp").Show();
                }
                else
                {
                    OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene/ClearedStamp").Hide();
                }

                // The selection changes only after both animations have been started and the text
                // updated.
                m_currentStageSelection = nextStageSelection;
                Ca.NumberInput.Play();
            }
        }

        private void SlideEasierStage()
        {
            // Mirrors SlideHarderStage: the same Standby guard, with the outgoing preview moving
            // right and the incoming one arriving from the left.
            if (m_previewImageHolderList[m_currentStageSelection].State == Scn.PreviewImageHolderState.Standby)
            {
                m_previewImageHolderList[m_currentStageSelection].BeginAnimation(Scn.PreviewImageHolderAnimationMode.CenterToRight);
                // Moving left from index 0 wraps to the last loaded stage instead of going negative.
                // With 5 stages, 0 becomes 4 and 3 becomes 2. The trailing modulo never changes a
                // value already in range.
                int nextStageSelection = ((m_currentStageSelection - 1 < 0 ? m_previewImageHolderList.Count - 1 : m_currentStageSelection - 1)) % m_previewImageHolderList.Count;
                m_previewImageHolderList[nextStageSelection].BeginAnimation(Scn.PreviewImageHolderAnimationMode.LeftToCenter);
                UpdateMessageWindow(m_previewImageHolderList[nextStageSelection].StageSettings);
                if (AppContext.StageContextMap[GetStageId(nextStageSelection)].Cleared)
                {
                    OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene/ClearedStamp").Show();
                }
                else
                {
                    OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene/ClearedStamp").Hide();
                }
                m_currentStageSelection = nextStageSelection;
                Ca.NumberInput.Play();
            }
        }

        private void TransitToImageBrowseScene()
        {
            // Image browsing is allowed only for a cleared stage. Otherwise the call does nothing,
            // not even play the sound.
            if (AppContext.StageContextMap[GetStageId(m_currentStageSelection)].Cleared)
            {
                m_exitMode = ExitMode.ToImageBrowseScene;
                BeginHidingVisuals();
                Ca.FadeOut();
                Ca.NumberInput.Play();
                m_uiContext.Enabled = false;
            }
        }

        private void TransitToPreviousScene()
        {
            // Back and Escape both end up here, so the next-scene argument becomes "Exit".
            m_exitMode = ExitMode.Exit;
            BeginHidingVisuals();
            Ca.FadeOut();
            Ca.NumberInput.Play();
            m_uiContext.Enabled = false;
        }

        public void OnExit(RealTimeScene.SceneExitEventArgs e)
        {
            // The shared Bgm is closed and set to null, so the next scene does not find this
            // scene's sound in Ca.Bgm.
            if (Ca.Bgm != null)
            {
                Ca.Bgm.Close();
                Ca.Bgm = null;
            }

            if (m_backgroundScreen != null)
            {
                // The parent node is taken before the object is destroyed, so it can still be
                // destroyed afterwards.
                var backgroundScreenSceneNode = m_backgroundScreen.ParentSceneNode;
                Vu.DestroyManualObject(m_backgroundScreen);
                m_backgroundScreen = null;
                Vu.DestroySceneNode(backgroundScreenSceneNode);
            }
            if (m_galBackground != null)
            {
                var galBackgroundSceneNode = m_galBackground.ParentSceneNode;
                Vu.DestroyManualObject(m_galBackground);
                Vu.DestroySceneNode(galBackgroundSceneNode);
                m_galBackground = null;
            }
            // The four animations are destroyed by name, so OnEnter can create the same names
            // again on the next entry.
            foreach (var previewImageHolder in m_previewImageHolderList)
            {
                var sceneNode = previewImageHolder.PreviewImageManualObject.ParentSceneNode;
                Vu.DestroyManualObject(previewImageHolder.PreviewImageManualObject);
                Vu.DestroySceneNode(sceneNode);
                Vu.DestroyAnimation(AppContext.OgreWindow.SceneManager, previewImageHolder.CenterToLeftAnimState.AnimationName);
                Vu.DestroyAnimation(AppContext.OgreWindow.SceneManager, previewImageHolder.CenterToRightAnimState.AnimationName);
                Vu.DestroyAnimation(AppContext.OgreWindow.SceneManager, previewImageHolder.LeftToCenterAnimState.AnimationName);
                Vu.DestroyAnimation(AppContext.OgreWindow.SceneManager, previewImageHolder.RightToCenterAnimState.AnimationName);
            }
            // Emptying the list makes the next OnEnter reload every stage from its file.
            m_previewImageHolderList.Clear();
            OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene").Hide();
            OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene/ClearedStamp").Hide();
            // Resetting the fader stops the completed fade-out from carrying into the next scene.
            Vs.AppVisualContext.ScreenFader.Reset();
        }

        /// <summary>
        /// Builds a named node animation with one track and two keyframes: the node is at
        /// beginPosition with unit scale at time 0, and at endPosition at the given duration. The
        /// returned state is later enabled and rewound by PreviewImageHolder.
        /// </summary>
        private static AnimationState CreateTranslateAnimation(
            SceneManager sceneManager,
            SceneNode targetSceneNode,
            string animationName,
            float duration,
            Animation.InterpolationMode interpolationMode,
            Vector3 beginPosition,
            Vector3 endPosition)
        {
            Animation animation = sceneManager.CreateAnimation(animationName, duration);
            animation.SetInterpolationMode(interpolationMode);
            NodeAnimationTrack track = animation.CreateNodeTrack(0, targetSceneNode);
            TransformKeyFrame key = track.CreateNodeKeyFrame(0f);
            key.Translate = beginPosition;
            key.Scale = Vector3.UNIT_SCALE;
            key = track.CreateNodeKeyFrame(duration);
            key.Translate = endPosition;
            return sceneManager.CreateAnimationState(animationName);
        }

        private void UpdateMessageWindow(StageSettingsType stageSettings)
        {
            // The profile text has the form "name(pronunciation)", then a newline, then the
            // profile body.
            m_profileWindow.Text = stageSettings.GalProfile.name
                                    + "(" + stageSettings.GalProfile.pronounciation + ")\n"
                                    + stageSettings.GalProfile.profile;

            m_stageDescriptionWindow.Text = stageSettings.StageDescription;
        }

        /// <summary>
        /// Maps a list position to its stage id. Any failure, such as a position outside the list,
        /// is logged and an empty string is returned instead of an exception.
        /// </summary>
        private string GetStageId(int stageIndex)
        {
            try
            {
                return m_previewImageHolderList[stageIndex].StageSettings.id;
            }
            catch (Exception e)
            {
                logger.Error(e.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Hides the stamp, starts the screen fade-out and starts hiding both windows. The windows
        /// then leave Showed, which also blocks keyboard input in OnEndFrame.
        /// </summary>
        private void BeginHidingVisuals()
        {
            OverlayManager.Singleton.GetByName("Application/Overlays/StageSelectionScene/ClearedStamp").Hide();
            Vs.AppVisualContext.BeginFadeOut();
            m_profileWindow.BeginHiding();
            m_stageDescriptionWindow.BeginHiding();
        }
    }

    /// <summary>
    /// Holds one preview's four slide animations and a two-state machine. In Standby it accepts
    /// BeginAnimation; in Animating, UpdateFrame advances the chosen animation until it ends.
    /// </summary>
    public class PreviewImageHolder
    {
        private static readonly ILog logger
            = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Starts as Standby, the default enum value, and changes only in BeginAnimation and
        /// UpdateFrame.
        /// </summary>
        private PreviewImageHolderState m_state;
        /// <summary>
        /// Selects which animation UpdateFrame advances; None means no animation is advanced.
        /// </summary>
        private PreviewImageHolderAnimationMode m_animationMode;

        public StageSettingsType StageSettings { get; set; }

        public ManualObject PreviewImageManualObject { get; set; }

        public AnimationState CenterToLeftAnimState { get; set; }

        public AnimationState CenterToRightAnimState { get; set; }

        public AnimationState LeftToCenterAnimState { get; set; }

        public AnimationState RightToCenterAnimState { get; set; }

        /// <summary>
        /// Read by the scene to refuse a slide while this preview is still moving.
        /// </summary>
        public PreviewImageHolderState State { get { return m_state; } }

        /// <summary>アニメーションを開始するよ。</summary>
        /// <param name="animationMode">アニメーションのモード。</param>
        public void BeginAnimation(PreviewImageHolderAnimationMode animationMode)
        {
            // Refuses a start while another animation runs, or when no mode is given, and only
            // logs a warning.
            if (m_state != PreviewImageHolderState.Standby)
            {
                logger.Warn("Couldn't begin animation. Reason: State != PreviewImageHolderState.Standby");
                return;
            }
            else if (animationMode == PreviewImageHolderAnimationMode.None)
            {
                logger.Warn("Couldn't begin animation. Reason: PreviewImageHolderAnimationMode.None specified.");
                return;
            }
            m_animationMode = animationMode;
            m_state = PreviewImageHolderState.Animating;
            // Dispatches to the animation state that matches the mode; a null state is logged as
            // an error.
            if (animationMode == PreviewImageHolderAnimationMode.CenterToLeft)
            {
                if (CenterToLeftAnimState == null)
                {
                    logger.Error("CenterToLeftAnimState == null");
                    return;
                }
                InternalBeginAnimation(CenterToLeftAnimState);
            }
            else if (animationMode == PreviewImageHolderAnimationMode.CenterToRight)
            {
                if (CenterToRightAnimState == null)
                {
                    logger.Error("CenterToRightAnimState == null");
                    return;
                }
                InternalBeginAnimation(CenterToRightAnimState);
            }
            else if (animationMode == PreviewImageHolderAnimationMode.LeftToCenter)
            {
                if (LeftToCenterAnimState == null)
                {
                    logger.Error("LeftToCenterAnimState == null");
                    return;
                }
                InternalBeginAnimation(LeftToCenterAnimState);
            }
            else if (animationMode == PreviewImageHolderAnimationMode.RightToCenter)
            {
                if (RightToCenterAnimState == null)
                {
                    logger.Error("RightToCenterAnimState == null");
                    return;
                }
                InternalBeginAnimation(RightToCenterAnimState);
            }
        }

        /// <summary>
        /// Restarts the animation from time 0 without looping, so HasEnded turns true once the
        /// 0.5-second duration has passed.
        /// </summary>
        private void InternalBeginAnimation(AnimationState animationState)
        {
            animationState.Enabled = true;
            animationState.Loop = false;
            animationState.TimePosition = 0f;
        }

        /// <summary>1フレーム分アニメーションを進めます。</summary>
        /// <param name="delta">前回からどれだけ経過しているか。</param>
        public void UpdateFrame(float delta)
        {
            // Only the animation chosen by m_animationMode advances. When it ends it is disabled
            // and the holder returns to Standby. With 1/60-second frames, a 0.5-second slide ends
            // after about 30 updates.
            if (m_animationMode == PreviewImageHolderAnimationMode.CenterToLeft)
            {
                CenterToLeftAnimState.AddTime(delta);
                if (CenterToLeftAnimState.HasEnded)
                {
                    CenterToLeftAnimState.Enabled = false;
                    m_animationMode = PreviewImageHolderAnimationMode.None;
                    m_state = PreviewImageHolderState.Standby;
                }
            }
            else if (m_animationMode == PreviewImageHolderAnimationMode.CenterToRight)
            {
                CenterToRightAnimState.AddTime(delta);
                if (CenterToRightAnimState.HasEnded)
                {
                    CenterToRightAnimState.Enabled = false;
                    m_animationMode = PreviewImageHolderAnimationMode.None;
                    m_state = PreviewImageHolderState.Standby;
                }
            }
            else if (m_animationMode == PreviewImageHolderAnimationMode.LeftToCenter)
            {
                LeftToCenterAnimState.AddTime(delta);
                if (LeftToCenterAnimState.HasEnded)
                {
                    LeftToCenterAnimState.Enabled = false;
                    m_animationMode = PreviewImageHolderAnimationMode.None;
                    m_state = PreviewImageHolderState.Standby;
                }
            }
            else if (m_animationMode == PreviewImageHolderAnimationMode.RightToCenter)
            {
                RightToCenterAnimState.AddTime(delta);
                if (RightToCenterAnimState.HasEnded)
                {
                    RightToCenterAnimState.Enabled = false;
                    m_animationMode = PreviewImageHolderAnimationMode.None;
                    m_state = PreviewImageHolderState.Standby;
                }
            }
        }
    }
}
