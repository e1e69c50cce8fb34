// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A viewport: a part of a render target (relative dimensions) seen through a camera.</summary>
    public class Viewport : Implementation.Wrapper
    {
        private Camera mCamera;
        private readonly RenderTarget mTarget;
        private float mLeft, mTop, mWidth, mHeight;

        internal Viewport(Camera camera, RenderTarget target, float left, float top, float width, float height)
        {
            mTarget = target;
            mLeft = left; mTop = top; mWidth = width; mHeight = height;
            BackgroundColour = ColourValue.Black;
            OverlaysEnabled = true;
            Camera = camera;
        }

        public RenderTarget Target { get { return mTarget; } }

        public Camera Camera
        {
            get { return mCamera; }
            set
            {
                mCamera = value;
                if (mCamera != null) mCamera._notifyViewport(this);
            }
        }

        public float Width { get { return mWidth; } }
        public int ActualLeft { get { return (int)(mLeft * mTarget.Width); } }
        public int ActualTop { get { return (int)(mTop * mTarget.Height); } }
        public int ActualWidth { get { return (int)(mWidth * mTarget.Width); } }
        public int ActualHeight { get { return (int)(mHeight * mTarget.Height); } }

        public ColourValue BackgroundColour { get; set; }
        public bool OverlaysEnabled { get; set; }

        public void SetDimensions(float left, float top, float width, float height)
        {
            mLeft = left; mTop = top; mWidth = width; mHeight = height;
            if (mCamera != null) mCamera._notifyViewport(this);
        }

        /// <summary>"Renders" the camera's scene: runs the scene updates a real render would.</summary>
        internal void Update()
        {
            if (mCamera == null) return;
            if (mCamera.AutoAspectRatio && ActualHeight > 0)
                mCamera.AspectRatio = (float)ActualWidth / ActualHeight;
            if (mCamera.SceneManager != null) mCamera.SceneManager._renderScene(mCamera, this);
        }
    }
}
