/*
 * Builds the player-controlled character. On construction it can create an ExtendedCamera and
 * point the viewport at it, then registers WASD and arrow keys, and optionally the left mouse
 * button, with the game state's control set. Each force callback turns the held keys and the first
 * gamepad's left stick into translateVector, rescaled to moveScale for diagonal input.
 * UpdateCamera takes the frame's elapsed time, computes the mouse-driven turn rate, then steers
 * the ExtendedCamera according to cameraType. When switching from third to first person, the
 * CameraType setter only requests the change, and UpdateCamera flies the camera in gradually.
 */
using System;
using Mogre;
using MOIS;
using Microsoft.Xna.Framework.Input;

namespace IxmeRen.Characters
{
    /// <summary>
    /// Represents a playable character in the world
    /// </summary>
    public class Player : CharacterBase
    {
        #region Member variables
        /// <summary>
        /// Scales the turn rate in CalculateOmega; it is set to 1.0 when the player owns a camera
        /// and otherwise stays 0.
        /// </summary>
        private float cameraSpeed;
        /// <summary>
        /// Becomes None in the constructor when the player does not control the camera, which makes
        /// UpdateCamera leave the camera alone.
        /// </summary>
        private CameraTypes cameraType = CameraTypes.ThirdPerson;

        /// <summary>
        /// Camera offset in the player's local frame: UpdateCamera rotates it by Orientation before
        /// adding Position.
        /// </summary>
        protected Vector3 cameraPosition;
        /// <summary>
        /// Look-at offset added to Position without rotation, used only for the steady third-person
        /// target.
        /// </summary>
        protected Vector3 cameraLookAtPosition;

        /// <summary>
        /// Turn rate from the latest CalculateOmega call, kept within plus or minus maxTurn.
        /// </summary>
        private float currentOmega;
        /// <summary>
        /// Set by the CameraType setter instead of switching straight to FirstPerson; UpdateCamera
        /// clears it once the camera has closed in.
        /// </summary>
        private bool goingThirdToFirst = false;
        private const float maxTurn = 6.0f;

        /// <summary>
        /// Tightness restored on exCam after a third-to-first transition, and the basis of the
        /// distance at which that transition ends.
        /// </summary>
        private float cameraTightness;

        /// <summary>
        /// Only created when the constructor's controlCamera is true; otherwise it stays null and
        /// ExCam returns null.
        /// </summary>
        private ExtendedCamera exCam;
        #endregion

        #region Exposed properties
        /// <summary>
        /// Camera's rotation speed
        /// </summary>
        public float CameraSpeed
        {
            get { return cameraSpeed; }
            set { cameraSpeed = value; }
        }

        /// <summary>
        /// Camera's position
        /// </summary>
        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
            set { cameraPosition = value; }

        }

        /// <summary>
        /// Camera's target position
        /// </summary>
        public Vector3 CameraLookAtPosition
        {
            get { return cameraLookAtPosition; }
            set { cameraLookAtPosition = value; }
        }

        /// <summary>
        /// The camera's current tightness parameter.
        /// </summary>
        public float CameraTightness
        {
            get { return cameraTightness; }
            set 
            {
                // Writes through to exCam when one exists, so the live camera and the stored
                // restore value stay equal; with no camera only the stored value changes.
                if (exCam != null)
                {
                    exCam.Tightness = value; 
                }
                cameraTightness = value; 
            }
        }

        /// <summary>
        /// Which camera type to use.
        /// </summary>
        public CameraTypes CameraType
        {
            get { return cameraType; }
            set
            {
                // A third-to-first switch is deferred: cameraType stays ThirdPerson while
                // UpdateCamera animates the approach. Every other change, including
                // first-to-third, takes effect at once.
                if (cameraType == CameraTypes.ThirdPerson && value == CameraTypes.FirstPerson)
                {
                    goingThirdToFirst = true;
                }
                else
                {
                    cameraType = value;
                }
            }
        }

        /// <summary>
        /// The ExtendedCamera class used internally.
        /// </summary>
        public ExtendedCamera ExCam
        {
            get { return exCam; }
        }

        /// <summary>
        /// The actual main Camera object.
        /// </summary>
        public Camera Camera
        {
            get { return exCam.Camera; }
        }
        #endregion

        #region Construction
        public Player(EngineGameState gameState, string mesh, string material,
            Vector3 scale)
            : this(gameState, mesh, material, scale, true, true, MovementControlTypes.Relative)
        {
        }

        public Player(EngineGameState gameState, string mesh, string material,
            Vector3 scale, bool controlCamera, bool controlMouseClick)
            : this(gameState, mesh, material, scale, controlCamera, controlMouseClick, MovementControlTypes.Relative)
        {
        }

        public Player(EngineGameState gameState, string mesh, string material,
            Vector3 scale, bool controlCamera, bool controlMouseClick,
            MovementControlTypes movementControlType)
            : this(gameState, mesh, material, scale, controlCamera, controlMouseClick,
            movementControlType, false, null)
        {
        }

        /// <summary>
        /// Every shorter constructor forwards here, defaulting to camera and mouse control on,
        /// Relative movement and no animation.
        /// </summary>
        public Player(EngineGameState gameState, string mesh, string material,
            Vector3 scale, bool controlCamera, bool controlMouseClick,
            MovementControlTypes movementControlType, bool animated, string initialAnimation)
            : base(gameState, "Player", mesh, material, scale, MaterialTypes.Player,
                CollisionTypes.Cylinder, animated, initialAnimation)
        {
            Type = ObjectTypes.Player;

            // Stores into the inherited field that CalculateOmega checks.
            this.movementControlType = movementControlType;

            if (controlCamera)
            {
                exCam = new ExtendedCamera("ExCam", gameState.SceneMgr);
                cameraTightness = exCam.Tightness;
                // Makes the viewport render through the new camera.
                gameState.Viewport.Camera = exCam.Camera;

                cameraSpeed = 1.0f;
                // Starts the camera behind the player (negative local z) at its height; e.g. Size
                // (2,3,2) gives offset (0,3,-12) and look-at (0,3,0).
                cameraPosition = new Vector3(0, Size.y, -Size.x - 10);
                cameraLookAtPosition = new Vector3(0, Size.y, 0);
            }
            else
            {
                cameraType = CameraTypes.None;
            }

            if (controlMouseClick)
            {
                gameState.controls.Add(MouseButtonID.MB_Left);
            }

            // Each direction gets two names so ForceCallback accepts either the WASD key or the
            // arrow key.
            gameState.controls.Add("Forward", KeyCode.KC_W);
            gameState.controls.Add("Forward2", KeyCode.KC_UP);
            gameState.controls.Add("Back", KeyCode.KC_S);
            gameState.controls.Add("Back2", KeyCode.KC_DOWN);
            gameState.controls.Add("Left", KeyCode.KC_A);
            gameState.controls.Add("Left2", KeyCode.KC_LEFT);
            gameState.controls.Add("Right", KeyCode.KC_D);
            gameState.controls.Add("Right2", KeyCode.KC_RIGHT);
        }
        #endregion

        #region Destruction
        public override void Dispose()
        {
            // The base is disposed first, then the camera's scene nodes and any camera it owns.
            base.Dispose();

            if (exCam != null)
            {
                exCam.Dispose();
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Matches KeyControl.KeyEventHandler, so it can be attached to a key's KeyDown event; it
        /// only raises the inherited jump flag.
        /// </summary>
        private void GameState_KeyDownJump(string name, KeyCode pressed)
        {
            jump = true;
        }

        protected override void ForceCallback()
        {
            // Rebuilt on every callback, so releasing all keys stops movement. Opposing keys don't
            // cancel: Right overrides Left and Back overrides Forward because they are checked
            // later.
            translateVector = new Vector3(0, 0, 0);

            if (gameState.controls["Left"].Down || gameState.controls["Left2"].Down)
            {
                translateVector.x = moveScale;
            }
            if (gameState.controls["Right"].Down || gameState.controls["Right2"].Down)
            {
                translateVector.x = -moveScale;
            }
            if (gameState.controls["Forward"].Down || gameState.controls["Forward2"].Down)
            {
                translateVector.z = moveScale;
            }
            if (gameState.controls["Back"].Down || gameState.controls["Back2"].Down)
            {
                translateVector.z = -moveScale;
            }

            // The stick adds to the key input; its X is negated to match the key convention where
            // Left is +x.
            GamePadState gamepadState = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One);
            if (gamepadState.IsConnected)
            {
                translateVector.x += gamepadState.ThumbSticks.Left.X * -moveScale;
                translateVector.z += gamepadState.ThumbSticks.Left.Y * moveScale;
            }

            // Any input with both x and z non-zero is set to length moveScale; e.g. Forward+Left
            // gives (m,0,m), length m times root 2, scaled to about (0.707m,0,0.707m). Single-axis
            // input is left as it is.
            if (translateVector.x != 0 && translateVector.z != 0)
            {
                translateVector *= moveScale / translateVector.Length;
            }
        }
        #endregion

        #region Camera Stuff
        /// <summary>
        /// Calculates omega (Rate of rotation) based on mouse position
        /// </summary>
        /// <param name="elapsedTime">Current time elapsed this frame</param>
        protected virtual void CalculateOmega(float elapsedTime)
        {
            // Only Relative movement computes a turn rate; in other modes currentOmega keeps its
            // previous value.
            if (movementControlType == MovementControlTypes.Relative)
            {
                // Positive horizontal mouse movement yields a negative omega.
                bool negative = (gameState.controls.MouseState.X.rel > 0);

                // The square root damps large mouse moves, and elapsedTime times 100 is the
                // divisor; e.g. rel 16, speed 1, elapsedTime 0.02 gives 4*3/2 = 6, flipped to -6,
                // exactly at the clamp.
                currentOmega = Mogre.Math.Sqrt(Mogre.Math.Abs(
                    gameState.controls.MouseState.X.rel)) * cameraSpeed * 3 /
                    (elapsedTime * 100) * (negative ? -1 : 1);

                if (currentOmega < -maxTurn)
                {
                    currentOmega = -maxTurn;
                }

                if (currentOmega > maxTurn)
                {
                    currentOmega = maxTurn;
                }
            }
        }

        public virtual void UpdateCamera(float elapsedTime)
        {
            CalculateOmega(elapsedTime);

            if (cameraType == CameraTypes.ThirdPerson)
            {
                // During the transition the camera aims 50 units along Direction from the
                // unrotated eye offset, and it is driven by EngineGameState.UpdateTime rather than
                // this call's elapsedTime.
                if (goingThirdToFirst)
                {
                    Vector3 camPos = Position + (Orientation * cameraPosition);
                    Vector3 targetPos = Position + cameraPosition + Direction * 50;

                    float distance = exCam.Update(EngineGameState.UpdateTime, camPos, targetPos);
                    // Tightness grows by 0.01 each call, so the camera closes in faster the longer
                    // the transition lasts.
                    exCam.Tightness += .01f;

                    // Ends when both nodes are within the stored tightness times 15 of their
                    // goals; with the default 0.01 that is 0.15. The stored tightness is then
                    // restored and FirstPerson takes over.
                    if (distance < CameraTightness * 15f)
                    {
                        exCam.Tightness = cameraTightness;
                        goingThirdToFirst = false;
                        cameraType = CameraTypes.FirstPerson;
                    }
                }
                else
                {
                    Vector3 camPos = Position + (Orientation * cameraPosition);
                    Vector3 targetPos = Position + cameraLookAtPosition;
                    exCam.Update(elapsedTime, camPos, targetPos);
                }
            }
            else if (cameraType == CameraTypes.FirstPerson)
            {
                // First person snaps both nodes on every call, looking 100 units along Direction,
                // so there is no smoothing lag.
                exCam.InstantUpdate(Position + (Orientation * cameraPosition),
                    Position + cameraPosition + (Direction * 100));
            }
        }
        #endregion

        #region Tests
        private CreationObject MakeProjectile(Vector3 size, Vector3 pos)
        {
            // Mass is the size's volume times 2.5, e.g. size (1,2,1) gives 5; size affects only
            // mass, because the mesh is created at unit scale.
            float mass = (size.x * size.y * size.z) * 2.5f;

            CreationObject projectile = new CreationObject(gameState, null,
                "ellipsoid.mesh", "Examples/Chrome", pos, Quaternion.IDENTITY,
                Vector3.UNIT_SCALE, mass, MaterialTypes.Object, CollisionTypes.Ellipsoid);
            projectile.Body.IsGravityEnabled = true;

            return projectile;
        }
        #endregion
    }
}
