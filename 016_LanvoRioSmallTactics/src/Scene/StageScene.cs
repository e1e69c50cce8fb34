/*
 * Runs one battle stage as a real-time scene. OnEnter builds the camera, light, overlays, three UI
 * contexts, five production lines, upgrade buttons, map, both fortresses and looping BGM from a
 * deserialized stage settings file, then enters the Running state and hooks window and
 * unit-manager events. Each OnEndFrame advances a StageState machine: it updates the managers
 * while running, waits out explosion timers, shows the cleared or failed message, handles pause,
 * and finally exits with a result dictionary once the screen fader completes. The mouse handlers
 * share the press position, ground point and dragging flag to tell clicks, box selection and map
 * scrolling apart. OnExit unhooks and tears down everything OnEnter created, so OnEnter must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using LanvoRio.SmallTactics.Core;
using LanvoRio.SmallTactics.Data;
using LanvoRio.SmallTactics.Visual;
using LanvoRio.SmallTactics.UI;
using LanvoRio.SmallTactics.GameObject;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.GameObject.Production;
using LanvoRio.SmallTactics.GameObject.Upgrade;
using log4net;
using LogManager = log4net.LogManager;
using Mogre;

using LanvoRio.Media.RealTimeScene;
using LanvoRio.Media.Input;
using LanvoRio.Media.Data;
using LanvoRio.Data;
using LanvoRio.SmallTactics.GameObject.Bullets;
using LanvoRio.SmallTactics.GameObject.Explosions;
using LanvoRio.SmallTactics.Input;
using SdlDotNet.Core;
using SdlDotNet.Audio;

using MOIS;
using System.Reflection;
using LanvoRio.SmallTactics.Audio;
using System.IO;

namespace LanvoRio.SmallTactics.Scene
{
    class StageScene : IRealTimeScene
    {
        #region FIELDS

        /// <summary>
        /// One logger for this class, named after the declaring type found by reflection.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Cleared by the first OnEndFrame call, which then returns without advancing anything.
        /// </summary>
        private bool m_isFirstRenderFrame = true;
        /// <summary>
        /// Current stage state; OnEndFrame switches on it, and the mouse handlers act only in the
        /// states they check for.
        /// </summary>
        private StageState m_state;
        /// <summary>
        /// Seconds left in the exploding and cleared-message states. It is decremented after the
        /// check, so the transition fires on the first frame that sees a value of zero or less.
        /// </summary>
        private float m_transitionTimer;
        /// <summary>
        /// Stage id read from the settings file; used as the key into AppContext.StageContextMap
        /// when the stage is cleared.
        /// </summary>
        private string m_stageId = string.Empty;

        /// <summary>
        /// Result dictionary handed to e.Exit once the fade-out completes; it always holds a
        /// "Reason" entry.
        /// </summary>
        private Dictionary<string, object> m_sceneResults;

        /// <summary>
        /// Only one of these three contexts is assigned to OverlayUI.Context at a time. Buttons
        /// added to a context respond only while that context is the active one.
        /// </summary>
        private OverlayUIContext m_stageUiContext;
        private OverlayUIContext m_pauseUiContext;
        private OverlayUIContext m_stageFailedUiContext;

        /// <summary>
        /// Compared against half its width and height, so with 6×6 the cursor must move more than 3
        /// pixels on an axis before a press becomes a drag.
        /// </summary>
        private Size m_dragThresholdArea = new Size(6, 6);
        /// <summary>
        /// Pixel position of the current press. Point.Empty means no press is in progress, and
        /// mouse up resets it to that.
        /// </summary>
        private Point m_mouseDownPixelCoord = Point.Empty;
        /// <summary>
        /// Ground-plane point under the cursor at a right-button press. A non-zero value is what
        /// MapScrolling reports as scrolling.
        /// </summary>
        private Vector3 m_mouseDown3DCoord = Vector3.ZERO;
        /// <summary>
        /// Set once the cursor leaves the drag threshold while a button is held; cleared on mouse
        /// up.
        /// </summary>
        private bool m_dragging = false;

        /// <summary>
        /// Holds the player's selected units and whether a box selection is in progress.
        /// </summary>
        private PlayerSideMovableUnitSelectionContext m_unitSelectionContext = new PlayerSideMovableUnitSelectionContext();
        private Random m_random = new Random();
        /// <summary>
        /// Filled by Load in OnEnter and released by Terminate in OnExit; used for chip lookup and
        /// pathfinding.
        /// </summary>
        private Map m_map = new Map();
        /// <summary>
        /// The single enemy unit and the single map chip currently highlighted, kept so that they
        /// can be un-highlighted later.
        /// </summary>
        private AbstractMovableUnit m_highlightedComputerSideMovableUnit;
        private MapChip m_highlightedMapChip;
        /// <summary>
        /// Object last reported under the cursor. MouseMove compares against it to fire leave and
        /// enter only when it changes.
        /// </summary>
        private object m_mouseOveredObject;
        private Dictionary<string, ManualObject> m_mtrlNameToEntity = new Dictionary<string, ManualObject>();

        /// <summary>
        /// One production line per unit type, each paired with the production button of the same
        /// number.
        /// </summary>
        private Production m_production1;
        private Production m_production2;
        private Production m_production3;
        private Production m_production4;
        private Production m_production5;
        private StaticControl m_productionButton1;
        private StaticControl m_productionButton2;
        private StaticControl m_productionButton3;
        private StaticControl m_productionButton4;
        private StaticControl m_productionButton5;

        /// <summary>
        /// Upgrade buttons for productivity, technology and recoverability. All three live in the
        /// stage UI context.
        /// </summary>
        private UpgradeButton m_upgradeButton1;
        private UpgradeButton m_upgradeButton2;
        private UpgradeButton m_upgradeButton3;

        /// <summary>
        /// Fortress hit-point gauges, refreshed from both fortresses on every running frame.
        /// </summary>
        private GaugeBar m_playerHitPointBar;
        private GaugeBar m_computerHitPointBar;

        /// <summary>
        /// Pause lives in the stage context, resume and quit in the pause context, and retry and
        /// stage selection in the failed context.
        /// </summary>
        private StaticControl m_pauseButton;
        private StaticControl m_resumeStageButton;
        private StaticControl m_quitStageButton;
        private StaticControl m_fail_quitStageButton;
        private StaticControl m_fail_retryStageButton;

        /// <summary>
        /// Stage number from the scene parameters; it selects the settings file and is returned
        /// with a Retry result.
        /// </summary>
        private int m_currentStageNumber;

        /// <summary>
        /// Both fortresses created in InitializeUnit. The Running state polls their State to detect
        /// defeat or victory.
        /// </summary>
        private AbstractMovableUnit m_playerSideFortress;
        private AbstractMovableUnit m_computerSideFortress;

        #endregion FIELDS


        public string Name { get; set; }


        public void OnBeginFrame(SceneFrameEventArgs e)
        {
        }

        /// <summary>
        /// Advances the stage once per rendered frame. The fader and the state machine run here,
        /// and the debug panel shows the current state afterwards.
        /// </summary>
        public void OnEndFrame(SceneFrameEventArgs e)
        {
            // On the first frame after entering, the only effect is clearing the flag, so no
            // timer, unit or fader moves on that frame.
            if (m_isFirstRenderFrame)
            {
                m_isFirstRenderFrame = false;
                return;
            }

            // Frame deltas of 0.1 s or more are replaced by 0.01 s rather than capped at 0.1 s. A
            // 0.25 s hitch advances the game by 0.01 s, while a 0.09 s frame advances it by the
            // full 0.09 s.
            float delta;
            if (e.DeltaSinceLastFrame >= 0.1f)
            {
                delta = 0.01f;
            }
            else
            {
                delta = e.DeltaSinceLastFrame;
            }

            // The fader updates in every state, including Paused, so fade-in after entering and
            // fade-out before exit progress regardless of the stage state.
            AppVisualContext.ScreenFader.Update(delta);

            
            switch (m_state)
            {
                // Full simulation runs only here. Units move first, then bullets and explosions
                // update and remove their terminated entries in the same frame. The computer side
                // and production follow, and fortress and HUD checks run last against this frame's
                // results.
                case StageState.Running:
                    MovableUnitManager.Update(delta);
                    BulletManager.Update(delta);
                    BulletManager.DestroyTerminatedBullets();
                    ExplosionManager.Update(delta);
                    ExplosionManager.DestroyTerminatedExplosions();
                    ComputerSideContext.Update(delta);
                    ProductionManager.Update(delta);
                    // Adds recovery to the player fortress once per running frame; see
                    // RecoverFortress for how the amount is computed.
                    RecoverFortress();

                    // Resource income scales with delta, while camera scrolling reads the
                    // arrow-style buttons held this frame.
                    PlayerSideContext.UpdateResourceQuantity(delta);
                    ProcessMapScroll(delta);
                    UpdateFortressHitPointBar();

                    // A fortress reaching Terminated hands the stage to an exploding state; units
                    // stop updating from the next frame.
                    if (m_computerSideFortress.State == MovableUnitState.Terminated)
                    {
                        Transit_ComputerSideFortressExploding();
                    }

                    if (m_playerSideFortress.State == MovableUnitState.Terminated)
                    {
                        Transit_PlayerSideFortressExploding();
                    }

                    // HasDownEdge fires only on the frame the key goes down, so holding Escape
                    // does not toggle pause every frame.
                    if (AppInputContext.Button_Escape.HasDownEdge)
                    {
                        Transit_Paused();
                    }

                    break;

                // Only bullets and explosions keep animating, so the fortress blast plays out
                // while units freeze. After the 1.5 s timer the cleared message appears.
                case StageState.ComputerSideFortressExploding:
                    BulletManager.Update(delta);
                    BulletManager.DestroyTerminatedBullets();
                    ExplosionManager.Update(delta);
                    ExplosionManager.DestroyTerminatedExplosions();

                    // Transit_StageCleared_MessageShowing sets the timer to 2, and the decrement
                    // below still applies in the same frame. With delta 0.016 the message timer
                    // therefore starts at 1.984.
                    if (m_transitionTimer <= 0)
                    {
                        Transit_StageCleared_MessageShowing();
                    }
                    m_transitionTimer -= delta;
                    break;

                // Mirrors the computer-fortress case, but leads to the failed message. The timer
                // keeps decreasing there without being read again.
                case StageState.PlayerSideFortressExploding:
                    BulletManager.Update(delta);
                    BulletManager.DestroyTerminatedBullets();
                    ExplosionManager.Update(delta);
                    ExplosionManager.DestroyTerminatedExplosions();

                    if (m_transitionTimer <= 0)
                    {
                        Transit_StageFailed_MessageShowing();
                    }
                    m_transitionTimer -= delta;
                    break;

                // Nothing is simulated while paused. Escape resumes, and the quit button exits
                // with Reason "Exit" and a click sound.
                case StageState.Paused:
                    if (AppInputContext.Button_Escape.HasDownEdge)
                    {
                        Transit_Running();
                    }
                    else if (AppInputContext.Button_Quit.HasDownEdge)
                    {
                        Transit_FadingOutAndExit(true);
                    }
                    break;

                // Space or Enter leaves at once with a click sound. Otherwise the 2 s timer leaves
                // silently, and both paths report Reason "Cleared".
                case StageState.StageCleared_MessageShowing:
                    if (AppInputContext.Button_Space.HasDownEdge || AppInputContext.Button_Enter.HasDownEdge)
                    {
                        Transit_FadingOutAndExit_Cleared(true);
                    }
                    else if(m_transitionTimer <= 0)
                    {
                        Transit_FadingOutAndExit_Cleared(false);
                    }
                    m_transitionTimer -= delta;
                    break;

                // No timer here; the player must choose. Enter or Space retries the same stage
                // number, and Escape exits with Reason "Exit".
                case StageState.StageFailed_MessageShowing:
                    if (AppInputContext.Button_Enter.HasDownEdge || AppInputContext.Button_Space.HasDownEdge)
                    {
                        Transit_FadingOutAndExit_Retry(true);
                    }
                    else if (AppInputContext.Button_Escape.HasDownEdge)
                    {
                        Transit_FadingOutAndExit(true);
                    }
                    break;

                // Waits until the fader reports FadingCompleted, then passes the stored results to
                // e.Exit.
                case StageState.FadingOutAndExit:
                    if (AppVisualContext.ScreenFader.State == ScreenFaderState.FadingCompleted)
                    {
                        e.Exit(m_sceneResults);
                    }
                    break;
            }

            OverlayManager.Singleton.GetOverlayElement("Framework/Elements/DebugPanel/UserText3").Caption = "StageState: " + m_state.ToString();
        }

        /// <summary>
        /// Finds the player fortress through MovableUnitManager by type and side, and acts only
        /// when exactly one exists. It adds Upgrade_Recoverability_Coefficient × Recoveravility and
        /// clamps to MaxHitPoint. For example, HP 995 with max 1000 and a gain of 10 ends at 1000.
        /// </summary>
        private void RecoverFortress()
        {
            List<AbstractMovableUnit> fortressArray = MovableUnitManager.SelectMovableUnit(typeof(Fortress), MovableUnitSide.Player);
            if (fortressArray.Count == 1)
            {
                fortressArray[0].HitPoint += Constants.Upgrade_Recoverability_Coefficient * (float)(PlayerSideContext.Recoveravility);
                if (fortressArray[0].HitPoint > fortressArray[0].MaxHitPoint)
                {
                    fortressArray[0].HitPoint = fortressArray[0].MaxHitPoint;
                }
                // Debug panel readout of the player fortress HP after recovery and clamping.
                OverlayManager.Singleton.GetOverlayElement("Framework/Elements/DebugPanel/UserText2").Caption = "PlayerFortressHP: " + fortressArray[0].HitPoint;
            }
        }

        /// <summary>
        /// Disabling the stage UI context stops the production, upgrade and pause buttons during
        /// the explosion. The failed message later swaps in its own context.
        /// </summary>
        private void Transit_PlayerSideFortressExploding()
        {
            m_state = StageState.PlayerSideFortressExploding;
            m_transitionTimer = 1.5f;
            m_stageUiContext.Enabled = false;
        }

        /// <summary>
        /// Moves the camera 10 world units per second per held direction; up is −z and right is +x.
        /// Two held directions add together, so at delta 0.016 a diagonal moves 0.16 on each axis.
        /// RestrictCameraPosition then clamps the result.
        /// </summary>
        private void ProcessMapScroll(float delta)
        {
            Vector3 moving = Vector3.ZERO;
            if (AppInputContext.Button_Up.IsDown)
            {
                moving += new Vector3(0, 0, -(10f * delta));
            }
            if (AppInputContext.Button_Down.IsDown)
            {
                moving += new Vector3(0, 0, (10f * delta));
            }
            if (AppInputContext.Button_Left.IsDown)
            {
                moving += new Vector3(-(10f * delta), 0, 0);
            }
            if (AppInputContext.Button_Right.IsDown)
            {
                moving += new Vector3((10f * delta), 0, 0);
            }
            AppContext.OgreWindow.Camera.Position += moving;
            RestrictCameraPosition();
        }

        /// <summary>
        /// The bars read HitPoint directly; they were given MaxValue in OnEnter, so each bar shows
        /// the fraction of the fortress maximum.
        /// </summary>
        private void UpdateFortressHitPointBar()
        {
            m_playerHitPointBar.Value = m_playerSideFortress.HitPoint;
            m_computerHitPointBar.Value = m_computerSideFortress.HitPoint;
        }

        /// <summary>
        /// Marks the stage cleared in the shared stage map and saves immediately, when the enemy
        /// fortress is destroyed. The clear is therefore recorded before the message or fade-out
        /// begins.
        /// </summary>
        private void Transit_ComputerSideFortressExploding()
        {
            m_state = StageState.ComputerSideFortressExploding;
            m_transitionTimer = 1.5f;
            m_stageUiContext.Enabled = false;

            AppContext.StageContextMap[m_stageId].Cleared = true;
			StageStatusCollectionUtil.Save();
		}

		/// <summary>
		/// Shows the cleared overlay and starts the 2 s auto-advance timer read by the
		/// StageCleared_MessageShowing case.
		/// </summary>
		private void Transit_StageCleared_MessageShowing()
        {
            m_state = StageState.StageCleared_MessageShowing;
            OverlayManager.Singleton.GetByName("Application/Overlays/CleardMessage").Show();

            m_transitionTimer = 2f;
        }

        /// <summary>
        /// Shows the game-over overlay and makes the failed context active, so only the retry and
        /// stage-selection buttons receive clicks.
        /// </summary>
        private void Transit_StageFailed_MessageShowing()
        {
            m_state = StageState.StageFailed_MessageShowing;
            OverlayManager.Singleton.GetByName("Application/Overlays/GameoverMessage").Show();
            OverlayUI.Context = m_stageFailedUiContext;
        }

        /// <summary>
        /// Shows the pause screen and plays the click sound. BGM is muted by setting its volume to
        /// 0 rather than stopped, so Transit_Running can restore Constants.BGMVolume and playback
        /// continues where it was.
        /// </summary>
        private void Transit_Paused()
        {
            OverlayManager.Singleton.GetByName("Application/Overlays/PauseScreen").Show();
            m_state = StageState.Paused;

            // A click-sound failure raises SdlException, which is swallowed so that pausing
            // proceeds without the sound.
            try
            {
                AppAudioContext.NumberInput.Play();
            }
            catch (SdlException)
            {
            }
            AppAudioContext.Bgm.Volume = 0;

            // Swapping contexts routes overlay clicks to the resume and quit buttons, and the
            // stage buttons go quiet while paused.
            OverlayUI.Context = m_pauseUiContext;
        }

        /// <summary>
        /// Reverses Transit_Paused: it hides the pause screen, plays the click, restores the BGM
        /// volume and reactivates the stage context.
        /// </summary>
        private void Transit_Running()
        {
            OverlayManager.Singleton.GetByName("Application/Overlays/PauseScreen").Hide();
            m_state = StageState.Running;

            try
            {
                AppAudioContext.NumberInput.Play();
            }
            catch (SdlException)
            {
            }
            AppAudioContext.Bgm.Volume = Constants.BGMVolume;

            OverlayUI.Context = m_stageUiContext;
        }

        /// <summary>
        /// Plain exit with Reason "Exit", used by the quit buttons and by Escape on the failed
        /// message.
        /// </summary>
        private void Transit_FadingOutAndExit(bool playClickSound)
        {
            var sceneResults = new Dictionary<string, object>();
            sceneResults["Reason"] = "Exit";
            Transit_FadingOutAndExit(playClickSound, sceneResults);
        }

        /// <summary>
        /// Reports Reason "Cleared". The Cleared flag was already saved when the enemy fortress
        /// fell, so AllStageCleared already counts this stage when it sets the AllStagesCleared
        /// scene variable.
        /// </summary>
        private void Transit_FadingOutAndExit_Cleared(bool playClickSound)
        {
            var sceneResults = new Dictionary<string, object>();
            sceneResults["Reason"] = "Cleared";
            if (AppContext.AllStageCleared)
            {
                RealTimeSceneManager.SceneVariables["AllStagesCleared"] = true;
            }
            Transit_FadingOutAndExit(playClickSound, sceneResults);
        }

        /// <summary>
        /// Reports Reason "Retry" with the current stage number stored as an int, so the receiver
        /// can restart the same stage.
        /// </summary>
        private void Transit_FadingOutAndExit_Retry(bool playClickSound)
        {
            var sceneResults = new Dictionary<string, object>();
            sceneResults["Reason"] = "Retry";
            sceneResults["StageNumber"] = m_currentStageNumber;
            Transit_FadingOutAndExit(playClickSound, sceneResults);
        }

        /// <summary>
        /// Common exit path. It stores the results for the FadingOutAndExit case, starts the visual
        /// and audio fades, and disables whichever UI context is active so no button fires during
        /// the fade.
        /// </summary>
        private void Transit_FadingOutAndExit(bool playClickSound, Dictionary<string, object> sceneResults)
        {
            m_sceneResults = sceneResults;
            m_state = StageState.FadingOutAndExit;

            AppVisualContext.BeginFadeOut();
            AppAudioContext.FadeOut();
            OverlayUI.Context.Enabled = false;

            if (playClickSound)
            {
                try
                {
                    AppAudioContext.NumberInput.Play();
                }
                catch (SdlException)
                {
                }
            }
        }

        #region EVENT HANDLERS

        /// <summary>
        /// Ignores presses already consumed by an overlay control. In Running it captures the stage
        /// UI context, paired with ReleaseCapture on mouse up, and records the press pixel. It also
        /// casts a ray through the normalised viewport point, with x/width and y/height each in
        /// 0..1.
        /// </summary>
        private void OgreWindow_MouseDown(Object sender, MouseEventArgs e)
        {
            if (OverlayUI.Context.MouseDownHandled) return;

            switch (m_state)
            {
                case StageState.Running:
                    m_stageUiContext.GetCapture();

                    m_mouseDownPixelCoord = e.Location;
                    Ray ray = AppContext.OgreWindow.Camera.GetCameraToViewportRay(
                        (float)e.X / (float)AppContext.OgreWindow.ClientSize.Width,
                        (float)e.Y / (float)AppContext.OgreWindow.ClientSize.Height);

                    // The right button records where the ray meets the ground plane y = 0: point =
                    // origin − (origin.y / dir.y) × dir. From (7,10,10) with dir (0,−0.866,−0.5)
                    // this gives (7,0,4.23). A non-zero result switches MapScrolling on.
                    if (e.Button == MouseButtons.Right)
                    {
                        m_mouseDown3DCoord = new Vector3(ray.Origin.x - (ray.Origin.y / ray.Direction.y * ray.Direction.x),
                                                        0, ray.Origin.z - (ray.Origin.y / ray.Direction.y * ray.Direction.z));
                        return;
                    }
                    break;
                // Any unhandled click on the cleared message skips the remaining timer and exits
                // with a click sound.
                case StageState.StageCleared_MessageShowing:
                    Transit_FadingOutAndExit_Cleared(true);
                    break;
                default:
                    break;

            }

        }

        /// <summary>
        /// Handles hover changes, drag start, map scrolling and the box-selection rectangle, but
        /// only in Running and only when no overlay control took the move.
        /// </summary>
        private void OgreWindow_MouseMove(Object sender, MouseEventArgs e)
        {
            OverlayManager.Singleton.GetOverlayElement("Framework/Elements/DebugPanel/UserText4").Caption = "OverlayUI.MouseMoveHandled: " + OverlayUI.Context.MouseMoveHandled;

            if (OverlayUI.Context.MouseMoveHandled) return;
            if (m_state != StageState.Running) return;

            Ray ray = AppContext.OgreWindow.Camera.GetCameraToViewportRay(
                (float)e.X / (float)AppContext.OgreWindow.ClientSize.Width,
                (float)e.Y / (float)AppContext.OgreWindow.ClientSize.Height);
            // Creates a fresh ray query for every move, sorted nearest first. Every hit is listed
            // on the debug panel, and the query is destroyed at the end of the handler.
            var rayQuery = AppContext.OgreWindow.SceneManager.CreateRayQuery(ray);
            rayQuery.SetSortByDistance(true);
            var rayQueryResult = rayQuery.Execute();
            var sb = new StringBuilder();
            foreach (var item in rayQueryResult)
            {
                sb.Append(item.movable.MovableType);
                sb.Append(":");
                sb.Append(item.movable.Name);
                sb.Append("; ");
            }
            OverlayManager.Singleton.GetOverlayElement("Framework/Elements/DebugPanel/UserText").Caption = sb.ToString();

            // ExtractFrontObjectWithFilter may return null. Leave and enter then simply match no
            // type, and tracking records null as the hovered object.
            if (rayQueryResult.Count > 0)
            {
                Object userObject = ExtractFrontObjectWithFilter(rayQueryResult);
                // ポインタが位置しているUserObjectが変化している時
                if (userObject != m_mouseOveredObject)
                {
                    UserObject_MouseLeave(m_mouseOveredObject);
                    m_mouseOveredObject = userObject;
                    UserObject_MouseEnter(userObject);
                }
            }
            else
            {
                // Nothing under the cursor at all, so the previous hover target is left and
                // forgotten.
                UserObject_MouseLeave(m_mouseOveredObject);
                m_mouseOveredObject = null;
            }

            // マウス押下時処理
            if (m_dragging)
            {
                // Dragging with a recorded ground point scrolls the map. An orthographic camera
                // shifts every ground point by the amount it moves, so adding (grab point −
                // current point) puts the grabbed point back under the cursor. Grab at x=5 and a
                // cursor now over x=4 moves the camera +1 in x.
                if (MapScrolling)
                {
                    // 画面スクロールMap
                    Vector3 nowMouseCoord = new Vector3(ray.Origin.x - (ray.Origin.y / ray.Direction.y * ray.Direction.x),
                                                         0, ray.Origin.z - (ray.Origin.y / ray.Direction.y * ray.Direction.z));
                    Vector3 distance = m_mouseDown3DCoord - nowMouseCoord;
                    AppContext.OgreWindow.Camera.Position += distance;

                    RestrictCameraPosition();

                }
                else
                {
                    // 範囲選択
                    int left = System.Math.Min(e.X, m_mouseDownPixelCoord.X);
                    // The rectangle is normalised with min and max, so dragging up or left still
                    // gives positive sizes. A press at (200,150) with the cursor at (120,180)
                    // yields left 120, top 150, width 80 and height 30.
                    int right = System.Math.Max(e.X, m_mouseDownPixelCoord.X);
                    int top = System.Math.Min(e.Y, m_mouseDownPixelCoord.Y);
                    int bottom = System.Math.Max(e.Y, m_mouseDownPixelCoord.Y);
                    SelectionRect.Show();
                    SelectionRect.Left = left;
                    SelectionRect.Top = top;
                    SelectionRect.Width = right - left;
                    SelectionRect.Height = bottom - top;
                }
            }
            else if (m_mouseDownPixelCoord != Point.Empty)
            {
                // マウスがドラッグ領域を超えていたら、ドラッグ状態に移行
                if (System.Math.Abs(e.X - m_mouseDownPixelCoord.X) > m_dragThresholdArea.Width / 2 ||
                    System.Math.Abs(e.Y - m_mouseDownPixelCoord.Y) > m_dragThresholdArea.Height / 2)
                {
                    // The threshold is half of m_dragThresholdArea per axis. With 6×6, moving 4
                    // pixels on either axis starts a drag, while exactly 3 does not.
                    m_dragging = true;

                    //複数選択開始
                    if (!MapScrolling)
                    {
                        // A drag with no ground point recorded, meaning a non-right-button press,
                        // becomes box selection. Hover highlights are cleared because
                        // UserObject_MouseEnter suppresses them while multiple selection is
                        // active.
                        m_unitSelectionContext.BeginMultipleSelection();
                        UnHighlightMapChip();
                        UnHighlightComputerSideMovableUnit();
                    }
                }
            }

            AppContext.OgreWindow.SceneManager.DestroyQuery(rayQuery);
        }

        /// <summary>
        /// Finishes the click or drag begun in OgreWindow_MouseDown, only in Running and only when
        /// no overlay control handled the release.
        /// </summary>
        private void OgreWindow_MouseUp(Object sender, MouseEventArgs e)
        {
            OverlayManager.Singleton.GetOverlayElement("Framework/Elements/DebugPanel/UserText5").Caption = "OverlayUI.MouseUpHandled: " + OverlayUI.Context.MouseUpHandled;

            if (OverlayUI.Context.MouseUpHandled) return;
            if (m_state != StageState.Running) return;

            // Paired with GetCapture in OgreWindow_MouseDown.
            m_stageUiContext.ReleaseCapture();

            Ray ray = AppContext.OgreWindow.Camera.GetCameraToViewportRay(
                (float)e.X / (float)AppContext.OgreWindow.ClientSize.Width,
                (float)e.Y / (float)AppContext.OgreWindow.ClientSize.Height);
            var rayQuery = AppContext.OgreWindow.SceneManager.CreateRayQuery(ray);
            rayQuery.SetSortByDistance(true);
            var rayQueryResult = rayQuery.Execute();
            var sb = new StringBuilder();
            foreach (var item in rayQueryResult)
            {
                sb.Append(item.movable.MovableType);
                sb.Append(":");
                sb.Append(item.movable.Name);
                sb.Append("; ");
            }
            OverlayManager.Singleton.GetOverlayElement("Framework/Elements/DebugPanel/UserText").Caption = sb.ToString();

            // マウスドラッグを終了させて、何らかの動作をさせる
            if (m_dragging)
            {
                // 範囲選択終了時処理
                if (m_unitSelectionContext.MultipleSelecting)
                {
                    // Ends box selection by hiding the rectangle and selecting with Rect(left,
                    // top, right, bottom) built from its stored position and size. The object
                    // under the cursor then gets a fresh enter, since hover highlighting was off
                    // during the drag.
                    SelectionRect.Hide();
                    m_unitSelectionContext.SelectMultiple(new Rect(SelectionRect.Left, SelectionRect.Top, SelectionRect.Left + SelectionRect.Width, SelectionRect.Top + SelectionRect.Height));

                    m_unitSelectionContext.EndMultipleSelection();

                    if (rayQueryResult.Count > 0)
                    {
                        Object userObject = ExtractFrontObjectWithFilter(rayQueryResult);
                        m_mouseOveredObject = userObject;
                        UserObject_MouseEnter(userObject);
                    }
                }
            }
            else
            {
                // 単体クリック処理
                if (e.Button == MouseButtons.Left)
                {
                    // Single left click. With units selected, an enemy unit becomes an attack
                    // target and a map chip a move goal; clicking one's own unit then does
                    // nothing. With nothing selected, a non-fortress player unit becomes selected
                    // and an enemy unit clears selection.
                    if (rayQueryResult.Count > 0)
                    {
                        Object userObject = ExtractFrontObjectWithFilter(rayQueryResult);

                        if (m_unitSelectionContext.UnitSelected)
                        {

                            // ExtractFrontObjectWithFilter only returns enemy units or pathable
                            // chips while units are selected, so these two branches cover every
                            // non-null result here.
                            if (userObject is AbstractMovableUnit)
                            {
                                AbstractMovableUnit clickedUnit = userObject as AbstractMovableUnit;
                                // 選択されているユニットがあり、敵ユニットがクリックされた場合は
                                // クリックした敵ユニットを攻撃する経路探索を開始
                                if (clickedUnit.Side == MovableUnitSide.Computer)
                                {
                                    // Passing null for the goal makes MovePlayerUnitsTo path to
                                    // the enemy's current chip. The selection and highlights are
                                    // then dropped, so the next click starts over.
                                    MovePlayerUnitsTo(null, clickedUnit);
                                    m_unitSelectionContext.DeSelect();
                                    UnHighlightComputerSideMovableUnit();
                                    UnHighlightMapChip();
                                }
                            }
                            else if (userObject is MapChip)
                            {
                                // 選択されているユニットがあり、マップがクリックされた場合は
                                // クリックしたマップに移動する経路探索を開始
                                MovePlayerUnitsTo(userObject as MapChip, null);
                                // Units path to the clicked chip with no attack target, and the
                                // order consumes the selection.
                                m_unitSelectionContext.DeSelect();
                                UnHighlightMapChip();
                            }

                        }
                        else
                        {
                            if (userObject is AbstractMovableUnit)
                            {
                                AbstractMovableUnit clickedUnit = userObject as AbstractMovableUnit;
                                if (clickedUnit.Side == MovableUnitSide.Player)
                                {
                                    // Player fortresses are never selectable, so they cannot be
                                    // given move orders.
                                    if (userObject is Fortress == false)
                                    {
                                        // 選択されているユニットがなく、ユニットがクリックされた場合は
                                        // クリックしたユニットを選択状態にする
                                        m_unitSelectionContext.SelectSingle(clickedUnit);
                                    }
                                }
                                else
                                {
                                    // 選択されているユニット無し＆敵MovableUnitのクリックなので選択解除
                                    m_unitSelectionContext.DeSelect();
                                    UnHighlightMapChip();
                                }
                            }
                        }
                    }
                    else
                    {
                        // A left click that hit nothing clears the selection.
                        m_unitSelectionContext.DeSelect();
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // 右クリック:選択解除
                    if (m_unitSelectionContext.UnitSelected)
                    {
                        // Right click without a drag cancels the selection and any highlights. A
                        // right drag is map scrolling and skips this branch entirely.
                        m_unitSelectionContext.DeSelect();
                        UnHighlightComputerSideMovableUnit();
                        UnHighlightMapChip();
                    }
                }
            }

            // Runs after every branch, so the next press starts clean. Resetting the ground point
            // to ZERO also turns MapScrolling off.
            AppContext.OgreWindow.SceneManager.DestroyQuery(rayQuery);
            m_mouseDownPixelCoord = Point.Empty;
            m_mouseDown3DCoord = Vector3.ZERO;
            m_dragging = false;
        }

        /// <summary>
        /// Debug-only shortcut: Ctrl+R adds 10000 resources, and only when AppContext.Debug is set.
        /// </summary>
        private void OgreWindow_KeyDown(Object sender, KeyEventArgs e)
        {
            if (AppContext.Debug && e.Control && e.KeyCode == Keys.R)
            {
                PlayerSideContext.ResourceQuantity += 10000;
            }

        }

        #endregion EVENT HANDLERS

        /// <summary>
        /// Highlights only while units are selected and no box selection is running. Enemy units
        /// are highlighted as attack targets. A chip is highlighted when
        /// Map.IsValidForPathSelection accepts it, unless it is the chip under the single selected
        /// unit. With several units selected, commanderPosition stays null and every valid chip
        /// qualifies.
        /// </summary>
        private void UserObject_MouseEnter(Object userObject)
        {
            if (m_unitSelectionContext.UnitSelected && !m_unitSelectionContext.MultipleSelecting) // これがプレイヤーユニット選択中の時はハイライト無効
            {
                if (userObject is AbstractMovableUnit)
                {
                    AbstractMovableUnit clickableMovableUnit = userObject as AbstractMovableUnit;
                    if (clickableMovableUnit.Side == MovableUnitSide.Computer) // 選択中はこれが敵ユニットかの時に色付け
                    {
                        HighlightComputerSideMovableUnit(clickableMovableUnit);
                    }
                }
                else if (userObject is MapChip)
                {
                    MapChip clickableMapChip = userObject as MapChip;
                    MapChip commanderPosition = null;
                    if (m_unitSelectionContext.SelectedMovableUnitList.Count == 1)
                    {
                        commanderPosition = m_map.SelectMapChip(m_unitSelectionContext.SelectedMovableUnitList[0]);
                    }
                    if (Map.IsValidForPathSelection(clickableMapChip) && clickableMapChip != commanderPosition)
                    {
                        HighlightMapChip(clickableMapChip);
                    }
                }
            }
        }

        /// <summary>
        /// Clears by type rather than by identity: leaving any enemy unit clears the tracked enemy
        /// highlight, and leaving any chip clears the tracked chip highlight. Player units and null
        /// match neither branch.
        /// </summary>
        private void UserObject_MouseLeave(Object userObject)
        {
            if (userObject is AbstractMovableUnit)
            {
                AbstractMovableUnit clickableMovableUnit = userObject as AbstractMovableUnit;
                if (clickableMovableUnit.Side == MovableUnitSide.Computer)
                {
                    UnHighlightComputerSideMovableUnit();
                }
            }
            else if (userObject is MapChip)
            {
                UnHighlightMapChip();
            }
        }


        #region PRODUCTION EVENT HANDLERS

        /// <summary>
        /// Spawns the produced type at the first PlayerSideAssignmentPoint chip; First throws if
        /// the map has no such chip. Each axis gets a random offset in [−0.25, 0.25), so NextDouble
        /// 0.9 gives 0.2. The offset is stored on the unit so it keeps the spread relative to its
        /// map coordinate.
        /// </summary>
        private void production_Rollout(Production production)
        {
            MapChip mapChip = m_map.SelectMapChip(MapChipType.PlayerSideAssignmentPoint).First();
            AbstractMovableUnit newUnit = MovableUnitManager.CreateMovableUnit(production.TargetType, MovableUnitSide.Player);
            newUnit.OffsetPositionToMapCoord = new Vector3((float)(m_random.NextDouble() - 0.5) * 0.5f, 0, (float)(m_random.NextDouble() - 0.5) * 0.5f);
            newUnit.SceneNode.Position = mapChip.Position + newUnit.OffsetPositionToMapCoord;

            try
            {
                AppAudioContext.UnitAssigned.Play();
            }
            catch (SdlException)
            {
            }
        }

        #endregion PRODUCTION EVENT HANDLERS

        #region MOVABLEUNITMANAGER EVENT HANDLERS

        /// <summary>
        /// A destroyed enemy unit pays its CollectableResources to the player. A destroyed player
        /// unit is removed from the selection, and when DeSelect reports it was selected and the
        /// selection is now empty, highlights are cleared so no target stays lit.
        /// </summary>
        private void MovableUnitManager_MovableUnitDestroyed(AbstractMovableUnit movableUnit)
        {
            if (movableUnit.Side == MovableUnitSide.Computer)
            {
                PlayerSideContext.ResourceQuantity += movableUnit.CollectableResources;
            }
            else
            {
                if (m_unitSelectionContext.DeSelect(movableUnit))
                {
                    if (m_unitSelectionContext.SelectedMovableUnitList.Count == 0)
                    {
                        UnHighlightMapChip();
                        UnHighlightComputerSideMovableUnit();
                    }
                }
            }
        }

        #endregion MOVABLEUNITMANAGER EVENT HANDLERS

        /// <summary>
        /// True while a right-button ground point is recorded, from the press until mouse up resets
        /// it to ZERO.
        /// </summary>
        private bool MapScrolling { get { return (m_mouseDown3DCoord != Vector3.ZERO); } }

        /// <summary>
        /// Clamps the camera x to the map's x range and z to [MinCoord.z + 6, MaxCoord.z + 5],
        /// leaving y alone. With MinCoord.z 0 and MaxCoord.z 20, a camera z of 30 becomes 25 and 2
        /// becomes 6.
        /// </summary>
        private void RestrictCameraPosition()
        {
            float WorldX = AppContext.OgreWindow.Camera.Position.x;
            float WorldZ = AppContext.OgreWindow.Camera.Position.z;
            if (WorldX < m_map.MinCoord.x)
            {
                WorldX = m_map.MinCoord.x;
            }
            if (WorldX > m_map.MaxCoord.x)
            {
                WorldX = m_map.MaxCoord.x;
            }
            if (WorldZ < m_map.MinCoord.z + 6)
            {
                WorldZ = m_map.MinCoord.z + 6;
            }
            if (WorldZ > m_map.MaxCoord.z + 5)
            {
                WorldZ = m_map.MaxCoord.z + 5;
            }
            AppContext.OgreWindow.Camera.Position = new Vector3(WorldX, AppContext.OgreWindow.Camera.Position.y, WorldZ);
        }

        /// <summary>
        /// Tracks one enemy at a time. The previous one is not cleared here, and MouseMove always
        /// calls leave before enter when the hovered object changes.
        /// </summary>
        private void HighlightComputerSideMovableUnit(AbstractMovableUnit movableUnit)
        {
            m_highlightedComputerSideMovableUnit = movableUnit;
            m_highlightedComputerSideMovableUnit.Highlighted = true;
        }

        /// <summary>
        /// Null-guarded, so it can be called freely when nothing is highlighted.
        /// </summary>
        private void UnHighlightComputerSideMovableUnit()
        {
            if (m_highlightedComputerSideMovableUnit != null)
            {
                m_highlightedComputerSideMovableUnit.Highlighted = false;
                m_highlightedComputerSideMovableUnit = null;
            }
        }

        /// <summary>
        /// Like the unit highlight, this replaces the tracked chip without clearing the old one,
        /// and relies on a prior UnHighlightMapChip.
        /// </summary>
        private void HighlightMapChip(MapChip mapChip)
        {
            mapChip.Highlighted = true;
            m_highlightedMapChip = mapChip;

        }

        /// <summary>
        /// Null-guarded, so it can be called freely when nothing is highlighted.
        /// </summary>
        private void UnHighlightMapChip()
        {
            if (m_highlightedMapChip != null)
            {
                m_highlightedMapChip.Highlighted = false;
                m_highlightedMapChip = null;
            }
        }

        /// <summary>
        /// Resolves the goal chip, from the attack target's chip when no chip is given, then
        /// pathfinds separately for each selected unit from the chip it stands on. Units for which
        /// SearchPath returns null get no order and keep their current behaviour. attackTarget is
        /// passed through and is null for plain moves.
        /// </summary>
        private void MovePlayerUnitsTo(MapChip goalNode, AbstractMovableUnit attackTarget)
        {
            if (goalNode == null)
            {
                if (attackTarget != null)
                {
                    goalNode = m_map.SelectMapChip(attackTarget);
                }
                else
                {
                    // Neither a chip nor a target was given, so there is no goal; it logs and
                    // issues no orders.
                    logger.Warn("goalNode == null && attackTarget == null");
                    return;
                }
            }

            foreach (var unit in m_unitSelectionContext.SelectedMovableUnitList)
            {
                MapChip currentNode = m_map.SelectMapChip(unit);
                List<MapChip> path = m_map.SearchPath(currentNode, goalNode);
                if (path != null)
                {
                    unit.TracePath(path, attackTarget);
                }
            }
        }

        /// <summary>
        /// RaySceneQueryでヒットした物体のうち、今の操作時に指定したいものを優先的に抽出
        /// </summary>
        /// <param name="rayQueryResult"></param>
        /// <returns></returns>
        private object ExtractFrontObjectWithFilter(RaySceneQueryResult rayQueryResult)
        {
            // Results are sorted nearest first, so the first match is the nearest acceptable
            // object. With units selected, own units and non-pathable chips are skipped, so a
            // click passes through them to the ground or enemy behind. Without a selection, any
            // unit of either side or any chip is accepted. Returns null when nothing qualifies.
            Object frontObject = null;
            if (m_unitSelectionContext.UnitSelected)
            {
                foreach (var item in rayQueryResult)
                {
                    bool isEnemeyMovableUnit = item.movable.UserObject is AbstractMovableUnit && (item.movable.UserObject as AbstractMovableUnit).Side == MovableUnitSide.Computer;
                    bool canCommandPosition = item.movable.UserObject is MapChip && Map.IsValidForPathSelection(item.movable.UserObject as MapChip); // 自ユニット配置可能位置かを判定している

                    if (isEnemeyMovableUnit || canCommandPosition)
                    {
                        frontObject = item.movable.UserObject;
                        break;
                    }
                }
            }
            else
            {
                foreach (var item in rayQueryResult)
                {
                    object userObject = item.movable.UserObject;
                    bool hitSomething = false;
                    if (userObject is AbstractMovableUnit)
                    {
                        // ユニットなら常にヒット
                        hitSomething = true;
                    }
                    else if (userObject is MapChip)
                    {
                        // マップチップならヒット
                        hitSomething = true;
                    }

                    if (hitSomething)
                    {
                        frontObject = userObject;
                        break;
                    }
                }
            }

            return frontObject;
        }

        #region UI EVENT HANDLERS

        /// <summary>
        /// Overlay button callbacks that map straight onto the state transitions; each fires only
        /// while its context is active.
        /// </summary>
        private void Running_pauseButton_MouseDown(OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            Transit_Paused();
        }

        private void Paused_resumeStageButton_MouseDown(OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            Transit_Running();
        }

        private void Paused_quitStageButton_MouseDown(OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            Transit_FadingOutAndExit(true);
        }

        private void StageFailed_MessageShowing_quitStageButton_MouseDown(OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            Transit_FadingOutAndExit(true);
        }

        private void StageFailed_MessageShowing_retryStageButton_MouseDown(OverlayElement element, int x, int y, MouseButtonID buttonId)
        {
            Transit_FadingOutAndExit_Retry(true);
        }

        #endregion UI EVENT HANDLERS


        /// <summary>
        /// Builds the whole stage. UI contexts exist before buttons are added to them,
        /// ProductionManager is initialised before productions are added, the map loads before
        /// fortresses are placed, and event handlers and the fade-in come last, once everything is
        /// ready.
        /// </summary>
        public void OnEnter(SceneEnterEventArgs e)
        {
            InitializeCamera();
            InitializeLight();

            ShowOverlays();
            AppContext.OgreWindow.SceneManager.SetSkyBox(true, "Application/Materials/Skybox/Sky");


            Rectangle clientRect = AppContext.OgreWindow.ClientRectangle;
            // The selection rectangle is sized to the window's client area, in the same pixel
            // space the mouse handlers use.
            SelectionRect.Initialize(clientRect.Width, AppContext.OgreWindow.ClientRectangle.Height);

            m_stageUiContext = new OverlayUIContext();
            m_pauseUiContext = new OverlayUIContext();
            m_stageFailedUiContext = new OverlayUIContext();
            m_stageUiContext.Enabled = true;
            // The stage context starts active; pause and failure swap it out later.
            OverlayUI.Context = m_stageUiContext;


            ProductionManager.Initialize();

            // Five production lines with lead times rising from 1.0 to 3.5 and costs from
            // Constants. Every Rollout goes to production_Rollout, which spawns the unit at the
            // player assignment point.
            m_production1 = new Production();
            m_production1.TargetType = typeof(Gunner);
            m_production1.LeadTime = 1.0f;
            m_production1.RequiredResources = Constants.MovableUnit_Gunner_ProductionResources;
            m_production1.Rollout += production_Rollout;
            ProductionManager.AddProduction(m_production1);

            m_production2 = new Production();
            m_production2.TargetType = typeof(MissileLauncher);
            m_production2.LeadTime = 2.0f;
            m_production2.RequiredResources = Constants.MovableUnit_MissileLauncher_ProductionResources;
            m_production2.Rollout += production_Rollout;
            ProductionManager.AddProduction(m_production2);

            m_production3 = new Production();
            m_production3.TargetType = typeof(Bomber);
            m_production3.LeadTime = 2.5f;
            m_production3.RequiredResources = Constants.MovableUnit_Bomber_ProductionResources;
            m_production3.Rollout += production_Rollout;
            ProductionManager.AddProduction(m_production3);

            m_production4 = new Production();
            m_production4.TargetType = typeof(LaserGunner);
            m_production4.LeadTime = 3.0f;
            m_production4.RequiredResources = Constants.MovableUnit_LaserGunner_ProductionResources;
            m_production4.Rollout += production_Rollout;
            ProductionManager.AddProduction(m_production4);

            m_production5 = new Production();
            m_production5.TargetType = typeof(RailGunner);
            m_production5.LeadTime = 3.5f;
            m_production5.RequiredResources = Constants.MovableUnit_RailGunner_ProductionResources;
            m_production5.Rollout += production_Rollout;
            ProductionManager.AddProduction(m_production5);

            // Buttons labelled "1" to "5", each bound to the production of the same number and
            // added to the stage context so they are disabled along with it.
            m_productionButton1 = new ProductionButton("1", m_production1);
            m_stageUiContext.AddControl(m_productionButton1);

            m_productionButton2 = new ProductionButton("2", m_production2);
            m_stageUiContext.AddControl(m_productionButton2);

            m_productionButton3 = new ProductionButton("3", m_production3);
            m_stageUiContext.AddControl(m_productionButton3);

            m_productionButton4 = new ProductionButton("4", m_production4);
            m_stageUiContext.AddControl(m_productionButton4);

            m_productionButton5 = new ProductionButton("5", m_production5);
            m_stageUiContext.AddControl(m_productionButton5);


            // The three upgrade buttons share the stage context with the production buttons.
            m_upgradeButton1 = new UpgradeButton("1", new ProductivityUpgrade());
            m_stageUiContext.AddControl(m_upgradeButton1);

            m_upgradeButton2 = new UpgradeButton("2", new TechnologyUpgrade());
            m_stageUiContext.AddControl(m_upgradeButton2);

            m_upgradeButton3 = new UpgradeButton("3", new RecoverabilityUpgrade());
            m_stageUiContext.AddControl(m_upgradeButton3);

            // Pairs each technology level from 1 to 5 with the production button of the same
            // number.
            PlayerSideContext.Initialize(new List<TechnologyAndButtonPair>{
                new TechnologyAndButtonPair{Technology = 1, Button = m_productionButton1},
                new TechnologyAndButtonPair{Technology = 2, Button = m_productionButton2},
                new TechnologyAndButtonPair{Technology = 3, Button = m_productionButton3},
                new TechnologyAndButtonPair{Technology = 4, Button = m_productionButton4},
                new TechnologyAndButtonPair{Technology = 5, Button = m_productionButton5},});

            // The player bar grows rightward and the computer bar leftward. Both share the
            // fortress maximum as MaxValue and start full.
            m_playerHitPointBar = new GaugeBar("Application/Elements/FortressHitpointBar/PlayerSide");
            m_playerHitPointBar.Direction = GaugeBarDirection.Right;
            m_playerHitPointBar.MaxValue = Constants.MovableUnit_Fortress_MaxHitPoint;

            m_computerHitPointBar = new GaugeBar("Application/Elements/FortressHitpointBar/ComputerSide");
            m_computerHitPointBar.Direction = GaugeBarDirection.Left;
            m_computerHitPointBar.MaxValue = Constants.MovableUnit_Fortress_MaxHitPoint;

            m_playerHitPointBar.Value = Constants.MovableUnit_Fortress_MaxHitPoint;
            m_computerHitPointBar.Value = Constants.MovableUnit_Fortress_MaxHitPoint;


            // Each button is added to the context of the state in which it should work, and its
            // MouseDown is wired to the matching transition handler.
            m_pauseButton = new StaticControl("Application/Elements/Pause/Button");
            m_stageUiContext.AddControl(m_pauseButton);
            m_pauseButton.MouseDown += Running_pauseButton_MouseDown;

            m_resumeStageButton = new StaticControl("Application/Elements/Button/ResumeStage");
            m_pauseUiContext.AddControl(m_resumeStageButton);
            m_resumeStageButton.MouseDown += Paused_resumeStageButton_MouseDown;

            m_quitStageButton = new StaticControl("Application/Elements/Button/QuitStage");
            m_pauseUiContext.AddControl(m_quitStageButton);
            m_quitStageButton.MouseDown += Paused_quitStageButton_MouseDown;

            m_fail_retryStageButton = new StaticControl("Application/Elements/Button/RetryStage");
            m_stageFailedUiContext.AddControl(m_fail_retryStageButton);
            m_fail_retryStageButton.MouseDown += StageFailed_MessageShowing_retryStageButton_MouseDown;

            m_fail_quitStageButton = new StaticControl("Application/Elements/Button/StageSelection");
            m_stageFailedUiContext.AddControl(m_fail_quitStageButton);
            m_fail_quitStageButton.MouseDown += StageFailed_MessageShowing_quitStageButton_MouseDown;

            // The value under StageNumber is unboxed as a double and then truncated to int, so 3.0
            // gives stage 3. Unboxing with (double) throws InvalidCastException when the boxed
            // value is any other type.
            m_currentStageNumber = (int)(double)e.SceneParams["StageNumber"];

            // The settings file for this stage number is deserialised into StageSettingsType and
            // supplies the id, map, BGM, thumbnail, name, seed and production proportions.
            var stageSettingsFileName = AppContext.GetStageSettingsFileName(m_currentStageNumber);
            using (Stream stream = ResourceUtil.ReadAsStream(stageSettingsFileName))
            {
                var settings = (StageSettingsType)SerializationUtil.Deserialize(stream, typeof(StageSettingsType));

                m_stageId = settings.id;

                // The map needs both its layout file and the chip definition file.
                m_map.Load(
                    ResourceUtil.ReadAsStream(settings.Map.fileName),
                    ResourceUtil.ReadAsStream(settings.MapChipDefs.fileName));

                // Expects exactly two numbers, x and z. Any other count logs a warning, and the
                // camera keeps the (7,10,10) set by InitializeCamera. The camera height is always
                // 10.
                float[] initialPosition = ParseUtil.ParseAsFloats(settings.Map.initialPosition);
                if (initialPosition.Length != 2)
                {
                    logger.WarnFormat("Invalid parameter: initialPosition: {0}", settings.Map.initialPosition);
                }
                else
                {
                    AppContext.OgreWindow.Camera.Position = new Vector3(initialPosition[0], 10f, initialPosition[1]);
                }

                // Must follow the map load, because the fortresses are placed on the map's
                // fortress chips.
                InitializeUnit();

                // A stage without BGM aborts OnEnter with an exception at this point.
                if (string.IsNullOrEmpty(settings.BGM))
                {
                    throw new SmallTacticsExeption("BGM NOT specified in setting file.");
                }
                // Replaces the shared BGM and plays it looping; pause changes only its volume.
                AppAudioContext.Bgm = new Sound(ResourceUtil.ReadAsBytes(settings.BGM));
                AppAudioContext.Bgm.Volume = Constants.BGMVolume;
                AppAudioContext.Bgm.Play(true);

                m_mouseDown3DCoord = Vector3.ZERO;

                // Running is set before the handlers are registered, so the first events already
                // find the stage in play.
                m_state = StageState.Running;
                // The computer side's thumbnail material and display name on the HP bar come from
                // the settings file.
                OverlayManager.Singleton.GetOverlayElement("Application/Elements/FortressHitpointBar/Thumbnail/ComputerSide").MaterialName = settings.Thumbnail.materialName;
                OverlayManager.Singleton.GetOverlayElement("Application/Overlays/FortressHitpointBar/Name/ComputerSide").Caption = settings.GalProfile.name;
                // The computer side gets the loaded map and the stage's random seed, then its
                // production proportions from a separate file.
                ComputerSideContext.Initialize(m_map, settings.RandomSeed);
                ComputerSideContext.SetupProductionSettings(ResourceUtil.ReadAsStream(settings.ProductProportion.fileName));
                // Every entry resets the player to 10000 resources and technology level 1,
                // including retries.
                PlayerSideContext.ResourceQuantity = 10000f;
                PlayerSideContext.Technology = 1;

                // Registered last, and mirrored by UnRegisterEventHandlers in OnExit.
                RegisterEventHandlers();

                AppVisualContext.BeginFadeIn();
            }

        }

        /// <summary>
        /// Orthographic projection with a 1024 × 768 ortho window. The camera starts at (7,10,10)
        /// pitched −60° about the x axis, looking down and toward −z.
        /// </summary>
        private void InitializeCamera()
        {
            AppContext.OgreWindow.Camera.ProjectionType = ProjectionType.PT_ORTHOGRAPHIC;
            AppContext.OgreWindow.Camera.OrthoWindowWidth = 1024;
            AppContext.OgreWindow.Camera.OrthoWindowHeight = 768;

            AppContext.OgreWindow.Camera.Position = new Vector3(7, 10, 10);
            AppContext.OgreWindow.Camera.Orientation = new Quaternion(new Radian(new Degree(-60f)), Vector3.UNIT_X);

        }

        /// <summary>
        /// A single directional light named "Light1" plus full white ambient. TerminateLight
        /// destroys it by that name on exit, so the next OnEnter can create it again under the same
        /// name.
        /// </summary>
        private void InitializeLight()
        {
            Light light = AppContext.OgreWindow.SceneManager.CreateLight("Light1");
            light.Type = Light.LightTypes.LT_DIRECTIONAL;
            light.Direction = new Vector3(-1, -1, 1);
            AppContext.OgreWindow.SceneManager.AmbientLight = new ColourValue(1, 1, 1);
        }

        private void TerminateLight()
        {
            AppContext.OgreWindow.SceneManager.DestroyLight("Light1");
        }

        /// <summary>
        /// Both fortresses go through MovableUnitManager like any unit and are placed at the first
        /// chip of their fortress type; First throws if the map lacks one.
        /// </summary>
        private void InitializeUnit()
        {
            m_playerSideFortress = MovableUnitManager.CreateMovableUnit(typeof(Fortress), MovableUnitSide.Player);
            MapChip mapChip = m_map.SelectMapChip(MapChipType.PlayerSideFortress).First();
            m_playerSideFortress.SceneNode.Position = mapChip.Position;

            m_computerSideFortress = MovableUnitManager.CreateMovableUnit(typeof(Fortress), MovableUnitSide.Computer);
            MapChip mapChip2 = m_map.SelectMapChip(MapChipType.ComputerSideFortress).First();
            m_computerSideFortress.SceneNode.Position = mapChip2.Position;
        }

        /// <summary>
        /// Scans the jagged array row by row and returns the first chip of the given type, or null
        /// when there is none. Rows may differ in length.
        /// </summary>
        private MapChip FindMapChip(MapChip[][] mapData, MapChipType type)
        {
            for (int i = 0; i < mapData.Length; i++)
            {
                for (int j = 0; j < mapData[i].Length; j++)
                {
                    if (mapData[i][j].Type == type)
                    {
                        return mapData[i][j];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Window input and unit-destruction events; UnRegisterEventHandlers removes exactly these
        /// five.
        /// </summary>
        private void RegisterEventHandlers()
        {
            AppContext.OgreWindow.MouseDown += OgreWindow_MouseDown;
            AppContext.OgreWindow.MouseUp += OgreWindow_MouseUp;
            AppContext.OgreWindow.MouseMove += OgreWindow_MouseMove;
            AppContext.OgreWindow.KeyDown += OgreWindow_KeyDown;
            MovableUnitManager.MovableUnitDestroyed += MovableUnitManager_MovableUnitDestroyed;
        }

        private void UnRegisterEventHandlers()
        {
            AppContext.OgreWindow.MouseDown -= OgreWindow_MouseDown;
            AppContext.OgreWindow.MouseUp -= OgreWindow_MouseUp;
            AppContext.OgreWindow.MouseMove -= OgreWindow_MouseMove;
            AppContext.OgreWindow.KeyDown -= OgreWindow_KeyDown;
            MovableUnitManager.MovableUnitDestroyed -= MovableUnitManager_MovableUnitDestroyed;
        }

        /// <summary>
        /// The always-visible stage HUD. The pause screen and the cleared and game-over messages
        /// are shown only by their transitions.
        /// </summary>
        private void ShowOverlays()
        {
            OverlayManager.Singleton.GetByName("Application/Overlays/ResourceQuantity").Show();
            OverlayManager.Singleton.GetByName("Application/Overlays/ProductAssignment").Show();
            OverlayManager.Singleton.GetByName("Application/Overlays/Upgrade").Show();
            OverlayManager.Singleton.GetByName("Application/Overlays/FortressHitpointBar").Show();
            OverlayManager.Singleton.GetByName("Application/Overlays/Pause").Show();
        }

        /// <summary>
        /// Hides the HUD plus the three overlays the transitions may have shown, so no stage
        /// overlay remains on the next scene.
        /// </summary>
        private void HideOverlays()
        {
            OverlayManager.Singleton.GetByName("Application/Overlays/ResourceQuantity").Hide();
            OverlayManager.Singleton.GetByName("Application/Overlays/ProductAssignment").Hide();
            OverlayManager.Singleton.GetByName("Application/Overlays/Upgrade").Hide();
            OverlayManager.Singleton.GetByName("Application/Overlays/FortressHitpointBar").Hide();
            OverlayManager.Singleton.GetByName("Application/Overlays/Pause").Hide();
            OverlayManager.Singleton.GetByName("Application/Overlays/PauseScreen").Hide();
            OverlayManager.Singleton.GetByName("Application/Overlays/CleardMessage").Hide();
            OverlayManager.Singleton.GetByName("Application/Overlays/GameoverMessage").Hide();
        }

        /// <summary>
        /// Unhooks events first so no input or destruction callback reaches half-released objects.
        /// It then terminates the contexts and managers, destroying explosions and bullets before
        /// units. Buttons are terminated and nulled, and the fader, skybox, overlays, selection
        /// rectangle and light are reset for the next scene.
        /// </summary>
        public void OnExit(SceneExitEventArgs e)
        {
            UnRegisterEventHandlers();


            PlayerSideContext.Terminate();
            ComputerSideContext.Terminate();
            m_map.Terminate();
            ExplosionManager.DestroyAllExplosions();
            BulletManager.DestroyAllBullets();
            MovableUnitManager.DestroyAllMovableUnits();

            m_productionButton1.Terminate();
            m_productionButton1 = null;
            m_productionButton2.Terminate();
            m_productionButton2 = null;
            m_productionButton3.Terminate();
            m_productionButton3 = null;
            m_productionButton4.Terminate();
            m_productionButton4 = null;
            m_productionButton5.Terminate();
            m_productionButton5 = null;

            m_upgradeButton1.Terminate();
            m_upgradeButton1 = null;
            m_upgradeButton2.Terminate();
            m_upgradeButton2 = null;
            m_upgradeButton3.Terminate();
            m_upgradeButton3 = null;

            // Clearing the active context leaves OverlayUI with none; the next scene must assign
            // its own.
            OverlayUI.Context = null;
            m_stageUiContext = null;
            m_stageFailedUiContext = null;
            m_pauseUiContext = null;

            m_playerHitPointBar.Terminate();
            m_computerHitPointBar.Terminate();

            ProductionManager.Terminate();

            // Resetting the fader lets the next scene start its own fade from a fresh state rather
            // than from this scene's completed fade-out.
            AppVisualContext.ScreenFader.Reset();
            AppContext.OgreWindow.SceneManager.SetSkyBox(false, "Application/Materials/Skybox/Sky");
            HideOverlays();
            SelectionRect.Terminate();

            TerminateLight();
        }
    }
}
