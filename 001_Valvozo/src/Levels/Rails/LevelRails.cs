/*
 * Runs a rail-style boss level: a walled corridor where blocks spawn ahead of the player, a boss
 * at the far end, and particle effects that expire after a set time. Initialize builds the
 * corridor, boss and contact callbacks and places the first blocks. FrameStarted then spawns more
 * blocks on a timer, removes expired particles and passed or inactive blocks, and makes the camera
 * follow the player.
 */
using System.Collections.Generic;

using Valvozo.Items;
using IxmeRen;
using IxmeRen.Characters;
using Mogre;
using MOIS;
using MogreNewt;

namespace Valvozo.Levels.Rails {
    public class LevelRails : LevelBase {
        private List<RailsEnemy> enemies;
        /// <summary>
        /// Scratch list shared by the particle and enemy cleanup in FrameStarted, so items are
        /// removed after each enumeration ends rather than during it; it is cleared after each use.
        /// </summary>
        private List<object> toRemove;
        /// <summary>
        /// Each entry pairs a remaining lifetime in seconds with the scene node and particle system
        /// to destroy when it runs out.
        /// </summary>
        private List<CEPair<float, CEPair<SceneNode, ParticleSystem>>> particles;
        private Boss boss;
        /// <summary>
        /// Boss health seen on the previous frame; it starts at 50 to match the health Initialize
        /// gives the boss, so the first frame reports no loss.
        /// </summary>
        private int lastHealth;

        private EngineSound sound { get { return GameState.Sound; } }

        private float dropTime = 4f;
        /// <summary>
        /// The timer starts at 0.25, so the first timed block drops a quarter second in; after that
        /// it resets to dropTime, giving one block every 4 s.
        /// </summary>
        private float dropTimer = 0.25f;

        private bool blockTouchingPlayer = false;
        private bool upDown = false;

        public LevelRails(GameStateValvozo gameState)
            : base(gameState, "Sam_Sample_Rails_Boss.mp3") {
                SetBossName("Infinitum");

                cameraStyle = GameStateValvozo.CameraStyles.Fixed;
                cameraOffset = new Vector3(0, 15, -50);
                cameraLookAt = 200;
                playerPosition = new Vector3(0, 20, 0);

                enemies = new List<RailsEnemy>();
                toRemove = new List<object>();

                particles = new List<CEPair<float, CEPair<SceneNode, ParticleSystem>>>();

                lastHealth = 50;
        }

        public void AddParticle(SceneNode node, ParticleSystem particle, float ttl) {
            particles.Add(new CEPair<float, CEPair<SceneNode, ParticleSystem>>(ttl, new CEPair<SceneNode, ParticleSystem>(node, particle)));
        }

        public override void Initialize() {
            AddTerrain("Floor", "box.mesh", "RailsFloor", new Vector3(0, -5, 750), Quaternion.IDENTITY, new Vector3(100, 10, 1600));
            AddTerrain("Ceiling", "box.mesh", "RailsCeiling", new Vector3(0, 80, 750), Quaternion.IDENTITY, new Vector3(100, 10, 1600));
            AddTerrain("Side1", "box.mesh", "RailsWalls", new Vector3(55, 37.5f, 750), Quaternion.IDENTITY, new Vector3(10, 75, 1600));
            AddTerrain("Side2", "box.mesh", "RailsWalls", new Vector3(-55, 37.5f, 750), Quaternion.IDENTITY, new Vector3(10, 75, 1600));

            boss = AddBoss("RailsBoss", "box.mesh", "railsboss", new Vector3(0, 37.5f, 1500), Quaternion.IDENTITY, new Vector3(100, 75, 10), 0);
            boss.Health = 50;
            boss.ExplosionType = Boss.ExplosionTypes.Large;

            // The pairs are registered only once per material manager; the check on the
            // environment/enemy pair stands for all three, so a later load reuses the callbacks
            // already set.
            if (!GameState.MaterialIDManager.ContainsMaterialPair(MaterialTypes.ENVIRONMENT, MaterialTypes.ENEMY)) {
                MaterialPair pair = GameState.MaterialIDManager.AddNewPair(MaterialTypes.ENVIRONMENT, MaterialTypes.ENEMY);
                pair.SetDefaultFriction(0f, 0f);

                pair = GameState.MaterialIDManager.AddNewPair(MaterialTypes.BULLET, MaterialTypes.ENEMY);
                Laser_Block_Callback bullet = new Laser_Block_Callback();
                pair.SetContactCallback(bullet);

                pair = GameState.MaterialIDManager.AddNewPair(MaterialTypes.PLAYER, MaterialTypes.ENEMY);
                Player_Block_Callback player = new Player_Block_Callback();
                pair.SetContactCallback(player);
            }

            minZ = -50;
            maxZ = 2000;

            // Places blocks at z = 200, 325, ... 1450, eleven in all, before the boss at z 1500.
            for (int z = 200; z < 1480; z += 125) {
                Drop(z);
            }
        }

        public override void Clear() {
            foreach (RailsEnemy enemy in enemies) {
                enemy.Dispose();
            }

            foreach (CEPair<float, CEPair<SceneNode, ParticleSystem>> particleSystem in particles) {
                GameState.SceneMgr.DestroySceneNode(particleSystem.Second.First.Name);
                GameState.SceneMgr.DestroyParticleSystem(particleSystem.Second.Second);
            }
        }

        private void Drop(float z) {
            lock (enemies) {
                // x is 0..19 with a random sign, so -19..19; width is 70..89, height is 45..64,
                // and y is half the height.
                float x = EngineGameState.Rand.Next(20) * (EngineGameState.Rand.Next(2) == 1 ? 1 : -1);
                float w = EngineGameState.Rand.Next(70, 90);
                float h = EngineGameState.Rand.Next(45, 65);
                float y = h / 2;
                upDown = !upDown;

                enemies.Add(new RailsEnemy(GameState, this, new Vector3(x, y, z), new Vector3(w, h, 10), upDown));
            }
        }

        public void AddEnemy(RailsEnemy enemy) {
            lock (enemies) {
                enemies.Add(enemy);
            }
        }

        public override void FrameStarted(float elapsedTime) {
            dropTimer -= elapsedTime;

            if (dropTimer < 0) {
                Drop(1480);
                dropTimer = dropTime;
            }

            // Expired entries are only collected here and destroyed in the next loop, because the
            // list can't change while it is being enumerated.
            foreach (CEPair<float, CEPair<SceneNode, ParticleSystem>> particleSystem in particles) {
                particleSystem.First -= elapsedTime;
                if (particleSystem.First < 0) {
                    toRemove.Add(particleSystem);
                }
            }

            foreach (CEPair<float, CEPair<SceneNode, ParticleSystem>> particleSystem in toRemove) {
                GameState.SceneMgr.DestroySceneNode(particleSystem.Second.First.Name);
                GameState.SceneMgr.DestroyParticleSystem(particleSystem.Second.Second);

                particles.Remove(particleSystem);
            }

            toRemove.Clear();

            lock (enemies) {
                foreach (RailsEnemy enemy in enemies) {
                    // A block is removed once its z is more than 50 units behind the camera, or
                    // once it is no longer active.
                    if (enemy.Position.z + 50 < Player.ExCam.CameraPosition.z || !enemy.Active) {
                        toRemove.Add(enemy);
                    }
                }

                foreach (RailsEnemy enemy in toRemove) {
                    enemy.Dispose();
                    enemies.Remove(enemy);
                }
            }

            boss.FrameStarted(elapsedTime);
            toRemove.Clear();

            // Keeps the player from going below z 0 unless a block reported touching them during
            // this frame.
            if (Player.Position.z < 0 && !blockTouchingPlayer) Player.Position = new Vector3(Player.Position.x, Player.Position.y, 0);
            // Converts boss damage into a fraction of its 50 health: a drop from 50 to 45 calls
            // Hurt(0.1). lastHealth is stored truncated to an integer.
            if (lastHealth - boss.Health > 0.001) Hurt((lastHealth - boss.Health) / 50f);
            lastHealth = (int)boss.Health;

            // At y 20 the offset height is -15 + 45 * 0.66 = 14.7; at z 0 the offset z is -80 and
            // at z 500 it is 120, while the look-at point stays 200 ahead of the player.
            cameraOffset.y = -15 + (65 - Player.Position.y) * 0.66f;
            cameraLookAt = Player.Position.z + 200;
            cameraOffset.z = Player.Position.z * 0.4f - 80;

            blockTouchingPlayer = false;
        }

        internal void BlockTouchingPlayer() {
            blockTouchingPlayer = true;
        }

        internal void BlockTouchedPlayer(RailsEnemy block) {
            // Damage depends on block mass: above 5e6 costs 2 health, above 2e6 costs 1, and in
            // either case the block explodes; lighter blocks do nothing.
            if (block.Body.Mass > 5e+6) {
                Player.Health -= 2;
                block.Explode();
             } else if (block.Body.Mass > 2e+6) {
                Player.Health -= 1;
                block.Explode();
            }
        }
    }
}
