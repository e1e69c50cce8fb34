using System;
using System.Collections.Generic;
using Axiom.Input;

namespace Mogre
{
    /// <summary>
    /// The application frame of the game and the track editor. Go makes the root and runs the
    /// steps in order: SetupResources, Configure (the window), ChooseSceneManager, CreateCamera,
    /// CreateViewports, resource groups, CreateInput, CreateScene, CreateFrameListener. Then
    /// frames run, each calling HandleInput, until ShutDown is set or the window is closed, and
    /// DestroyScene ends it.
    /// </summary>
    public abstract class Framework
    {
        private Root mRoot;
        private bool mShowDebugOverlay = true;

        protected bool showMouse = true;

        public Root Root
        {
            get { return mRoot; }
        }

        public RenderWindow RenderWindow { get; set; }
        public SceneManager SceneManager { get; set; }
        public Camera Camera { get; set; }
        public Viewport Viewport { get; set; }
        public InputReader Input { get; set; }

        /// <summary>Set to end the frame loop after the current frame.</summary>
        public bool ShutDown { get; set; }

        /// <summary>Camera movement in units per second.</summary>
        public float CameraSpeed { get; set; } = 200;
        public float RotateSpeed { get; set; } = 36;

        /// <summary>Seconds left before a toggle key may act again.</summary>
        public float ToggleDelay { get; set; }

        /// <summary>Seconds left before the statistics are shown again.</summary>
        public float StatDelay { get; set; }

        /// <summary>Seconds left before the debug text is cleared (0: it stays).</summary>
        public float DebugTextDelay { get; set; }

        public TextureFilterOptions Filtering { get; set; } = TextureFilterOptions.TFO_BILINEAR;
        public uint Anisotropic { get; set; } = 1;

        /// <summary>Shows or hides the statistics and debug text overlay.</summary>
        public bool ShowDebugOverlay
        {
            get { return mShowDebugOverlay; }
            set
            {
                mShowDebugOverlay = value;
                Overlay overlay = OverlayManager.Singleton.GetByName("Core/DebugOverlay");
                if (value)
                {
                    overlay.Show();
                }
                else
                {
                    overlay.Hide();
                }
            }
        }

        /// <summary>Runs the application from setup to the end of its frame loop.</summary>
        public void Go()
        {
            mRoot = new Root();
            SetupResources();
            if (!Configure())
            {
                return;
            }
            ChooseSceneManager();
            CreateCamera();
            CreateViewports();
            TextureManager.Singleton.DefaultNumMipmaps = 5;
            ResourceGroupManager.Singleton.InitialiseAllResourceGroups();
            ShowDebugOverlay = mShowDebugOverlay;
            CreateInput();
            CreateScene();
            CreateFrameListener();

            mRoot.StartRendering();

            DestroyScene();
            mRoot.Dispose();
        }

        /// <summary>Adds each location of resources.cfg ([group] then type=path) to its group.</summary>
        public virtual void SetupResources()
        {
            ConfigFile config = new ConfigFile();
            config.Load("resources.cfg", "\t:=", true);
            ConfigFile.SectionIterator sections = config.GetSectionIterator();
            while (sections.MoveNext())
            {
                foreach (KeyValuePair<string, string> location in sections.Current)
                {
                    ResourceGroupManager.Singleton.AddResourceLocation(location.Value, location.Key, sections.CurrentKey);
                }
            }
        }

        /// <summary>Chooses the render system and opens the RenderWindow; false ends the application.</summary>
        public abstract bool Configure();

        public abstract void ChooseSceneManager();

        public virtual void CreateCamera()
        {
            Camera = SceneManager.CreateCamera("PlayerCam");
            Camera.NearClipDistance = 5;
        }

        public virtual void CreateViewports()
        {
            Viewport = RenderWindow.AddViewport(Camera);
            Viewport.BackgroundColour = ColourValue.Black;
            Camera.AspectRatio = (float)Viewport.ActualWidth / (float)Viewport.ActualHeight;
        }

        /// <summary>Makes the Input reader on the RenderWindow.</summary>
        public abstract void CreateInput();

        public abstract void CreateScene();

        public virtual void DestroyScene()
        {
        }

        /// <summary>Each frame starts with HandleInput; the frame loop ends once ShutDown is set.</summary>
        public virtual void CreateFrameListener()
        {
            AddFrameStartListener(new FrameListener.FrameStartedHandler(FrameStarted));
        }

        private bool FrameStarted(FrameEvent evt)
        {
            HandleInput(evt);
            return !ShutDown;
        }

        protected abstract void HandleInput(FrameEvent evt);

        public void AddFrameStartListener(FrameListener.FrameStartedHandler listener)
        {
            mRoot.FrameStarted += listener;
        }

        /// <summary>Writes what the window shows to the file.</summary>
        public void TakeScreenshot(string fileName)
        {
            RenderWindow.WriteContentsToFile(fileName);
        }

        /// <summary>Shows the frame rates, triangle count and the window's DebugText on the debug overlay.</summary>
        public void UpdateStats()
        {
            RenderTarget.FrameStats stats = RenderWindow.GetStatistics();
            OverlayManager overlays = OverlayManager.Singleton;
            overlays.GetOverlayElement("Core/CurrFps").Caption = "Current FPS: " + stats.LastFPS;
            overlays.GetOverlayElement("Core/AverageFps").Caption = "Average FPS: " + stats.AvgFPS;
            overlays.GetOverlayElement("Core/BestFps").Caption = "Best FPS: " + stats.BestFPS + " " + stats.BestFrameTime + " ms";
            overlays.GetOverlayElement("Core/WorstFps").Caption = "Worst FPS: " + stats.WorstFPS + " " + stats.WorstFrameTime + " ms";
            overlays.GetOverlayElement("Core/NumTris").Caption = "Triangle Count: " + stats.TriangleCount;
            overlays.GetOverlayElement("Core/DebugText").Caption = RenderWindow.DebugText;
        }
    }
}
