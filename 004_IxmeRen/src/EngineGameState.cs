using System;
using System.Collections.Generic;
using System.IO;
using Mogre;
using MogreNewt;
using MOIS;

namespace IxmeRen
{
   /// <summary>
   /// Game state helper class
   /// 
   /// Inherited by a TestLevelState or similar true state class. Handles all level-based tasks, 
   /// including the updating of the Newton world.
   /// Handles rendering and (some) input for normal levels. If you are doing things that are not
   /// your typical game, such as a minimenu inside your level, you may want to make your own
   /// state object and not inherit from this.
   /// Creates scene manager, default camera, world, and the material manager.
   /// Calls CreateScene and HandleInput.
   /// This is stille "old" e-gamestate, so try using States.State, when possible
   /// </summary>
   public class EngineGameState : States.State
   {
      #region Variables

      /// <summary>
      /// Value of the counter
      /// </summary>
      private int counter = 0;
      /// <summary>
      /// The app that runs the rest of the game
      /// </summary>
      private EngineApp mRootApp = null;

      /// <summary>
      /// The next identifier to be used
      /// </summary>
      public int Counter
      {
         // Post-increment: each read returns the current value and then advances it. Reads give 0,
         // 1, 2, and so on, so even a debugger watch uses up an identifier.
         get { return counter++; }
      }

      /// <summary>
      /// The app that runs the rest of the game
      /// </summary>
      public EngineApp RootApp
      {
         get { return mRootApp; }
         set { mRootApp = value; }
      }

      /// <summary>
      /// The time step used for each physics update
      /// </summary>
      public static float UpdateTime
      {
         get { return updateTime; }
      }

      public Dictionary<string, DestructibleMaterial> MaterialWoodTable
      {
         get { return materialWoodTable; }
      }

      #endregion

      /// <summary>
      /// basic time that should be simulated
      /// </summary>
      const int NEWTON_FRAMERATE = 60;

      static float updateTime = 1f / NEWTON_FRAMERATE;

      /// <summary>
      /// Help for calculating the newton time
      /// </summary>
      private float physicsElapsedTime = 0;

      /// <summary>
      /// Pointer to the newton world
      /// </summary>
      private MogreNewt.World world;

      /// <summary>
      /// Pointer to the scene manager
      /// </summary>
      protected SceneManager sceneMgr;

      /// <summary>
      /// Wood material pair
      /// </summary>
      private MaterialPair pairWood;
      private MaterialPair pairMetal;

      /// <summary>
      /// A wood/non contact callback to detect collisions through MogreNewt events
      /// </summary>
      private MaterialWoodContactDefaultCallback callbackWood;
      private MaterialMetalContactDefaultCallback callbackMet;

      /// <summary>
      /// The controls
      /// </summary>
      public Controls controls;

      public KeyControl ControlQuit;
      public KeyControl ControlShowLines;
      public KeyControl ControlRenderingMode;
      public KeyControl ControlTextureSettings;
      public KeyControl ControlShowBoundingBoxes;
      public KeyControl ControlToggleOverlay;

      public bool IsShutdown
      {
         get { return shutdown; }
      }

      public bool IsDestructing
      {
         get { return shutdown || destructing; }
      }

      private Mogre.TextureFilterOptions filtering = TextureFilterOptions.TFO_BILINEAR;
      private uint aniso = 1;

      /// <summary>
      /// For sound effects
      /// </summary>
      public EngineSound Sound;

      /// <summary>
      /// Whether the game is paused
      /// </summary>
      public bool Paused = false;

      /// <summary>
      /// Level file to load
      /// </summary>
      public string LevelFile;
      /// <summary>
      /// Scene file to load
      /// </summary>
      public string SceneFile;

      /// <summary>
      /// Level data handler
      /// </summary>
      protected LevelData levelData = null;

      /// <summary>
      /// Whether we are forced to shutdown. If this is true, all data
      /// must be destroyed immediately
      /// </summary>
      private bool shutdown = false;

      /// <summary>
      /// Whether we are destructing the level at the end of this update.
      /// This variable is true during the update where the destruct event
      /// will run, and should be considered completely destructed after 
      /// that update. This variable is used for destructing after timer events,
      /// trigger events, et c.
      /// </summary>
      protected bool destructing = false;

      public float TotalElapsedTime
      {
         get { return totalElapsedTime; }
         set { totalElapsedTime = value; }
      }

      /// <summary>
      /// Whether the scene has been initialized
      /// </summary>
      private bool initialized = false;

      /// <summary>
      /// Time that is waited until the next switch of a mode 
      /// can be made (so it doesn't switch too fast).
      /// It is currently set to 1 second
      /// </summary>
      private float toggleDelay = 1.0f;

      /// <summary>
      /// Debug data
      /// </summary>
      public DebugData debugData;

      /// <summary>
      /// Total time elapsed while non-paused
      /// </summary>
      private float totalElapsedTime = 0;

      public bool InputEnabled
      {
         get { return inputEnabled; }
         set { inputEnabled = value; }
      }

      private bool inputEnabled = true;
      private bool inputWasEnabled = true;

      #region Wood and metal

      /// <summary>
      /// Random number generator for the game (shouldnt be used for networked games and similar like that)
      /// </summary>
      public static Random Rand = new Random();

      private Dictionary<string, DestructibleMaterial> materialWoodTable =
         new Dictionary<string, DestructibleMaterial>();

      /// <summary>
      /// The material ID manager
      /// </summary>
      private MaterialIDManager materialIDManager;

      public MaterialIDManager MaterialIDManager
      {
         get { return materialIDManager; }
      }


      #endregion

      #region Events

      /// <summary>
      /// The event manager
      /// </summary>
      protected IxmeRen.Events.EventManager eventManager;

      /// <summary>
      /// The event manager
      /// </summary>
      public IxmeRen.Events.EventManager EventManager
      {
         get { return eventManager; }
      }

      #endregion

      #region Scene-specific variables

      /// <summary>
      /// Pointer to the scene manager
      /// </summary>
      public SceneManager SceneMgr
      {
         get { return sceneMgr; }
         set { sceneMgr = value; }
      }
      /// <summary>
      /// The camera
      /// </summary>
      protected Camera camera;
      /// <summary>
      /// The camera
      /// </summary>
      public Camera Camera
      {
         get { return camera; }
         set { camera = value; }
      }
      /// <summary>
      /// The main viewport
      /// </summary>
      protected Viewport viewport;
      /// <summary>
      /// The main viewport
      /// </summary>
      public Viewport Viewport
      {
         get { return viewport; }
         set { viewport = value; }
      }
      /// <summary>
      /// The newton world
      /// </summary>
      public MogreNewt.World World
      {
         get { return world; }
      }

      #endregion

      #region Constructors and helpers

      public EngineGameState(EngineApp rootApp)
         : base("GameState")
      {
         mRootApp = rootApp;

         if (rootApp.SupportsSound)
         {
            Sound = new EngineSound();
            Sound.Initialize(5);
         }
         else
            Sound = null;
      }

      /// <summary>
      /// Alternative constructor that takes an id. THIS IS NOT RECOMMENDED
      /// </summary>
      public EngineGameState(EngineApp rootApp, string name)
         : base(name)
      {
         mRootApp = rootApp;
      }

      /// <summary>
      /// The mRoot instance
      /// </summary>
      public Root mRoot
      {
         get
         {
            return mRootApp.mRoot;
         }
      }

      /// <summary>
      /// The input joystick
      /// </summary>
      public MOIS.JoyStick mInputJoystick
      {
         get { return mRootApp.inputJoystick; }
      }
      /// <summary>
      /// The input keyboard
      /// </summary>
      public MOIS.Keyboard mInputKeyboard
      {
         get { return mRootApp.inputKeyboard; }
      }
      /// <summary>
      /// The input mouse
      /// </summary>
      public MOIS.Mouse mInputMouse
      {
         get { return mRootApp.inputMouse; }
      }
      /// <summary>
      /// The render window
      /// </summary>
      public RenderWindow mRenderWindow
      {
         get
         {
            return mRootApp.window;
         }
      }
      #endregion

      #region Clear and destroy methods
      /// <summary>
      /// Clear everything. Must not have a Go-sequence before calling this
      /// </summary>
      public virtual void Clear()
      {
         // Clear can be reached from LoadLevel before anything was created. The flag makes that
         // first call do nothing.
         if (!initialized)
            return;

         CEDebug.WriteLine("Clearing everything");

         totalElapsedTime = 0;

         eventManager.Clear();

         if (Sound != null)
            Sound.Clear();

         controls.Clear();

         #region clear newton world (mogre/newton)

         // The Newton world and its debugger are torn down before the Ogre scene. The debugger's
         // own materials are then removed by name, so the next CreateScene_Internal can create
         // them again without name clashes.
         world.Dispose();
         world = null;

         MogreNewt.Debugger.Instance.DeInit();
         MogreNewt.Debugger.Instance.Dispose();

         MaterialManager.Singleton.Remove("__OgreNewt__Debugger__Green__");
         MaterialManager.Singleton.Remove("__OgreNewt__Debugger__Red__");
         MaterialManager.Singleton.Remove("DebugMaterialRed");
         MaterialManager.Singleton.Remove("DebugMaterialBlue");
         MaterialManager.Singleton.Remove("DebugMaterialGreen");

         #endregion

         #region clear mogre and other stuff

         CEDebug.WriteLine("usage before1: " + MeshManager.Singleton.MemoryUsage);

         levelData.Dispose();

         #region Clear unused

         MaterialManager.Singleton.UnloadUnreferencedResources();

         #endregion

         // The scene manager is disposed and set to null. Any frame handler that runs after Clear,
         // and before a new scene is created, must not use sceneMgr.
         sceneMgr.ClearScene();

         // delete animations
         sceneMgr.DestroyAllAnimations();
         sceneMgr.DestroyAllBillboardSets();
         sceneMgr.DestroyAllEntities();
         sceneMgr.DestroyAllLights();
         sceneMgr.DestroyAllStaticGeometry();
         sceneMgr.DestroyAllMovableObjects();

         sceneMgr.Dispose();
         sceneMgr = null;

         // All overlays are destroyed, including the debug panel. The panel script is parsed again
         // so Core/DebugOverlay exists for the next level.
         OverlayManager.Singleton.DestroyAllOverlayElements();
         OverlayManager.Singleton.DestroyAll();

         // Re-add the default/debug stuff
         DataStreamPtr streamPtr = ResourceGroupManager.Singleton.OpenResource("OgreDebugPanel.overlay");
         OverlayManager.Singleton.ParseScript(streamPtr, "Bootstrap");

         if (mRootApp.ShowDebugOverlay)
         {
            Overlay overlay = OverlayManager.Singleton.GetByName("Core/DebugOverlay");
            overlay.Show();
         }

         #endregion

         initialized = false;
         // Forces collection so managed wrappers of the destroyed native objects get finalized
         // before the next level loads.
         GC.Collect();
      }
      #endregion

      /// <summary>
      /// Shut mogre and Newton down immediately
      /// </summary>
      public void ShutDown()
      {
         // The flag is set before Clear so that frame callbacks already underway see shutdown and
         // stop.
         shutdown = true;
         
         Clear();

         mRootApp.SetClosing();
      }

      /// <summary>
      /// Marks the level to be destructed at the end of the current update
      /// </summary>
      public void Destruct()
      {
         destructing = true;
      }

      public void Dispose()
      {
      }

      public void Go()
      {
         Go(false);
      }

      public override void Enter()
      {
         Go(false);
      }

      /// <summary>
      /// pausedEvents is passed to the event manager only when no LevelFile is set. LoadLevel
      /// always starts events unpaused.
      /// </summary>
      public void Go(bool pausedEvents)
      {
         totalElapsedTime = 0;

         CEDebug.WriteLine("Load level");
         if (LevelFile != null)
         {
            LoadLevel(LevelFile);
         }
         else
         {
            CEDebug.WriteLine("Create scene internal");
            CreateScene_Internal();
            CEDebug.WriteLine("Create scene");
            CreateScene();
            eventManager.Go(pausedEvents);
            CEDebug.WriteLine("Create scene done");
            CreateScene_Done(pausedEvents);
         }

         // Frame listeners are added on every Go and removed only in Exit. Calling Go twice adds
         // Scene_FrameStarted twice.
         CreateFrameListeners_Internal();
         CreateFrameListeners();
      }

      public delegate void FrameHandler(float elapsedTime);

      protected void CreateScene_Internal()
      {
         destructing = false;

         #region scene manager/world init

         #region world init

         world = new World();
         // Bodies that leave this box, 100000 units from the origin on each axis, raise LeaveWorld
         // and are destroyed in World_LeaveWorld.
         world.SetWorldSize(new AxisAlignedBox(-100000, -100000, -100000, 100000, 100000, 100000));

         #endregion

         #region scene manager init

         sceneMgr = mRoot.CreateSceneManager(SceneType.ST_GENERIC);
         levelData = new LevelData(this);

         #endregion

         #region camera and viewport init

         camera = sceneMgr.CreateCamera("DefaultCam");

         camera.AutoAspectRatio = true;

         // An existing first viewport is reused with the new camera instead of adding a second
         // one. This matters when a level is reloaded.
         if (mRenderWindow.NumViewports > 0)
         {
            viewport = mRenderWindow.GetViewport(0);
            viewport.Camera = camera;
            mRenderWindow.Update();
         }
         else
            viewport = mRenderWindow.AddViewport(camera);

         #endregion

         #region world debugger

         Debugger.Instance.Init(SceneMgr);
         world.SetSolverModel(MogreNewt.World.SolverModelMode.Adaptive);

         #endregion

         #region create material pairs

         // "Object" is the default material. Wood and metal contacts against it get the callbacks
         // below. Other pairs are added in CreateScene_Done.
         materialIDManager = new MaterialIDManager(world);

         MaterialID default1 = materialIDManager.AddNewID("Object");
         MaterialID wood = materialIDManager.AddNewID("Wood");
         MaterialID metal = materialIDManager.AddNewID("Metal");

         pairWood = materialIDManager.AddNewPair(default1, wood);
         callbackWood = new MaterialWoodContactDefaultCallback();
         pairWood.SetContactCallback(callbackWood);

         pairMetal = materialIDManager.AddNewPair(default1, metal);
         callbackMet = new MaterialMetalContactDefaultCallback();
         pairMetal.SetContactCallback(callbackMet);

         #endregion

         #region listen for body leaving world event

         // This handler is added again on every new World. Each world is disposed in Clear, so
         // only the current one raises it.
         World.LeaveWorld += new LeaveWorldEventHandler(World_LeaveWorld);

         #endregion

         #region controls

         controls = new Controls(this);

         ControlQuit = new KeyControl("Quit");
         ControlShowLines = new KeyControl("ShowLines");
         ControlRenderingMode = new KeyControl("RenderingMode");
         ControlTextureSettings = new KeyControl("TextureSettings");
         ControlShowBoundingBoxes = new KeyControl("ShowBoundingBoxes");
         ControlToggleOverlay = new KeyControl("ToggleOverlay");

         #endregion

         #region GUI

         OverlayContainer textPanel = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", "TextPanel");
         textPanel.MetricsMode = GuiMetricsMode.GMM_PIXELS;
         textPanel.SetPosition(10, 10);
         textPanel.SetDimensions(100, 100);

         TextAreaOverlayElement text = (TextAreaOverlayElement)OverlayManager.Singleton.CreateOverlayElement("TextArea", "TextAreaDebug");
         text.MetricsMode = GuiMetricsMode.GMM_PIXELS;
         text.SetPosition(0, 100);
         text.SetDimensions(100, 100);
         text.Caption = "";
         text.CharHeight = 16;
         text.FontName = "BlueHighway";
         text.ColourBottom = new ColourValue(0.3f, 0.5f, 0.3f);
         text.ColourTop = new ColourValue(0.5f, 0.7f, 0.5f);

         // The overlay name "TextArea" must be unique. Clear destroys all overlays, which lets
         // this run again on reload.
         Overlay overlay = OverlayManager.Singleton.Create("TextArea");
         overlay.Add2D(textPanel);
         overlay.ZOrder = (ushort)1;
         textPanel.AddChild(text);
         overlay.Show();

         #endregion

         #region create event manager and level

         eventManager = new IxmeRen.Events.EventManager(this, world);

         debugData = new DebugData(this);

         #endregion

         #region create basic material alternatives

         MaterialPtr m = (MaterialPtr)MaterialManager.Singleton.Create("DebugMaterialBlue", "debugger");
         m.ReceiveShadows = false;
         m.GetTechnique(0).SetLightingEnabled(true);
         m.GetTechnique(0).GetPass(0).SetDiffuse(0, 0, 1, 0);
         m.GetTechnique(0).GetPass(0).SetAmbient(0, 0, 1);
         m.GetTechnique(0).GetPass(0).SetSelfIllumination(0, 0, 1);

         m = (MaterialPtr)MaterialManager.Singleton.Create("DebugMaterialGreen", "debugger");
         m.ReceiveShadows = false;
         m.GetTechnique(0).SetLightingEnabled(true);
         m.GetTechnique(0).GetPass(0).SetDiffuse(0, 1, 0, 0);
         m.GetTechnique(0).GetPass(0).SetAmbient(0, 1, 0);
         m.GetTechnique(0).GetPass(0).SetSelfIllumination(0, 1, 0);

         m = (MaterialPtr)MaterialManager.Singleton.Create("DebugMaterialRed", "debugger");
         m.ReceiveShadows = false;
         m.GetTechnique(0).SetLightingEnabled(true);
         m.GetTechnique(0).GetPass(0).SetDiffuse(1, 0, 0, 0);
         m.GetTechnique(0).GetPass(0).SetAmbient(1, 0, 0);
         m.GetTechnique(0).GetPass(0).SetSelfIllumination(1, 0, 0);

         #endregion

         // initialized is set only after everything that Clear tears down exists. If this method
         // fails partway, Clear will skip cleanup.
         initialized = true;
      }

      /// <summary>
      /// Use for adding objects that should be added after
      /// the extra level has been added. Used for event volumes
      /// 
      /// You need to call events go() to use events .
      /// </summary>
      public virtual void CreateScene()
      {

      }

      /// <summary>
      /// Called after all scene initialization is done, so that
      /// it can start parsing material id's as the pairs are added
      /// </summary>
      public virtual void CreateScene_Done(bool pausedEvents)
      {
         // This runs after the scene and level are built, so that every material ID known by then
         // gets an event-volume pair.
         List<MaterialPair> mps = materialIDManager.AddAllPairsWithID(materialIDManager.GetMaterialID("EventVolumeMaterialID"));

         foreach (MaterialPair mp in mps)
         {
            mp.SetContactCallback(new EventVolumeCallback());
         }
      }

      void World_LeaveWorld(World sender, Body body)
      {
         #region If the body has a userdata that is a CreationObject, destroy that instead
         // A CreationObject cleans up its own body and node. The raw disposal below is only for
         // bodies without one.
         if (body.UserData != null && body.UserData is CreationObject)
         {
            ((CreationObject)body.UserData).Destroy();
            return;
         }
         #endregion

         Node node = body.OgreNode;
         
         if(node != null)
         {
            // The body is disposed before its node is destroyed. Bodies without a node are left in
            // place.
            body.Dispose();
            SceneMgr.DestroySceneNode(node.Name);
         }
      }

      #endregion
      #region State methods

      public override bool Pause()
      {
         Paused = true;
         return true;
      }

      public override void Resume()
      {
         Paused = false;
      }
      #endregion

      #region Frame listeners

      private FrameHandler l, m;

      public event FrameHandler FrameStarted
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add { l += value; }

         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove { l -= value; }
      }

      public event FrameHandler FrameEnded
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         add { m += value; }

         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
         remove { m -= value; }
      }

      private float inputWaitTimer = 0;

      private void CreateFrameListeners_Internal()
      {
         mRoot.FrameStarted += new FrameListener.FrameStartedHandler(Scene_FrameStarted);
         mRoot.FrameEnded += new FrameListener.FrameEndedHandler(Scene_FrameEnded);
      }

      /// <summary>
      /// Create frame listeners should bind framestarted and frameended events
      /// with own functions, and can be used to bind whatever needed
      /// </summary>
      public virtual void CreateFrameListeners()
      {

      }

      private bool Scene_FrameStarted(FrameEvent evt)
      {
         // Returning false from a FrameStarted listener makes Ogre stop its render loop.
         if (mRootApp.ShutDown || shutdown)
            return false;

         bool updateCamera = false;

         if (!Paused)
         {
            #region Newton physics
            updateCamera = Newton_FrameStarted(evt);

            #endregion

            totalElapsedTime += evt.timeSinceLastFrame;
         }

         #region Input

         // When input is switched on or off, input stays ignored for 0.2 s. This keeps a key that
         // is still held from acting right after the change.
         if (inputEnabled != inputWasEnabled)
         {
            inputWaitTimer = 0.2f;
            inputWasEnabled = InputEnabled;
         }
         else if (inputWaitTimer > 0)
         {
            inputWaitTimer -= evt.timeSinceLastFrame;
         }
         else if (inputEnabled)
         {
            controls.HandleInput(evt.timeSinceLastFrame, mInputKeyboard, mInputMouse);

            // HandleInput may have called ShutDown, which clears the world and scene. Nothing
            // below may touch them after that.
            if (shutdown)
               return false;

            // While the level is destructing, debug keys, subclass input, FrameStarted handlers
            // and the camera update are all skipped for this frame.
            if (destructing)
               return true;

            #region Our own handling.... zzz

            if (!HandleInput_Internal(evt))
               return false;

            HandleInput(evt);
            #endregion
         }

         #endregion

         #region Custom stuff

         // Subclass FrameStarted handlers still run while paused. Only physics and
         // totalElapsedTime stop.
         if (l != null)
            l(evt.timeSinceLastFrame);

         #endregion
         #region Shutdown

         if (shutdown)
            return false;

         #endregion
         #region Destroy

         if (destructing)
            return true;  //Do nothing but detect shutdown

         #endregion

         #region Camera

         // The camera is advanced by the fixed physics step, not by the frame time, and only on
         // frames where physics ran.
         if (updateCamera)
            UpdateCamera(updateTime);

         #endregion

         return true;
      }

      /// <summary>
      /// Update the camera without actually handling anything
      /// </summary>
      protected virtual void UpdateCamera(float elapsedTime)
      {
      }

      private bool Scene_FrameEnded(FrameEvent evt)
      {
         if (shutdown || mRootApp.ShutDown)
            return false;

         #region Custom stuff
         if (m != null)
            m(evt.timeSinceLastFrame);

         #endregion

         return true;
      }

      private bool HandleInput_Internal(FrameEvent evt)
      {
         // Debug toggles share one cooldown. Each toggle needs the delay to be below zero and
         // resets it to one second. The delay starts at 1, so toggles are blocked for the first
         // second of input.
         toggleDelay -= evt.timeSinceLastFrame;

         #region Handle internal input

         //Show object lines by fetching them from the physics engine
         if (ControlShowLines.Active)
         {
            if (mInputKeyboard.IsKeyDown(ControlShowLines.Key))
            {
               try
               {
                  MogreNewt.Debugger.Instance.ShowLines(World);
               }
               catch (Exception e)
               {
                  CEDebug.WriteLine(e);
               }
            }
            else
            {
               try
               {
                  MogreNewt.Debugger.Instance.HideLines();
               }
               catch (Exception e2)
               {
                  CEDebug.WriteLine(e2);
               }
            }
         }

         #region Quit game

         // Returns false at once, so the rest of the frame never uses the cleared scene.
         if (ControlQuit.Active && mInputKeyboard.IsKeyDown(ControlQuit.Key))
         {
            ShutDown();
            return false;
         }

         #endregion
         #region Switch rendering mode 

         // Repeated presses cycle the modes solid, wireframe, points, then back to solid.
         if (ControlRenderingMode.Active && mInputKeyboard.IsKeyDown(ControlRenderingMode.Key) && toggleDelay < 0)
         {
            if(camera.PolygonMode == PolygonMode.PM_SOLID)
               camera.PolygonMode = PolygonMode.PM_WIREFRAME;
            else if(camera.PolygonMode == PolygonMode.PM_WIREFRAME)
               camera.PolygonMode = PolygonMode.PM_POINTS;
            else
               camera.PolygonMode = PolygonMode.PM_SOLID;

            Console.WriteLine("Rendering mode changed to '{0}'.", camera.PolygonMode);
            toggleDelay = 1;
         }

         #endregion
         #region Change texture settings

         if (ControlTextureSettings.Active && mInputKeyboard.IsKeyDown(ControlTextureSettings.Key) && toggleDelay < 0)
         {
            // Repeated presses cycle bilinear, trilinear, anisotropic x8, then back. Anisotropy
            // goes back to 1 for the other modes.
            switch (filtering)
            {
               case TextureFilterOptions.TFO_BILINEAR:
                  filtering = TextureFilterOptions.TFO_TRILINEAR;
                  aniso = 1;
                  break;
               case TextureFilterOptions.TFO_TRILINEAR:
                  filtering = TextureFilterOptions.TFO_ANISOTROPIC;
                  aniso = 8;
                  break;
               case TextureFilterOptions.TFO_ANISOTROPIC:
                  filtering = TextureFilterOptions.TFO_BILINEAR;
                  aniso = 1;
                  break;
            }

            Console.WriteLine("Texture Filtering changed to '{0}'.", filtering);
            MaterialManager.Singleton.SetDefaultTextureFiltering(filtering);
            MaterialManager.Singleton.DefaultAnisotropy = aniso;
            toggleDelay = 1;
         }

         #endregion
         #region Show scene node bounding boxes

         //  Render the scene bounding boxes
         if (ControlShowBoundingBoxes.Active && mInputKeyboard.IsKeyDown(ControlShowBoundingBoxes.Key) && toggleDelay < 0)
         {
            sceneMgr.ShowBoundingBoxes = !sceneMgr.ShowBoundingBoxes;
            toggleDelay = 1;
         }

         #endregion
         #region Toggle debug overlay

         if (ControlToggleOverlay.Active && mInputKeyboard.IsKeyDown(ControlToggleOverlay.Key) && toggleDelay < 0)
         {
            mRootApp.ShowDebugOverlay = !mRootApp.ShowDebugOverlay;
            toggleDelay = 1;
         }

         #endregion

         #endregion

         return true;   //Continue if nothing was caught
      }

      public virtual void HandleInput(FrameEvent evt)
      {

      }

      #endregion

      #region Newton stuff

      private bool Newton_FrameStarted(FrameEvent evt)
      {
         #region Try simulating

         try
         {
            #region Do newton update

            #region Add this time

            physicsElapsedTime += evt.timeSinceLastFrame;

            #endregion

            #region Simulate

            // Physics is stepped in whole fixed slices of updateTime (1/60 s, about 0.0167). With
            // 0.05 s accumulated, three slices run and about 0.0 s carries over to the next frame.
            // Only backlogs under one second are sliced this way.
            if (physicsElapsedTime > updateTime && physicsElapsedTime < 1)
            {
               // The leftover stays in physicsElapsedTime, so the loop ends with 0 < remainder <=
               // updateTime. If World.Update throws, the subtraction is skipped and the same slice
               // is tried again, so a step that keeps failing keeps this loop running.
               while (physicsElapsedTime > updateTime)
               {
                  try
                  {
                     World.Update(updateTime);

                     physicsElapsedTime -= updateTime;
                  }
                  catch (Exception e)
                  {
                     CEDebug.WriteLine(e);
                  }
               }

               return true;
            }
            else if (physicsElapsedTime >= updateTime)
            {
               World.Update(physicsElapsedTime);
               physicsElapsedTime = 0;

               return true;
            }
            #endregion

            #endregion
         }
         catch (System.Runtime.InteropServices.SEHException)
         {
            // Native Ogre errors reach .NET as SEHException. They are shown to the user only when
            // OgreException has recorded one; any other SEH fault is rethrown.
            if (OgreException.IsThrown)
            {
               CEDebug.WriteLine(OgreException.LastException.FullDescription);
               System.Windows.Forms.MessageBox.Show(OgreException.LastException.FullDescription,
                   "An exception has occured!",
                   System.Windows.Forms.MessageBoxButtons.OK,
                   System.Windows.Forms.MessageBoxIcon.Error);
            }
            else
            {
               throw;
            }
         }
         catch (Exception e)
         {
            CEDebug.WriteLine("Newton: " + e.ToString());
         }

         #endregion

         // Returns false when no physics step ran this frame. The caller then skips UpdateCamera.
         return false;
      }

      #endregion

      #region Event manager

      public virtual void ProcessTriggeredEvent(CreationObject obj, string id, string param)
      {
         CEDebug.WriteLine("Collision with " + obj);
      }

      #endregion

      #region File stuff

      public bool LoadLevel(string filename)
      {
         CEDebug.WriteLine("Clear");
         // Clear is needed first because CreateScene_Internal makes a new world, scene manager and
         // named overlays. Doing that twice without Clear would clash on names.
         Clear();

         CEDebug.WriteLine("Create internal");
         CreateScene_Internal();

         CEDebug.WriteLine("Create");
         CreateScene();

         string filepath = null;

         try
         {
            if (File.Exists(filename))
            {
               FileInfo f = new FileInfo(filename);
               filename = f.Name;
               CEDebug.WriteLine(filename + f.Directory.FullName);
               // The level's folder is added as a resource location, so the file is then looked up
               // by its bare name in the "TreeSuitLevel" group.
               ResourceGroupManager.Singleton.AddResourceLocation(f.Directory.FullName, "FileSystem", "TreeSuitLevel");

               ResourceGroupManager.Singleton.InitialiseResourceGroup("TreeSuitLevel");
            }

            filepath = Functions.GetResourcePath("TreeSuitLevel", filename);

            if (filepath == null)
               throw new FileNotFoundException("File not found: " + filename + " (" + filepath + ")");
         }
         catch (Exception e)
         {
            CEDebug.WriteLine("LoadLevel error: " + e);
            System.Windows.Forms.MessageBox.Show("LoadLevel error: " + e);
            return false;
         }

         LevelFile = filepath;

         var v = levelData.Load(filepath);
         eventManager.Go(false);
         CEDebug.WriteLine("Done loading level.");

         CreateScene_Done(false);
         return v;
      }

      public bool SaveLevel(String filename)
      {
         return levelData.Save(filename);
      }

      #endregion
      #region State

      public override void Exit()
      {
         // Exit clears the level and then removes the frame listeners added in Go.
         Clear();

         mRoot.FrameStarted -= new FrameListener.FrameStartedHandler(Scene_FrameStarted);
         mRoot.FrameEnded -= new FrameListener.FrameEndedHandler(Scene_FrameEnded);
      }

      public override void Init()
      {

      }
      #endregion

      #region Events

      public void AddSequenceReturned(IxmeRen.Events.EventSequence sequence)
      {
         sequence.Returned += EventSequence_Returned;
         sequence.Started += EventSequence_Started;
      }

      public virtual void EventSequence_Started(string callerID, string value)
      {

      }

      public virtual void EventSequence_Returned(string value)
      {

      }

      /// <summary>
      /// Override for adding conditions over when an event can be added.
      /// IE, if you don't want an event called every loading screen, even though your
      /// events take inspiration from many states
      /// 
      /// Default implementation: returns true
      /// </summary>
      /// <param name="eventID"></param>
      /// <returns></returns>
      public virtual bool CanRunEvent(string eventID)
      {
         return true;
      }

      #endregion
   }
}
