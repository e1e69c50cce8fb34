/*
 * Runs the hive boss fight. It sets up a circular camera, the terrain, two lights, the hive boss
 * and two starting bees, then each frame forwards FrameStarted to every bee and to the boss. It
 * keeps the number of living bees tied to the health the boss has lost. The bees list is handed to
 * the boss through UpdateBees so the boss can send bees into attack, and dead bees are disposed
 * and replaced after a short delay. Once the boss dies, every bee is set to zero health and the
 * level stops managing them.
 */
using System.Collections.Generic;
using Mogre;
using Math = Mogre.Math;

using IxmeRen;

namespace Valvozo.Levels.Hive
{
    /// <summary>
    /// level stated with waves of enemies which are generated for an infinite period of time.
    /// Boss generated after 10 waves
    /// </summary>
    public class LevelHive : LevelBase
    {
        private BossHive boss;
        public List<BossBee> bees = new List<BossBee>();
        private int lastHealth;
        private bool levelDone = false;
        private float disposeDelay;
        private float disposeTimer;

        /// <summary>
        /// constructor
        /// </summary>
        public LevelHive(GameStateValvozo gameState)
            : base(gameState, "Jordan_Vale_Bee_Boss.mp3")
        {
            SetBossName("BeehiveJive");
            cameraStyle = GameStateValvozo.CameraStyles.Circular;
            CenterOfCircle = new Vector3(0, 0, 0);
            RadiusOfCircle = 200;
            minRadius = 100;
            maxRadius = 210;
            maxY = 150;
            Player.AngleOnCircle = (float)3 * Math.PI / (float)2;
            cameraLookAtY = -10;
            lastHealth = 100;
            disposeTimer = disposeDelay = 0;
        }

        /// <summary>
        /// Initialize the level and actual terrain
        /// </summary>
        public override void Initialize()
        {
            AddTerrain("bee_level.scene", GameState.MaterialIDManager.GetMaterialID(MaterialTypes.HardMetal));
            Light l;
            l = AddLight("Light1", Light.LightTypes.LT_POINT, new Vector3(0, 100, 200), true, new ColourValue(0.8f, 0.8f, 0.8f));
            l.CastShadows = false;
            l = AddLight("Light2", Light.LightTypes.LT_POINT, new Vector3(0, 400, 200), true, new ColourValue(0.2f, 0.2f, 0.2f));
            boss = new BossHive(GameState);
            AddBoss(boss, new Vector3(0, 1, 0), new Quaternion(new Degree(90), Vector3.UNIT_Y));
            for (int i = 0; i < 2; i++)
            {
                BossBee b = new BossBee(GameState);
                bees.Add(b);
                bees[i].IsGravityEnabled = false;
                bees[i].Position = new Vector3(i * 10 - 50, -65, 0);
            }
        }
        public override void Clear()
        {
            foreach (CreationObject b in bees)
            {
                b.Dispose();
            }
            bees.Clear();
        }

        public override void FrameStarted(float elapsedTime)
        {
            // Health lost since the previous frame is scaled by 1/100 before being passed to Hurt.
            if (lastHealth - boss.Health > 0.001) Hurt((lastHealth - boss.Health) / 100);
            lastHealth = (int)boss.Health;
            foreach (BossBee b in bees)
            {
                b.FrameStarted(elapsedTime);
            }
            boss.FrameStarted(elapsedTime);
            // The dispose timer runs only while ReinitializeBees has armed disposeDelay. It
            // advances here, before ReinitializeBees checks it below.
            if (disposeDelay > 0) disposeTimer += elapsedTime;
            if (!levelDone)
            {
                boss.UpdateBees(bees);
                if (!boss.Dead)
                {
                    // The wanted number of living bees grows by one per 10 health lost: at health
                    // 75, (100 - 75) / 10 = 2.5 truncates to 2.
                    ReinitializeBees(((int)((100 - boss.Health) / 10)));
                }
                else
                {
                    foreach (BossBee b in bees)
                    {
                        b.Health = 0;
                    }
                    // levelDone stops later frames from rechecking the boss or respawning bees,
                    // while the bees still receive FrameStarted.
                    levelDone = true;
                }
            }
        }
        /// <summary>
        /// Reinitializes the bees when one dies
        /// </summary>
        private void ReinitializeBees(int num)
        {
            int max = 0;
            foreach (BossBee b in bees)
            {
                if (b.Dead)
                    max++;
            }
            // max counts the dead bees, so total is the number still alive and makeMore is the
            // shortfall against num.
            int total = (bees.Count - max);
            int makeMore = num - total;

            if (makeMore >= 1)
            {
                // A shortfall arms a 0.75 second delay. Replacement happens only on a later frame,
                // once FrameStarted has accumulated more than that, and then both timer and delay
                // reset to zero.
                disposeDelay = .75f;
                if (disposeTimer > disposeDelay)
                {
                    disposeTimer = disposeDelay = 0;
                    // Dead bees are disposed and dropped by building a new list of the living
                    // ones. The boss receives this new list on the next UpdateBees call.
                    List<BossBee> newList = new List<BossBee>();
                    foreach (BossBee b in bees)
                    {
                        if (!b.Dead)
                            newList.Add(b);
                        else
                            b.Dispose();
                    }
                    bees.Clear();
                    bees = newList;
                    for (int i = 0; i < makeMore; i++)
                    {
                        BossBee b = new BossBee(GameState);
                        bees.Add(b);
                        b.IsGravityEnabled = false;
                        b.Position = new Vector3(i * 10 - 50, -65, 0);
                    }
                }
            }
        }
    }
}
