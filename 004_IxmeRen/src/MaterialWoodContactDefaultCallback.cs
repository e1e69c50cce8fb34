/*
 * Handles Newton contacts for wood. When a body of type 1 touches another body, it asks the type-1
 * body's wood material to build new mesh pieces at the contact point, then pushes the other body
 * back along the contact normal.
 */
using System;

using Mogre;
using MogreNewt;

namespace IxmeRen
{
    public class MaterialWoodContactDefaultCallback : MogreNewt.ContactCallback
    {
        public MaterialWoodContactDefaultCallback()
        {
        }

        public override int UserProcess()
        {
            Body ent = null, cre = null;
            // Type 1 marks the creation body, and whichever body of the pair is not type 1 is
            // treated as the striking body.
            if (this.m_body0.Type == 1)
            {
                cre = this.m_body0;
                ent = this.m_body1;
            } 
            else if(this.m_body1.Type == 1)
            {
                cre = this.m_body1;
                ent = this.m_body0;
            }
            else
            {
                CEDebug.WriteLine("ERROR: UserProcess: Should not have happened.");
                return base.UserProcess();
            }

            Vector3 contactPosition = this.ContactPosition;

            // Missing user data or a missing entity falls back to the base behaviour. A failed
            // cast, such as a material that is not MaterialWood, is caught below and ends the same
            // way.
            try
            {
                if (cre.UserData == null)
                {
                    CEDebug.WriteLine("UserProcess: userData null");
                    return base.UserProcess();
                }
                if (((CreationObject)cre.UserData).Entity == null)
                {
                    CEDebug.WriteLine("UserProcess: entity null");
                    return base.UserProcess();
                }
                CreationObject co = (CreationObject)cre.UserData;
                Entity entCre = ((CreationObject)cre.UserData).Entity;
                entCre.GetMesh();
                MaterialWood mw = ((MaterialWood)co.DestructibleMaterial);
                // The striker's velocity is divided by 10 before it is passed on, so (0,-20,0)
                // becomes (0,-2,0).
                mw.CreateNewMeshes((CreationObject)cre.UserData, ent.Velocity / 10, contactPosition, co.Position,
                    co.Orientation, co.Scale, ent.Position);
                // The striker's velocity is then reduced by 30 times the contact normal, after the
                // pieces are made.
                ent.Velocity = ent.Velocity - (this.ContactNormal * 30f);

                return 0;
            }
            catch (System.Exception e)
            {
                CEDebug.WriteLine(e);
            }

            return base.UserProcess();
        }
    }
}
