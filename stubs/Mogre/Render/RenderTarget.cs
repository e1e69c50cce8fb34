// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;
using System.Diagnostics;

namespace Mogre
{
    /// <summary>A target holding viewports (ordered by Z-order); updating it raises the viewport events.</summary>
    public class RenderTarget : Implementation.Wrapper
    {
        /// <summary>Frame rate figures, computed from the real frame times.</summary>
        public class FrameStats
        {
            public float LastFPS;
            public float AvgFPS;
            public float BestFPS;
            public float WorstFPS;
            public uint BestFrameTime;
            public uint WorstFrameTime;
            /// <summary>
            /// Never set in this stub, so it stays 0, unlike Ogre, which counts the triangles it
            /// renders.
            /// </summary>
            public uint TriangleCount;
        }

        private readonly string mName;
        private readonly SortedList<int, Viewport> mViewports = new SortedList<int, Viewport>();
        private readonly FrameStats mStats = new FrameStats();
        private readonly Stopwatch mClock = Stopwatch.StartNew();
        private long mLastTime, mLastSecond;
        private int mFrameCount;

        public event RenderTargetListener.PreViewportUpdateHandler PreViewportUpdate;
        public event RenderTargetListener.PostViewportUpdateHandler PostViewportUpdate;

        internal RenderTarget(string name)
        {
            mName = name;
            mStats.BestFrameTime = uint.MaxValue;
            mStats.BestFPS = 0;
            mStats.WorstFPS = 999;
        }

        internal string Name { get { return mName; } }
        /// <summary>
        /// A plain target reports a size of 0 here (only RenderWindow overrides these), unlike
        /// Ogre, where every render target has its own width and height.
        /// </summary>
        public virtual uint Width { get { return 0; } }
        public virtual uint Height { get { return 0; } }
        public bool IsActive { get; set; }
        public string DebugText { get; set; } = "";

        public float AverageFPS { get { return mStats.AvgFPS; } }
        public FrameStats GetStatistics() { return mStats; }

        public Viewport AddViewport(Camera cam, int zOrder = 0, float left = 0f, float top = 0f, float width = 1f, float height = 1f)
        {
            if (mViewports.ContainsKey(zOrder))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS,
                    "Can't create another viewport for " + mName + " with Z-Order " + zOrder + " because a viewport exists with this Z-Order already.",
                    "RenderTarget::addViewport");
            Viewport vp = new Viewport(cam, this, left, top, width, height);
            mViewports.Add(zOrder, vp);
            return vp;
        }

        public ushort NumViewports { get { return (ushort)mViewports.Count; } }

        public Viewport GetViewport(ushort index)
        {
            if (index >= mViewports.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Index out of bounds", "RenderTarget::getViewport");
            return mViewports.Values[index];
        }

        public void RemoveViewport(int zOrder)
        {
            Viewport vp;
            if (mViewports.TryGetValue(zOrder, out vp))
            {
                mViewports.Remove(zOrder);
                vp.Dispose();
            }
        }

        /// <summary>
        /// Writes the target's picture to the file, in the format its extension names. Nothing is
        /// drawn, so each viewport's area holds its background colour.
        /// </summary>
        public void WriteContentsToFile(string filename)
        {
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap((int)System.Math.Max(1, Width), (int)System.Math.Max(1, Height)))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image))
                    foreach (Viewport vp in mViewports.Values)
                        using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(
                            (int)(vp.BackgroundColour.r * 255), (int)(vp.BackgroundColour.g * 255), (int)(vp.BackgroundColour.b * 255))))
                            g.FillRectangle(brush, vp.ActualLeft, vp.ActualTop, vp.ActualWidth, vp.ActualHeight);
                // Any extension other than .png or .bmp is saved as JPEG here, unlike Ogre, which
                // chooses an image codec by the extension.
                string ext = System.IO.Path.GetExtension(filename).ToLowerInvariant();
                image.Save(filename, ext == ".png" ? System.Drawing.Imaging.ImageFormat.Png : ext == ".bmp" ? System.Drawing.Imaging.ImageFormat.Bmp
                    : System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }

        /// <summary>Updates every viewport in Z-order, raising the pre/post events around each.</summary>
        public virtual void Update()
        {
            foreach (Viewport vp in new List<Viewport>(mViewports.Values))
            {
                RenderTargetViewportEvent_NativePtr evt = new RenderTargetViewportEvent_NativePtr();
                evt.source = vp;
                if (PreViewportUpdate != null) PreViewportUpdate(evt);
                vp.Update();
                if (PostViewportUpdate != null) PostViewportUpdate(evt);
            }
            UpdateStats();
        }

        private void UpdateStats()
        {
            long now = mClock.ElapsedMilliseconds;
            uint frameTime = (uint)(now - mLastTime);
            mLastTime = now;
            mFrameCount++;
            if (frameTime < mStats.BestFrameTime) mStats.BestFrameTime = frameTime;
            if (frameTime > mStats.WorstFrameTime) mStats.WorstFrameTime = frameTime;
            if (now - mLastSecond > 1000)
            {
                mStats.LastFPS = mFrameCount / ((now - mLastSecond) / 1000f);
                mStats.AvgFPS = mStats.AvgFPS == 0 ? mStats.LastFPS : (mStats.AvgFPS + mStats.LastFPS) / 2f;
                if (mStats.LastFPS > mStats.BestFPS) mStats.BestFPS = mStats.LastFPS;
                if (mStats.LastFPS < mStats.WorstFPS) mStats.WorstFPS = mStats.LastFPS;
                mLastSecond = now;
                mFrameCount = 0;
            }
        }
    }
}
