/*
 * Drives the three-eyed boss. The physics force callback keeps turning it towards the player
 * through RotateToPlayer. FrameStarted counts time and fires volleys from a pool of lasers, each
 * taken from the front of a queue and put back at the end. Once dead, it stops both turning and
 * shooting.
 */
using System.Collections.Generic;
using Mogre;
using IxmeRen;

namespace Valvozo.Levels.ThreeEye
{
    /// <summary>
    /// The three-eyed boss: it turns to the player and every 2 seconds fires three side-by-side
    /// lasers, one from each eye, towards the player.
    /// </summary>
    public class BossThreeEye : Boss
    {
        private const float shootTime = 2.0f;
        private float shootTimer;
        private int maxLasers = 15;
        private Queue<Laser> lasers = new Queue<Laser>();

        public BossThreeEye(GameStateValvozo gameState)
            : base(gameState, "Boss", "threeeye.mesh", null, Vector3.UNIT_SCALE, CollisionTypes.Big)
        {
            // Starting at minus shootTime delays the first volley to 4 seconds after creation
            // instead of 2.
            shootTimer = -shootTime;
            // Each volley uses three lasers, so the 15 come round again after five volleys, which
            // is 10 seconds.
            for (int i = 0; i < maxLasers; i++)
                lasers.Enqueue(new Laser(gameState, false, 4f, new ColourValue(0.2f, 1, 0.2f), 4, i * 10, 700, "LaserParticleBoss"));
            ExplosionType = ExplosionTypes.Large;
            gravity = 0;
            IsGravityEnabled = false;
        }

        protected override void ForceCallback()
        {
            if (Dead)
                return;
            RotateToPlayer();
        }

        public override void FrameStarted(float elapsedTime)
        {
            base.FrameStarted(elapsedTime);
            if (Dead)
                return;
            shootTimer += elapsedTime;
            if (shootTimer > shootTime)
            {
                shootTimer = 0;
                // The eyes sit side by side across the top of the boss.
                Vector3 side = Up.CrossProduct(Direction) * (Size.x / 3);
                Vector3 eyes = Position + Up * (Size.y / 3);
                // All three lasers share one aim taken from the middle eye, so they fly parallel
                // instead of converging.
                Vector3 aim = (Player.Position - eyes).NormalisedCopy;
                for (int eye = -1; eye <= 1; eye++)
                {
                    Laser laser = lasers.Dequeue();
                    laser.Fire(eyes + side * eye, aim);
                    lasers.Enqueue(laser);
                }
            }
        }

        public override void Dispose()
        {
            foreach (Laser laser in lasers)
                laser.Dispose();
            lasers.Clear();
            base.Dispose();
        }
    }
}
