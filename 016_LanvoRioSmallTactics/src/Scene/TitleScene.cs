/*
 * Runs the title screen. On entry it shows the title overlay, shows the credit button only after
 * all stages are cleared, starts the music and fades in. Choices come from Space or Enter, the
 * end-roll key, Escape, or three overlay buttons; each choice records an ExitMode, starts a
 * fade-out and disables the buttons. When the fader reports a completed fade, the recorded mode
 * picks the next scene. A completed fade with no mode only resets the fader. The button set is
 * built once per instance and reused on later entries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using log4net;
using LogManager = log4net.LogManager;
using Mogre;
using MOIS;
using LanvoRio.Data;
using LanvoRio.Media.Data;
using LanvoRio.Media.RealTimeScene;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.Input;
using LanvoRio.SmallTactics.UI;
using LanvoRio.SmallTactics.Visual;

namespace LanvoRio.SmallTactics.Scene
{
    public class TitleScene : IRealTimeScene
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool m_isFirstRenderFrame = true;

        private ExitMode m_exitMode;

        private OverlayUIContext m_uiContext;

        public String Name
        {
            get; set;
        }

        public void OnEnter(SceneEnterEventArgs e)
        {
            m_isFirstRenderFrame = true;

            // Cleared on each entry so that a choice from an earlier visit is not acted on again.
            m_exitMode = ExitMode.None;

            OverlayManager.Singleton.GetByName("Application/Overlays/TitleScene").Show();
            // The credit button follows the same all-stages-cleared rule as the end-roll key
            // below.
            if (AppContext.AllStageCleared)
            {
                OverlayManager.Singleton.GetOverlayElement("Application/Elements/TitleScene/Button/Credit").Show();
            }
            else
            {
                OverlayManager.Singleton.GetOverlayElement("Application/Elements/TitleScene/Button/Credit").Hide();
            }

            VisualUtil.SetupOrthoCamera(AppContext.OgreWindow.Camera, 1024, 768, 10000);

            if( !String.IsNullOrEmpty(Constants.TitleScene_BgmFileName) )
            {
                AppAudioContext.Bgm = new SdlDotNet.Audio.Sound(ResourceUtil.ReadAsBytes(Constants.TitleScene_BgmFileName));
                AppAudioContext.Bgm.Play(true);
            }

            // Setup UIContext
            if (m_uiContext == null)
            {
                m_uiContext = new OverlayUIContext();

                StaticControl beginGameButton = new StaticControl("Application/Elements/TitleScene/Button/BeginGame");
                StaticControl endGameButton = new StaticControl("Application/Elements/TitleScene/Button/EndGame");
                StaticControl creditButton = new StaticControl("Application/Elements/TitleScene/Button/Credit");
                m_uiContext.AddControl(beginGameButton);
                m_uiContext.AddControl(endGameButton);
                m_uiContext.AddControl(creditButton);

                beginGameButton.MouseUp += this.beginGameButton_MouseUp;
                endGameButton.MouseUp += this.endGameButton_MouseUp;
                creditButton.MouseUp += this.creditButton_MouseUp;
            }
            m_uiContext.Enabled = true;
            // Makes this scene's buttons the ones that receive overlay input.
            OverlayUI.Context = m_uiContext;

            AppVisualContext.BeginFadeIn();
        }

        public void OnBeginFrame(SceneFrameEventArgs e)
        {
        }

        public void OnEndFrame(SceneFrameEventArgs e)
        {
            if (m_isFirstRenderFrame)
            {
                m_isFirstRenderFrame = false;
                return;
            }

            // Keys are only read while the fader reports Stopped. Space or Enter take priority
            // over the other keys in the same frame.
            if (AppVisualContext.ScreenFader.State == ScreenFaderState.Stopped)
            {
                // Return previous scene or exit game
                if (AppInputContext.Button_Space.HasDownEdge || AppInputContext.Button_Enter.HasDownEdge)
                {
                    TransitToStageSelectionScene();
                }
                else if (AppContext.AllStageCleared && AppInputContext.Button_EndRoll.HasDownEdge)
                {
                    TransitToEndRollScene();
                }
                else if (AppInputContext.Button_Escape.HasDownEdge)
                {
                    TransitToPreviousScene();
                }
            }

            if (AppVisualContext.ScreenFader.State == ScreenFaderState.FadingCompleted)
            {
                switch (m_exitMode)
                {
                    // Reached when a fade completes with no choice made, such as the fade-in on
                    // entry; the fader is reset.
                    case ExitMode.None:
                        AppVisualContext.ScreenFader.Reset();
                        break;
                    case ExitMode.ToStageSelectionScene:
                        // Starting a game always begins at stage 1.
                        RealTimeSceneManager.SceneVariables["StageNumber"] = 1;
                        e.Exit(new Dictionary<String, Object>() { { "NextScene", "StageSelectionScene" } });
                        break;

                    case ExitMode.ToEndRollScene:
                        e.Exit(new Dictionary<String, Object>() { { "NextScene", "EndRollScene" } });
                        break;

                    case ExitMode.Exit:
                        e.Exit(new Dictionary<String, Object>() { { "NextScene", "Exit" } });
                        break;
                }
            }
            // The fader advances after the state checks, so a completed fade is acted on in the
            // frame after it completes.
            AppVisualContext.ScreenFader.Update(e.DeltaSinceLastFrame);
        }

        /// <summary>
        /// The three transit methods differ only in the recorded mode. Each one starts the
        /// fade-outs, plays the confirm sound and disables the overlay buttons.
        /// </summary>
        private void TransitToStageSelectionScene()
        {
            m_exitMode = ExitMode.ToStageSelectionScene;

            AppVisualContext.BeginFadeOut();

            AppAudioContext.FadeOut();
            AppAudioContext.NumberInput.Play();

            m_uiContext.Enabled = false;
        }

        private void TransitToEndRollScene()
        {
            m_exitMode = ExitMode.ToEndRollScene;

            AppVisualContext.BeginFadeOut();

            AppAudioContext.FadeOut();
            AppAudioContext.NumberInput.Play();

            m_uiContext.Enabled = false;
        }

        /// <summary>
        /// Despite its name, this records ExitMode.Exit, which requests Exit as the next scene.
        /// </summary>
        private void TransitToPreviousScene()
        {
            m_exitMode = ExitMode.Exit;

            AppVisualContext.BeginFadeOut();

            AppAudioContext.FadeOut();
            AppAudioContext.NumberInput.Play();

            m_uiContext.Enabled = false;
        }

        /// <summary>
        /// Stops the music, hides the overlay and resets the fader; the button context keeps its
        /// handlers for the next entry.
        /// </summary>
        public void OnExit(SceneExitEventArgs e)
        {
            if (AppAudioContext.Bgm != null)
            {
                AppAudioContext.Bgm.Close();
                AppAudioContext.Bgm = null;
            }

            OverlayManager.Singleton.GetByName("Application/Overlays/TitleScene").Hide();
            AppVisualContext.ScreenFader.Reset();

            MaterialPtr mat = MaterialManager.Singleton.GetByName("KazuAwase/TitleScene/Title");
        }

        /// <summary>
        /// Each button maps to one transit: begin goes to stage selection, end goes to Exit, and
        /// credit goes to the end roll.
        /// </summary>
        private void beginGameButton_MouseUp(OverlayElement element, Int32 x, Int32 y, MouseButtonID buttonId)
        {
            TransitToStageSelectionScene();
        }

        private void endGameButton_MouseUp(OverlayElement element, Int32 x, Int32 y, MouseButtonID buttonId)
        {
            TransitToPreviousScene();
        }

        private void creditButton_MouseUp(OverlayElement element, Int32 x, Int32 y, MouseButtonID buttonId)
        {
            TransitToEndRollScene();
        }

        private enum ExitMode
        {
            None,
            ToStageSelectionScene,
            ToEndRollScene,
            Exit
        }
    }
}
