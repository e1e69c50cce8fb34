using System.Collections.Generic;
using Mogre;
using MOIS;
using MogreNewt;
using IxmeRen;
using IxmeRen.Characters;
using Microsoft.Xna.Framework.Input;

namespace Valvozo
{
    /// <summary>
    /// The player's ship. It moves on a circle around the arena centre (left and right go round,
    /// forward and back change the radius) or inside a box, shoots lasers where the cursor points,
    /// and loses the level when its health reaches 0.
    /// </summary>
    public class PlayerValvozo : Player
    {
        private const int maxLasers = 20;
        private const float laserDamage = 4;
        /// <summary>How far the cursor looks for something to aim at.</summary>
        private const float aimRange = 3000;

        private int health;
        private bool paused = false;
        private bool movingRadially = false;
        private Queue<Laser> lasers = new Queue<Laser>();

        private GameStateValvozo.CameraStyles cameraStyle = GameStateValvozo.CameraStyles.Circular;
        private Vector3 centerOfCircle = Vector3.ZERO;
        private float radiusOfCircle = 200, minRadius = 0, maxRadius = 500;
        private float angleOnCircle = -(float)System.Math.PI / 2;
        private float minX = -500, maxX = 500, minZ = -500, maxZ = 500, maxY = 150;

        public PlayerValvozo(GameStateValvozo gameState, string mesh, string material, Vector3 scale,
            bool controlCamera, bool controlMouseClick, MovementControlTypes movementControlType)
            : base(gameState, mesh, material, scale, controlCamera, controlMouseClick, movementControlType)
        {
            CreateLasers();
            if (!controlMouseClick)
                gameState.controls.Add(MouseButtonID.MB_Left);
            gameState.controls[MouseButtonID.MB_Left].MouseDown += PlayerValvozo_MouseDown;
            gameState.controls.Add(Buttons.RightTrigger).ButtonDown += PlayerValvozo_ButtonDown;
        }

        #region Properties

        /// <summary>Health in life blocks, never below 0; a loss plays the hurt sound.</summary>
        public int Health
        {
            get { return health; }
            set
            {
                if (value < health && !paused)
                    gameState.Sound.PlaySound("HeroHurt");
                health = System.Math.Max(0, value);
            }
        }

        public GameStateValvozo.CameraStyles CameraStyle { set { cameraStyle = value; } }

        public float RadiusOfCircle
        {
            get { return radiusOfCircle; }
            set { radiusOfCircle = value; PlaceOnCircle(); }
        }

        public Vector3 CenterOfCircle { set { centerOfCircle = value; PlaceOnCircle(); } }
        public float AngleOnCircle { set { angleOnCircle = value; PlaceOnCircle(); } }
        public float MinRadius { set { minRadius = value; } }
        public float MaxRadius { set { maxRadius = value; } }
        public float MinX { set { minX = value; } }
        public float MaxX { set { maxX = value; } }
        public float MinZ { set { minZ = value; } }
        public float MaxZ { set { maxZ = value; } }
        public float MaxY { set { maxY = value; } }

        #endregion

        /// <summary>Sets the health (and the number of life blocks) for a new level.</summary>
        public void resetHealth(int health)
        {
            this.health = health;
        }

        /// <summary>Freezes the player (no moving, no shooting) while the level ends.</summary>
        public void StartPause()
        {
            paused = true;
            Body.Velocity = Vector3.ZERO;
        }

        /// <summary>Builds the lasers again, from the particle templates of player.particle.</summary>
        public void ReloadParticles()
        {
            DisposeLasers();
            CreateLasers();
        }

        private void CreateLasers()
        {
            for (int i = 0; i < maxLasers; i++)
                lasers.Enqueue(new Laser((GameStateValvozo)gameState, true, 3f, new ColourValue(0.3f, 0.7f, 1), laserDamage, i * 10, 1000, "PlayerLaser"));
        }

        private void DisposeLasers()
        {
            foreach (Laser laser in lasers)
                laser.Dispose();
            lasers.Clear();
        }

        #region Shooting

        void PlayerValvozo_MouseDown(MouseButtonID pressed, float x, float y)
        {
            Fire(x, y);
        }

        void PlayerValvozo_ButtonDown(Buttons pressed, float x, float y)
        {
            Fire(x, y);
        }

        /// <summary>
        /// Fires the next laser of the pool from the player towards the point under the cursor
        /// (x, y in viewport pixels): the first body there other than the player and the lasers,
        /// or with nothing there, a point as far away as the arena centre (or 300 units).
        /// </summary>
        private void Fire(float x, float y)
        {
            if (paused)
                return;
            Viewport viewport = gameState.Viewport;
            Ray ray = Camera.GetCameraToViewportRay(x / viewport.ActualWidth, y / viewport.ActualHeight);
            float distance = cameraStyle == GameStateValvozo.CameraStyles.Circular ? (centerOfCircle - ray.Origin).Length : 300;
            BasicRaycast underCursor = new BasicRaycast(World, ray.Origin, ray.GetPoint(aimRange));
            for (int i = 0; i < underCursor.HitCount; i++)
            {
                BasicRaycast.BasicRaycastInfo hit = underCursor.GetInfoAt(i);
                if (hit.mBody != Body && !(hit.mBody.UserData is Laser) && hit.mDistance > 0)
                {
                    distance = hit.mDistance * aimRange;
                    break;
                }
            }
            Vector3 direction = ray.GetPoint(distance) - Position;
            direction.Normalise();
            Laser laser = lasers.Dequeue();
            laser.Fire(Position, direction);
            lasers.Enqueue(laser);
        }

        #endregion

        #region Movement

        protected override void ForceCallback()
        {
            base.ForceCallback();
            if (paused)
                translateVector = Vector3.ZERO;
            movingRadially = translateVector.z != 0;
        }

        /// <summary>On the circle, forward is towards the centre; in the box, forward is +z.</summary>
        protected override void CalculateDirection(ref Vector3 direction, ref Vector3 strafe, ref Vector3 up)
        {
            if (movementControlType != MovementControlTypes.Static)
            {
                base.CalculateDirection(ref direction, ref strafe, ref up);
                return;
            }
            up = Vector3.UNIT_Y;
            if (cameraStyle == GameStateValvozo.CameraStyles.Circular)
                direction = Inward;
            else
                direction = Vector3.UNIT_Z;
            strafe = up.CrossProduct(direction);
        }

        /// <summary>Horizontal unit vector from the player to the centre of the circle.</summary>
        private Vector3 Inward
        {
            get
            {
                Vector3 inward = centerOfCircle - Position;
                inward.y = 0;
                return inward.Length > 0.001f ? inward.NormalisedCopy : Vector3.UNIT_Z;
            }
        }

        private void PlaceOnCircle()
        {
            Vector3 position = Position;
            Position = new Vector3(centerOfCircle.x + (float)System.Math.Cos(angleOnCircle) * radiusOfCircle, position.y,
                centerOfCircle.z + (float)System.Math.Sin(angleOnCircle) * radiusOfCircle);
        }

        /// <summary>
        /// Keeps the player on its circle (whose radius changes only while moving forward or
        /// back, within the radius limits) or in its box, and facing the centre or +z.
        /// </summary>
        private void KeepInBounds()
        {
            Vector3 position = Position;
            if (position.y > maxY)
                position.y = maxY;
            if (cameraStyle == GameStateValvozo.CameraStyles.Circular)
            {
                Vector3 offset = position - centerOfCircle;
                offset.y = 0;
                if (movingRadially)
                    radiusOfCircle = System.Math.Max(minRadius, System.Math.Min(maxRadius, offset.Length));
                angleOnCircle = (float)System.Math.Atan2(offset.z, offset.x);
                Position = position;
                PlaceOnCircle();
                Vector3 inward = Inward;
                Orientation = new Quaternion(new Radian((float)System.Math.Atan2(inward.x, inward.z)), Vector3.UNIT_Y);
            }
            else
            {
                position.x = System.Math.Max(minX, System.Math.Min(maxX, position.x));
                position.z = System.Math.Max(minZ, System.Math.Min(maxZ, position.z));
                Position = position;
                Orientation = Quaternion.IDENTITY;
            }
        }

        #endregion

        public override void FrameStarted(float elapsedTime)
        {
            if (paused)
                return;
            if (health <= 0)
            {
                ((GameStateValvozo)gameState).PlayerDied();
                return;
            }
            KeepInBounds();
        }

        /// <summary>The circle camera stays behind the player, outside the circle, looking at the centre.</summary>
        public override void UpdateCamera(float elapsedTime)
        {
            if (CameraType != CameraTypes.Circle)
            {
                base.UpdateCamera(elapsedTime);
                return;
            }
            Vector3 inward = Inward;
            Vector3 cameraPos = Position - inward * System.Math.Abs(cameraPosition.z)
                + inward.CrossProduct(Vector3.UNIT_Y) * cameraPosition.x + Vector3.UNIT_Y * cameraPosition.y;
            ExCam.Update(elapsedTime, cameraPos, centerOfCircle + cameraLookAtPosition);
        }

        public override void Dispose()
        {
            DisposeLasers();
            base.Dispose();
        }
    }
}
