/*
 * A hive boss that passes a damage of 1 to its base for every laser hit. While alive, each frame
 * it sends one bee into attack whenever its health has changed since the previous frame. The bee
 * list comes from outside through UpdateBees, and oldhealth holds the health seen on the last
 * frame so the change can be detected.
 */
using System.Collections.Generic;

using Mogre;
using Math = System.Math;

using MogreNewt;

using IxmeRen;
namespace Valvozo.Levels.Hive
{
    /// <summary>
    /// HIVE
    /// </summary>
    public class BossHive : Boss
    {
        List<BossBee> Hivebees = new List<BossBee>();
        private float oldhealth;

        /// <summary>
        /// constructor
        /// </summary>
        public BossHive(GameStateValvozo gameState)
            : base(gameState, "BeeHive", "beehive.mesh", null, Vector3.UNIT_SCALE, CollisionTypes.Big, true, "idle")
        {
            ExplosionType = ExplosionTypes.Large;
            oldhealth = Health;
        }

        public override void HitByLaser(float damage)
        {
            // The incoming damage value is ignored, so every laser hit counts the same regardless
            // of its strength.
            damage = 1;
            base.HitByLaser(damage);
        }
        public override void Dispose()
        {
            base.Dispose();
        }
        protected override void ForceCallback()
        {
            if (Dead)
                return;
        }
        /// <summary>
        /// Update is called every frame
        /// </summary>
        public override void FrameStarted(float elapsedTime)
        {
            base.FrameStarted(elapsedTime);

            if (Dead)
                return;

            AttackWithBee();
        }

        /// <summary>
        /// get the list of bees
        /// </summary>
        /// <param name="list"></param>
        public void UpdateBees(List<BossBee> list)
        {
            Hivebees = list;
        }

        /// <summary>
        /// tels the bees to move
        /// </summary>
        private void AttackWithBee()
        {
            // Only one bee is switched per change. The first bee not already in move type 2 is set
            // to attack from action 0, and the early return ends the loop so the rest stay as they
            // were.
            if (oldhealth != Health)
            {
                foreach (BossBee x in Hivebees)
                {
                    if (x.GetMoveType() != 2)
                    {
                        x.ChangeMoveType(2);
                        x.ChangeAction(0);
                        oldhealth = Health;
                        return;
                    }
                }
            }
            oldhealth = Health;
        }
    }
}
