/*
 * A note projectile of the music boss. The constructor parks it below the stage at its own height
 * and keeps its up axis vertical. Drop activates it at a given spot. While it is active, the force
 * callback pushes it toward the player's height and forward at a level-dependent speed, turning it
 * toward the player. A note that leaves the level's circle is handed back to the boss and reset to
 * its parking spot. The first player or laser hit reports to LevelMusic, explodes the note and
 * passes the hit on to the Boss base.
 */
using Mogre;
using MogreNewt;
using IxmeRen;

namespace Valvozo.Levels.Music
{
    public class Note : Boss
    {
        /// <summary>
        /// Used as TurnSpeed for RotateToPlayer.
        /// </summary>
        const float homeTime = 1.5f;
        LevelMusic level;
        /// <summary>
        /// Gates all behaviour; HitPlayer and HitByLaser act only while it is true.
        /// </summary>
        public bool Active = true;

        Vector3 startingPos;
        float speed = 0;

        public float noteOffset = 50;

        BossMusic boss;

        public Note(GameStateValvozo gameState, BossMusic boss, float pos)
            : base(gameState, null, "note.mesh", null, Vector3.UNIT_SCALE, CollisionTypes.None)
        {
            Active = false;
            this.boss = boss;
            this.gameState = gameState;
            // Parks at x 100, y -1000 - pos; pos 40 gives y -1040.
            Position = new Vector3(100, -1000 - pos, 0);
            startingPos = Position;
            IsGravityEnabled = false;

            // Constrains the body to keep its up axis along world Y.
            Joint upVector = new BasicJoints.UpVector(World, Body, Vector3.UNIT_Y);
            level = (LevelMusic)gameState.CurrentLevel;

            TurnSpeed = homeTime;
            // Read once at construction; CurrentSpeed 2 gives 800.
            speed = 400 + level.CurrentSpeed * 200;
        }

        protected override void ForceCallback()
        {
            if (Dead) 
                return;

            if (Active)
            {
                // Horizontal distance from the world origin, ignoring height.
                Vector3 tempPos = Position;
                tempPos.y = 0;
                // Resets only above y -100 and beyond RadiusOfCircle + 10; with a radius of 300
                // that means farther than 310.
                if (Position.y > -100 &&
                    tempPos.Length > level.RadiusOfCircle + 10)
                {
                    CEDebug.WriteLine("reset " + ID);
                    boss.HideNote(this);
                    Reset();
                }
                else
                {
                    translateVector = Vector3.ZERO;
                    // Above the player's position plus a quarter of the player's height it is
                    // pushed down at 400. Between 0 and that line it is pushed up. At or below 0
                    // there is no vertical push.
                    if (Position.y > Player.Position.y + Player.Size.y/4) translateVector.y = -400;
                    else if (Position.y > 0) translateVector.y = 400;

                    translateVector.z = speed;
                    // Stops turning within 100 units, so it keeps its heading on the final
                    // approach.
                    if ((Position - Player.Position).Length > 100)
                    {
                        RotateToPlayer();
                    }


                }
            }
        }

        /// <summary>
        /// Activates the note at the given pose from rest.
        /// </summary>
        public void Drop(Vector3 pos,Quaternion orientation)
        {
            Active = true;
            Body.SetPositionOrientation(pos, orientation);
            Body.Velocity = Vector3.ZERO;
        }

        /// <summary>
        /// Deactivates the note and returns it to its parking spot.
        /// </summary>
        public void Reset()
        {
            Body.Velocity = Vector3.ZERO;
            Active = false;

            Position = startingPos;
        }

        public override void HitPlayer()
        {
            if (Active)
            {
                // Cleared before reporting, so a second contact cannot count the same note twice.
                Active = false;
                level.NoteHitPlayer(this); // Increase note collection counter
                Explode(new Mogre.ColourValue(123 / 255f, 220 / 255f, 218 / 255f));
                base.HitPlayer();
            }
        }

        public override void HitByLaser(float damage)
        {
            if (Active)
            {
                Active = false;
                level.ProjectileHitNote(this);
                Explode(new Mogre.ColourValue(123 / 255f, 220 / 255f, 218 / 255f));
                base.HitByLaser(damage);
            }
        }

        internal void ProjectileHit()
        {
        }

        internal void HitFloor()
        {
        }
    }
}
