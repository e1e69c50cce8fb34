/*
 * Pooled projectile. The constructor parks each laser inactive below the level and gives it a
 * gravity-free physics body, a trail particle, a flare billboard, a ribbon trail and a separate
 * explosion particle on its own node. Fire places the laser, launches it and shows its visuals.
 * The physics force callback keeps the laser at its set speed. After 5 seconds, or once
 * HitSomething has flagged a hit, that callback parks and hides it again. HitSomething only raises
 * flags, so each hide lands on the next physics step.
 */
using IxmeRen;
using MogreNewt;
using Mogre;

namespace Valvozo
{
    ///
    /// This is a class for the lasers.  The
    /// most interesting detail is that the lasers are implemented
    /// using billboard sets. 
    /// See the Fire function below for more details.
    /// 
    /// Damage is expressed in HalfHearts.
    /// pos - number*10;  // the laser start position.
    public class Laser : CreationObject
    {
        float damage;

        BillboardSet billboardSet;
        /// <summary>
        /// Attached to the root scene node, not the laser's node; Fire links it to the laser's node
        /// with AddNode.
        /// </summary>
        RibbonTrail ribbonTrail;
        /// <summary>
        /// Only a default: the constructor overwrites it, and the force callback raises the body's
        /// velocity back to this value.
        /// </summary>
        float speed = 800;
        /// <summary>
        /// True only while a shot is in flight; the constructor clears it, so a new laser stays
        /// parked until Fire.
        /// </summary>
        bool active = true;
        /// <summary>
        /// Set by HitSomething so the next force callback parks and hides the laser even though
        /// active is already false.
        /// </summary>
        bool needToHide = false;
        /// <summary>
        /// Seconds since Fire, summed from World.TimeStep; past 5 the laser parks itself.
        /// </summary>
        float shotTime=0;

        ///////

        int numWallHits = 0;

        ///////////////

        ParticleSystem laserParticle;
        /// <summary>
        /// Lives on its own root-level node, so the burst stays at the hit point after the laser is
        /// moved back to its parking spot.
        /// </summary>
        ParticleSystem explosionParticle;
        SceneNode explosionNode;

        public float Speed
        {
            get { return this.speed; }
            set { speed = value; }
        }
        public float Damage
        {
            get { return damage; }
        }
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public BillboardSet BillboardSet
        {
            get { return billboardSet; }
        }

        public RibbonTrail RibbonTrail
        {
            get { return ribbonTrail; }
        }

        /// <summary>
        /// Parking spot taken from the base constructor's position; every hide moves the body back
        /// here.
        /// </summary>
        Vector3 initialPos;
        bool shotByPlayer;

        /// <summary>
        /// Fire resets this to zero; nothing else in this class changes it.
        /// </summary>
        public int NumWallHits
        {
            get { return numWallHits; }
            set { numWallHits = value; }
        }
              
        // Damage is expressed in HalfHearts.
        public Laser(GameStateValvozo gameState, bool shotByPlayer, float scale, ColourValue color, float damage, int pos, float speed, string particleName)
            : base(gameState, null, null, null, new Vector3(0,-1000 - (float)pos * laserNum * 10,0), Quaternion.IDENTITY, new Vector3(5,5,5), 0.01f, (shotByPlayer ? MaterialTypes.FireNew:MaterialTypes.FireEnemy), CollisionTypes.Cuboid)
        {
            active = false;
            this.shotByPlayer = shotByPlayer;
            initialPos = Position;
            this.damage = damage;
            this.speed = speed;

            // Without gravity the shot flies in a straight line.
            Body.IsGravityEnabled = false;

            Body.ForceCallback += new ForceCallbackHandler(Body_ForceCallback);

            // Continuous collision keeps a fast shot from skipping past thin bodies between steps.
            // Auto-freeze is off so the body is never put to sleep, which would stop the force
            // callback.
            Body.ContinuousCollisionMode = 1;
            Body.AutoFreeze = false;

            float alpha = 1;

            // Names derive from ID, and Dispose destroys the particle systems by these same names.
            laserParticle = gameState.SceneMgr.CreateParticleSystem(ID + "_particle1", particleName);
            laserParticle.GetEmitter(0).Colour = color;
            // Each affector channel gets the negated colour component times alpha; red 1 with
            // alpha 1 gives "-1".
            laserParticle.GetAffector(0).SetParameter("red", (-color.r * alpha).ToString());
            laserParticle.GetAffector(0).SetParameter("green", (-color.g * alpha).ToString());
            laserParticle.GetAffector(0).SetParameter("blue", (-color.b * alpha).ToString());

            Node.AttachObject(laserParticle);

            alpha = 1f;

            explosionParticle = gameState.SceneMgr.CreateParticleSystem(ID + "_particle2", "LaserExplosion");
            explosionParticle.GetEmitter(0).Colour = color;
            explosionParticle.GetAffector(0).SetParameter("red", (-color.r * alpha).ToString());
            explosionParticle.GetAffector(0).SetParameter("green", (-color.g * alpha).ToString());
            explosionParticle.GetAffector(0).SetParameter("blue", (-color.b * alpha).ToString());

            explosionNode = gameState.SceneMgr.RootSceneNode.CreateChildSceneNode(ID + "_particle2_Node");
            explosionNode.AttachObject(explosionParticle);

            // The explosion stays off until HitSomething enables its emitter.
            explosionParticle.GetEmitter(0).Enabled = false;

            billboardSet = gameState.SceneMgr.CreateBillboardSet(
                "LaserBillboard_" + gameState.Counter);

            billboardSet.SetDefaultDimensions(scale, scale);
            billboardSet.MaterialName = "Examples/Flare";
            // A single billboard at the node origin, tinted with the laser colour and sized scale
            // by scale.
            billboardSet.CreateBillboard(0, 0, 0, color);
            Node.AttachObject(billboardSet);

            ribbonTrail = gameState.SceneMgr.CreateRibbonTrail(
                "LaserTrail_" + gameState.Counter);

            ribbonTrail.MaterialName = "Examples/LightRibbonTrail";
            // Up to 50 chain elements over 100 units. Colour drops by 0.5 per channel each second,
            // and width starts at 4 × scale and changes by 5 per second.
            ribbonTrail.TrailLength = 100f;
            ribbonTrail.MaxChainElements = 50;
            ribbonTrail.SetInitialColour(0, color);
            ribbonTrail.SetColourChange(0, .5f,
                .5f, .5f, .5f);
            ribbonTrail.SetInitialWidth(0, 4f * scale);
            ribbonTrail.SetWidthChange(0, 5f);
            gameState.SceneMgr.RootSceneNode.AttachObject(ribbonTrail);

            laserNum++;
        }

        void Body_ForceCallback(Body body)
        {
            // Also runs once after a hit (needToHide with active false), so the hide happens on
            // the next physics step.
            if (active || needToHide)
            {
                // Only a shot that has slowed is sped back up, in the same direction. With speed
                // 800, a velocity of 740 is raised to 800 and 760 is left alone.
                if (body.Velocity.Length < speed - 50)
                    body.Velocity = body.Velocity.NormalisedCopy * speed;

                shotTime += World.TimeStep;

                if (needToHide || shotTime > 5)
                {
                    Body.Velocity = Vector3.ZERO;
                    Body.SetPositionOrientation(initialPos, Body.Orientation);

                    laserParticle.Visible = false;
                    ribbonTrail.Visible = false;
                    billboardSet.Visible = false;
                    needToHide = false;

                    this.active = false;
                }
            }
        }

        public override void Dispose()
        {
            laserNum = 0; //entladjuje radi da moze opet da se dovede nula pozicija

            gameState.SceneMgr.DestroyParticleSystem(ID + "_particle1");
            gameState.SceneMgr.DestroyParticleSystem(ID + "_particle2");
            // A laser can be disposed twice (again by its owner after leaving the world).
            if (gameState.SceneMgr.HasSceneNode(ID + "_particle2_Node"))
                gameState.SceneMgr.DestroySceneNode(ID + "_particle2_Node");
            // The ribbon trail is detached from the root node, where the constructor attached it,
            // before it is destroyed.
            gameState.SceneMgr.DestroyBillboardSet(billboardSet);
            gameState.SceneMgr.RootSceneNode.DetachObject(ribbonTrail);
            gameState.SceneMgr.DestroyRibbonTrail(ribbonTrail);

            billboardSet = null;
            ribbonTrail = null;

            base.Dispose();
        }

        /// <summary>
        /// Restarts a parked or flying laser from the given position. direction should have unit
        /// length, because the velocity is direction × speed and the force callback only raises a
        /// velocity, never lowers it.
        /// </summary>
        public void Fire(Vector3 position, Vector3 direction)
        {
            
            if (shotByPlayer)
            { 
                gameState.Sound.PlaySound("HeroLaser");
            }
            else
            {
                gameState.Sound.PlaySound("BossLaser");
            }
      
            this.numWallHits = 0;

            active = true;
            laserParticle.Visible = true;
            ribbonTrail.Visible = true;
            billboardSet.Visible = true;

            #region Particle

            this.Position = position;
            Body.Velocity = direction * speed;

            // Restarts the 5-second lifetime.
            shotTime = 0;

            Node.SetListener(null);

            // Removing and re-adding the node restarts the trail from the new position.
            ribbonTrail.RemoveNode(Node);
            ribbonTrail.AddNode(Node);
            #endregion
        }

        public void HitSomething()
        {
            HitSomething(true);
        }

        /// <summary>
        /// Passing false hides the laser without the burst.
        /// </summary>
        public void HitSomething(bool explode)
        {
            if (explode)
            {
                explosionNode.Position = Position;
                // Enemy bursts are drawn twice the size of player bursts.
                explosionParticle.DefaultHeight = (shotByPlayer)?1:2;
                explosionParticle.DefaultWidth = (shotByPlayer)?1:2;
                explosionParticle.GetEmitter(0).Enabled = true;
            }

            // active is cleared at once, so contact callbacks that check laser.Active ignore
            // further touches before the hide lands.
            needToHide = true;
            active = false;
        }

        /// <summary>
        /// Shared by all lasers and reset to zero by any Dispose. It spreads parking spots: with
        /// pos 20 and laserNum 3 the constructor parks at y = -1000 - 20 × 3 × 10 = -1600.
        /// </summary>
        static int laserNum = 0;
    }
}
