/*
 * Bullet that steers toward its target on the XZ plane. SetupParameters aims it straight at the
 * target and stores a heading angle. Each Update either ends it (target no longer Normal, a hit
 * within 0.2 units, or its travel range used up) or turns the heading one fixed step toward the
 * target and moves the scene node. Velocity is always rebuilt from m_dirAngle, so the angle is the
 * only steering state. CreateVisualAndSceneNode must run before SetupParameters, which orients
 * SceneNode, and DestroyVisualAndSceneNode tears the node down.
 */
using System;
using Mogre;
using LanvoRio.Math;
using LanvoRio.Media.MogreForms;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.Audio.PlayImpl;
using LanvoRio.SmallTactics.GameObject.MovableUnits;

namespace LanvoRio.SmallTactics.GameObject.Bullets
{
    public class HomingMissile: AbstractBullet
    {
        public override void CreateVisualAndSceneNode(SceneNode parentSceneNode, String visualName)
        {
            Entity entity = parentSceneNode.Creator.CreateEntity(visualName + "_HomingMissile", "Missile.mesh");
            entity.SetMaterialName("Application/Materials/Missile");

            SceneNode subSceneNode = parentSceneNode.CreateChildSceneNode();
            subSceneNode.AttachObject(entity);

            subSceneNode.Scale(0.01f, 0.01f, 0.01f);

            this.SceneNode = subSceneNode;
        }

        /// <summary>
        /// Heading in radians, measured so that (sin, cos) gives the (x, z) direction; Update
        /// nudges it and derives Velocity from it.
        /// </summary>
        private float m_dirAngle;

        public override void SetupParameters(AbstractMovableUnit owner, AbstractMovableUnit target)
        {
            base.SetupParameters(owner, target);

            AttackPoint = Constants.Bullet_HomingMissile_Power;
            Speed = Constants.Bullet_HomingMissile_Speed;
            TravelRange = Constants.Bullet_HomingMissile_TravelRange;

            Vector3 vectorOwnerToTarget = target.SceneNode.Position - owner.SceneNode.Position;
            // ATan2(x, z) matches the (Sin, Cos) order used in Update: a target along +x gives
            // π/2, and Sin(π/2)=1, Cos(π/2)=0 reproduces +x.
            m_dirAngle = Mogre.Math.ATan2(vectorOwnerToTarget.x, vectorOwnerToTarget.z).ValueRadians;

            this.Velocity = Speed * vectorOwnerToTarget.NormalisedCopy;

            // Ogre's SetDirection points the node's -Z axis by default, so the negated vector
            // turns the model's +Z toward the target.
            SceneNode.SetDirection(-vectorOwnerToTarget, Node.TransformSpace.TS_WORLD);
        }

        public override void PlaySound()
        {
            AppAudioContext.MissileFired.Play();
        }

        public override void Update(float delta)
        {
            if (this.Target.State != MovableUnitState.Normal)
            {
                this.State = BulletState.Terminated;
                return;
            }

            // ターゲットに到達したかチェック
            Vector2 missilePosition2D = new Vector2(this.SceneNode.Position.x, this.SceneNode.Position.z);
            Vector2 targetPosition2D = new Vector2(Target.SceneNode.Position.x, Target.SceneNode.Position.z);
            float distance = (missilePosition2D - targetPosition2D).Length;
            // The hit test ignores height and compares only x and z within a 0.2 unit radius;
            // damage is applied once and the missile terminates immediately.
            if (distance <= 0.2f)
            {
                this.Target.Damage(this.AttackPoint);
                this.State = BulletState.Terminated;
                return;
            }

            Vector3 relativeVector = this.SceneNode.Position - InitialPosition;
            if (relativeVector.Length >= TravelRange)
            {
                this.State = BulletState.Terminated;
                return;
            }

            Vector3 vectorPosToTarget = this.Target.SceneNode.Position - SceneNode.Position;
            // This is vectorPosToTarget rotated a quarter turn in the XZ plane, and the sign of
            // its dot product with Velocity tells which side the target lies on. Example: with the
            // target along +z and the missile heading +x, the normal is (1,0,0) and the dot is
            // above 0, so the angle drops from π/2 toward 0 and the missile turns onto +z.
            Vector3 vectorNormalToVectorPosToTarget = new Vector3(vectorPosToTarget.z, 0, -vectorPosToTarget.x);
            float inner = this.Velocity.DotProduct(vectorNormalToVectorPosToTarget);
            if (inner > 0)
            {
                // The turn step is 0.05 rad per Update call, regardless of delta; a zero dot
                // product (target dead ahead or directly behind) leaves the heading unchanged.
                this.m_dirAngle -= 0.05f;
            }
            else if (inner < 0)
            {
                this.m_dirAngle += 0.05f;
            }

            this.Velocity = Speed * new Vector3(Mogre.Math.Sin(m_dirAngle), 0, Mogre.Math.Cos(m_dirAngle));

            SceneNode.SetDirection(-Velocity, Node.TransformSpace.TS_WORLD);
            SceneNode.Position = SceneNode.Position + Velocity * delta;
        }

        public override void DestroyVisualAndSceneNode()
        {
            // The entity is the first object attached to SceneNode, as set up in
            // CreateVisualAndSceneNode; it is detached and destroyed before the node itself is
            // removed from its parent by name.
            MovableObject modelObject = SceneNode.GetAttachedObject((ushort)0);
            SceneNode.DetachObject(modelObject);
            this.SceneNode.Creator.DestroyEntity(modelObject as Entity);

            this.SceneNode.ParentSceneNode.RemoveAndDestroyChild(this.SceneNode.Name);

            this.SceneNode = null;
        }
    }
}
