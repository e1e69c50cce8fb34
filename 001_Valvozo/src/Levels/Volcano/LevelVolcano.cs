/*
 * Sets up a volcano boss level with an orange-tinted copy of the ground material, a point light, a
 * floor and the boss. It also registers contact callbacks that decide what happens when volcano
 * rock bodies touch projectiles, the player, the terrain, the boss or each other. Each frame, any
 * drop in the boss's health is passed to the level's Hurt as a fraction of 100, and then the boss
 * is updated. Clear removes the cloned material made in Initialize.
 */
using System;
using Mogre;
using IxmeRen;
using MogreNewt;

namespace Valvozo.Levels.Volcano
{
    public class LevelVolcano : LevelBase
    {
        BossVolcano boss;
        int lastHealth;

        public LevelVolcano(GameStateValvozo gameState)
            : base(gameState, "ValteTix_Volcano_Boss.mp3")
        {
            SetBossName("HotRox");

            cameraStyle = GameStateValvozo.CameraStyles.Circular;
            CenterOfCircle = new Vector3(0, 0, 0);
            RadiusOfCircle = 400;
            minRadius = 275;
            maxRadius = 500;
            maxY = 200;
            cameraOffset = new Vector3(0, 5, 150);
            cameraLookAtY = 150;

            // Starts the player at -π/2 radians on the camera circle.
            Player.AngleOnCircle = (float)-System.Math.PI / 2f;

            // Matches the health scale assumed in FrameStarted, where each drop is divided by 100.
            lastHealth = 100;
        }

        public override void Initialize()
        {
            MaterialPtr groundMaterial = (MaterialPtr)MaterialManager.Singleton.GetByName("GroundGrid");
            // Cloning leaves the shared GroundGrid material untouched; Clear removes this copy by
            // its name.
            MaterialPtr newGroundMaterial = groundMaterial.Clone("NewGroundGridVolcano");
            newGroundMaterial.GetTechnique(0).GetPass(1).SetAmbient(1, 0.27f, 0.1f);
            newGroundMaterial.GetTechnique(0).GetPass(1).SetDiffuse(1, 0.27f, 0.1f, 1f);
            newGroundMaterial.GetTechnique(0).GetPass(1).SetSelfIllumination(1, 0.27f, 0.1f);

            AddLight("Light1", Light.LightTypes.LT_POINT,
                new Vector3(0, 100, 200), true, new ColourValue(0.8f, 0.8f, 0.8f));

            AddTerrain("Floor", "box.mesh", "NewGroundGridVolcano",
                new Vector3(0, 0, 0),
                Quaternion.IDENTITY,
                new Vector3(1000, 0.1f, 1000));

            boss = new BossVolcano(GameState);
            AddBoss(boss, CenterOfCircle + new Vector3(0, 50, 0),
                Quaternion.IDENTITY);

            //Set the material ids
            MaterialID rockMat = GameState.MaterialIDManager.
                GetMaterialID("VolcanoRock");

            // Each pair joins a rock material with one other material type, so every rock contact
            // runs the callback set on its pair.
            MaterialPair pair = GameState.MaterialIDManager.
                AddNewPair(MaterialTypes.Projectile, rockMat);
            RockProjectileCallback rockCallback = new RockProjectileCallback();
            pair.SetContactCallback(rockCallback);

            pair = GameState.MaterialIDManager.
                AddNewPair(MaterialTypes.Player, rockMat);
            RockPlayerCallback rockPlayerCallback = new RockPlayerCallback();
            pair.SetContactCallback(rockPlayerCallback);

            pair = GameState.MaterialIDManager.
                AddNewPair(MaterialTypes.Terrain, rockMat);
            RockTerrainCallback rockTerrainCallback = new RockTerrainCallback();
            pair.SetContactCallback(rockTerrainCallback);

            pair = GameState.MaterialIDManager.
                AddNewPair(MaterialTypes.Boss, rockMat);
            RockBossCallback rockBossCallback = new RockBossCallback();
            pair.SetContactCallback(rockBossCallback);

            // Rock-on-rock contacts use NoCollisionCallback.
            pair = GameState.MaterialIDManager.
                AddNewPair(rockMat, rockMat);
            NoCollisionCallback noCollisionCallback = new NoCollisionCallback();
            pair.SetContactCallback(noCollisionCallback);
        }

        public override void FrameStarted(float elapsedTime)
        {
            // E.g. boss health falling from 100 to 90 gives Hurt(0.1); increases and drops under
            // 0.001 are ignored.
            if (lastHealth - boss.Health > 0.001)
                Hurt((lastHealth - boss.Health) / 100.0f);
            // Stored truncated to int, so a boss health of 89.5 is kept as 89 for the next
            // comparison.
            lastHealth = (int)boss.Health;

            GameState.debugData.SetInfo("player z:", Player.Position.z);
            GameState.debugData.SetInfo("player y:", Player.Position.y);

            boss.FrameStarted(elapsedTime);
        }

        public override void Clear()
        {
            MaterialManager.Singleton.Remove("NewGroundGridVolcano");
        }
    }
}
