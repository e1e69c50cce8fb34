/*
 * Mole boss driven each frame by FrameStarted through phase and action counters and one shared
 * shootTimer. Each action sets translateVector, waits for its time limit, then advances and zeroes
 * the timer. Lasers come from a pool of 20 enemy lasers fired round-robin. Phase changes only go
 * forward: from the wall to the fall once health is 50 or less at the start of a wall cycle, then
 * to the floor loop after landing. On death the force callback sends it forward with gravity on.
 */
using System.Collections.Generic;
using MogreNewt;
using Mogre;
using IxmeRen;

namespace Valvozo.Levels.WackaMole
{
    ///
    /// State machine as follows. 
    /// phase 0 wall
    ///     1st action - from start position move towards wall, then fire the laser
    ///     2nd action - stop towards wall
    ///     3rd action - come back to start position
    ///     4th action - stop a little bit and change to a random position on the wall
    /// phase 1 fall out
    ///     1st action - go up and fall
    /// phase 2 floor
    ///     1st action - show up on the floor
    ///     2nd action - stop a little bit, then fire the laser
    ///     3rd action - get down back to the ground
    ///     4th action - stop and change to a random position of the floor
    /// 
    public class BossMole : Boss
    {
        /// <summary>
        /// Seconds for each move action; also the wait before the wall shot.
        /// </summary>
        float moveTime = 0.8f;
        /// <summary>
        /// Seconds of the pause that follows an outward move.
        /// </summary>
        float outTime = 0.7f;
        /// <summary>
        /// Seconds of the pause before jumping to a new position.
        /// </summary>
        float shootDelay = 1f;

        int maxLasers = 20;
        /// <summary>
        /// Lasers are dequeued, fired and re-queued, so the oldest shot is reused first.
        /// </summary>
        Queue<Laser> laserskan;

        ParticleSystem particleDirt;
        SceneNode particleNode;

        /// <summary>
        /// Per-action timer, zeroed on every action change.
        /// </summary>
        float shootTimer;
        /// <summary>
        /// shootTimer starts at -3, so the first wait is 3 s longer.
        /// </summary>
        const float shootTime = 3;

        int phase = 0;
        /// <summary>
        /// Starting at action 3 means the first step is a 1-second pause. From -3 that takes 4 s,
        /// then the mole jumps to a wall spot and the cycle wraps to action 0.
        /// </summary>
        int action = 3;
        bool laseroff=false;

        /// <summary>
        /// Fixed at 250 in phases 0 and 1; phase 2 recomputes it every frame.
        /// </summary>
        float moveSpeed = 250;

        public BossMole(GameStateValvozo gameState)
            : base(gameState, "Boss", "gopher.mesh", null, Mogre.Vector3.UNIT_SCALE, CollisionTypes.None)
        {
            shootTimer = -shootTime;

            laserskan = new Queue<Laser>();

            for (int i = 0; i < maxLasers; i++)
            {
                
              // Enemy lasers of scale 5, red, 6 damage and parking offset i × 10. FireLaser
              // replaces the speed of 1000 on every shot.
              Laser lazer2 = new Laser(gameState, false, 5, new Mogre.ColourValue(1, 0, 0), 6, i * 10, 1000,"LaserParticleBoss");
              laserskan.Enqueue(lazer2);
               
            }

            gravity = 0;
            airFriction = 0;

            IsGravityEnabled = false;

            ExplosionType = ExplosionTypes.Large;

            ///////////////// Staub
            particleDirt = gameState.SceneMgr.CreateParticleSystem(ID + "_particle", "Dirt");
            // Named from ID, and Dispose destroys the node and particle system by these names.
            particleNode = gameState.SceneMgr.RootSceneNode.CreateChildSceneNode(ID + "_particle_Node");
            particleNode.AttachObject(particleDirt);

           particleNode.Position = Position + new Vector3(0, -50, 0);
        }

        public override void Dispose()
        {
            gameState.SceneMgr.DestroyParticleSystem(ID + "_particle");
            gameState.SceneMgr.DestroySceneNode(ID + "_particle_Node");

            // Each Laser.Dispose resets the shared laser counter that sets parking offsets.
            foreach (Laser l in laserskan)
            {
                l.Dispose();
            }
            laserskan.Clear();
            base.Dispose();
        }

        #region CallBacks

        protected override void ForceCallback()
        {
            if (Dead)
            {
                translateVector = new Vector3(0, 0, 180);
                gravity = 2;

                IsGravityEnabled = true;
            }
        }

        #endregion

        #region FrameStart / FrameEnd

        public override void FrameStarted(float elapsedTime)
        {
            base.FrameStarted(elapsedTime);

            if (!Dead)
            {
                // Animation and all state changes run only while alive.
                SetAnimationState("Default", elapsedTime);

                shootTimer += elapsedTime;

                

                // The checks are separate ifs, so when FallOutRoutine switches to phase 2,
                // FloorRoutine runs in the same frame.
                if (phase == 0)
                {
                    WallRoutine();
                }
                if (phase == 1)
                {
                    FallOutRoutine();
                }
                if (phase == 2)
                {
                    // Rises with player height: a player at y 20 gives 700.
                    moveSpeed = 650 + Player.Position.y * 2.5f;

                    RotateToPlayer();
                    float angle = facingPlayer;

                    IsGravityEnabled = false;

                    FloorRoutine();
                }

                // Checked after the routine runs, so the switch happens when a wall cycle wraps
                // back to action 0. A drop to 40 health during action 2 takes effect once action 3
                // ends.
                if (Health <= 50 && phase == 0 && action == 0)
                {
                    action = 0;
                    phase = 1;
                }
            }
        }

        #endregion

        #region Attacks

        void FireLaser()
        {
          if (!laseroff)
            {
                Vector3 laserPos = Position;
                Vector3 aim = ((GameStateValvozo)gameState).Player.Position - laserPos;
                // Positive only when the player is at a smaller z than the mole.
                float laserSpeed = -1*aim.z;

                // No shot unless the player is at least 100 units ahead in z. Laser speed is 3.25
                // × that gap, so a gap of 200 gives 650 and a nearer player gets a slower laser.
                if(laserSpeed>=100){
                // Normalised because Laser.Fire multiplies direction by Speed.
                aim.Normalise();

                Laser laser = laserskan.Dequeue();
                laser.Speed = laserSpeed*3.25f;
                laser.Fire(laserPos, aim);

                laserskan.Enqueue(laser);
                }
            }
          laseroff = false;
        }

        #endregion

        #region Sequence A Activities

        /// <summary>
        /// Move out for 0.8 s then fire, pause 0.7 s, move back 0.8 s, then pause 1 s and jump to a
        /// new wall spot.
        /// </summary>
        void WallRoutine()
        {
            switch (action)
            {
                case 0:
                    OutPos();
                    if (shootTimer > moveTime)
                    {
                        action++;
                        shootTimer = 0;
                        FireLaser();
                    }
                    break;
                case 1:
                    StopPos();

                    if (shootTimer > outTime)
                    {
                        action++;
                        shootTimer = 0;
                    }
                    break;
                case 2:
                    InPos();

                    if (shootTimer > moveTime)
                    {
                        action++;
                        shootTimer = 0;
                    }
                    break;
                case 3:
                    StopPos();

                    if (shootTimer > shootDelay)
                    {
                        ChangeWallPos();
                        action++;
                        shootTimer = 0;
                    }
                    break;
            }
            // Action 3 increments to 4, and this wraps it to 0.
            if (action > 3)
                action = 0;
        }

        #endregion

        #region Sequence B Activities

        /// <summary>
        /// Rise for 0.8 s, pause 0.7 s then fire, sink for 0.8 + 1.5 = 2.3 s, then pause 1 s and
        /// move to a new floor spot.
        /// </summary>
        void FloorRoutine()
        {
            switch (action)
            {
                case 0:
                    UpPos();

                    if (shootTimer > moveTime)
                    {
                        action++;
                        shootTimer = 0;
                    }
                    break;
                case 1:
                    StopPos();

                    if (shootTimer > outTime)
                    {
                        action++;
                        shootTimer = 0;
                        FireLaser();
                    }
                    break;
                case 2:
                    DownPos();

                    if (shootTimer > moveTime + 1.5f)
                    {
                        action++;
                        shootTimer = 0;
                    }
                    break;
                case 3:
                    StopPos();

                    if (shootTimer > shootDelay)
                    {
                        ChangeFloorPos();
                        action = 0;
                        shootTimer = 0;
                    }
                    break;
            }

            if (action > 3)
                action = 0;
        }

        #endregion

        #region Sequence C Activities

        void FallOutRoutine()
        {
            // The dirt effect is detached once, when the fall begins.
            if (particleNode.NumAttachedObjects() > 0)
                particleNode.DetachObject(particleDirt);

            switch (action)
            {
                case 0:
                    // Case 0 runs once: place the mole above the player (140 above a player below
                    // y 30, otherwise at y 170) at the wall depth, then let it fall.
                    if (Player.Position.y < 30)
                        NewPos(new Mogre.Vector3(Player.Position.x, Player.Position.y + 140, 450));
                    else
                        NewPos(new Mogre.Vector3(Player.Position.x, 170, 450));
                    action++;
                    break;
                // Repeats every frame until the mole drops to y 20 or below.
                case 1:
                    translateVector = new Vector3(0, 0, moveSpeed*2);

                    IsGravityEnabled = true;
                    gravity = 2;

                    if (Position.y <= 20)
                    {
                        shootTimer = 0;

                        phase = 2;
                        // Landing leads into action 3, a 1-second pause that ends in
                        // ChangeFloorPos.
                        action = 3;
                    }
                    break;
            }
        }

        #endregion

        #region Position

        void NewPos(Vector3 newPos)
        {
            Position = newPos;
            // The dirt node sits 85 units behind the mole in z.
            particleNode.Position = Position + new Vector3(0, 0, -85);
        }

        void ChangeWallPos()
        {
            // x from -150 to 149 and y from 30 to 179 (the upper bounds are exclusive), always at
            // the wall depth of 450.
            Position = new Vector3(EngineGameState.Rand.Next(-150, 150), EngineGameState.Rand.Next(30, 180), 450);
            particleNode.Position = Position + new Vector3(0, 0, -85);
        }

        void ChangeFloorPos()
        {

            laseroff = false;
                
            // Draws 0–9, so 8 of 10 outcomes pick a random spot and 2 pick the spot under the
            // player.
            if (EngineGameState.Rand.Next(0, 10) >= 2)
            {
                // A player at z 100 gives max 220, so z is drawn from 220 to 309. A player at z
                // 200 gives max 320, which is over 310, so z is 310.
                int max = (int)Player.Position.z + 120;
                int z = 0;
                if (max > 310)
                    z = 310;
                else
                    z = EngineGameState.Rand.Next(max, 310);
                // y -50 starts the mole below the floor, ready for UpPos.
                Position = new Vector3(EngineGameState.Rand.Next(-150, 150), -50, z);
            }
            else
            {
                Position = new Vector3(Player.Position.x, -50, Player.Position.z);
            }
            // Turned 180 degrees about Y before it rises.
            Orientation = new Quaternion(new Degree(180), Vector3.UNIT_Y);
        }

        void OutPos()
        {
            translateVector = new Vector3(0, 0, moveSpeed);
        }

        void InPos()
        {
            // The dirt node snaps to the mole as it moves back in.
            particleNode.Position = Position + new Vector3(0, 0, 0);

            translateVector = new Vector3(0, 0, -moveSpeed);
        }

        void UpPos()
        {
            translateVector = new Vector3(0, moveSpeed, 0);
        }

        void DownPos()
        {
            translateVector = new Vector3(0, -moveSpeed, 0);
        }

        void StopPos()
        {
            translateVector = new Vector3(0, 0, 0);
        }

        #endregion
    }
}
