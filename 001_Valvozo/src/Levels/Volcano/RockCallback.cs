/*
 * MogreNewt contact callback whose UserBegin override returns 0 for every contact.
 */
using Mogre;
using MogreNewt;

namespace Valvozo.Levels.Volcano
{
    public class RockCallback : ContactCallback
    {
        public RockCallback()
        {
        }

        public override int UserBegin()
        {
            return 0;
        }


    }
}
