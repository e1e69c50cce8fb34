/*
 * When a Player body touches a TurnOnCollide body, in either order, the TurnOnCollide body's
 * UserData is cast to RailsEnemy and its HitPlayer is called. Default contact processing still
 * runs.
 */
using System;
using IxmeRen;
using MogreNewt;
using Valvozo.Levels.Rails;
using Microsoft.Xna.Framework.Input;
namespace Valvozo
{
    public class Player_Block_Callback : ContactCallback
    {

        public Player_Block_Callback()
            : base()
        {
        }

        public override int UserProcess()
        {
            Body body = null;
            Body body2 = null;
            if (m_body0.Type == (int)MaterialTypes.Player && m_body1.Type == (int)MaterialTypes.TurnOnCollide)
            {
                body = m_body0;
                body2 = m_body1;
            }
            else if (m_body0.Type == (int)MaterialTypes.TurnOnCollide && m_body1.Type == (int)MaterialTypes.Player)
            {
                body = m_body1;
                body2 = m_body0;
            }
            // Any other pairing falls through to the default handling.
            if (body == null || body2 == null)
            {
                return base.UserProcess();
            }
            // The cast throws if UserData is not a RailsEnemy.
            RailsEnemy enemy = (RailsEnemy)body2.UserData;
            enemy.HitPlayer();
            return base.UserProcess();
        }
    }
}
