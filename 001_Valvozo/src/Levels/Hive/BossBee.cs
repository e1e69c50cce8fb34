using Mogre;
using Math = Mogre.Math;
using MogreNewt;

using IxmeRen;

namespace Valvozo.Levels.Hive
{
    /// <summary>
    /// the bee, the little bee in a bee den...
    /// </summary>
    public class BossBee : Boss
    {
        private System.Random rnd = new System.Random();
        private int moveType = 0;
        private int action = 0;
        private float flySpeed;
        private float flyDirectionX;
        private float flyDirectionY;
        private float heightSpeed;
        private float heightAdj;
        private const float shootTime = 3.0f;
        private float shootTimer;
        /// <summary>
        /// constructor
        /// </summary>
        public BossBee(GameStateValvozo gameState)
            : base(gameState, null, "bee.mesh", null, new Vector3(.075f, .075f, .075f), CollisionTypes.Big, true, "idle")
        {
            // Starting at -3 gives a 6 s delay before the first cycle, against 3 s for later
            // cycles.
            shootTimer = -shootTime;
        }

        /// <summary>
        /// dispose any memory that the object is using
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
        /// <summary>
        /// Steering runs in the physics force callback, not in FrameStarted, so translateVector is
        /// set once per physics step.
        /// </summary>
        protected override void ForceCallback()
        {
            if (Dead)
                return;
            RotateToPlayer();
            MoveRoutine();
        }
        /// <summary>
        /// Update is called every frame
        /// </summary>
        public override void FrameStarted(float elapsedTime)
        {
            base.FrameStarted(elapsedTime);

            if (Dead)
                return;

            SetAnimationState("flapping", elapsedTime);
            shootTimer += elapsedTime;
            if (shootTimer > shootTime)
            {
                shootTimer = 0;
            }
        }

        /// <summary>
        /// get the type of move the bee is currently using
        /// </summary>
        /// <returns>the type of move</returns>
        public int GetMoveType()
        {
            return moveType;
        }
        /// <summary>
        /// get the type of action the bee is currently using
        /// </summary>
        /// <returns>the current action number</returns>
        public int GetAction()
        {
            return action;
        }
        /// <summary>
        /// change the move typ
        /// </summary>
        /// <param name="num">the move type</param>
        public void ChangeMoveType(int num)
        {
            moveType = num;
        }
        /// <summary>
        /// change the action
        /// </summary>
        /// <param name="num">the action number</param>
        public void ChangeAction(int num)
        {
            action = num;
        }
        /// <summary>
        /// hit the player! bow chicka wow wow...
        /// </summary>
        public override void HitPlayer()
        {
            if (Health > 0)
            {
                // Contact costs the player 5 health and kills the bee. Because of the Health
                // check, one bee deals damage only once.
                Player.Health -= 5;
                Health = 0;
            }
        }
        /// <summary>
        /// This is called when the laster hits this bee and applies damage to the bee
        /// </summary>
        /// <param name="damage">the amount of damage the bee took</param>
        public override void HitByLaser(float damage)
        {
            // Each laser hit does 25 damage whatever the caller passes, so four hits kill a bee
            // from 100.
            damage = 25;
            base.HitByLaser(damage);
        }
        /// <summary>
        /// This function is the top level mover
        /// which includes the swarm trigger in the idle state and the 
        /// routine switch between attack and swarm
        /// </summary>
        private void MoveRoutine()
        {

            // moveType moves 0 → 1 → 2 (enter, swarm, attack), and action is a sub-step within
            // each mode. Both are reset to 0 whenever the mode changes.
            switch (moveType)
            {
                case 0:                //idel state
                    AddToSwarm();
                    break;
                case 1:                //swarm the player
                    Swarm();
                    break;
                case 2:                //attack the player
                    Attack();
                    break;
            }

        }
        /// <summary>
        /// the attack move
        /// </summary>
        private void Attack()
        {
            Vector3 closingRate = new Vector3(200, 200, 200);
            switch (action)
            {
                case 0:
                    // Action 0 first matches the player's height and moves to action 1 once within
                    // 2 units.
                    if (Position.y > Player.Position.y)
                    {
                        translateVector.y = -1 * closingRate.y;
                    }
                    else
                    {
                        translateVector.y = closingRate.y;
                    }
                    if ((System.Math.Abs(Position.y - Player.Position.y) < 2))
                        action = 1;
                    break;
                case 1:
                    if (Position.y >= Player.Position.y + 5)
                    {
                        translateVector.y = -1 * closingRate.y;
                    }
                    else
                    {
                        translateVector.y = closingRate.y;
                    }
                    translateVector.z = 200;
                    // When the bee is roughly in line with the player (within 30 on x) and behind
                    // them on z, it sidesteps the other way. Otherwise it drifts along
                    // flyDirectionX at a random speed of 100 to 149 each step.
                    if (System.Math.Abs(Position.x - Player.Position.x) < 30 && (Position.z < Player.Position.z))
                    {
                        translateVector.x = (EngineGameState.Rand.Next(100, 150)) * flyDirectionX * -1;
                    }
                    else
                    {
                        translateVector.x = (EngineGameState.Rand.Next(100, 150)) * flyDirectionX;
                    }
                    break;
            }
        }

        /// <summary>
        /// the swarm move
        /// </summary>
        private void Swarm()
        {
            flySpeed = 100;
            switch (action)
            {
                case 0:
                    heightSpeed = EngineGameState.Rand.Next(175, 225);
                    heightAdj = EngineGameState.Rand.Next(70, 90);
                    flyDirectionX = 1;
                    // Random.Next has an exclusive upper bound, so heightSpeed falls in 175 to 224
                    // and heightAdj in 70 to 89. Together they set the starting horizontal and
                    // vertical directions.
                    if (heightSpeed > 200)
                        flyDirectionX = -1;
                    flyDirectionY = 1;
                    if (heightAdj > 80)
                        flyDirectionY = -1;
                    if (heightSpeed < 200)
                        flyDirectionY = -1;
                    action = 1;
                    break;
                case 1:
                    translateVector.x = flySpeed * flyDirectionX;
                    translateVector.y = heightSpeed * flyDirectionY;
                    Vector3 currentPos;
                    currentPos = Position;
                    // The position is clamped to y 50 to 90 and z -25 to 25 while swarming.
                    if (Position.y > 90)
                        currentPos.y = 90;                                         //if bee is too high
                    if (Position.y < 50)
                        currentPos.y = 50;                                         //if bee is too low
                    if (Position.z < -25)
                        currentPos.z = -25;                                         //if bee is too back
                    if (Position.z > 25)
                        currentPos.z = 25;                                         //if bee is too front
                    if (flyDirectionX > 0 && Position.x > 65)                   //if the bee is going right and is at right limit
                        flyDirectionX *= -1;                                       //then flip direction
                    if (flyDirectionX <= 0 && Position.x < -65)                 //if the bee is going left and is at left limit
                        flyDirectionX *= -1;                                       //then flip direction
                    // heightAdj starts below 90 and goes up by one each step, so it always reaches
                    // exactly 100 within 11 to 30 steps, which flips the vertical direction.
                    heightAdj++;                                               //the bee will have a random height direction
                    if (heightAdj == 100)
                    {                                                     //because it flies this is always true after time, then:  
                        flyDirectionY *= -1;                                   //changes height direction
                        heightSpeed = EngineGameState.Rand.Next(175, 225);     //generates new height speed
                        heightAdj = EngineGameState.Rand.Next(70, 90);       //generates new flight height
                    }
                    Position = new Vector3(currentPos.x, currentPos.y, currentPos.z);

                    // Any damage taken while swarming sends this bee straight into attack mode.
                    if (Health < 100)
                    {
                        moveType = 2;
                        action = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// the entering swarm move
        /// the bees enter the play area
        /// </summary>
        private void AddToSwarm()
        {
            switch (action)
            {
                case 0:
                    // Bees enter at a random x from -15 to 14, then rise at 50 until they pass y
                    // 65, where swarming begins.
                    Position = new Vector3(EngineGameState.Rand.Next(-15, 15), 5, -30);
                    action = 1;
                    break;
                case 1:
                    translateVector.y = 50;
                    if (Position.y > 65)
                    {
                        moveType = 1;
                        action = 0;
                    }
                    break;
            }
        }
    }
}
