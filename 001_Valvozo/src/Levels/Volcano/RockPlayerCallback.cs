/*
 * Contact callback for player and rock contacts that tells an active rock it hit the player.
 */
using System;
using MogreNewt;
using Microsoft.Xna.Framework;
using Mogre;
using IxmeRen;

namespace Valvozo.Levels.Volcano
{
    public class RockPlayerCallback : ContactCallback
    {
        public RockPlayerCallback()
            : base()
        {
        }

        public override int UserProcess()
        {
            Body projectileBody = null;
            Body playerBody = null;

            // The pair's body order isn't fixed, so the player is found by its material type and
            // the other body is taken as the rock.
            if (m_body0.Type == (int)MaterialTypes.Player)
            {
                playerBody = m_body0;
                projectileBody = m_body1;
            }
            else if (m_body1.Type == (int)MaterialTypes.Player)
            {
                projectileBody = m_body0;
                playerBody = m_body1;
            }

            if (projectileBody != null && playerBody != null)
            {
                // The rock body's UserData must be a Rock, or this cast throws.
                Rock rock = (Rock)projectileBody.UserData;
                if(rock.Active)
                    rock.HitPlayer();
 
            }

            return base.UserProcess();
        }
    }
}
