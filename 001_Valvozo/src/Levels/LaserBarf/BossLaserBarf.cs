/*
 * A laser-firing boss that calls RotateToPlayer from its force callback and fires from a pool of
 * 20 lasers built in the constructor. The shots come on a fixed 2 second cycle. FrameStarted
 * advances the timer and swaps the entity's material to show each phase of a shot. FireLaser takes
 * the oldest laser from the queue and puts it back at the end after firing, so the pool is reused
 * in rotation.
 */
using System.Collections.Generic;
using Mogre;
using Math = System.Math;

using IxmeRen;

namespace Valvozo.Levels.LaserBarf
{
    /// <summary>
    /// boss that fires lasers at the player
    /// </summary>
    public class BossLaserBarf : Boss
    {
        private float shootTimer;
        private const float shootTime = 2.0f;
        private bool shot = false;
        private int maxLasers = 20;
        Queue<Laser> lasers = new Queue<Laser>();
        /// <summary>
        /// constructor
        /// </summary>
        public BossLaserBarf(GameStateValvozo gameState)
            : base(gameState, "Boss", "bossone.mesh", null, Vector3.UNIT_SCALE, CollisionTypes.Big, true, "idle")
        {
            // Starting at -2 delays the first shot until about 4 seconds of elapsed time, since
            // the timer must climb past +2.
            shootTimer = -shootTime;
            for (int i = 0; i < maxLasers; i++)
            {
                Laser newLaser = new Laser(gameState, false, 4f, new ColourValue(1, .5f, 0), 10, i * 10, 800, "LaserParticleBarf");
                lasers.Enqueue(newLaser);
            }
            ExplosionType = ExplosionTypes.Large;
        }

        public override void Dispose()
        {
            foreach (Laser x in lasers)
            {
                x.Dispose();
            }
            lasers.Clear();
            base.Dispose();
        }
        protected override void ForceCallback()
        {
            if (Dead)
                return;
            RotateToPlayer();

        }
        /// <summary>
        /// Update is called every frame
        /// </summary>
        public override void FrameStarted(float elapsedTime)
        {
            base.FrameStarted(elapsedTime);

            if (Dead)
                return;

            SetAnimationState("idle", elapsedTime);
            shootTimer += elapsedTime;
            // The branches are checked in this order. Past 2 seconds it fires and shows attack02.
            // Past about 1.67 seconds (2 / 1.2) it shows attack01. For the first 0.4 seconds after
            // a shot it shows attack03. Otherwise it shows Material01, which also clears shot.
            if (shootTimer > shootTime)
            {
                FireLaser();
                shootTimer = 0;
                shot = true;
                Entity.SetMaterialName("attack02");
            }
            else if (shootTimer > shootTime / 1.2f)
            {
                Entity.SetMaterialName("attack01");
            }
            else if (shot && shootTimer < (shootTime / 5))
            {
                Entity.SetMaterialName("attack03");

            }
            else
            {
                Entity.SetMaterialName("Material01");

                shot = false;
            }
        }

        /// <summary>
        /// fire the boss laster head on!
        /// </summary>
        private void FireLaser()
        {
            Vector3 laserPosition = Position;
            Laser laser = lasers.Dequeue();
            // When facingPlayer is within 5 either way, the shot aims straight at the player's
            // position; otherwise it goes along the boss's current Direction.
            if (System.Math.Abs(facingPlayer) < 5)
            {
                Vector3 dir = Player.Position - laserPosition;
                dir.Normalise();
                laser.Fire(laserPosition, dir);
            }
            else
            {
                laser.Fire(laserPosition, Direction);
            }
            lasers.Enqueue(laser);
        }
    }
}
