using IxmeRen;
using MogreNewt;

namespace Valvozo
{
    /// <summary>
    /// Contact callback that makes the solver ignore every contact between the material pairs it is
    /// attached to.
    /// </summary>
    public class NoCollisionCallback : ContactCallback
    {
        public NoCollisionCallback()
            : base()
        {
        }

        public override int UserBegin()
        {
            return 0;
        }

        public override int UserProcess()
        {
            // Returning 0 rejects the contact, so no friction or collision response is applied.
            return 0;//this tells the ContactSolver to just skip it and not handle fric/col
        }
    }
}
