/*
 * Runs the main menu. On the first entry it shows a splash image for about three seconds, then a
 * three-by-three grid of MQuickGUI image buttons numbered 1 to 7 plus credits and quit, with
 * beat.png marks over levels recorded as complete. Enter builds the overlays, images and materials
 * and hooks mRoot_FrameStarted, which feeds mouse and gamepad input into the GUI manager on each
 * frame and watches for Escape. The image event handlers swap gray and colour versions on hover
 * and turn clicks into a state change or a shutdown. Exit unhooks the handler, removes the
 * materials and overlays, and restores the debug overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mogre;
using IxmeRen.Effects;
using IxmeRen.States;
using IxmeRen.Characters;
using Microsoft.Xna.Framework.Input;
using IxmeRen;
using System.Drawing;
using MogreNewt;
using MQuickGUI;

namespace Valvozo
{
    public class MenuState : State
    {
        #region Properties
        private EngineApp rootApp;

        private Mogre.Camera camera;
        private Mogre.Viewport viewport;

        private MQuickGUI.GUIManager guiManager;
        private MQuickGUI.Sheet sheetMain;

        /// <summary>
        /// Created on the first Enter together with its camera, and reused on later entries.
        /// </summary>
        SceneManager sceneMgr = null;
        /// <summary>
        /// Overlay panels added by AddBeat; RemoveImages removes the material each one uses.
        /// </summary>
        List<OverlayElement> backgroundImages;
        /// <summary>
        /// GUI images keyed by name. The hover handlers look up gray and colour pairs here, so
        /// every gray name needs a matching colour name.
        /// </summary>
        Dictionary<string, MQuickGUI.Image> images;

        /// <summary>
        /// Names of materials created by this state, removed in RemoveImages.
        /// </summary>
        List<string> materials = new List<string>();

        private Overlay staticlevels;
        private Overlay title;

        /// <summary>
        /// Set by the quit button or by Escape; the next frame handler call then removes the images
        /// and closes the app.
        /// </summary>
        bool shutdown = false;

        /// <summary>
        /// Absolute cursor position in viewport pixels, built from relative mouse and stick motion
        /// and clamped to the viewport.
        /// </summary>
        Vector2 mousePoint;
        /// <summary>
        /// Tracks whether a click is being held, so that only the press and release edges reach the
        /// GUI.
        /// </summary>
        bool leftButtonDown = false;

        /// <summary>
        /// Movement scale from the viewport height relative to 600 pixels; both use the height, so
        /// a 900-pixel-high viewport gives 1.5.
        /// </summary>
        float xMult, yMult;

        bool leaving = false;
        /// <summary>
        /// Seconds left before Escape is honoured. Enter sets it to 1, so a key still held from the
        /// previous state does not close the app at once.
        /// </summary>
        float escWait = 0;

        private Overlay overlaySplash;
        private OverlayContainer overlayContainerSplash;

        /// <summary>
        /// Suffix appended to filenames in MakeImageContainer so each overlay element and material
        /// name is unique.
        /// </summary>
        int counter = 0;

        /// <summary>
        /// Start time of the splash; DateTime.MinValue means no splash is pending.
        /// </summary>
        DateTime splashTime;
        int splashLength = 3;

        /// <summary>
        /// True only until the end of the first Enter. It gates the splash and decides whether the
        /// menu appears at once or after the splash.
        /// </summary>
        bool firstTime = true;

        #endregion

        public MenuState(EngineApp rootApp)
            : base("MenuState")
        {
            this.rootApp = rootApp;
            backgroundImages = new List<OverlayElement>();
            materials = new List<string>();
            images = new Dictionary<string, MQuickGUI.Image>();
        }

        /// <summary>
        /// Disposes the GUI images, then deletes the materials used by the beat overlays and every
        /// material name recorded in materials.
        /// </summary>
        protected void RemoveImages()
        {
            CEDebug.WriteLine("Removing images");

            //Remove old images
            foreach (MQuickGUI.Image image in images.Values)
                image.Dispose();
            images.Clear();

            foreach (OverlayContainer overlay in backgroundImages)
            {
                // If removing one overlay's material fails, the error is logged and the loop goes
                // on with the rest.
                try
                {
                    MaterialManager.Singleton.Remove(overlay.MaterialName);
                }
                catch (Exception e) 
                {
                    CEDebug.WriteLine(e);
                }
            }
            backgroundImages.Clear();

            foreach (string material in materials)
                MaterialManager.Singleton.Remove(material);
        }

        /// <summary>
        /// Builds two overlays with fixed names. The title overlay shows the menumat panel in a
        /// band from x 0.2503 to about 0.75 and 0.167 high at the top; backoverlay later holds the
        /// beat marks. These names can be created again on a later entry because Exit destroys all
        /// overlays.
        /// </summary>
        private void SetupBackground()
        {
            title = OverlayManager.Singleton.Create("title");
            OverlayContainer background = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", "titleElement");
            background.MaterialName = "menumat";
            background.SetDimensions(0.5f, 0.167f);
            background.SetPosition(0.2503f, 0f);
            title.Add2D(background);
            title.ZOrder = 10;

            staticlevels = OverlayManager.Singleton.Create("backoverlay");

            background = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", "levelshots");
            background.SetDimensions(0.5f, 0.167f);
            background.SetPosition(0.2503f, 0f);
            staticlevels.Add2D(background);
            // Z order 650 puts the level marks above the splash (560) and the title (10).
            staticlevels.ZOrder = 650;
        }

        /// <summary>
        /// Places a beat.png mark over a button's rectangle in backoverlay and records it, so
        /// RemoveImages deletes its material.
        /// </summary>
        protected OverlayContainer AddBeat(float x, float y, float width, float height)
        {
            OverlayContainer overlay = MakeImageContainer("beat.png");
            overlay.SetPosition(x, y);
            overlay.SetDimensions(width, height);
            staticlevels.Add2D(overlay);

            backgroundImages.Add(overlay);

            overlay.Show();
            return overlay;
        }


        /// <summary>
        /// Creates and returns an image for use on the gui.
        /// </summary>
        /// <param name="sheet">The sheet to attach it to.</param>
        /// <param name="filename">The filename of the image.</param>
        /// <param name="dimensions">The position and size of the image.</param>
        /// <param name="visible">True if the image is visible.</param>
        /// <returns></returns>
        protected MQuickGUI.Image AddImage(MQuickGUI.Sheet sheet, string filename, Vector4 dimensions, bool visible)
        {
            return AddImage(sheet, filename, filename, dimensions, visible);
        }

        /// <summary>
        /// Creates and returns an image for use on the gui.
        /// </summary>
        /// <param name="sheet">The sheet to attach it to.</param>
        /// <param name="name">The name of the image on the gui in case you have to look it up later.</param>
        /// <param name="filename">The filename of the image.</param>
        /// <param name="dimensions">The position and size of the image.</param>
        /// <param name="visible">True if the image is visible.</param>
        /// <returns></returns>
        protected MQuickGUI.Image AddImage(MQuickGUI.Sheet sheet, string name, string filename, Vector4 dimensions, bool visible)
        {
            MQuickGUI.Image img = sheet.createImage(name, dimensions, filename);
            // Dictionary.Add throws if the name is already present, so each image name can be used
            // only once per Enter; RemoveImages clears the dictionary.
            images.Add(name, img);

            // Fetches the material named after the image plus _RenderTextureMaterial and makes it
            // unlit, alpha-blended and free of depth testing, so the image draws as a transparent
            // overlay.
            MaterialPtr sheetMaterial = (MaterialPtr)MaterialManager.Singleton.GetByName(name + "_RenderTextureMaterial");

            sheetMaterial.GetTechnique(0).GetPass(0).LightingEnabled = false;
            sheetMaterial.GetTechnique(0).GetPass(0).SetSceneBlending(SceneBlendType.SBT_TRANSPARENT_ALPHA);
            sheetMaterial.GetTechnique(0).GetPass(0).DepthCheckEnabled = false;
            sheetMaterial.Dispose();
            // Every image, gray or colour, gets the click and hover handlers, which tell the
            // images apart by name.
            img.OnMouseButtonDown += new MQuickGUI.Widget.MouseButtonDownEventHandler(b_OnMouseButtonDown);
            img.OnMouseEnter += new Widget.MouseEnterEventHandler(image_OnMouseEnter);
            img.OnMouseLeaves += new Widget.MouseLeavesEventHandler(image_OnMouseLeaves);

            if (!visible)
                img.hide();

            return img;
        }

        /// <summary>
        /// Creates a full-screen relative panel showing the file, which callers then resize. Each
        /// name is the filename plus counter, so the first two beat marks become beat.png0 and
        /// beat.png1. Each panel gets a material with that name plus _RenderTextureMaterial, and
        /// the material name is recorded in materials.
        /// </summary>
        protected OverlayContainer MakeImageContainer(string filename)
        {
            string temp = filename + (counter++);
            OverlayContainer overlay = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", temp);

            overlay.MetricsMode = Mogre.GuiMetricsMode.GMM_RELATIVE;
            overlay.SetPosition(0, 0);
            overlay.SetDimensions(1, 1);

            // Textures for these panels are loaded from the Valvozo resource group.
            TextureManager.Singleton.Load(filename, "Valvozo", TextureType.TEX_TYPE_2D, 0);

            MaterialPtr sheetMaterial = (MaterialPtr)MaterialManager.Singleton.Create(temp+"_RenderTextureMaterial", ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME);
            sheetMaterial.GetTechnique(0).GetPass(0).CreateTextureUnitState(filename);
            sheetMaterial.GetTechnique(0).GetPass(0).LightingEnabled = false;
            sheetMaterial.GetTechnique(0).GetPass(0).SetSceneBlending(SceneBlendType.SBT_TRANSPARENT_ALPHA);
            sheetMaterial.GetTechnique(0).GetPass(0).DepthCheckEnabled = false;
            overlay.MaterialName = sheetMaterial.Name;
            materials.Add(sheetMaterial.Name);
            sheetMaterial.Dispose();
            return overlay;
        }

        public override void Enter()
        {
            // Restarting the counter reuses names that were freed when Exit destroyed all overlay
            // elements.
            counter = 0;
            escWait = 1.0f;
            CEDebug.WriteLine("Initting");

            if (sceneMgr == null)
            {
                sceneMgr = rootApp.mRoot.CreateSceneManager(SceneType.ST_GENERIC, "EmptySceneManager");
                camera = sceneMgr.CreateCamera("MenuCam");
                camera.AutoAspectRatio = true;

            }

            // Create one viewport, entire window
            if (rootApp.window.NumViewports > 0)
            {
                // Reuses the first existing viewport, stretched over the whole window and pointed
                // at the menu camera; if the window has no viewport, one is added.
                viewport = rootApp.window.GetViewport((ushort)0);
                viewport.SetDimensions(0, 0, 1, 1);
                viewport.Camera = camera;
            }
            else
            {
                viewport = rootApp.window.AddViewport(camera);
            }

            // The splash is set up only on the first entry.
            if (firstTime)
            {

                #region Splash
                {
                    //FIRST - Load our splash screen logo
                    string splashImageFilename = "gcslogo.png";
                    overlayContainerSplash = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", "Splash");

                    overlayContainerSplash.MetricsMode = Mogre.GuiMetricsMode.GMM_RELATIVE;
                    overlayContainerSplash.SetPosition(0, 0);
                    overlayContainerSplash.SetDimensions(1, 1);

                    // The splash texture comes from the General group, and its material, unlike
                    // the menu images, has no alpha blending.
                    TextureManager.Singleton.Load(splashImageFilename, "General", TextureType.TEX_TYPE_2D, 0);

                    MaterialPtr sheetMaterial = (MaterialPtr)MaterialManager.Singleton.Create(
                                                    "Splash" + "_RenderTextureMaterial", ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME);
                    sheetMaterial.GetTechnique(0).GetPass(0).CreateTextureUnitState(splashImageFilename);
                    sheetMaterial.GetTechnique(0).GetPass(0).LightingEnabled = false;
                    sheetMaterial.GetTechnique(0).GetPass(0).DepthCheckEnabled = false;
                    overlayContainerSplash.MaterialName = sheetMaterial.Name;
                    materials.Add(sheetMaterial.Name);
                    sheetMaterial.Dispose();

                    // Create an overlay, and add the panel
                    overlaySplash = OverlayManager.Singleton.Create("Splash/Overlay");
                    // Z order 560 places the splash above the title (10) and below backoverlay
                    // (650).
                    overlaySplash.ZOrder = 560;
                    overlaySplash.Add2D(overlayContainerSplash);




                    // Show the overlay
                    overlaySplash.Show();

                    splashTime = DateTime.Now;
                    // Renders the window once so the splash appears before the rest of the menu
                    // loads.
                    rootApp.window.Update();
                }
                #endregion

            }
            CEDebug.WriteLine("Loaded logo");

            SetupBackground();

            // The GUI manager is sized in viewport pixels, the same space that mousePoint is
            // clamped to.
            guiManager = new MQuickGUI.GUIManager((uint)viewport.ActualWidth, (uint)viewport.ActualHeight);
            sheetMain = guiManager.createSheet();
            rootApp.ShowDebugOverlay = false;



            //First Row
            float yPos = .07f;
            // Button layout in relative units: columns at x 0.073, 0.387 and 0.701, rows at y
            // 0.17, 0.47 and 0.77, and each cell 0.2226 wide and 0.167 high.
            float width = .22260872f;
            float height = .16695653f;
            float xPad = .015f;

            // The gray versions start visible. The first character of each name drives click
            // handling, so names starting with the digits 1 to 7 select levels.
            AddImage(sheetMain, "1-gray.png", new Vector4(xPad + .058f, .10f + yPos, width, height), true);
            AddImage(sheetMain, "2-gray.png", new Vector4(xPad + .372f, .10f + yPos, width, height), true);
            AddImage(sheetMain, "3-gray.png", new Vector4(xPad + .686f, .10f + yPos, width, height), true);
            AddImage(sheetMain, "4-gray.png", new Vector4(xPad + .058f, .40f + yPos, width, height), true);
            AddImage(sheetMain, "5-gray.png", new Vector4(xPad + .372f, .40f + yPos, width, height), true);
            AddImage(sheetMain, "6-gray.png", new Vector4(xPad + .686f, .40f + yPos, width, height), true);
            AddImage(sheetMain, "quit-gray.png", new Vector4(xPad + .058f, .70f + yPos, width, height), true);
            AddImage(sheetMain, "7-gray.png", new Vector4(xPad + .372f, .70f + yPos, width, height), true);
            AddImage(sheetMain, "credits-gray.png", new Vector4(xPad + .686f, .70f + yPos, width, height), true);

            // The colour versions share the gray rectangles and stay hidden until hovered.
            AddImage(sheetMain, "1-color.png", new Vector4(xPad + .058f, .10f + yPos, width, height), false);
            AddImage(sheetMain, "2-color.png", new Vector4(xPad + .372f, .10f + yPos, width, height), false);
            AddImage(sheetMain, "3-color.png", new Vector4(xPad + .686f, .10f + yPos, width, height), false);
            AddImage(sheetMain, "4-color.png", new Vector4(xPad + .058f, .40f + yPos, width, height), false);
            AddImage(sheetMain, "5-color.png", new Vector4(xPad + .372f, .40f + yPos, width, height), false);
            AddImage(sheetMain, "6-color.png", new Vector4(xPad + .686f, .40f + yPos, width, height), false);
            AddImage(sheetMain, "quit-color.png", new Vector4(xPad + .058f, .70f + yPos, width, height), false);
            AddImage(sheetMain, "7-color.png", new Vector4(xPad + .372f, .70f + yPos, width, height), false);
            AddImage(sheetMain, "credits-color.png", new Vector4(xPad + .686f, .70f + yPos, width, height), false);

            // LevelsComplete indices 0 to 6 map to buttons 1 to 7; index 6 goes to the middle of
            // the bottom row, where button 7 sits.
            if (((GameAppValvozo)rootApp).LevelsComplete[0]) AddBeat(xPad + .058f, .10f + yPos, width, height);
            if (((GameAppValvozo)rootApp).LevelsComplete[1]) AddBeat(xPad + .372f, .10f + yPos, width, height);
            if (((GameAppValvozo)rootApp).LevelsComplete[2]) AddBeat(xPad + .686f, .10f + yPos, width, height);
            if (((GameAppValvozo)rootApp).LevelsComplete[3]) AddBeat(xPad + .058f, .40f + yPos, width, height);
            if (((GameAppValvozo)rootApp).LevelsComplete[4]) AddBeat(xPad + .372f, .40f + yPos, width, height);
            if (((GameAppValvozo)rootApp).LevelsComplete[5]) AddBeat(xPad + .686f, .40f + yPos, width, height);
            if (((GameAppValvozo)rootApp).LevelsComplete[6]) AddBeat(xPad + .372f, .70f + yPos, width, height); 

            // Hooked here and unhooked in Exit, so each Enter adds it again.
            rootApp.mRoot.FrameStarted += new FrameListener.FrameStartedHandler(mRoot_FrameStarted);
            mousePoint = new Vector2(viewport.ActualWidth / 2, viewport.ActualHeight / 2);

            // Both multipliers come from the height; a 1200-pixel-high viewport gives 2 for each.
            xMult = viewport.ActualHeight/600.0f;
            yMult = viewport.ActualHeight/600.0f;

            // Clears any position, mouse state and held button left over from the previous state,
            // so no click carries into the menu.
            guiManager.injectMousePosition(0, 0);
            rootApp.inputMouse.MouseState.Clear();
            guiManager.injectMouseButtonUp(MOIS.MouseButtonID.MB_Left);
            leftButtonDown = false;

            // Later entries have no splash, so the sheet, title, marks and cursor appear at once.
            // On the first entry the frame handler shows them when the splash ends.
            if (!firstTime)
            {
                guiManager.setActiveSheet(sheetMain);
                title.Show();
                staticlevels.Show();
                guiManager.createMouseCursor(new Mogre.Vector2(32, 32));
            }
            firstTime = false;

        }

        /// <summary>
        /// Per-frame driver. Returning false ends the Ogre render loop, which happens only on
        /// shutdown.
        /// </summary>
        private bool mRoot_FrameStarted(FrameEvent evt)
        {
            if (shutdown)
            {
                RemoveImages();
                rootApp.SetClosing();
                return false;
            }

            // Example: if the splash started at time t, then at t plus 3 seconds the splash is
            // hidden and the menu shown. splashTime then goes back to MinValue, so this block runs
            // only once.
            if (splashTime != DateTime.MinValue && DateTime.Now.Subtract(splashTime).Seconds >= splashLength)
            {
                overlayContainerSplash.Hide();
                overlaySplash.Hide();

                guiManager.setActiveSheet(sheetMain);
                title.Show();
                staticlevels.Show();
                guiManager.createMouseCursor(new Mogre.Vector2(32, 32));
                splashTime = DateTime.MinValue;
            }

            rootApp.inputKeyboard.Capture();
            rootApp.inputMouse.Capture();
            escWait -= evt.timeSinceLastFrame;
            // Escape is ignored for the first second after Enter.
            if (rootApp.inputKeyboard.IsKeyDown(MOIS.KeyCode.KC_ESCAPE) && escWait < 0)
            {
                shutdown = true;
                RemoveImages();
                rootApp.SetClosing();
                return false;
            }

            guiManager.injectTime(evt.timeSinceLastFrame);

            // Relative mouse motion scaled by the height over 600.
            float ox = rootApp.inputMouse.MouseState.X.rel * xMult;
            float oy = rootApp.inputMouse.MouseState.Y.rel * yMult;

            GamePadState gamepad1 = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One);
            if (gamepad1.IsConnected)
            {
                // Both sticks add to the motion, and y is negated because stick up is positive
                // while screen y grows downward. Full deflection adds 4*1*1/2 = 2 pixels per frame
                // on a 600-pixel-high viewport, and 8 on a 1200-pixel-high one.
                ox += gamepad1.ThumbSticks.Right.X * 4 * xMult * xMult/2.0f;
                oy += -gamepad1.ThumbSticks.Right.Y * 4 * xMult * xMult/2.0f;

                ox += gamepad1.ThumbSticks.Left.X * 4 * xMult * xMult/2.0f;
                oy += -gamepad1.ThumbSticks.Left.Y * 4 * xMult * xMult/2.0f;
            }

            // The GUI receives the relative move first, then the clamped absolute position; a
            // point at x -5, for example, is pinned to 0.
            guiManager.injectMouseMove((int)ox, (int)oy);
            mousePoint.x += ox;
            mousePoint.y += oy;
            if (mousePoint.x < 0)
                mousePoint.x = 0;
            else if (mousePoint.x > viewport.ActualWidth)
                mousePoint.x = viewport.ActualWidth;
            if (mousePoint.y < 0)
                mousePoint.y = 0;
            else if (mousePoint.y > viewport.ActualHeight)
                mousePoint.y = viewport.ActualHeight;
            guiManager.injectMousePosition((int)mousePoint.x, (int)mousePoint.y);

            bool clickDown = rootApp.inputMouse.MouseState.ButtonDown(MOIS.MouseButtonID.MB_Left);
            if (gamepad1.IsConnected)
            {
                // Pulling the right trigger past halfway counts as holding the left button.
                clickDown |= gamepad1.Triggers.Right > .5;
            }
            
            // Only transitions are injected: a press sends one button-down and a release sends one
            // button-up.
            if (clickDown)
            {
                if (!leftButtonDown)
                {
                    guiManager.injectMouseButtonDown(MOIS.MouseButtonID.MB_Left);
                }
                leftButtonDown = true;
            }
            else if (leftButtonDown)
            {
                guiManager.injectMouseButtonUp(MOIS.MouseButtonID.MB_Left);
                leftButtonDown = false;
            }

            if (leaving)
                return true;

            return true;
        }

        public override void Exit()
        {
            // Unhooks the frame handler that Enter added.
            rootApp.mRoot.FrameStarted -= mRoot_FrameStarted;
            RemoveImages();
            guiManager.getActiveSheet().hide();
            guiManager.getMouseCursor().hide();

            // Destroys every overlay and element, which frees the fixed names for the next Enter.
            // The debug panel script is then parsed again into the Bootstrap group so that
            // Core/DebugOverlay exists.
            OverlayManager.Singleton.DestroyAllOverlayElements();
            OverlayManager.Singleton.DestroyAll();

            //Restore the debug overlay
            DataStreamPtr ptr = ResourceGroupManager.Singleton.OpenResource("OgreDebugPanel.overlay");
            OverlayManager.Singleton.ParseScript(ptr, "Bootstrap");

            if (rootApp.ShowDebugOverlay)
            {
                Overlay overlay = OverlayManager.Singleton.GetByName("Core/DebugOverlay");
                overlay.Show();
            }
        }

        public override void Resume()
        {

        }

        public override void Init()
        {

        }

        /// <summary>
        /// Decodes a click from the first character of the image name. A digit n sets LevelNumber
        /// to n-1 (3-color.png gives 2) and switches to GameState. A name starting with credits
        /// switches to CreditsState, and one starting with quit sets shutdown, which is handled on
        /// the next frame.
        /// </summary>
        private void b_OnMouseButtonDown(object source, MouseEventArgs e)
        {
            if (source is MQuickGUI.Image)
            {
                string coolname = ((MQuickGUI.Image)source).getInstanceName();
                int num;
                if (int.TryParse(coolname[0].ToString(), out num))
                {
                    ((GameStateValvozo)rootApp.GameState).LevelNumber = num - 1;
                    leaving = true;
                    rootApp.inputMouse.MouseState.Clear();
                    ChangeState("GameState");
                }
                else if (coolname.StartsWith("credits"))
                {
                    leaving = true;
                    ChangeState("CreditsState");
                }
                else if (coolname.StartsWith("quit"))
                {
                    shutdown = true;
                }
            }
        }

        /// <summary>
        /// Hovering over a gray image hides it and shows its colour twin in the same place, for
        /// example 4-gray.png becomes 4-color.png.
        /// </summary>
        private void image_OnMouseEnter(object source, MouseEventArgs e)
        {
            if (source is MQuickGUI.Image)
            {
                string name = ((MQuickGUI.Image)source).getInstanceName();
                if (name.Contains("gray"))
                {
                    string color = name.Replace("gray", "color");
                    images[name].hide();
                    images[color].show();
                }
            }
        }

        /// <summary>
        /// Leaving a colour image swaps it back to its gray twin; with the enter handler, this
        /// keeps one image of each pair visible.
        /// </summary>
        private void image_OnMouseLeaves(object source, MouseEventArgs e)
        {
            if (source is MQuickGUI.Image)
            {
                string color = ((MQuickGUI.Image)source).getInstanceName();
                if (color.Contains("color"))
                {
                    string gray = color.Replace("color", "gray");
                    images[color].hide();
                    images[gray].show();
                }
            }
        }
    }
}
