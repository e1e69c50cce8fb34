using System;
using System.Windows.Forms;
using Mogre;
using MOIS;
using System.IO;
using IxmeRen.States;
using System.Drawing;

namespace IxmeRen
{
    /// <summary>
    /// This is the base 'Engine' class (designed for PC use where your program is the top level application).
    /// This handles all the basic functions like creating, the root, config dialog,
    /// inputs, resources, graphics and handling the shutdown process.
    /// Everything is built in ways to extend it as needed.
    /// Inspired by numerous examples for Ogre3D and Demos of the TV program.
    /// </summary>
    public class EngineApp
    {
        /// <summary> Ogre Root</summary>
        public Root mRoot;

        /// <summary> The main render window</summary>
        public RenderWindow window;

        #region MOIS as input manager for keyboard mouse inputs
        /// <summary>The input manager</summary>
        public InputManager inputManager;

        /// <summary>The keyboard</summary>
        public Keyboard inputKeyboard;

        ///<summary>The mouse</summary>
        public Mouse inputMouse;

        /// <summary>A joystick</summary>
        public JoyStick inputJoystick;
        #endregion MOIS

        #region debug ogre items
        /// <summary>The debug overlay</summary>
        protected Overlay debugOverlay;
        #endregion Debug

        /// <summary>
        /// Returned inverted from FrameStarted, so setting it true makes the render loop stop after
        /// the current frame.
        /// </summary>
        private bool shutDown = false;

        private bool rendering = false;
        private bool disposeAfterLoop = false;

        private StateManager stateMgr;
        #region needed for FrameStarted timings mostly
        protected float statDelay = 0;
        protected float debugTextDelay = 0;
        protected string mDebugText = "";
        #endregion needed for frame stuff

        #region property backing fields
        private bool configDialog = false;
        private Control embeddedWindow;
        private bool showDebugOverlay = false;
        private bool showMouseCursor = false;
        private Size size;
        #endregion

        /// <summary>
        /// The game state, read back through the GameState property.
        /// </summary>
        protected EngineGameState gameState = null;

        /// <summary>
        /// This class handles all the specifics to start and run the engine
        /// </summary>
        public EngineApp()
        {
            stateMgr = new StateManager(this);
        }

        public StateManager StateMgr { get { return stateMgr; } }

        public bool ShutDown { get { return shutDown; } set { shutDown = value; } }

        /// <summary>
        /// Call this before disposing the program or call SetClosing
        /// </summary>
        public void Dispose()
        {
            // Errors are swallowed so that Dispose can run when Initialize never got far enough to
            // create the root, and so that a second call, where mRoot is null, throws nothing.
            try{
            // clean up
            mRoot.Dispose();
            mRoot = null;
            }catch{}
        }

        #region Ogre Stuff
        public void WindowMovedOrResized()
        {
            window.WindowMovedOrResized();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Sets everything up. Call this before calling StartRendering, after
        /// you set options for such as ShowConfigDialog.
        /// </summary>
        public bool Initialize()
        {
            // The order matters. Resource locations need the root, and the window must exist
            // before resource groups are initialised and before input is bound to its handle.
            CreateRoot();

            DefineResources();

            // Returns false with no window created when the user cancels the config dialog or no
            // usable configuration exists.
            if (!SetupRenderSystem())
                return false;

            CreateRenderWindow();

            // Initialize Resources
            BeginInit();
            // BeginInit is called first, but EndInit is never called from here.
            InitResources();

            // adds context as Listener
            mRoot.FrameStarted += new FrameListener.FrameStartedHandler(this.FrameStarted);

            // Input is created only after the window exists because it needs a native window
            // handle.
            CreateInput();

            #region Debug
            debugOverlay = OverlayManager.Singleton.GetByName("Core/DebugOverlay");
            // A ShowDebugOverlay value set before Initialize takes effect here, because the
            // property setter skips the overlay while mRoot is null.
            if (showDebugOverlay) debugOverlay.Show();
            #endregion

            Init();
            return true;
        }

        ///<summary>Call this right before loading optional external resources</summary>
        protected virtual void BeginInit()
        {

        }

        ///<summary>Call this after loading optional external resources</summary>
        protected virtual void EndInit()
        {

        }

        public void StartRendering()
        {
            // Let's Go!
            StartRenderLoop();
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Called to perform initialization.
        /// </summary>
        public virtual void Init()
        {

        }
        #endregion

        #region Internal Ogre Stuff
        private void CreateRoot()
        {
            mRoot = new Root();
        }

        private void DefineResources()
        {
            ConfigFile cf = new ConfigFile();
            // Separators are tab, colon and equals. The final true trims whitespace around keys
            // and values.
            cf.Load("resources.cfg", "\t:=", true);
            ConfigFile.SectionIterator seci = cf.GetSectionIterator();

            // Go through all sections & settings in the file
            while (seci.MoveNext())
            {
                string secName = seci.CurrentKey;
                ConfigFile.SettingsMultiMap settings = seci.Current;
                foreach (System.Collections.Generic.KeyValuePair<string, string> pair in settings)
                {
                    string typeName = pair.Key;
                    string archName = pair.Value;
                    bool recursive = false;
                    // A location ending in the two characters backslash and r is added
                    // recursively, with that marker removed. For example "media\r" becomes "media"
                    // with recursive set to true. Replace strips every occurrence of the marker,
                    // not just the trailing one.
                    if (archName.EndsWith("\\r"))
                    {
                        archName = archName.Replace("\\r", "");
                        recursive = true;
                    }
                    ResourceGroupManager.Singleton.AddResourceLocation(archName, typeName, secName, recursive);
                }
            }
        }

        /// <summary>
        /// Returns true if the configs were setup ok. False if there was a problem
        /// </summary>
        protected virtual bool ShowConfigDialog()
        {
            return mRoot.ShowConfigDialog();
        }

        /// <summary>
        /// Creates the render window.
        /// </summary>
        protected virtual void CreateRenderWindow()
        {
            // An embedded control renders through its existing handle, so Initialise is called
            // without an auto-created window.
            if (embeddedWindow != null)
            {
                // Create the window if this is an embedded window
                mRoot.Initialise(false, "Main Ogre Window");
                NameValuePairList misc = new NameValuePairList();
                misc["externalWindowHandle"] = embeddedWindow.Handle.ToString();
                // Full screen is switched off and a fixed video mode is set here, before the
                // window is created, whatever the saved config says.
                mRoot.RenderSystem.SetConfigOption("Full Screen", "No");
                mRoot.RenderSystem.SetConfigOption("Video Mode", "640 x 480 @ 32-bit colour");
                // The 0, 0 size is given only as a placeholder; the render window takes its real
                // size from the external handle.
                window = mRoot.CreateRenderWindow("Main RenderWindow", 0, 0, false, misc);
            }
            else
            {
                // Normal window
                window = mRoot.Initialise(true, "Main Ogre Window");
            }
        }

        /// <summary>
        /// Returns true if the config were setup ok.
        /// </summary>
        protected virtual bool RestoreConfig()
        {
            return mRoot.RestoreConfig();
        }

        /// <summary>
        /// Returns true if the config were setup ok and false otherwise.
        /// </summary>
        private bool SetupRenderSystem()
        {
            bool foundIt = false;

            // A saved config is tried first unless the dialog was forced with ConfigDialog. If
            // restoring fails, the dialog is shown as a fallback.
            if (!configDialog && RestoreConfig())
            {
                foundIt = true;
            }

            if (!foundIt)
            {
                if (!ShowConfigDialog())
                {
                    return false;
                }
            }

            return true;
        }

        void InitResources()
        {
            // Set default mipmap level (NB some APIs ignore this)
            TextureManager.Singleton.DefaultNumMipmaps = 5;

            // initialise all resource groups, will load mesh data and parse scripts
            // by doing it all now, we ensure that either everything works, or the program aborts.
            ResourceGroupManager.Singleton.InitialiseAllResourceGroups();
        }
        #endregion

        #region Frame Animation Stuff
        private bool FrameStarted(FrameEvent evt)
        {
            // Stats refresh about once per second. The countdown only runs while it has not yet
            // gone below zero; if the overlay is hidden it sinks and stops there until the overlay
            // is shown again.
            if (statDelay < 0.0f && showDebugOverlay)
            {
                UpdateStats();
                statDelay = 1.0f;
            }
            else
            {
                statDelay -= evt.timeSinceLastFrame;
            }

            // Debug text is cleared on the frame after its delay runs out. A delay of exactly zero
            // is left alone, which keeps the current text shown indefinitely.
            if (debugTextDelay < 0.0f)
            {
                debugTextDelay = 0.0f;
                mDebugText = "";
            }
            else if (debugTextDelay > 0.0f)
            {
                debugTextDelay -= evt.timeSinceLastFrame;
            }

            // Returning false from a frame listener ends Root.StartRendering.
            return !shutDown;
        }
        #endregion

        #region Mouse Wheel/Moved events
        bool inputMouse_MouseMoved(MouseEvent arg)
        {
            return true;
        }
        #endregion

        /// <summary>If you do not want to use SetClosing but want to listen for closing events, you can hook using this event.</summary>
        public event EventHandler Closing;

        ///<summary>This should be called to close and shutdown the current instance</summary>
        public void SetClosing()
        {
            // The flag is set before disposing so that FrameStarted ends the loop. While the loop
            // runs, the root is disposed once it ends; otherwise it is disposed here before Closing
            // subscribers are raised.
            shutDown = true;
            if (rendering)
                disposeAfterLoop = true;
            else
                Dispose();
            if (Closing != null)
                Closing(this, new EventArgs());
        }

        #region debug outpust
        /// <summary>Dumps the statistics to the display</summary>
        private void UpdateStats()
        {
            String currFps = "Current FPS: ";
            String avgFps = "Average FPS: ";
            String bestFps = "Best FPS: ";
            String worstFps = "Worst FPS: ";
            String tris = "Triangle Count: ";

            // Errors are logged rather than thrown, so a missing overlay element cannot stop a
            // frame.
            try
            {
                OverlayElement guiAvg = OverlayManager.Singleton.GetOverlayElement("Core/AverageFps");
                OverlayElement guiCurr = OverlayManager.Singleton.GetOverlayElement("Core/CurrFps");
                OverlayElement guiBest = OverlayManager.Singleton.GetOverlayElement("Core/BestFps");
                OverlayElement guiWorst = OverlayManager.Singleton.GetOverlayElement("Core/WorstFps");

                RenderTarget.FrameStats stats = window.GetStatistics();
                guiAvg.Caption = avgFps + stats.AvgFPS;
                guiCurr.Caption = currFps + stats.LastFPS;
                guiBest.Caption = bestFps + stats.BestFPS
                    + " " + stats.BestFrameTime + " ms";
                guiWorst.Caption = worstFps + stats.WorstFPS
                    + " " + stats.WorstFrameTime + " ms";

                OverlayElement guiTris = OverlayManager.Singleton.GetOverlayElement("Core/NumTris");
                guiTris.Caption = tris + stats.TriangleCount;

                OverlayElement guiDebug = OverlayManager.Singleton.GetOverlayElement("Core/DebugText");
                if (mDebugText != null)
                    guiDebug.Caption = mDebugText;
            }
            catch (Exception e)
            {
                CEDebug.WriteLine(e);
            }
        }
        #endregion

        #region Rendering

        private void StartRenderLoop()
        {
            rendering = true;
            try
            {
                // A standalone window uses Ogre's own blocking loop. An embedded one pumps
                // WinForms messages between frames, which keeps the host form responsive. The loop
                // also checks mRoot for null because Dispose can be called while it runs.
                if (embeddedWindow == null)
                {
                    // In cases where we aren't neccesarily in a timer loop
                    mRoot.StartRendering();
                }
                else
                {
                    // Render, with some ankh keeping us from getting it stuck
                    while (mRoot != null && mRoot.RenderOneFrame())
                        Application.DoEvents();
                }
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show("Could not find: " + ex.FileName + "\n\n" +
                            ex.InnerException + "\n\n" + ex.FusionLog + "\n\n" + ex.Message);
            }
            catch (Exception ex)
            {
                CEDebug.WriteLine(ex);
                MessageBox.Show("Fatal error!:\n\n" + ex.ToString(), "Fatal error",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            rendering = false;
            if (disposeAfterLoop)
            {
                disposeAfterLoop = false;
                Dispose();
            }
        }
        #endregion

        /// <summary>
        /// The first chance this program has to create the inputs is doing things after the windows has been made (done in initialize)
        /// This must be called at a time when the windows is created
        /// </summary>
        private void CreateInput()
        {
            LogManager.Singleton.LogMessage("*** Initializing OIS ***");
            ParamList pl = new ParamList();

            IntPtr windowHnd;


            if (EmbeddedWindow != null)
            {
                // The input system needs a top-level window, so the code walks up the parents
                // until it reaches the Form. A control with no Form ancestor would throw on a null
                // parent.
                if (!(EmbeddedWindow is Form))
                {
                    Control t = (Control)EmbeddedWindow.Parent;
                    while (!(t is Form)) t = (Control)t.Parent;
                    windowHnd = t.Handle;
                }
                else
                    windowHnd = EmbeddedWindow.Handle;
            }
            else
            {
                CEDebug.WriteLine("Window: (" + window.Width + ", " + window.Height + ")");
                window.GetCustomAttribute("WINDOW", out windowHnd);
            }

            pl.Insert("WINDOW", windowHnd.ToString());

            // When the system cursor is shown, the mouse is opened foreground and non-exclusive so
            // Windows keeps drawing its cursor and other windows still get mouse input.
            if (showMouseCursor)
            {
                pl.Insert("w32_mouse", "DISCL_FOREGROUND");
                pl.Insert("w32_mouse", "DISCL_NONEXCLUSIVE");      
            }

            try
            {
                inputManager = InputManager.CreateInputSystem(pl);
                inputKeyboard = (Keyboard)inputManager.CreateInputObject(MOIS.Type.OISKeyboard, true);
                inputMouse = (Mouse)inputManager.CreateInputObject(MOIS.Type.OISMouse, true);
                // The mouse is given the window size so its absolute coordinates are clamped to
                // the window.
                MouseState_NativePtr state = inputMouse.MouseState;
                state.width = (int)window.Width;
                state.height = (int)window.Height;
            }
            catch (Exception ex)
            {
                // On failure the inputs stay null or half-created, and the engine carries on
                // running.
                CEDebug.WriteLine(OgreException.LastException.FullDescription);
                MessageBox.Show("Failed to create inputs:\n" + ex);
            }
        }

        /// <summary>
        /// If set true, the root will display a configuration dialog windows, 
        /// which allows the user to set rendersystem options.
        /// Note that this will only be displayed if the user has not already selected
        /// and configured a render system, in the ogre.cfg file present in the working directory. 
        /// The floowing is an example of how configuration settings may be stored:
        /// <code>
        /// Render Subsystem=Direct3D8 Rendering Subsystem 
        /// [Direct3D8 Rendering Subsystem]
        /// Full Screen=24 bit/800x600 @ 60Hz
        /// Allow NVPerfHUD=No
        /// [OpenGL Rendering Subsystem]
        /// Full Screen=Yes
        /// Frequency=75
        /// Colour Depth=32
        /// Use Stencil=No
        /// Display Frequency=75
        /// VSync=No
        /// FSAA=1
        /// </code>
        /// You should add other render system sections on further lines for any other drivers which
        /// your particular application supports. Available options for each supported driver
        /// within the configuration dialog by default are as follows:
        /// <table>
        ///     <tr><th>Option</th><th>Direct3D</th><th>OpenGL</th><th>Allowed Values</th></tr>
        ///     <tr><td>Full Screen</td><td>Yes</td><td>Yes</td><td>Yes,No</td></tr>
        ///     <tr><td>Allow NVPerfHUD</td><td>Yes</td><td>No</td><td>Yes,No (Adds option to use NVIDIA PerfHUD)</td></tr>
        ///     <tr><td>Colour Depth</td><td>No</td><td>Yes</td><td>16,32</td></tr>
        ///     <tr><td>VSync</td><td>No</td><td>Yes</td><td>Yes,No</td></tr>
        ///     <tr><td>Floating Point Mode</td><td>Yes</td><td>No</td><td>Fastest,Consistent</td></tr>
        ///     <tr><td>FSAA</td><td>Yes</td><td>Yes</td><td>Depends on Subsystem configuration.</td></tr>
        /// </table>
        /// </summary>
        public bool ConfigDialog { get { return configDialog; } set { configDialog = value; } }
        /// <summary>
        /// If this control is not null, this will be the render window instead of
        /// the one that is auto generated
        /// </summary>
        public Control EmbeddedWindow { get { return embeddedWindow; } set { embeddedWindow = value; } }

        public bool ShowDebugOverlay
        {
            get { return showDebugOverlay; }
            set
            {
                showDebugOverlay = value;
                // Before Initialize the overlay does not exist yet, so the value is only stored
                // here and applied during Initialize.
                if (mRoot != null)
                {
                Overlay o = OverlayManager.Singleton.GetByName("Core/DebugOverlay");

                if (showDebugOverlay)
                    o.Show();
                else
                    o.Hide();
            }
            }
        }

        public bool ShowMouseCursor { get { return showMouseCursor; } set { showMouseCursor = value; } }

        private bool supportsSound = true;

        /// <summary>
        /// Set this to false on startup to disable the automatic Sound Manager creation (if you don't need sound)
        /// </summary>
        public bool SupportsSound { get { return supportsSound; } set { supportsSound = value; } }

        /// <summary>The size of the window</summary>
        public Size Size { get { return size; } set { size = value; } }

        public EngineGameState GameState
        {
            get { return gameState; }
            set { gameState = value; }
        }
    }
}
