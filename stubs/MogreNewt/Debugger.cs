// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// the debugger keeps its state; no lines are drawn.
using System;
using Mogre;

namespace MogreNewt
{
    /// <summary>Shows the collision shapes as lines; here it only records whether it is shown.</summary>
    public partial class Debugger : IDisposable
    {
        private static Debugger sInstance;

        public static Debugger Instance { get { return sInstance ?? (sInstance = new Debugger()); } }

        private Debugger() { }

        internal SceneManager SceneManager { get; private set; }
        internal bool LinesShown { get; private set; }

        public void Init(SceneManager sceneManager) { SceneManager = sceneManager; }

        public void ShowLines(World world) { LinesShown = true; }

        public void HideLines() { LinesShown = false; }

        public void DeInit()
        {
            LinesShown = false;
            SceneManager = null;
        }

        public void Dispose() { sInstance = null; }
    }
}
