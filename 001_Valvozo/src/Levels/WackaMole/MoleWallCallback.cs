/*
 * Contact callback whose begin handler returns 0, so Newton ignores contacts for its pair.
 */
using MogreNewt;
using Mogre;

namespace Valvozo.Levels.WackaMole
{
    public class MoleWallCallback : ContactCallback
    {
        public MoleWallCallback()
            : base()
        {
        }

        public override int UserBegin()
        {
            
            return 0;
        }
    }
}
