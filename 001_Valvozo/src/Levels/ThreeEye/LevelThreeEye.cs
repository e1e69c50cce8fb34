/*
 * Three-eye boss level. The constructor picks music, boss name, a fixed camera and play-area
 * bounds. Initialize builds a red copy of the grid floor material, the floor, two point lights and
 * the boss, and Clear removes the copied material. Each frame, the boss's health loss since the
 * last frame is passed to Hurt before the boss is updated.
 */
using System.Collections.Generic;
using Mogre;

namespace Valvozo.Levels.ThreeEye
{
    public class LevelThreeEye : LevelBase
    {
        BossThreeEye boss;
        int lastHealth;

        public LevelThreeEye(GameStateValvozo gameState)
            : base(gameState, "Sam_Piper_3-eye_Boss.mp3")
        {
            // Set boss name (intro)
            SetBossName("ThreeEye");

            // Set position of camera
            cameraStyle = GameStateValvozo.CameraStyles.Fixed;
            cameraOffset = new Vector3(0, 50, -250);
            cameraLookAt = 500;
            // The player starts in front of the boss, which is placed at z 200.
            playerPosition = new Vector3(0, 20, -100);

            // Set boundaries in level: minX, maxX, minY, maxY, minZ, maxZ
            minX = -500; 
            maxX = 500;
            maxZ = 500;
            minZ = -150;
            maxY = 150;

            // Reference value for FrameStarted; if the boss starts below 100, the first frame
            // counts the gap as a loss.
            lastHealth = 100;
        }

        public override void Initialize()
        {
            MaterialPtr materialGrid = (MaterialPtr)MaterialManager.Singleton.GetByName("GroundGrid");
            // The clone keeps the shared GroundGrid unchanged; only pass 1 of the copy turns red.
            MaterialPtr newMaterialGrid = materialGrid.Clone("NewGroundGrid");
            newMaterialGrid.GetTechnique(0).GetPass(1).SetAmbient(1, 0, 0);
            newMaterialGrid.GetTechnique(0).GetPass(1).SetDiffuse(1, 0, 0, 1);
            newMaterialGrid.GetTechnique(0).GetPass(1).SetSelfIllumination(1, 0, 0);

            // A thin 1000 × 1000 box, matching the x bounds of -500 to 500.
            AddTerrain("Floor", "box.mesh", "NewGroundGrid", new Vector3(0, 0, 0), Quaternion.IDENTITY, new Vector3(1000, 0.1f, 1000));

            // Subscene light
            Light light = AddLight("Light1", Light.LightTypes.LT_POINT, new Vector3(0, 0, 0), true, new ColourValue(0.8f, 0.8f, 0.8f));
            light.CastShadows = false;

            // Ligth behind wall
            light = AddLight("Light2", Light.LightTypes.LT_POINT, new Vector3(0, 400, 200), true, new ColourValue(0.2f, 0.2f, 0.2f));
            light.CastShadows = false;

            boss = new BossThreeEye(GameState);
            AddBoss(boss, new Vector3(0, 0 ,200), new Quaternion(new Degree(270), new Vector3(0, 1, 0)));
        }

        public override void Clear()
        {
            // Frees the name so a later Initialize can clone "NewGroundGrid" again.
            MaterialManager.Singleton.Remove("NewGroundGrid");
        }

        public override void FrameStarted(float elapsedTime)
        {
            // Only a drop above 0.001 counts, and the drop divided by 100 goes to Hurt, so losing
            // 10 health passes 10/100.
            if (lastHealth - boss.Health > 0.001)
                this.Hurt((lastHealth - boss.Health)/100);
            // Keeps only the whole part of the boss's health.
            lastHealth = (int)boss.Health;
            boss.FrameStarted(elapsedTime);
        }
    }
}
