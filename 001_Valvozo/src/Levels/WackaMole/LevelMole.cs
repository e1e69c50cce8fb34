/*
 * Sets up a whack-a-mole boss arena: the constructor sets bounds and the camera, and Initialize
 * adds a light, a BossMole, a shared wall contact callback and the scene terrain. Each frame it
 * reports the boss health lost to Hurt and then advances the boss. A killed boss is given a dead
 * material.
 */
using Valvozo.ActiveEffects;
using IxmeRen;
using IxmeRen.ActiveEffects;
using IxmeRen.Characters;
using Mogre;
using MogreNewt;

namespace Valvozo.Levels.WackaMole {
    public class LevelMole : LevelBase {
        private BossMole boss;
        private float lastHealth;
        private MaterialID matWall;

        public LevelMole(GameStateValvozo gameState)
            : base(gameState, "Sam_Sample_Mole_Boss.mp3") {
                SetBossName("HolyMoley");

                cameraStyle = GameStateValvozo.CameraStyles.Fixed;
                cameraOffset = new Vector3(0, 15, -70);
                cameraLookAt = 500;
                playerPosition = new Vector3(0, 20, 10);

                minX = -200;
                maxX = +200;
                minZ = 0;
                maxZ = 200;
                maxY = 250;

                lastHealth = 100;
        }

        public override void Initialize() {
            AddLight("Light1", Light.LightTypes.LT_POINT, new Vector3(0, 100, 200), true, new ColourValue(0.8f, 0.8f, 0.8f));

            boss = new BossMole(GameState);
            // The boss is placed at z 400 and turned half a turn about the vertical axis.
            AddBoss(boss, new Vector3(0, 0, 400), new Quaternion(new Degree(180), new Vector3(0, 1, 0)));
            boss.Killed += new CharacterBase.KilledHandler(boss_Killed);

            // The wall material and its pairs are created only once, and one MoleWallCallback
            // serves both characters and the boss; a later load just looks up the existing ID.
            if (!GameState.MaterialIDManager.ContainsMaterialID("MoleWall")) {
                matWall = GameState.MaterialIDManager.AddNewID("MoleWall");

                MaterialPair traction = GameState.MaterialIDManager.AddNewPair(MaterialTypes.CHARACTER, "MoleWall");
                MoleWallCallback traction_c = new MoleWallCallback();
                traction.SetContactCallback(traction_c);

                traction = GameState.MaterialIDManager.AddNewPair(MaterialTypes.BOSS, "MoleWall");
                traction.SetContactCallback(traction_c);
            } else {
                matWall = GameState.MaterialIDManager.GetMaterialID("MoleWall");
            }

            AddTerrain("whackamole.scene", matWall);
        }

        public override void Clear() {
            
        }

        public override void FrameStarted(float elapsedTime) {
            // Boss damage is reported as a fraction of 100 health: a drop from 100 to 90 calls
            // Hurt(0.1).
            if (lastHealth - boss.Health > 0.001) Hurt((lastHealth - boss.Health) / 100f);
            lastHealth = boss.Health;

            boss.FrameStarted(elapsedTime);
        }

        private void boss_Killed() {
            boss.Entity.SetMaterialName("deadmaterial");
        }
    }
}
