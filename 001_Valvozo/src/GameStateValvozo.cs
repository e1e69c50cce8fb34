/*
 * Runs one play session. CreateScene loads sounds, builds the player and its camera, splits the
 * window into a boss-life strip, the main view and a player-life strip, loads the level, registers
 * physics material pairs, builds the HUD and hooks the frame events. Each frame,
 * GameState_FrameStarted first advances any exit fade, then, unless paused, updates the player,
 * the level and the life blocks. WinLevel, PlayerDied and the menu controls only set fadeVal,
 * winState and nextState; the fade code later leaves the level, destructs the state and switches
 * to nextState. Clear unhooks the events and destroys every scene camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mogre;
using IxmeRen;
using MOIS;
using IxmeRen.Characters;
using MogreNewt;
using Microsoft.Xna.Framework.Input;
using Valvozo.Levels;

namespace Valvozo
{
    /// <summary>
    /// The bulk of the game.
    /// Handles drawing the objects while playing the game
    /// </summary>
    public class GameStateValvozo : EngineGameState
    {
        public enum CameraStyles
        {
            Fixed,
            Circular,
        };

        private enum WinStates
        {
            None,
            Win,
            Lose,
        };

        public enum QualityTypes
        {
            Low,
            High,
        };

        /// <summary>
        /// Which player are you
        /// </summary>
        public PlayerValvozo Player { get { return player; } }
        private PlayerValvozo player = null;//the player object, accessor for Player
        private string levelCmdLine;//filename of the level

        /// <summary>
        /// Number of the level
        /// </summary>
        public int LevelNumber { get { return levelNumber; } set { levelNumber = value; } }
        /// <summary>
        /// Starts at -1 until LevelNumber is set; WinLevel uses it as the key into LevelsComplete.
        /// </summary>
        private int levelNumber = -1;
        /// <summary>
        /// Read through levelManager on each access. The viewport handler null-checks it, but
        /// UpdateCamera and the frame handler use it directly and rely on Load having run.
        /// </summary>
        public LevelBase CurrentLevel { get { return levelManager.CurrentLevel; } }
        private Random random = new Random();

        private Overlay playerLife;//player life overlay
        /// <summary>
        /// One panel per '_' in playername.txt, stored in column order; its count becomes the
        /// player's full health, and each frame the blocks at index Health or above are hidden.
        /// </summary>
        List<OverlayContainer> playerLifeList;
        private MouseCursor mouseCursor;
        public Object LevelLocker = new Object();

        /// <summary>
        /// State name passed to ChangeState when the fade ends; every path in this class sets it to
        /// MenuState.
        /// </summary>
        string nextState = null;
        bool reloadLevel = false;
        /// <summary>
        /// Whether or not the level should be reloaded.
        /// </summary>
        public bool ReloadLevel { get { return reloadLevel; } set { reloadLevel = value; } }

        /// <summary>
        /// Bloom instance on the main viewport, kept so AddCompositors adds it only once and
        /// afterwards just re-enables it.
        /// </summary>
        CompositorInstance compositor = null;

        //the viewports
        Viewport playerLifeViewport;
        Viewport bossLifeViewport;

        /// <summary>
        /// Chooses the fade tint: Win is black and Lose is dark red. None makes the fade code zero
        /// fadeVal and change state on that same frame.
        /// </summary>
        WinStates winState = WinStates.None;

        //the level
        LevelManagerStatic levelManager = null;

        //quality setting
        QualityTypes qualityType;
        /// <summary>
        /// The quality type. High = bloom/etc..
        /// </summary>
        public QualityTypes QualityType { get { return qualityType; } set { qualityType = value; } }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="rootApp"></param>
        /// <param name="level"></param>
        public GameStateValvozo(GameAppValvozo rootApp, String level)
            : base(rootApp)
        {
            levelCmdLine = level;
            levelManager = new LevelManagerStatic(this);
        }

        /// <summary>
        /// Countdown for the exit fade, where 0 means no fade. Win and lose set it to 2.0 and each
        /// frame subtracts elapsedTime*0.5, so about four seconds pass before the state changes.
        /// </summary>
        float fadeVal;
        /// <summary>
        /// First texture unit of the Fadeout material; its manual alpha and colour are rewritten on
        /// each fade frame.
        /// </summary>
        TextureUnitState overlayContainerFadeoutTexture;
        OverlayContainer overlayContainerFadeout;
        Overlay overlayFadeout;

        public override void CreateScene()
        {
          Sound.LoadSound("BossHurt", "bosshurt.wav", "Valvozo", false);
          Sound.LoadSound("BossLaser", "bosslaser.wav", "Valvozo", false);
          Sound.LoadSound("Explosion", "explosion.wav", "Valvozo", false);
          Sound.LoadSound("HeroHurt", "herohurt.wav", "Valvozo", false);
          Sound.LoadSound("HeroLaser", "herolaser.wav", "Valvozo", false);

          player = new PlayerValvozo(this, "ValvozoPlayer.mesh", "ValvozoPlayerMat", new Vector3(0.5f, 0.5f, 0.5f), true, false, CharacterBase.MovementControlTypes.Static);
          player.TerrainElasticity = 0.2f;
          player.CameraSpeed = 1.0f;
          player.TerrainFriction = 1.0f;
          player.AirFriction = 0.0f;
          player.JumpForce = 500.0f;
          player.MovementSpeed = 2.0f;
          player.MovementSpeedAir = 2.0f;
          player.CameraType = CameraTypes.Circle;
          player.Position = new Vector3(0, 15, 0);

          // The state's camera is the player's own camera, so the Circular style's
          // player.UpdateCamera and this state move the same object.
          camera = player.Camera;
          camera.SetFixedYawAxis(true);

          // The main view covers the middle 72% of the window height, from 0.14 to 0.86, leaving
          // 0.14 strips above and below. The aspect ratio is recomputed after resizing, e.g.
          // 800x600 gives 800/432 ≈ 1.85.
          viewport.SetDimensions(0.0f, 0.14f, 1.0f, 0.72f);
          // Fires before each viewport of the window renders, so one set of overlays can be shown
          // only in the strip it belongs to.
          viewport.Target.PreViewportUpdate += Target_PreViewportUpdate;
          camera.AspectRatio = (float)viewport.ActualWidth / (float)viewport.ActualHeight;

          Camera lifeCamera, lifeCamera2;
          // With only the main viewport present, the two strips are added with Z-orders 2 and 3.
          // Otherwise viewports 1 and 2 serve as the strips and only get new cameras, because
          // Clear destroys all cameras.
          if (mRenderWindow.NumViewports == 1)
          {
            //make a new viewport for the overlay
            lifeCamera = sceneMgr.CreateCamera("OverlayCam");
            bossLifeViewport = mRenderWindow.AddViewport(lifeCamera, 2, 0.0f, 0.0f, 1.0f, 0.14f);
            lifeCamera2 = sceneMgr.CreateCamera("OverlayCam2");
            playerLifeViewport = mRenderWindow.AddViewport(lifeCamera2, 3, 0, 0.86f, 1, 0.14f);
          }
          else
          {
            lifeCamera = sceneMgr.CreateCamera("OverlayCam");
            bossLifeViewport = mRenderWindow.GetViewport(1);
            bossLifeViewport.Camera = lifeCamera;
            lifeCamera2 = sceneMgr.CreateCamera("OverlayCam2");
            playerLifeViewport = mRenderWindow.GetViewport(2);
            playerLifeViewport.Camera = lifeCamera2;
          }

          // Must run before anything reads CurrentLevel: the ambient light on the next line, and
          // later UpdateCamera and the frame handler.
          levelManager.Load();
            
          sceneMgr.AmbientLight = CurrentLevel.AmbientLight;

          //set up controls for indev
          ControlRenderingMode.Key = KeyCode.KC_R;
          ControlShowBoundingBoxes.Key = KeyCode.KC_B;
          ControlShowLines.Key = KeyCode.KC_F3;
          ControlTextureSettings.Key = KeyCode.KC_T;
          ControlToggleOverlay.Key = KeyCode.KC_F;

          //for menu
          controls.Add("Menu", KeyCode.KC_ESCAPE).KeyDown += new KeyControl.KeyEventHandler(GameState_KeyDownQuit);
          controls.Add(Buttons.Start).ButtonDown += new ControllerControl.ControllerEventHandler(GameState_ButtonDownQuit);

          debugData.Load();
          debugData.Show();
              
          //make hud
          CreateHUD();
          SetupMaterials();
              
          //set everything.
          UpdateCamera(-1f);
          fadeVal = 0.0f;

          //compositors should only be turned on if quality is high
          if (QualityType == QualityTypes.High)
          {
              AddCompositors();
          }

            // Frame handlers are attached last, once everything they touch exists.
            FrameStarted += GameState_FrameStarted;
            FrameEnded += GameStateValvozo_FrameEnded;
            
            Paused = false;
        }

        #region Other Events
        void GameState_ButtonDownQuit(Buttons pressed, float x, float y)
        {
            // Any positive fadeVal starts the fade in GameState_FrameStarted, but winState is
            // still None here, so the first frame skips the fade and changes state at once.
            fadeVal = 0.01f;
            nextState = "MenuState";
        }

        /// <summary>
        /// Pressing this during a win or lose fade cuts that fade to its last moments, since
        /// fadeVal drops to 0.01 while winState keeps its tint.
        /// </summary>
        void GameState_KeyDownQuit(string name, KeyCode pressed)
        {
            fadeVal = 0.01f;
            nextState = "MenuState";
        }

        #region Denotate viewports
        //there are thre viewports. the top viewport shows the boss life
        //main viewport is the biggest (main game)
        //bottom viewport shows the player's life
        void Target_PreViewportUpdate(RenderTargetViewportEvent_NativePtr evt)
        {
            // Fetched on every viewport update. It is shown only in the main view, and there only
            // when the app's ShowDebugOverlay flag is on.
            Overlay debugOverlay = OverlayManager.Singleton.GetByName("Core/DebugOverlay");
            if (evt.source == viewport)
            {
                playerLife.Hide();
                if (CurrentLevel != null)
                {
                    CurrentLevel.BossLife.Hide();
                }
                mouseCursor.Show();
                debugData.Show();
                // FindVisibleObjects is false in both strips, so they draw only their overlays and
                // not the 3D scene.
                sceneMgr.FindVisibleObjects = true;
                if (RootApp.ShowDebugOverlay)
                {
                    debugOverlay.Show();
                }
            }
            else if (evt.source == bossLifeViewport)
            {
                playerLife.Hide();
                if (CurrentLevel != null)
                {
                    CurrentLevel.BossLife.Show();
                }
                mouseCursor.Hide();
                debugData.Hide();
                sceneMgr.FindVisibleObjects = false;
                debugOverlay.Hide();
            }
            else if (evt.source == playerLifeViewport)
            {
                playerLife.Show();
                if (CurrentLevel != null)
                {
                    CurrentLevel.BossLife.Hide();
                }
                mouseCursor.Hide();
                debugData.Hide();
                sceneMgr.FindVisibleObjects = false;
                debugOverlay.Hide();
            }
        }
        #endregion

        #region Compositors (shader/glow/etc?)
        void AddCompositors()
        {
            // The null check makes a later call reuse the existing instance instead of adding
            // Bloom a second time.
            if (compositor == null)
            {
                compositor = CompositorManager.Singleton.AddCompositor(viewport, "Bloom", 0);
                // If Bloom can't be added, the error is logged and the method returns without
                // enabling it.
                if (compositor == null)
                {
                    CEDebug.WriteLine("BLOOM ERROR: Bloom didn't work?");
                    return;
                }
            }
            CompositorManager.Singleton.SetCompositorEnabled(viewport, "Bloom", true);
        }
        #endregion

        #region Materials
        /// <summary>
        /// Registers physics material IDs and sets the contact handling for each pair of types.
        /// Some pairs get damage callbacks. Others get NoCollisionCallback, whose UserProcess
        /// returns 0, so those bodies pass through each other. Bullets get zero friction against
        /// the player and against terrain.
        /// </summary>
        private void SetupMaterials()
        {
            //Add material IDs
            MaterialIDManager.AddNewID(MaterialTypes.Player);
            MaterialIDManager.AddNewID(MaterialTypes.DamageBoss);
            MaterialIDManager.AddNewID(MaterialTypes.Bullet);
            MaterialIDManager.AddNewID(MaterialTypes.BulletDangerous);
            MaterialIDManager.AddNewID(MaterialTypes.Terrain);

            // Player against Terrain gets a pair with no callback, so default contact handling
            // applies.
            MaterialIDManager.AddNewPair(MaterialTypes.Player, MaterialTypes.Terrain);

            MaterialPair pair = MaterialIDManager.AddNewPair(MaterialTypes.DamageBoss, MaterialTypes.Bullet);
            PlayerProjectile_Boss_Callback cb = new PlayerProjectile_Boss_Callback();
            pair.SetContactCallback(cb);

            pair = MaterialIDManager.AddNewPair(MaterialTypes.BulletDangerous, MaterialTypes.Player);
            BossProjectile_Player_Callback callback = new BossProjectile_Player_Callback();
            pair.SetContactCallback(callback);

            pair = MaterialIDManager.AddNewPair(MaterialTypes.Bullet, MaterialTypes.Player);
            Boss_Player_Callback callback2 = new Boss_Player_Callback();
            pair.SetContactCallback(callback2);
            pair.SetDefaultFriction(0, 0);

            // This one instance is shared by every pass-through pair below.
            NoCollisionCallback nocallback = new NoCollisionCallback();

            pair = MaterialIDManager.AddNewPair(MaterialTypes.DamageBoss, MaterialTypes.DamageBoss);
            pair.SetContactCallback(nocallback);
            
            pair = MaterialIDManager.AddNewPair(MaterialTypes.BulletDangerous, MaterialTypes.BulletDangerous);
            pair.SetContactCallback(nocallback);
            pair = MaterialIDManager.AddNewPair(MaterialTypes.Player, MaterialTypes.DamageBoss);
            pair.SetContactCallback(nocallback);
            pair = MaterialIDManager.AddNewPair(MaterialTypes.Bullet, MaterialTypes.BulletDangerous);
            pair.SetContactCallback(nocallback);
            pair = MaterialIDManager.AddNewPair(MaterialTypes.Bullet, MaterialTypes.Bullet);
            pair.SetContactCallback(nocallback);
            pair = MaterialIDManager.AddNewPair(MaterialTypes.DamageBoss, MaterialTypes.BulletDangerous);
            pair.SetContactCallback(nocallback);

            // Projectile_Terrain_Callback counts a laser's terrain contacts.
            pair = MaterialIDManager.AddNewPair(MaterialTypes.DamageBoss, MaterialTypes.Terrain);
            Projectile_Terrain_Callback tm6 = new Projectile_Terrain_Callback();
            pair.SetContactCallback(tm6);

            pair = MaterialIDManager.AddNewPair(MaterialTypes.Bullet, MaterialTypes.Terrain);
            pair.SetDefaultFriction(0, 0);

            // ExplodedBlock is registered by name rather than through MaterialTypes. Every pair
            // that AddAllPairsWithID returns for it is made pass-through.
            MaterialID blockID = MaterialIDManager.AddNewID("ExplodedBlock");
            foreach (MaterialPair i in MaterialIDManager.AddAllPairsWithID(blockID, MaterialIDManager.GetMaterialID(MaterialTypes.Terrain)))
            {
                i.SetContactCallback(nocallback);
            }
        }
        #endregion

        /// <summary>
        /// Builds the mouse cursor, the player-life block pattern from playername.txt, and the
        /// full-screen fade overlay, which starts hidden and fully transparent.
        /// </summary>
        private void CreateHUD()
        {
            mouseCursor = new MouseCursor("cursor.png", 32);
            mouseCursor.SetWindowDimensions(viewport.ActualWidth, viewport.ActualHeight);

            //player life overlay
            playerLifeList = new List<OverlayContainer>();
            var p = new System.IO.StreamReader(Functions.GetResourcePath("Valvozo", "playername.txt"));
            string content = p.ReadToEnd();
            // The split is on "\r\n" only, so a file with bare LF line ends becomes a single line.
            string[] lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            playerLife = OverlayManager.Singleton.Create("plife");
            playerLife.ZOrder = 3;
            int count = 0;
            float widthMove = 7.0f / 800.0f;
            float heightMove = 1.0f / 12.0f;
            OverlayContainer panel;

            // Walks column by column across the width of the first line, and every later line must
            // be at least that long or currentLine[i] throws. Each '_' becomes one block, numbered
            // in column order, so higher indices lie further right.
            for (int i = 0; i < lines[0].Length; i++)
            {
                for (int c = 0; c < lines.Length; c++)
                {
                    string currentLine = lines[c];
                    char character = currentLine[i];
                    if (character == '_')
                    {
                        panel = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", "block" + count);
                        panel.MetricsMode = GuiMetricsMode.GMM_RELATIVE;

                        // Each column steps 7/800 of the width and each row steps 1/12+0.085 ≈
                        // 0.168. Blocks are 1.4 steps in size, so neighbours overlap. For example,
                        // column 10, row 2 sits at (0.0875, 0.337).
                        panel.SetPosition(widthMove * i, (heightMove + 0.085f) * c);
                        panel.SetDimensions(widthMove * 1.4f, heightMove * 1.4f);
                        panel.MaterialName = "blockmaterial";

                        playerLife.Add2D(panel);
                        playerLifeList.Add(panel);
                        count++;
                    }
                }
            }
            playerLife.SetScroll(0.05f, -0.2f);
            playerLife.Show();
            // Full health equals the number of blocks drawn, which lets the frame handler hide
            // every block whose index is Health or higher.
            Player.resetHealth(playerLifeList.Count);

            //fadeout overlay
            overlayContainerFadeout = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", "FadeoutGame");
            overlayContainerFadeout.MetricsMode = GuiMetricsMode.GMM_RELATIVE;
            overlayContainerFadeout.SetPosition(0, 0);
            overlayContainerFadeout.SetDimensions(1, 1);
            overlayContainerFadeout.MaterialName = "Fadeout";

            // Kept so the fade code can drive this unit's alpha and colour each frame.
            overlayContainerFadeoutTexture = overlayContainerFadeout.GetMaterial().GetTechnique(0).GetPass(0).GetTextureUnitState(0);
            overlayContainerFadeout.Show();
            overlayFadeout = OverlayManager.Singleton.Create("FadeoutGame/Overlay");

            // A manual alpha of 0 keeps the panel fully transparent until a fade starts.
            overlayContainerFadeoutTexture.SetAlphaOperation(LayerBlendOperationEx.LBX_MODULATE, LayerBlendSource.LBS_MANUAL, LayerBlendSource.LBS_CURRENT, 0);
            overlayFadeout.Add2D(overlayContainerFadeout);
            // ZOrder 500 draws the fade above the life overlay, which has ZOrder 3.
            overlayFadeout.ZOrder = 500;
        }

        #endregion//end events

        #region Game Utility
        /// <summary>
        /// Starts a 2.0 fade with a black tint, marks the level complete, pauses the player and
        /// shows the fade overlay. The state change itself happens later in GameState_FrameStarted.
        /// </summary>
        public void WinLevel()
        {
            nextState = "MenuState";
            winState = WinStates.Win;
            fadeVal = 2.0f;
            ((GameAppValvozo)RootApp).LevelsComplete[levelNumber] = true;
            player.StartPause();
            overlayFadeout.Show();
        }

        /// <summary>
        /// Called when the player dies
        /// </summary>
        public void PlayerDied()
        {
            nextState = "MenuState";
            // Lose selects the dark red tint for the fade.
            winState = WinStates.Lose;
            player.StartPause();
            fadeVal = 2.0f;
            overlayFadeout.Show();
        }
        #endregion

        #region State Events

        /// <summary>
        /// Deconstruct (called when ending this state)
        /// </summary>
        public override void Clear()
        {
            CompositorManager.Singleton.SetCompositorEnabled(viewport, "Bloom", false);

            //destruct and destroy the objects
            viewport.Target.PreViewportUpdate -= Target_PreViewportUpdate;
            debugData.Save();
            if (player != null)
                player.Dispose();
            mouseCursor.Dispose();

            FrameStarted -= GameState_FrameStarted;
            FrameEnded -= GameStateValvozo_FrameEnded;
            // This also destroys the player camera and both overlay cameras, which is why
            // CreateScene creates new OverlayCam cameras on the next entry.
            sceneMgr.DestroyAllCameras();
            base.Clear();
        }

        /// <summary>
        /// Move the camera as needed (player position)
        /// </summary>
        /// <param name="elapsedTime"></param>
        protected override void UpdateCamera(float elapsedTime)
        {
            // The cursor follows the mouse only when a mouse state is available.
            MouseState_NativePtr mouseState = controls.MouseState;
            if (mouseState.IsNull != true)
            {
                mouseCursor.UpdatePosition(controls.CursorPoint.x, controls.CursorPoint.y);
            }

            // Fixed style: the camera sits at CameraOffset, follows the player on x and y, and
            // pulls back on z as the player moves to positive z.
            if (CurrentLevel.CameraStyle == CameraStyles.Fixed)
            {
                var tmp = (player.Position - camera.Position + CurrentLevel.CameraOffset);

                float Z = player.Position.z;

                var tmpCameraPosition = CurrentLevel.CameraOffset;
                // tmp compares the player with the offset camera position. The camera's x or y
                // follows the player whenever that component is non-zero, and keeps the offset's
                // value only when it is exactly zero.
                if (tmp.x > 0)
                {
                    tmpCameraPosition.x = player.Position.x + CurrentLevel.CameraOffset.x;
                }
                if (tmp.x < 0)
                {
                    tmpCameraPosition.x = player.Position.x + CurrentLevel.CameraOffset.x;
                }
                if (tmp.y > 0)
                {
                    tmpCameraPosition.y = player.Position.y + CurrentLevel.CameraOffset.y;
                }
                if (tmp.y < 0)
                {
                    tmpCameraPosition.y = player.Position.y + CurrentLevel.CameraOffset.y;
                }

                // Only positive player z moves the camera back. A player z of 10 with an offset z
                // of 20 gives 10*0.6+20 = 26, while z at or below 0 leaves the offset's z.
                if (Z > 0)
                {
                    float zoom = Z * 0.6f;
                    tmpCameraPosition.z = zoom + CurrentLevel.CameraOffset.z;
                }

                // Player and player are the same object, so the target is 0.34 of the player's
                // height: y 15 gives a target y of 5.1.
                float targetY = player.Position.y - Player.Position.y * 0.66f;
                var target = new Vector3(player.Position.x, targetY, CurrentLevel.CameraLookAt);

                // The position and target are handed to the player's ExCam together with the frame
                // time.
                player.ExCam.Update(elapsedTime, tmpCameraPosition, target);
            }
            else if (CurrentLevel.CameraStyle == CameraStyles.Circular)
            {
                // Circular style leaves camera movement entirely to the player.
                player.UpdateCamera(elapsedTime);
            }
        }
        #endregion

        //called after scene
        private void GameStateValvozo_FrameEnded(float elapsedTime)
        {
        }

        /// <summary>
        /// Runs every frame: first any exit fade, then, unless paused, the player, debug data,
        /// level and life displays, in that order.
        /// </summary>
        private void GameState_FrameStarted(float elapsedTime)
        {
            if (fadeVal > 0)
            {
                if (winState == WinStates.Win)
                {
                    overlayContainerFadeoutTexture.SetColourOperationEx(LayerBlendOperationEx.LBX_MODULATE,
                       LayerBlendSource.LBS_MANUAL, LayerBlendSource.LBS_TEXTURE, new ColourValue(0, 0, 0, 1));
                }
                else if (winState == WinStates.Lose)
                {
                    overlayContainerFadeoutTexture.SetColourOperationEx(LayerBlendOperationEx.LBX_MODULATE,
                       LayerBlendSource.LBS_MANUAL, LayerBlendSource.LBS_TEXTURE, new ColourValue(.5f, 0, 0, 1));
                }
                else if (winState == WinStates.None)
                {
                    fadeVal = 0;
                }

                // Alpha is 1 minus fadeVal clamped to 1. Starting from 2.0, the overlay stays
                // clear for the first two seconds, then darkens to opaque as fadeVal falls from 1
                // to 0.
                float tmp = fadeVal;
                if (tmp > 1.0f)
                    tmp = 1.0f;

                overlayContainerFadeoutTexture.SetAlphaOperation(
                    LayerBlendOperationEx.LBX_MODULATE, LayerBlendSource.LBS_MANUAL,
                    LayerBlendSource.LBS_CURRENT, 1 - tmp);

                fadeVal -= elapsedTime * 0.5f;

                // When the countdown ends, the level is left and the state destructed before
                // switching. The return stops the code below from touching the destroyed level.
                if (fadeVal <= 0)
                {
                    fadeVal = 0;
                    CurrentLevel.Leave();
                    Destruct();
                    ChangeState(nextState);
                    return;
                }
            }


            if (Paused == true)
                return;

            player.FrameStarted(elapsedTime);

            //all we want to do is change the hud and update the level
            debugData.Update(elapsedTime);
            CurrentLevel.FrameStarted_Internal(elapsedTime);

            // Hides blocks from the end down to index Health: 10 blocks at Health 7 hides 9, 8 and
            // 7, leaving seven shown. Nothing here shows a block again.
            for (int count = playerLifeList.Count - 1; count >= player.Health; count--)
            {
                playerLifeList[count].Hide();
            }

            // Boss health is rounded up, so a partly drained block stays visible: 2.3 keeps three
            // shown. Anything under 0.001 counts as zero and hides every block.
            int val = (int)System.Math.Ceiling(CurrentLevel.Health);
            if (CurrentLevel.Health < 0.001f)
                val = 0;
            for (int count = CurrentLevel.bossLifeList.Count - 1; count >= val; count--)
            {
                CurrentLevel.bossLifeList[count].Hide();
            }

            // Same hiding pass as above, repeated after the level update.
            for (int count = playerLifeList.Count - 1; count >= player.Health; count--)
            {
                playerLifeList[count].Hide();
            }
        }
    }
}
