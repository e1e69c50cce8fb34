// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>
    /// A camera: its own position/orientation (relative to the node it is attached to), the
    /// perspective or orthographic frustum, and the ray through a viewport point.
    /// </summary>
    public class Camera : MovableObject
    {
        private Vector3 mPosition = Vector3.ZERO;
        private Quaternion mOrientation = Quaternion.IDENTITY;
        private bool mYawFixed = true;
        private Vector3 mYawFixedAxis = Vector3.UNIT_Y;
        private float mAspect = 1.33333333333333f;
        private float mOrthoHeight = 1000f;

        internal Camera(string name, SceneManager sm) : base(name)
        {
            SceneManager = sm;
            FOVy = new Radian(Math.PI / 4f);
            NearClipDistance = 100f;
            ProjectionType = ProjectionType.PT_PERSPECTIVE;
            PolygonMode = PolygonMode.PM_SOLID;
        }

        public override string MovableType { get { return "Camera"; } }
        internal SceneManager SceneManager { get; private set; }

        internal void _notifyViewport(Viewport vp)
        {
            if (AutoAspectRatio && vp.ActualHeight > 0) AspectRatio = (float)vp.ActualWidth / vp.ActualHeight;
        }

        // ---- frustum ----

        public ProjectionType ProjectionType { get; set; }
        public PolygonMode PolygonMode { get; set; }
        public Radian FOVy { get; set; }
        public float NearClipDistance { get; set; }
        public bool AutoAspectRatio { get; set; }
        public float AspectRatio { get { return mAspect; } set { mAspect = value; } }
        public float OrthoWindowHeight { get { return mOrthoHeight; } set { mOrthoHeight = value; } }
        public float OrthoWindowWidth { get { return mOrthoHeight * mAspect; } set { mOrthoHeight = value / mAspect; } }

        // ---- position and orientation ----

        public Vector3 Position { get { return mPosition; } set { mPosition = value; } }
        public Quaternion Orientation { get { return mOrientation; } set { mOrientation = value; mOrientation.Normalise(); } }
        public void SetPosition(float x, float y, float z) { mPosition = new Vector3(x, y, z); }
        public void MoveRelative(Vector3 vec) { mPosition = mPosition + mOrientation * vec; }

        internal Quaternion DerivedOrientation
        {
            get { return ParentNode == null ? mOrientation : ParentNode._getDerivedOrientation() * mOrientation; }
        }

        internal Vector3 DerivedPosition
        {
            get { return ParentNode == null ? mPosition : ParentNode._getDerivedOrientation() * mPosition + ParentNode._getDerivedPosition(); }
        }

        public Vector3 Direction { get { return mOrientation * Vector3.NEGATIVE_UNIT_Z; } }

        internal void SetDirection(Vector3 vec)
        {
            if (vec == Vector3.ZERO) return;
            Quaternion target = Node.DirectionToOrientation(vec, DerivedOrientation, mYawFixed, mYawFixedAxis, Vector3.NEGATIVE_UNIT_Z);
            Orientation = ParentNode == null ? target : ParentNode._getDerivedOrientation().Inverse() * target;
        }

        public void LookAt(Vector3 targetPoint) { SetDirection(targetPoint - DerivedPosition); }
        public void LookAt(float x, float y, float z) { LookAt(new Vector3(x, y, z)); }

        internal void Rotate(Quaternion q)
        {
            Quaternion qnorm = q;
            qnorm.Normalise();
            Orientation = qnorm * mOrientation;
        }

        internal void Rotate(Vector3 axis, Radian angle) { Rotate(new Quaternion(angle, axis)); }
        public void Yaw(Radian angle) { Rotate(mYawFixed ? mYawFixedAxis : mOrientation * Vector3.UNIT_Y, angle); }
        public void Pitch(Radian angle) { Rotate(mOrientation * Vector3.UNIT_X, angle); }

        public void SetFixedYawAxis(bool useFixed) { SetFixedYawAxis(useFixed, Vector3.UNIT_Y); }

        public void SetFixedYawAxis(bool useFixed, Vector3 fixedAxis)
        {
            mYawFixed = useFixed;
            mYawFixedAxis = fixedAxis;
        }

        // ---- auto tracking (applied each frame by the scene manager) ----

        public SceneNode AutoTrackTarget { get; private set; }

        public void SetAutoTracking(bool enabled, SceneNode target = null)
        {
            AutoTrackTarget = enabled ? target : null;
            if (SceneManager != null) SceneManager._notifyAutotrackingCamera(this, AutoTrackTarget != null);
        }

        internal void _autoTrack()
        {
            // Tracking here looks at the target node's derived position only; Ogre's
            // setAutoTracking also takes an offset that is added to that position, and this stub
            // has no such offset.
            if (AutoTrackTarget != null) LookAt(AutoTrackTarget._getDerivedPosition());
        }

        // ---- native pointer ----

        private System.Runtime.InteropServices.GCHandle mHandle;

        /// <summary>A pointer standing for the native camera: a GCHandle of this camera (GCHandle.FromIntPtr gives it back).</summary>
        public static unsafe explicit operator Ogre.Camera*(Camera cam)
        {
            if (cam == null) return null;
            if (!cam.mHandle.IsAllocated) cam.mHandle = System.Runtime.InteropServices.GCHandle.Alloc(cam);
            return (Ogre.Camera*)System.Runtime.InteropServices.GCHandle.ToIntPtr(cam.mHandle);
        }

        public override void Dispose()
        {
            if (mHandle.IsAllocated) mHandle.Free();
            base.Dispose();
        }

        // ---- rays ----

        /// <summary>The ray from the near plane through the viewport point (0..1 from the top left).</summary>
        public Ray GetCameraToViewportRay(float screenX, float screenY)
        {
            Ray ray = new Ray();
            GetCameraToViewportRay(screenX, screenY, ray);
            return ray;
        }

        public void GetCameraToViewportRay(float screenX, float screenY, Ray outRay)
        {
            float nx = 2f * screenX - 1f;
            float ny = 1f - 2f * screenY;
            Vector3 nearPoint, dir;
            if (ProjectionType == ProjectionType.PT_ORTHOGRAPHIC)
            {
                nearPoint = new Vector3(nx * OrthoWindowWidth * 0.5f, ny * mOrthoHeight * 0.5f, -NearClipDistance);
                dir = Vector3.NEGATIVE_UNIT_Z;
            }
            else
            {
                float tanY = (float)System.Math.Tan(FOVy.ValueRadians * 0.5f);
                Vector3 d = new Vector3(nx * tanY * mAspect, ny * tanY, -1f);
                nearPoint = d * NearClipDistance;
                dir = d.NormalisedCopy;
            }
            Quaternion ori = DerivedOrientation;
            outRay.Origin = DerivedPosition + ori * nearPoint;
            outRay.Direction = ori * dir;
        }
    }
}
