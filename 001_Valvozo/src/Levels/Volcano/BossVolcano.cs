/*
 * Volcano boss that throws rocks from a pool of 20 in round-robin order. FrameStarted waits 3
 * seconds, then fires eight rocks at 0.1-second intervals, alternating rocks aimed at the player
 * with rocks offset into each quarter of a circle. Normal laser hits are ignored; only HitByRock
 * deals damage and briefly shows a hurt material. Rocks to hide are collected and reset in the
 * next force callback. On death, every rock not already reset explodes and is reset.
 */
using System;
using System.Collections.Generic;
using IxmeRen;
using Mogre;

namespace Valvozo.Levels.Volcano
{
    public class BossVolcano : Boss
    {
        const float shootDelay = 3; //shot fire every howmany seconds
        /// <summary>
        /// Interval between rocks within one volley.
        /// </summary>
        const float shootDelay2 = 0.1f;
        /// <summary>
        /// Radius of the circle used to offset angled rocks.
        /// </summary>
        const float shotOffset = 40;

        const float moveTime = 2;
        const float outTime = 2.0f;
        const int moveSpeed = 25;

        float shootTimer;
        float shootTimer2;
        

        /// <summary>
        /// Runs 0 to 8 within a volley; see FrameStarted.
        /// </summary>
        int shotCount = 0;
        

        
        int maxRocks = 20;
        /// <summary>
        /// Round-robin pool: the 21st shot reuses the first rock even if it is still flying.
        /// </summary>
        Queue<Rock>rocks = new Queue<Rock>(); //keep track of the rocks
        /// <summary>
        /// Rocks waiting for the reset done in ForceCallback.
        /// </summary>
        List<Rock> rocksToHide = new List<Rock>();

        /// <summary>
        /// Seconds left before the normal material returns.
        /// </summary>
        float hasHurtTime = 0;

        

        public BossVolcano(GameStateValvozo gameState)
            : base(gameState, "Boss", "volcano.mesh", null, Vector3.UNIT_SCALE, CollisionTypes.None)
        {
            shootTimer = 0;

            for (int i = 0; i < maxRocks; i++)
            {
                // Each rock gets its own pos argument: 2000, 2020, 2040 and so on.
                Rock rock = new Rock(gameState, this, 2000 + i*20);
                rocks.Enqueue(rock);
            }


            gravity = 0;
            airFriction = 0;

            Killed += new KilledHandler(BossVolcano_Killed);
        }

        void BossVolcano_Killed()
        {
            foreach (Rock r in rocks)
            {
                if (!r.IsReset)
                {
                    r.Explode(new Mogre.ColourValue(128 / 255f, 64 / 255f, 22 / 255f));
                    r.Reset();
                }
            }
        }

        public override void Dispose()
        {
            foreach(Rock r in rocks)
                r.Dispose();

            rocks.Clear();
            rocksToHide.Clear();

            base.Dispose();
        }
        #region CallBacks

        protected override void ForceCallback()
        {
            if (Dead)
                return;

            // Resets from HideRock are deferred to the boss's force callback.
            if ( rocksToHide.Count > 0)
            {
            

                foreach(Rock r in rocksToHide)
                {
                    r.Reset();
                }
                rocksToHide.Clear();

            }
        }

        #endregion

        #region FrameStart / FrameEnd

        public override void FrameStarted(float elapsedTime)
        {

            base.FrameStarted(elapsedTime);

            if (Dead)
                return;
            
            shootTimer += elapsedTime;

            if (hasHurtTime > 0)
            {
                hasHurtTime -= elapsedTime;
                if (hasHurtTime <= 0)
                {
                    Entity.SetMaterialName("volcano_material");
                }
            }
            

            // Shots 0 to 7 fire at 0.1 s intervals. At shotCount 8 the counter is set to -1 and
            // the pause restarts. The increment below brings it to 0, so the next volley starts
            // after another 3 seconds.
            if (shootTimer > shootDelay)
            {
                shootTimer2 += elapsedTime;

                float angle;
                if (shootTimer2 > shootDelay2)
                {
                    if (shotCount >= 8)
                    {
                        shotCount = -1;
                        shootTimer = 0;
                    }
                    else
                    {
                        if (shotCount % 2 == 0)
                            FireRock(-1);
                        else
                        {
                            // Odd shots take one quarter each. Shot 1 draws 0–89 degrees, shot 3
                            // 90–179, shot 5 180–269 and shot 7 270–359, since Rand.Next excludes
                            // its upper bound.
                            int block = (shotCount - 1) / 2;
                            angle = (float)EngineGameState.Rand.Next(block * 90, (block + 1) * 90);
                            FireRock(angle);
                        }
                    }

                    shotCount++;
                    shootTimer2 = 0;
                }
            }
        }

        void FireRock(float degreeOffset)
        {
            // Spawn point is up from the centre by 0.6 of the model height.
            Vector3 rockPos = Position + Up*Size.y*0.6f;
            Vector3 rockOffset = Vector3.ZERO;
            // -1 means no offset; the random angles (0–359) never equal it.
            if (degreeOffset != -1)
            {
                rockOffset.x = shotOffset * Mogre.Math.Cos(new Degree(degreeOffset));
                rockOffset.z = shotOffset * Mogre.Math.Sin(new Degree(degreeOffset));
            }

            Rock rock = rocks.Dequeue();
            // The rock starts a quarter of the offset from the spout and aims the full offset off
            // the player. At angle 90 the offset is (0, 0, 40), so it starts 10 units along z and
            // lands 40 units past the player.
            rock.Fire(rockPos + rockOffset * 0.25f, Player.Position + rockOffset);
            rocks.Enqueue(rock);


        }

        Vector3 getV(Vector3 source, Vector3 target)
        {
            Vector3 retval = new Vector3(0, 0, 0);

            return retval;
        }

        #endregion

        public override void HitByLaser(float damage)
        {
            //ignore normal laser hits
        }    
        /// <summary>
        /// Flashes the hurt material for 0.2 s, queues the rock for reset and deals 4 damage
        /// through the base laser handler, bypassing the override above.
        /// </summary>
        public void HitByRock(Rock rock)
        {
            hasHurtTime = 0.2f;
            Entity.SetMaterialName("volcano_material_hurt");
            HideRock(rock);
            base.HitByLaser(4);
        }

        public void HideRock(Rock rock)
        {
            rocksToHide.Add(rock);
        }
    }
}
