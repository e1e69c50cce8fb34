using Mogre;
using MogreNewt;

namespace Valvozo.Levels.Rails
{
    public partial class RailsEnemy
    {
        /// <summary>
        /// Moves the block to and fro, turning every moveTime seconds: blocks made with upDown go
        /// up and down, the others left and right.
        /// </summary>
        void Body_ForceCallback(Body body)
        {
            moveTimer -= World.TimeStep;
            if (moveTimer <= 0)
            {
                moveTimer = moveTime;
                direction = -direction;
            }
            Vector3 target = (upDown ? Vector3.UNIT_Y : Vector3.UNIT_X) * (direction * amtImpulse);
            Vector3 velocity = body.Velocity;
            Vector3 change = upDown ? new Vector3(0, target.y - velocity.y, 0) : new Vector3(target.x - velocity.x, 0, 0);
            body.AddForce(change * (body.Mass * 5));
        }
    }
}
