using Mogre;
using MogreNewt;
using IxmeRen;

namespace Valvozo.Levels.Rails
{
    public partial class RailsEnemy
    {
        /// <summary>Speed of the blocks along the corridor, towards the player.</summary>
        private const float railSpeed = 30;

        /// <summary>
        /// Moves the block down the corridor towards the player; blocks made with upDown also go
        /// up and down, turning every moveTime seconds. Other pushes (fragments flying apart) die
        /// out within a fraction of a second.
        /// </summary>
        void Body_ForceCallback(Body body)
        {
            moveTimer -= World.TimeStep;
            if (moveTimer <= 0)
            {
                moveTimer = moveTime;
                direction = -direction;
            }
            Vector3 velocity = body.Velocity;
            Vector3 force = new Vector3(0, 0, (-railSpeed - velocity.z) * 5);
            if (upDown)
                // Carries its own weight while it goes up and down.
                force.y = (direction * amtImpulse - velocity.y) * 5 + CreationObject.Gravity;
            body.AddForce(force * body.Mass);
        }
    }
}
