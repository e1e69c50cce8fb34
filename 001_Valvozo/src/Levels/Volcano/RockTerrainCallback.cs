/*
 * Contact callback between a rock and another body. A body whose Type is 3 is taken as the other
 * side and its partner as the rock, whose UserData must be a Rock. An active rock is told it hit
 * the floor. Pairs without a Type 3 body go straight to base processing.
 */
using System;
using MogreNewt;

namespace Valvozo.Levels.Volcano
{
    public class RockTerrainCallback : ContactCallback
    {
        public RockTerrainCallback()
        { 
        
        }

        public override int UserProcess()
        {
            Body rockBody = null, otherBody = null;

            // body0 is checked first, so when both bodies have Type 3, body1 is treated as the
            // rock.
            if (m_body0.Type == 3)
            {
                otherBody = m_body0;
                rockBody = m_body1;
            }
            else
            {
                if (m_body1.Type == 3)
                {
                    rockBody = m_body0;
                    otherBody = m_body1;
                }
            }

            if (rockBody == null || otherBody == null)
            {
                return base.UserProcess();
            }

            
            //does this rock need to hide?
            Rock r = (Rock)rockBody.UserData;
            if (r.Active)
            {      
                r.HitFloor();
            }

            return base.UserProcess();
        }
    }
}
