/*
 * Runs one boss level: subclasses fill in camera, bounds, terrain, bosses, objects and lights from
 * Initialize, and this base class tracks what they add so Leave can dispose it. The calls go in
 * order. The constructor loads the music, SetBossName reads the boss's text art, and Enter plays
 * the music, makes the terrain parent node, runs Initialize, passes the settings to the player and
 * builds the health bar. The health bar is one overlay panel per '_' in the art, and health starts
 * at the panel count. FrameStarted_Internal forwards frames only while active, and Hurt calls
 * WinLevel once health reaches zero.
 */
using System;
using System.Collections.Generic;
namespace Valvozo.Levels
{
    public abstract class LevelBase
    {
        /// <summary>
        /// Counted in health-bar blocks, since Enter sets it to the panel count; it is not a
        /// percentage.
        /// </summary>
        protected float health;
        private Mogre.Overlay bossLife;
        private Mogre.OverlayContainer theoc;
        private GameStateValvozo gameState;
        private string name;
        private PlayerValvozo player;
        private List<IxmeRen.CreationObject> bosses = new List<IxmeRen.CreationObject>();
        private List<IxmeRen.CreationObject> objects = new List<IxmeRen.CreationObject>();
        /// <summary>
        /// Holds one panel per '_' in the boss art, so its Count is the boss's full health.
        /// </summary>
        public List<Mogre.OverlayContainer> bossLifeList = new List<Mogre.OverlayContainer>();
        private List<Mogre.Light> lights = new List<Mogre.Light>();
        protected bool active = false;
        private string[] aciiBossName;
        protected GameStateValvozo.CameraStyles cameraStyle;
        protected Mogre.Vector3 cameraOffset;
        protected float cameraLookAt;
        protected float cameraLookAtY;
        protected Mogre.Vector3 centerOfCircle;
        protected float minRadius;
        protected float maxRadius;
        /// <summary>
        /// These bounds and the player start position are passed to the player only when the camera
        /// style is Fixed.
        /// </summary>
        protected float minX = -500, maxX = 500, minZ = -500, maxZ = 500, maxY = 150;
        protected Mogre.Vector3 playerPosition;
        protected string skybox;
        protected Mogre.ColourValue ambientLight;
        private string musicName;
        private Mogre.SceneNode terrain;
        private List<IxmeRen.Scenes.DotSceneLoader> scenes;
        public abstract void Initialize();
        public abstract void Clear();
        public abstract void FrameStarted(float elapsedTime);
        public float Health { get { return health; } }
        public void Hurt(int damage)
        {
            health -= damage;
            // The cast truncates, so any remaining fraction below 1 counts as dead; for example,
            // health 0.6 gives (int)0, which wins the level. Every call that leaves health at or
            // below zero calls WinLevel again, even if health was already zero.
            if ((int)health <= 0)
            {
                health = 0;
                gameState.WinLevel();
            }
        }
        // 1 = 100 percent
        public void Hurt(float percentdmg)
        {
            // Scales the fraction by the full block count: with 40 blocks, percentdmg 0.25 removes
            // 10 health.
            health -= percentdmg * bossLifeList.Count;
            if ((int)health <= 0) 
            {
                health = 0;
                gameState.WinLevel();
            }
        }
        public Mogre.Overlay BossLife { get { return bossLife; } }
        public List<IxmeRen.CreationObject> Bosses { get { return bosses; } }
        public string Name { get { return name; } }
        public Mogre.Vector3 CameraOffset { get { return cameraOffset; } }
        public float CameraLookAt { get { return cameraLookAt; } }
        public Mogre.Vector3 CenterOfCircle { get { return centerOfCircle; } set { centerOfCircle = value; } }
        /// <summary>
        /// Has no storage of its own and reads and writes the player's radius directly.
        /// </summary>
        public float RadiusOfCircle { get { return player.RadiusOfCircle; } set { player.RadiusOfCircle = value; } }
        protected GameStateValvozo GameState { get { return gameState; } }
        protected PlayerValvozo Player { get { return player; } }
        public GameStateValvozo.CameraStyles CameraStyle { get { return cameraStyle; } }
        public string Skybox { get { return skybox; } }
        public Mogre.ColourValue AmbientLight { get { return ambientLight; } set { ambientLight = value; } }
        protected IxmeRen.DebugData debugData { get { return gameState.debugData; } }
        public LevelBase(GameStateValvozo gameState, string musicName)
        {
            this.gameState = gameState;
            // Takes the player from the game state once, at construction.
            this.player = gameState.Player;
            this.musicName = musicName;
            cameraStyle = GameStateValvozo.CameraStyles.Fixed;
            cameraOffset = Mogre.Vector3.ZERO;
            playerPosition = new Mogre.Vector3(0, 20, 0);
            skybox = @"Examples/CloudyNoonSkyBox";
            ambientLight = new Mogre.ColourValue(0.8f, 0.8f, 0.8f);
            scenes = new List<IxmeRen.Scenes.DotSceneLoader>();
            // Music loaded here is played in Enter and unloaded in Leave.
            if (musicName != null)
                gameState.Sound.LoadMusic(musicName, musicName, "Valvozo", true);
        }
        public void Enter()
        {
            // The camera offset and look-at overrides below apply only to the Circular style.
            bool InCircle = false;
            if (musicName != null)
                gameState.Sound.PlayMusic(musicName);
            if (cameraStyle == GameStateValvozo.CameraStyles.Circular)
                InCircle = true;
            // The overlay name includes the boss name, so SetBossName has to run before Enter.
            bossLife = Mogre.OverlayManager.Singleton.Create("blife" + name);
            scenes.Clear();
            active = true;
            // Leave looks this node up by the name "TerrainParent", and scene-file terrain is
            // parsed beneath it.
            terrain = GameState.SceneMgr.CreateSceneNode("TerrainParent");
            GameState.SceneMgr.RootSceneNode.AddChild(terrain);
            // Initialize runs after the terrain node exists and before the settings are passed to
            // the player, so the camera and bound values a subclass sets take effect.
            Initialize();
            player.CameraStyle = CameraStyle;
            player.Orientation = Mogre.Quaternion.IDENTITY;
            // A zero offset or a zero look-at height means the player's current camera setting is
            // kept.
            if (InCircle && cameraOffset != Mogre.Vector3.ZERO)
                player.CameraPosition = cameraOffset;
            if (InCircle && cameraLookAtY != 0)
                player.CameraLookAtPosition = new Mogre.Vector3(0, cameraLookAtY, 0);
            if (cameraStyle == GameStateValvozo.CameraStyles.Fixed)
            {
                player.Position = playerPosition;
                player.MinX = minX;
                player.MaxX = maxX;
                player.MinZ = minZ;
                player.MaxZ = maxZ;
                player.MaxY = maxY;
                gameState.Camera.NearClipDistance = 5;
            }
            else
            {
                player.CenterOfCircle = centerOfCircle;
                player.MinRadius = minRadius;
                player.MaxY = maxY;
                // A maximum radius of zero or less leaves the player's existing maximum unchanged.
                if (maxRadius > 0)
                    player.MaxRadius = maxRadius;
            }
            theoc = (Mogre.OverlayContainer)Mogre.OverlayManager.Singleton.CreateOverlayElement("Panel", "bossblocker");
            bossLife.ZOrder = 3;   
            int a = 0;
            // sc is the cell width and sc2 the cell height, in relative screen units; each block
            // is drawn 1.4 times its cell, so neighbouring blocks overlap.
            float sc = 0.00875f,sc2 = 0.083333336f;
            string h;
            Mogre.OverlayContainer mo;
            // Scans columns from right to left and rows from top to bottom, so bossLifeList holds
            // the rightmost column first. Every row must be at least as long as the first row, or
            // h[i] throws.
            for (int i = aciiBossName[0].Length - 1; i >= 0; i--)
                for (int j = 0; j < aciiBossName.Length; j++)
                {
                    h = aciiBossName[j];
                    char d = h[i];
                    if (d == '_')
                    {
                        mo = (Mogre.OverlayContainer)Mogre.OverlayManager.Singleton.CreateOverlayElement("Panel", "bossblock" + a);
                        mo.MetricsMode = Mogre.GuiMetricsMode.GMM_RELATIVE;
                        // Example: the block at column 3, row 1 sits at x = 0.02625 and y =
                        // 0.083333 + 0.085 = 0.168333.
                        mo.SetPosition(sc * i,(sc2 + 0.085f) * j);
                        mo.SetDimensions(sc * 1.4f, sc2 * 1.4f);
                        mo.MaterialName = "bblockmaterial";
                        theoc.AddChild(mo);
                        bossLifeList.Add(mo);
                        // The running index gives each block panel a unique element name.
                        a++;
                    }
                }
            // Aligns the bar near the right edge: with 40-character rows, x = 1 - 40 * 0.00875 +
            // 0.005 = 0.655.
            theoc.SetPosition(1 - aciiBossName[0].Length * sc + 0.005f, 0.02f);
            bossLife.Add2D(theoc);
            // Shifts the whole overlay vertically by -0.2.
            bossLife.SetScroll(0, -0.2f);
            bossLife.Show();
            // Full health equals the number of blocks created.
            health = bossLifeList.Count;
        }
        public void Leave()
        {
            // The overlay teardown runs whether or not the level is active, while the scene
            // cleanup below runs only for an active level.
            foreach (Mogre.OverlayContainer mo in bossLifeList)
            {
                Mogre.OverlayManager.Singleton.DestroyOverlayElement(mo);
            }
            Mogre.OverlayManager.Singleton.DestroyOverlayElement(theoc);
            bossLifeList.Clear();
            Mogre.OverlayManager.Singleton.Destroy(bossLife);
            if (active)
            {
                active = false;
                IxmeRen.CEDebug.WriteLine("Clear");
                // The subclass clears its own state before the base disposes the bosses, objects,
                // lights and scenes.
                Clear();
                foreach (IxmeRen.CreationObject obj in bosses)
                {
                    IxmeRen.CEDebug.WriteLine(obj.Node.Name + " dispose");
                    obj.Dispose();
                }
                foreach (IxmeRen.CreationObject obj in objects)
                {
                    obj.Dispose();
                }
                foreach (Mogre.Light light in lights)
                    gameState.SceneMgr.DestroyLight(light);
                bosses.Clear();
                objects.Clear();
                lights.Clear();
                foreach (IxmeRen.Scenes.DotSceneLoader scene in scenes)
                {
                    scene.Dispose();
                }
                Mogre.SceneNode sn = gameState.SceneMgr.GetSceneNode("TerrainParent");
                Mogre.Node.ChildNodeIterator it = sn.GetChildIterator();
                List<Mogre.SceneNode> children = new List<Mogre.SceneNode>();
                // Children are copied into a list first, so no node is destroyed while the
                // iterator is being walked.
                while (it.MoveNext())
                    children.Add((Mogre.SceneNode)it.Current);
                foreach (Mogre.SceneNode child in children)
                {
                    // Each terrain child is expected to carry at least one attached object, and
                    // the first one is destroyed as an entity.
                    gameState.SceneMgr.DestroyEntity(child.GetAttachedObject(0).Name);
                    gameState.SceneMgr.DestroySceneNode(child.Name);
                }
                GameState.SceneMgr.DestroySceneNode("TerrainParent");
                gameState.Sound.StopAllAudio();
                gameState.Sound.UnloadMusic(musicName);
            }
        }
        internal void FrameStarted_Internal(float elapsedTime)
        {
            // Frames reach the subclass only between Enter and Leave.
            if (active)
                FrameStarted(elapsedTime);
        }
        protected IxmeRen.CreationObject AddTerrain(string name, string mesh, string material, 
            Mogre.Vector3 position, Mogre.Quaternion orientation, Mogre.Vector3 scale)
        {
            // Terrain gets mass 0 and convex collision, and is tracked in objects so Leave
            // disposes it.
            IxmeRen.CreationObject obj = new IxmeRen.CreationObject(gameState, name, mesh, material, position,
                orientation, scale, 0, IxmeRen.MaterialTypes.Terrain, IxmeRen.CollisionTypes.Convex);
            objects.Add(obj);
            return obj;
        }
        protected void AddTerrain(string sceneFile, MogreNewt.MaterialID materialID)
        {
            // The loader is kept in scenes so Leave can dispose what it created under the terrain
            // node.
            IxmeRen.Scenes.DotSceneLoader dsl = new IxmeRen.Scenes.DotSceneLoader(gameState, GameState.World,
                materialID, false, false);
            dsl.ParseDotScene(sceneFile, "Valvozo", GameState.SceneMgr, terrain);
            scenes.Add(dsl);
        }
        protected void AddBoss(Boss enemy)
        {
            // Bosses get the Boss material group so their physics material settings apply.
            MogreNewt.MaterialID enemyID = gameState.MaterialIDManager.GetMaterialID(IxmeRen.MaterialTypes.Boss);
            enemy.Body.MaterialGroupID = enemyID;
            bosses.Add(enemy);
        }
        protected void AddBoss(Boss enemy, Mogre.Vector3 position, Mogre.Quaternion orientation)
        {
            enemy.Position = position;
            enemy.Orientation = orientation;
            MogreNewt.MaterialID enemyID = gameState.MaterialIDManager.GetMaterialID(IxmeRen.MaterialTypes.Boss);
            enemy.Body.MaterialGroupID = enemyID;
            bosses.Add(enemy);
        }
        protected IxmeRen.CreationObject AddObject(string name, string mesh, string material, 
            Mogre.Vector3 position, Mogre.Quaternion orientation, Mogre.Vector3 scale, float mass,
            IxmeRen.MaterialTypes matType, IxmeRen.CollisionTypes collisionType)
        {
            IxmeRen.CreationObject obj = new IxmeRen.CreationObject(gameState, name, mesh, material, position,
                orientation, scale, mass, matType, collisionType);
            objects.Add(obj);
            return obj;
        }
        protected Boss AddBoss(string name, string mesh, string material, 
            Mogre.Vector3 position, Mogre.Quaternion orientation, Mogre.Vector3 scale, int mass)
        {
            // The boss is built first, then given its mass, position, orientation and material.
            Boss enemy = new Boss(gameState, name, mesh, material, scale, 
                IxmeRen.CollisionTypes.Convex, false, null);
            // A mass of 0 makes the boss static (a wall).
            if (mass == 0)
                enemy.Body.SetMassMatrix(0, Mogre.Vector3.ZERO);
            enemy.Position = position;
            enemy.Orientation = orientation;
            MogreNewt.MaterialID enemyID = gameState.MaterialIDManager.GetMaterialID(IxmeRen.MaterialTypes.Boss);
            enemy.Body.MaterialGroupID = enemyID;
            bosses.Add(enemy);
            return enemy;
        }
        protected Mogre.Light AddLight(string name, Mogre.Light.LightTypes type, Mogre.Vector3 position, bool castShadows, Mogre.ColourValue color)
        {
            // Lights are tracked so Leave destroys them through the scene manager.
            Mogre.Light light = gameState.SceneMgr.CreateLight(name);
            light.Type = type;
            light.Position = position;
            light.Visible = true;
            light.CastShadows = castShadows;
            light.DiffuseColour = color;
            lights.Add(light);
            return light;
        }

        internal void SetBossName(string name)
        {
            try
            {
                // The name is set before the file is read, so it stays set even if reading fails.
                this.name = name;
                string path = IxmeRen.Functions.GetResourcePath("Valvozo", name + ".txt");
                System.IO.StreamReader sr = new System.IO.StreamReader(path);
                string s = sr.ReadToEnd();
                // Splits on CRLF and drops empty lines, so each entry is one row of the art.
                aciiBossName = s.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            }
            catch (Exception e)
            {
                // On failure the error is only logged and the art is left as it was, so Enter then
                // works from whatever art it already had.
                IxmeRen.CEDebug.WriteLine("Could not find bossname.txt:\n\n" + e);
            }
        }
    }
}
