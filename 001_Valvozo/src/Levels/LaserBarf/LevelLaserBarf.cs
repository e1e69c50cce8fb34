/*
 * Sets up a boss level with a circular camera around the origin, a large flat floor box, two point
 * lights and a BossLaserBarf boss placed just above the floor and turned 180 degrees about Y. Each
 * frame it compares the boss's health with the value seen on the previous frame, passes any drop,
 * divided by 100, to Hurt, and then advances the boss.
 */
using IxmeRen;
using Mogre;

namespace Valvozo.Levels.LaserBarf
{
    public class LevelLaserBarf : LevelBase
    {
        BossLaserBarf boss;
        int lastHealth;

        public LevelLaserBarf(GameStateValvozo gameState)
            : base(gameState, "Sam_Porter_LazerBarf.mp3")
        {
            SetBossName("TehBox");

            cameraStyle = GameStateValvozo.CameraStyles.Circular;
            CenterOfCircle = new Vector3(0, 0, 0);
            RadiusOfCircle = 200;

            cameraLookAtY = -10;

            minRadius = 100;
            maxRadius = 500;

            // Baseline for the first health comparison in FrameStarted.
            lastHealth = 100;
        }

        public override void Initialize()
        {
            AddTerrain("Floor", "box.mesh", "GroundGrid", new Vector3(0, 0, 0), Quaternion.IDENTITY,
                new Vector3(1000, 0.1f, 1000));

            Light light = AddLight("Light1", Light.LightTypes.LT_POINT, new Vector3(0, 100, 200), true, new ColourValue(0.8f, 0.8f, 0.8f));
            light.CastShadows = false;

            light = AddLight("Light2", Light.LightTypes.LT_POINT, new Vector3(0, 400, 200), true, new ColourValue(0.2f, 0.2f, 0.2f));

            // The boss exists only after Initialize, so FrameStarted must not run before it.
            boss = new BossLaserBarf(GameState);
            AddBoss(boss, new Vector3(0, 20, 0), new Quaternion(new Degree(180), new Vector3(0, 1, 0)));
        }

        public override void Clear()
        {
        }


        public override void FrameStarted(float elapsedTime)
        {
            // lastHealth is kept as an int, so fractional health is truncated: a boss at 99.5 is
            // recorded as 99, and the next drop is measured from 99.
            if (lastHealth - boss.Health > 0.001)
                Hurt((lastHealth - boss.Health) / 100);
            lastHealth = (int)boss.Health;

            boss.FrameStarted(elapsedTime);
        }
    }
}
