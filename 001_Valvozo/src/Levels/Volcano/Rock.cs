/*
 * A rock projectile for the volcano boss fight, built on Boss with bullet collision and with
 * gravity off until it is fired. It moves through three flags: parked after Reset (IsReset),
 * thrown at a target by Fire (Active), and sent back toward the boss after HitByLaser (Shot).
 * During either flight, ForceCallback steers the body on each physics step by copying translate
 * into translateVector, and it clears both flight flags once the rock is within 2 units of
 * targetPos. Hitting the player, the floor or the boss, or leaving the arena, hands the rock back
 * to BossVolcano through HideRock or HitByRock.
 */
using IxmeRen;
using Mogre;
using IxmeRen.Characters;

namespace Valvozo.Levels.Volcano
{
    public class Rock : Boss
    {        
        /// <summary>
        /// Fire uses this as the upward launch speed, and uses translateScale as the 0.8 factor on
        /// the aim vector.
        /// </summary>
        private const float yVelocity = 300.0f;
        private const float translateScale = 0.8f;

        private BossVolcano boss;

        /// <summary>
        /// Reset puts the rock back here; the value is fixed at construction from the pos height.
        /// </summary>
        private Vector3 startingPos;
        private Vector3 targetPos;

        private bool active = false;
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        private bool shot = false;
        public bool Shot
        {
            get { return shot; }
            set { shot = value; }
        }

        private bool reset = false;

        public bool IsReset
        {
            get { return reset; }
            set { reset = value; }
        }


        private Vector3 translate;

        private ParticleSystem particle;

        public Rock(GameStateValvozo gameState, BossVolcano bv, float pos)
            : base(gameState, null, "ellipsoid.mesh", "Examples/Rocky", new Vector3(7, 7, 5), CollisionTypes.Bullet)
        {
            this.gameState = gameState;

            Position = new Vector3(100, pos, 0);
            startingPos = Position;
            targetPos = Position;

            // Every rock shares the VolcanoRock material, and the pair of that material with
            // itself gets a NoCollisionCallback for contacts between two rocks.
            MogreNewt.MaterialID matID = base.GameState.MaterialIDManager.AddNewID("VolcanoRock");
            MogreNewt.MaterialPair pair = base.GameState.MaterialIDManager.AddNewPair(matID, matID);
            NoCollisionCallback callback = new NoCollisionCallback();
            pair.SetContactCallback(callback);

            Body.MaterialGroupID = matID;

            ExplosionType = ExplosionTypes.Medium;

            // Constrains the body's up axis to world Y.
            MogreNewt.Joint upVector = new MogreNewt.BasicJoints.UpVector(World, Body, Vector3.UNIT_Y);

            IsGravityEnabled = false;
            Gravity = 2.0f;

            TurnSpeed = 10f;

            // Stops Newton from freezing the body when it comes to rest, so ForceCallback keeps
            // running while the rock is parked.
            Body.AutoFreeze = false;

            // Dispose rebuilds this particle system name from ID, so both places must use the same
            // suffix.
            particle = gameState.SceneMgr.CreateParticleSystem(ID + "_particle_fire", "RockParticles");

            Node.AttachObject(particle);
            // The fire emitter stays off until Fire turns it on.
            particle.GetEmitter(0).Enabled = false;

            this.boss = bv;
        }

        public override void Dispose()
        {
            gameState.SceneMgr.DestroyParticleSystem(ID + "_particle_fire");
            base.Dispose();
        }

        protected override void ForceCallback()
        {
            // Spin and steering are cleared on every step, and steering is applied again below
            // only while a flight is in progress.
            Body.Omega = Vector3.ZERO;
            translateVector = Vector3.ZERO;
            if (OutOfBounds())
            {
                boss.HideRock(this);
                return;
            }

            if (active || shot) {
                // The 2-unit arrival tolerance ends both the thrown and the returning flight.
                Vector3 dist = targetPos - Position;
                if (dist.Length > 2.0f)
                    translateVector = translate;
                else
                    active = shot = false;
            }

            base.ForceCallback();
        }


        public void Reset()
        {
            active = shot = false;

            Body.SetPositionOrientation(startingPos, Quaternion.IDENTITY);

            IsGravityEnabled = false;
            Body.Velocity = Vector3.ZERO;
            Body.Omega = Vector3.ZERO;

            reset = true;

            particle.GetEmitter(0).Enabled = false;
        }

        public void Fire(Vector3 pos, Vector3 target)
        {
            reset = false;
            active = true;

            Position = pos;
            IsGravityEnabled = true;
            particle.GetEmitter(0).Enabled = true;

            // Example: if target minus pos is (100, 50, -40) and the player is grounded, diff
            // becomes (100, 0, -40) and translate becomes (80, 0, -32). If the player is airborne,
            // y is set to the player's height minus 20 instead.
            Vector3 diff = target - pos;
            if (Player.Grounded)
                diff.y = 0;
            else
                diff.y = Player.Position.y - 20;


            translate = diff * translateScale;

            Body.Velocity = new Vector3(0, yVelocity, 0);

            targetPos = target;
        }

        public override void HitByLaser(float damage)
        {
            active = false;

            IsGravityEnabled = false;

            // The return path aims at the boss's centre along its up axis, half its height from
            // its position.
            targetPos = boss.Position + (boss.Up * boss.Size.y / 2.0f);

            // Horizontal steering is doubled, and vertical steering is quadrupled only when the
            // rock is above the top of the boss.
            translate = targetPos - Position;
            translate.x *= 2.0f;
            translate.z *= 2.0f;
            if (Position.y > boss.Position.y + boss.Size.y)
                translate.y *= 4.0f;


            shot = true;
        }

        public override void HitPlayer()
        {
            // Only rocks thrown at the player deal the 8 damage; rocks returning to the boss after
            // a laser hit do not.
            if (active)
                Player.Health -= 8;

            active = false;
            Explode(new ColourValue(0.5f, 0.25f, 0.08f));
            boss.HideRock(this);
        }

        public void HitFloor()
        {
            active = false;
            Explode(new ColourValue(0.5f, 0.25f, 0.08f));
            boss.HideRock(this);
        }

        public void HitBoss()
        {
            shot = false;
            Explode(new ColourValue(0.5f, 0.25f, 0.08f));
            boss.HitByRock(this);
        }

        private bool OutOfBounds()
        {
            // The arena limits are y below -20, or more than 600 from the origin on x or z.
            return (Position.y < -20 || Position.x > 600 || Position.x < -600 || Position.z > 600 || Position.z < -600);
        }
    }
}
