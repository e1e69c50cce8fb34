// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Mogre
{
    /// <summary>
    /// The root: render systems, windows, scene managers and the frame loop. A frame raises
    /// FrameStarted, updates every render target (viewport pre/post events, scene updates)
    /// and raises FrameEnded, with the real time between frames.
    /// </summary>
    public class Root : Implementation.Wrapper
    {
        private static Root sSingleton;

        private readonly string mConfigFileName;
        private readonly RenderSystemList mRenderSystems = new RenderSystemList();
        private RenderSystem mActiveRenderer;
        private readonly List<RenderWindow> mWindows = new List<RenderWindow>();
        private readonly NameMap<SceneManager> mSceneManagers = new NameMap<SceneManager>();
        private int mSceneManagerCount;
        private readonly Stopwatch mClock = Stopwatch.StartNew();
        private readonly double[] mLastEventTime = { -1, -1 };
        private uint mFrameNumber;

        public event FrameListener.FrameStartedHandler FrameStarted;
        public event FrameListener.FrameEndedHandler FrameEnded;

        public Root()
        {
            sSingleton = this;
            mConfigFileName = "ogre.cfg";
            new LogManager();
            Managers.CreateAll();
            // The render systems are fixed in this stub, always these two, unlike Ogre, which gets
            // its render systems from the plugins it loads.
            mRenderSystems.Add(new RenderSystem("Direct3D9 Rendering Subsystem"));
            mRenderSystems.Add(new RenderSystem("OpenGL Rendering Subsystem"));
            LogManager.Singleton.LogMessage("*-*-* OGRE Initialising");
        }

        internal static Root Singleton { get { return sSingleton; } }

        public RenderSystem RenderSystem
        {
            get { return mActiveRenderer; }
            set { mActiveRenderer = value; }
        }

        public RenderSystemList GetAvailableRenderers() { return mRenderSystems; }

        public RenderSystem GetRenderSystemByName(string name)
        {
            foreach (RenderSystem rs in mRenderSystems)
                if (rs.Name == name) return rs;
            return null;
        }

        /// <summary>The renderer's own dialog is not shown: the current (or first) render system and its options are taken as chosen.</summary>
        public bool ShowConfigDialog()
        {
            if (mActiveRenderer == null) mActiveRenderer = mRenderSystems[0];
            SaveConfig();
            return true;
        }

        /// <summary>Reads the config file (Render System and its options); false when there is none.</summary>
        public bool RestoreConfig()
        {
            if (!File.Exists(mConfigFileName)) return false;
            ConfigFile cfg = new ConfigFile();
            cfg.Load(mConfigFileName, "\t:=", true);
            RenderSystem rs = GetRenderSystemByName(cfg.GetSetting("Render System"));
            if (rs == null) return false;
            ConfigFile.SectionIterator it = cfg.GetSectionIterator();
            while (it.MoveNext())
            {
                if (it.CurrentKey != rs.Name) continue;
                foreach (KeyValuePair<string, string> pair in it.Current)
                    rs.SetConfigOption(pair.Key, pair.Value);
            }
            mActiveRenderer = rs;
            return true;
        }

        internal void SaveConfig()
        {
            if (mActiveRenderer == null) return;
            // A config file that cannot be written is silently skipped here, unlike Ogre, which
            // throws when it cannot write the file.
            try
            {
                using (StreamWriter w = new StreamWriter(mConfigFileName))
                {
                    w.WriteLine("Render System=" + mActiveRenderer.Name);
                    foreach (RenderSystem rs in mRenderSystems)
                    {
                        w.WriteLine();
                        w.WriteLine("[" + rs.Name + "]");
                        foreach (KeyValuePair<string, string> pair in rs.ConfigOptions)
                            w.WriteLine(pair.Key + "=" + pair.Value);
                    }
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        public RenderWindow Initialise(bool autoCreateWindow) { return Initialise(autoCreateWindow, "OGRE Render Window"); }

        public RenderWindow Initialise(bool autoCreateWindow, string windowTitle)
        {
            if (mActiveRenderer == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALID_STATE, "Cannot initialise - no render system has been selected.", "Root::initialise");
            if (!autoCreateWindow) return null;
            uint w, h;
            mActiveRenderer.GetVideoMode(out w, out h);
            bool full = mActiveRenderer.ConfigOptions.ContainsKey("Full Screen") && mActiveRenderer.ConfigOptions["Full Screen"] == "Yes";
            return CreateRenderWindow(windowTitle, w, h, full, null);
        }

        /// <summary>Opens a plain form as the window, or uses the control whose handle is given in externalWindowHandle (or parentWindowHandle).</summary>
        public RenderWindow CreateRenderWindow(string name, uint width, uint height, bool fullScreen, NameValuePairList miscParams = null)
        {
            if (mActiveRenderer == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALID_STATE, "Cannot create window - no render system has been selected.", "Root::createRenderWindow");
            foreach (RenderWindow existing in mWindows)
                if (existing.Name == name && !existing.IsClosed)
                    throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Window with name '" + name + "' already exists", "RenderSystem::createRenderWindow");
            string handle = null;
            if (miscParams != null && !miscParams.TryGetValue("externalWindowHandle", out handle))
                miscParams.TryGetValue("parentWindowHandle", out handle);
            RenderWindow window;
            if (handle != null)
            {
                // Only the handle of a WinForms control in this process is accepted; any other
                // handle throws here, unlike Ogre, which renders into any native window given by
                // its handle.
                Control control = Control.FromHandle(new IntPtr(long.Parse(handle)));
                if (control == null)
                    throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "No window for handle " + handle, "RenderSystem::createRenderWindow");
                window = new RenderWindow(name, control, false);
            }
            else
            {
                // fullScreen and every misc parameter except the window handle are ignored here:
                // the window is always a normal form with the given client size, unlike Ogre,
                // which can open a full-screen window.
                Form form = new Form();
                form.Text = name;
                form.ClientSize = new System.Drawing.Size((int)width, (int)height);
                form.Show();
                window = new RenderWindow(name, form, true);
            }
            mWindows.Add(window);
            return window;
        }

        public SceneManager CreateSceneManager(SceneType typeMask) { return CreateSceneManager(typeMask, null); }

        public SceneManager CreateSceneManager(SceneType typeMask, string instanceName)
        {
            return AddSceneManager(new SceneManager(UniqueSceneManagerName(instanceName), typeMask.ToString()));
        }

        private string UniqueSceneManagerName(string instanceName)
        {
            if (!string.IsNullOrEmpty(instanceName)) return instanceName;
            return "SceneManagerInstance" + (++mSceneManagerCount);
        }

        private SceneManager AddSceneManager(SceneManager sm)
        {
            return mSceneManagers.Add(sm.Name, sm, "SceneManager instance called '" + sm.Name + "' already exists", "SceneManagerEnumerator::createSceneManager");
        }

        public SceneManager GetSceneManager(string instanceName)
        {
            return mSceneManagers.Get(instanceName, "SceneManager instance with name '" + instanceName + "' not found.", "SceneManagerEnumerator::getSceneManager");
        }

        /// <summary>Number of the frame being rendered, starting at 1.</summary>
        internal uint NextFrameNumber { get { return mFrameNumber + 1; } }

        /// <summary>Runs frames, pumping window events, until a listener returns false or every window is closed.</summary>
        public void StartRendering()
        {
            while (true)
            {
                Application.DoEvents();
                if (mWindows.Count > 0 && mWindows.TrueForAll(w => w.IsClosed)) break;
                if (!RenderOneFrame()) break;
            }
        }

        /// <summary>
        /// One frame: FrameStarted, all render targets updated, FrameEnded. False when a listener
        /// returned false. Updating the windows takes at least 1/60 s, as a display's refresh would.
        /// </summary>
        public bool RenderOneFrame()
        {
            if (!FireFrameEvent(FrameStarted, 0)) return false;
            mFrameNumber++;
            double start = mClock.Elapsed.TotalMilliseconds;
            foreach (RenderWindow w in mWindows.ToArray())
                if (!w.IsClosed) w.Update();
            int rest = (int)(FramePeriodMs - (mClock.Elapsed.TotalMilliseconds - start));
            if (mWindows.Count > 0 && rest > 0) System.Threading.Thread.Sleep(rest);
            return FireFrameEvent(FrameEnded, 1);
        }

        private const double FramePeriodMs = 1000.0 / 60.0;

        private bool FireFrameEvent(Delegate handlers, int kind)
        {
            double now = mClock.Elapsed.TotalSeconds;
            FrameEvent evt = new FrameEvent();
            evt.timeSinceLastFrame = mLastEventTime[kind] < 0 ? 0f : (float)(now - mLastEventTime[kind]);
            mLastEventTime[kind] = now;
            if (handlers == null) return true;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                bool ok = d is FrameListener.FrameStartedHandler ? ((FrameListener.FrameStartedHandler)d)(evt)
                    : ((FrameListener.FrameEndedHandler)d)(evt);
                if (!ok) return false;
            }
            return true;
        }

        public override void Dispose()
        {
            if (IsDisposed) return;
            foreach (SceneManager sm in mSceneManagers.Values) sm.Dispose();
            mSceneManagers.Clear();
            foreach (RenderWindow w in mWindows) w.Destroy();
            mWindows.Clear();
            if (sSingleton == this) sSingleton = null;
            base.Dispose();
        }
    }
}
