/*
 * Chases a camera toward a goal position and a look-at target by moving two scene nodes. The
 * camera hangs on one node, which auto-tracks the other, so moving the target node is what aims
 * the camera. Update moves each node a frame-scaled fraction of its remaining gap and reports how
 * far is left, while InstantUpdate snaps both. Dispose removes the nodes by name and destroys the
 * camera only when this object created it.
 */
using System;

using Mogre;

using IxmeRen.Events;

namespace IxmeRen
{
    public class ExtendedCamera
    {
        #region Member variables
        private SceneNode targetNode;
        private SceneNode cameraNode;
        private Camera camera;
        public Camera Camera
        {
            get { return camera; }
        }
        private SceneManager sceneMgr;

        private string name;
        /// <summary>
        /// True when the constructor created the camera; Dispose destroys only a camera it owns and
        /// leaves a passed-in camera alive.
        /// </summary>
        private bool ownCamera;

        private float tightness;
        /// <summary>
        /// Per-axis fractions of the remaining gap covered per sixtieth of a second; horizontal and
        /// vertical can differ, but setting Tightness overwrites both.
        /// </summary>
        private float tightnessXZ, tightnessY;
        #endregion Member variables

        public ExtendedCamera(string name, SceneManager sceneMgr)
            : this(name, sceneMgr, null)
        {
        }

        public ExtendedCamera(string name, SceneManager sceneMgr, Camera camera)
        {
            this.name = name;
            this.sceneMgr = sceneMgr;

            // Both node names and a created camera's name derive from name, so it must be unique
            // within the scene manager; Dispose looks the nodes up by the same names.
            cameraNode = sceneMgr.RootSceneNode.CreateChildSceneNode(name);
            targetNode = sceneMgr.RootSceneNode.CreateChildSceneNode(name + "_target");
            
            // Auto-tracking keeps the camera node facing the target node, and the fixed yaw axis
            // keeps it upright.
            cameraNode.SetAutoTracking(true, targetNode);
            cameraNode.SetFixedYawAxis(true);

            if (camera == null)
            {
                this.camera = sceneMgr.CreateCamera(name);
                this.camera.NearClipDistance = 5;

                ownCamera = true;
            }
            else
            {
                this.camera = camera;

                ownCamera = false;
            }

            cameraNode.AttachObject(this.camera);

            Tightness = .01f;
        }

        public void Dispose()
        {
            cameraNode.DetachAllObjects();
            if (ownCamera)
            {
                sceneMgr.DestroyCamera(camera);
                ((Mogre.Implementation.Wrapper)camera).Dispose();
            }
            sceneMgr.DestroySceneNode(name);
            sceneMgr.DestroySceneNode(name + "_target");
        }

        #region Exposed parameters
        /// <summary>
        /// Gets or sets the tightness value.
        /// </summary>
        /// <value>The tightness value.  Can be between 0-1, representing percent change per frame.</value>
        public float Tightness
        {
            get { return tightness; }
            set
            {
                tightness = value;
                tightnessXZ = value;
                tightnessY = value;
            }
        }

        public float TightnessXZ
        {
            get { return tightnessXZ; }
            set { tightnessXZ = value; }
        }

        public float TightnessY
        {
            get { return tightnessY; }
            set { tightnessY = value; }
        }

        /// <summary>
        /// The camera's current position.
        /// </summary>
        public Vector3 CameraPosition
        {
            get { return cameraNode.Position; }
        }

        public Quaternion CameraOrientation
        {
            get { return cameraNode.Orientation; }
        }
        #endregion

        public void SetFixedYawAxis(bool useFixed, Vector3 fixedAxis)
        {
            cameraNode.SetFixedYawAxis(useFixed, fixedAxis);
        }

        /// <summary>
        /// Instantly move to a position (Camera and target).
        /// </summary>
        /// <param name="cameraPosition">Camera position</param>
        /// <param name="targetPosition">Target position</param>
        public void InstantUpdate(Vector3 cameraPosition, Vector3 targetPosition)
        {
            cameraNode.Position = cameraPosition;
            targetNode.Position = targetPosition;
        }

        public float Update(float elapsedTime, Vector3 cameraPosition, Vector3 targetPosition)
        {
            // -1 is a sentinel for an immediate snap, which reports 0 distance.
            if (elapsedTime == -1f)
            {
                InstantUpdate(cameraPosition, targetPosition);
                return 0;
            }

            // Normalised to 60 frames per second and capped at 1 so a long frame cannot overshoot;
            // e.g. tightness 0.01 at elapsedTime 1/60 moves 1% of the gap, while elapsedTime 2
            // gives 1.2, capped to a full snap.
            float triggerTightnessXZ = tightnessXZ * 60 * elapsedTime;
            float triggerTightnessY = tightnessY * 60 * elapsedTime;

            triggerTightnessXZ = System.Math.Min(triggerTightnessXZ, 1);
            triggerTightnessY = System.Math.Min(triggerTightnessY, 1);

            Vector3 vec;
            vec = cameraPosition - cameraNode.Position;
            vec.x *= triggerTightnessXZ;
            vec.y *= triggerTightnessY;
            vec.z *= triggerTightnessXZ;
            cameraNode.Translate(vec);

            vec = targetPosition - targetNode.Position;
            vec.x *= triggerTightnessXZ;
            vec.y *= triggerTightnessY;
            vec.z *= triggerTightnessXZ;
            targetNode.Translate(vec);

            // Returns the larger of the two gaps left after this step, which Player compares
            // against its threshold to end a transition.
            Vector3 orientedCamPos = cameraPosition - cameraNode.Position;
            return System.Math.Max(orientedCamPos.Length, (targetPosition - targetNode.Position).Length);
        }
    }
}
