/*
 * Shows the logo overlay with a fade-in and a jingle, then leaves for the next scene after a
 * 2-second timer or when Space or Enter is pressed; pressing a key also plays the number input
 * sound. OnEnter resets state and starts the fade. OnEndFrame drives the timer, the fader and the
 * exit decision each frame. OnExit hides the overlay and resets the fader.
 */
using System;
using System.Collections.Generic;
using LanvoRio.Media.RealTimeScene;
using Mogre;
using LanvoRio.SmallTactics.Visual;
using log4net;
using LogManager = log4net.LogManager;
using System.Reflection;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.Input;

namespace LanvoRio.SmallTactics.Scene {
    public class LogoScene : IRealTimeScene {
        static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string Name { get; set; }

        /// <summary>
        /// Counts down only while the fader is in the FadingIn state, and never goes below 0.
        /// </summary>
        float m_transientTimer = 2.0f;
        
        enum ExitMode {
            None,
            Exit
        }

        ExitMode m_exitMode;

        /// <summary>
        /// Resets on every entry, so returning to this scene starts a full 2 seconds again.
        /// </summary>
        public void OnEnter(SceneEnterEventArgs e) {
            m_transientTimer = 2.0f; 
            m_exitMode = ExitMode.None;

            VisualUtil.SetupOrthoCamera(AppContext.OgreWindow.Camera,
                Constants.Video_OrthoWindowWidth, Constants.Video_OrthoWindowHeight, 10000);
            OverlayManager.Singleton.GetByName(Constants.Overlay_Logo).Show();

            AppVisualContext.ScreenFader.Initialize();

            AppVisualContext.BeginFadeIn();

            AppAudioContext.LogoGingle.Play();
        }

        public void OnBeginFrame(SceneFrameEventArgs e) {          
        }

        public void OnEndFrame(SceneFrameEventArgs e) {
            if (AppVisualContext.ScreenFader.State == ScreenFaderState.FadingIn) {
                if (AppInputContext.Button_Space.HasDownEdge || AppInputContext.Button_Enter.HasDownEdge) {
                    m_exitMode = ExitMode.Exit;
                    AppVisualContext.BeginFadeOut();
                    AppAudioContext.FadeOut();

                    AppAudioContext.NumberInput.Play();
                }
                else {
                    // This check comes before the decrement, so the fade-out begins on the frame
                    // after the timer reaches 0. At a steady 0.02 seconds per frame, that is about
                    // frame 101.
                    if (m_transientTimer <= 0f) {
                        m_exitMode = ExitMode.Exit;

                        AppVisualContext.BeginFadeOut();
                        AppAudioContext.FadeOut();
                    }
                }

                m_transientTimer -= e.DeltaSinceLastFrame;
                if (m_transientTimer < 0f)
                    m_transientTimer = 0f;
            }

            // None here means the fade completed without an exit request, so the fader is reset
            // instead of leaving the scene. Exit hands an empty table to the next scene.
            if (AppVisualContext.ScreenFader.State == ScreenFaderState.FadingCompleted) {
                Dictionary<string, object> table = new Dictionary<string, object>();

                switch (m_exitMode) {
                    case ExitMode.None:
                        // Revert back to FadenIn
                        AppVisualContext.ScreenFader.Reset();
                        break;

                    case ExitMode.Exit:
                        e.Exit(table);
                        break;
                }
            }
            // Updated after the checks, so the state tested above is the one left by the previous
            // frame's update.
            AppVisualContext.ScreenFader.Update(e.DeltaSinceLastFrame);
        }

        public void OnExit(SceneExitEventArgs e) {
            OverlayManager.Singleton.GetByName(Constants.Overlay_Logo).Hide();
            AppVisualContext.ScreenFader.Reset();
        }
    }
}
