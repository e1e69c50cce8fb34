/*
 * Handles contacts between a metal body and a destructible dynamic body by passing the hit to the
 * metal object's material for deformation. The two bodies are ordered so that mBody is the metal
 * one. Any other pairing, or an error during the hit, falls through to the base UserProcess
 * result.
 */
using System;
using MogreNewt;
using Mogre;

namespace IxmeRen
{
    public class MaterialMetalContactDefaultCallback : ContactCallback
    {
        public MaterialMetalContactDefaultCallback()
        {
        }

        public override int UserProcess()
        {
            Body mBody = null;
            Body mBody2 = null;

            if ((m_body0.Type == (int)MaterialType.DestructibleDynamic) &&
                (m_body1.Type == (int)MaterialType.Metal))
            {
                mBody = m_body1;
                mBody2 = m_body0;
            }
            else if ((m_body0.Type == (int)MaterialType.Metal) &&
                (m_body1.Type == (int)MaterialType.DestructibleDynamic))
            {
                mBody = m_body0;
                mBody2 = m_body1;
            }

            if (mBody == null || mBody2 == null)
                return base.UserProcess();
            
            try
            {

                Mogre.Vector3 position = ContactPosition;

                CreationObject mat1 = (CreationObject)mBody.UserData;

                //The object might not have been created yet,
                //therefore mat1 or its sub-properties might be null.

                MeshPtr mesh = mat1.EntityDeformed.GetMesh();

                MaterialMetal mat = (MaterialMetal)mat1.DestructibleMaterial;
                // Impact strength is the other body's mass times its speed, e.g. mass 2 at speed 5
                // gives 10; the metal node's world transform and the deformed mesh let the
                // material place the hit.
                mat.GetHit(position, ContactNormal, 
                    mBody2.Mass * mBody2.Velocity.Length, 
                    mBody.OgreNode.WorldPosition,
                    mBody.OgreNode.WorldOrientation,
                    mBody.OgreNode.GetScale(),
                    mesh);
            }
            catch (Exception e)
            {
                CEDebug.WriteLine("Metal: " + e);
            }

            return base.UserProcess();
        }
    }
}
