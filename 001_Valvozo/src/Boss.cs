using Mogre;
using IxmeRen;
using IxmeRen.Characters;

namespace Valvozo
{
    /// <summary>
    /// An enemy with health: lasers hurt it, it can turn to face the player, and at 0 health it
    /// dies (Dead, Killed, an explosion). Bodies of bosses have the Boss material.
    /// </summary>
    public class Boss : CharacterBase
    {
        public enum ExplosionTypes
        {
            Small,
            Medium,
            Large,
        }

        /// <summary>Raised once, when the boss dies.</summary>
        public event KilledHandler Killed;

        private float health = 100;
        private bool dead = false;
        private ExplosionTypes explosionType = ExplosionTypes.Medium;
        private ParticleSystem explosion;
        private SceneNode explosionNode;
        private float explosionTime;

        /// <summary>Degrees the boss still has to turn to face the player (positive: to its left), as of the last RotateToPlayer.</summary>
        protected float facingPlayer;

        public Boss(GameStateValvozo gameState, string id, string mesh, string material, Vector3 scale,
            CollisionTypes collisionType)
            : this(gameState, id, mesh, material, scale, collisionType, false, null)
        {
        }

        public Boss(GameStateValvozo gameState, string id, string mesh, string material, Vector3 scale,
            CollisionTypes collisionType, bool animated, string initialAnimation)
            : base(gameState, id, mesh, material, scale, MaterialTypes.Boss, collisionType, animated, initialAnimation)
        {
        }

        public float Health
        {
            get { return health; }
            set
            {
                health = value;
                if (health <= 0 && !dead)
                    Die();
            }
        }

        public bool Dead { get { return dead; } }

        public ExplosionTypes ExplosionType
        {
            get { return explosionType; }
            set { explosionType = value; }
        }

        /// <summary>How strongly the boss is pulled down while in the air.</summary>
        public float Gravity { set { gravity = value; } }

        public GameStateValvozo GameState { get { return (GameStateValvozo)gameState; } }

        protected PlayerValvozo Player { get { return GameState.Player; } }

        private void Die()
        {
            dead = true;
            Explode(new ColourValue(1, 0.5f, 0));
            if (Killed != null)
                Killed();
        }

        /// <summary>Called when the boss touches the player.</summary>
        public virtual void HitPlayer()
        {
        }

        public virtual void HitByLaser(float damage)
        {
            if (dead)
                return;
            gameState.Sound.PlaySound("BossHurt");
            Health -= damage;
        }

        /// <summary>A burst of the given colour where the boss is, as large as its explosion type.</summary>
        public void Explode(ColourValue colour)
        {
            if (explosion == null)
            {
                explosion = gameState.SceneMgr.CreateParticleSystem(ID + "_explosion", "LaserExplosion");
                explosionNode = gameState.SceneMgr.RootSceneNode.CreateChildSceneNode(ID + "_explosion_Node");
                explosionNode.AttachObject(explosion);
            }
            float size = explosionType == ExplosionTypes.Large ? 8 : explosionType == ExplosionTypes.Medium ? 4 : 2;
            explosion.DefaultWidth = size;
            explosion.DefaultHeight = size;
            explosion.GetEmitter(0).Colour = colour;
            explosion.GetEmitter(0).Enabled = true;
            explosionNode.Position = Position;
            explosionTime = 0.5f;
            gameState.Sound.PlaySound("Explosion");
        }

        /// <summary>Turns the boss about the vertical axis towards the player, at most TurnSpeed radians a second.</summary>
        public void RotateToPlayer()
        {
            Vector3 toPlayer = Player.Position - Position;
            Vector3 direction = Direction;
            float angle = (float)(System.Math.Atan2(toPlayer.x, toPlayer.z) - System.Math.Atan2(direction.x, direction.z));
            if (angle > System.Math.PI)
                angle -= 2 * (float)System.Math.PI;
            else if (angle < -System.Math.PI)
                angle += 2 * (float)System.Math.PI;
            facingPlayer = angle * 180 / (float)System.Math.PI;
            Body.Omega = new Vector3(0, System.Math.Max(-TurnSpeed, System.Math.Min(TurnSpeed, angle * 10)), 0);
        }

        public override void FrameStarted(float elapsedTime)
        {
            if (explosionTime > 0)
            {
                explosionTime -= elapsedTime;
                if (explosionTime <= 0)
                    explosion.GetEmitter(0).Enabled = false;
            }
        }

        public override void Dispose()
        {
            if (explosion != null)
            {
                gameState.SceneMgr.DestroyParticleSystem(explosion);
                gameState.SceneMgr.DestroySceneNode(explosionNode.Name);
                explosion = null;
            }
            base.Dispose();
        }
    }
}
