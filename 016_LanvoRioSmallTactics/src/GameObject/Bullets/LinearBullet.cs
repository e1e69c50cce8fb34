/*
 * A straight-flying bullet. Setup fixes a velocity aimed at the target, and each Update then
 * either ends the bullet or advances SceneNode one step along that line. CreateVisualAndSceneNode
 * must run before Update and DestroyVisualAndSceneNode, which both use the node it builds.
 */
using System;

using Mogre;

using LanvoRio.SmallTactics.Core;
using LanvoRio.SmallTactics.Scene;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.Audio;

namespace LanvoRio.SmallTactics.GameObject.Bullets {
    public class LinearBullet : AbstractBullet {
        public override void CreateVisualAndSceneNode(Mogre.SceneNode parentSceneNode, string visualName) {
            // Create visual
            Mogre.BillboardSet bbs = new BillboardSet(visualName + "_LinearBullet");
            bbs.SetDefaultDimensions(0.5f, 0.5f);
            bbs.MaterialName = Constants.Material_LinearBullet;
            bbs.CreateBillboard(new Vector3(0, 0, 0));

            // Attach scene node
            Mogre.SceneNode visualSceneNode = parentSceneNode.CreateChildSceneNode();
            Mogre.SceneNode offsetSceneNode = visualSceneNode.CreateChildSceneNode();

            offsetSceneNode.AttachObject(bbs);
            // Shifts the sprite slightly toward the camera and upward. The drawn billboard then
            // sits in front of the logical position held by SceneNode, and the hit test ignores
            // this offset.
            offsetSceneNode.Position -= 0.1f * AppContext.OgreWindow.Camera.Direction;
            offsetSceneNode.Position += new Vector3(0, 0.2f, 0);

            SceneNode = visualSceneNode;
        }

        public override void SetupParameters(AbstractMovableUnit owner, AbstractMovableUnit target) {
            base.SetupParameters(owner, target);

            AttackPoint = Constants.Bullet_LinearBullet_Power;
            Speed = Constants.Bullet_LinearBullet_Speed;
            TravelRange = Constants.Bullet_LinearBullet_TravelRange;

            // The direction is taken once from the positions at firing, so the bullet keeps flying
            // straight if the target moves.
            Velocity = (target.SceneNode.Position - owner.SceneNode.Position).NormalisedCopy * Speed;
        }

        public override void PlaySound() {
            AppAudioContext.LinearBulletFired.Play();
        }

        public override void Update(float delta) {
            Vector3 nextPosition = SceneNode.Position + Velocity * delta;

            if (Target.State != MovableUnitState.Alive) {
                this.State = BulletState.Terminated;
                return;
            }
            else if ((SceneNode.Position - InitialPosition).Length >= TravelRange) {
                this.State = BulletState.Terminated;
                return;
            }
            else {
                Vector2 curPosition2D = new Vector2(SceneNode.Position.x, SceneNode.Position.z);
                Vector2 nextPosition2D = new Vector2(nextPosition.x, nextPosition.z);
                Vector2 targetPosition2D = new Vector2(Target.SceneNode.Position.x, Target.SceneNode.Position.z);

                Vector2 velocity2D = new Vector2(Velocity.x, Velocity.z);
                Vector2 velocityPerpendicular = velocity2D.Perpendicular;

                // The hit test runs in the XZ plane. distance is the target's perpendicular
                // distance from the flight line. cp1 and cp2 have opposite signs, or one is zero,
                // only when the target's projection lies within this frame's step. With velocity
                // (10,0), delta 0.1, current (0,0), next (1,0) and target (0.5,0.1): distance is
                // 0.1, cp1 is -5 and cp2 is 5, so it hits.
                float distance = Mogre.Math.Abs(velocity2D.CrossProduct(targetPosition2D - curPosition2D)) / velocity2D.Length;
                float cp1 = velocityPerpendicular.CrossProduct(targetPosition2D - curPosition2D);
                float cp2 = velocityPerpendicular.CrossProduct(targetPosition2D - nextPosition2D);

                bool hit = (distance <= 0.2f) && (cp1 * cp2 <= 0);

                if (hit) {
                    Target.Damage(AttackPoint);

                    this.State = BulletState.Terminated;
                    return;
                }
                else {
                    SceneNode.Position = nextPosition;
                }
            }
        }

        public override void DestroyVisualAndSceneNode() {
            // まず一番の子供を消さないといけない
            Mogre.SceneNode childSceneNode = SceneNode.GetChild(0) as Mogre.SceneNode;
            Mogre.MovableObject childvisual = childSceneNode.GetAttachedObject(0);

            childSceneNode.DetachObject(childvisual);

            // The billboard set is destroyed through its scene manager first, because destroying
            // scene nodes does not destroy the objects attached to them.
            childSceneNode.Creator.DestroyBillboardSet(childvisual as Mogre.BillboardSet);

            SceneNode.RemoveAndDestroyAllChildren();
            SceneNode.ParentSceneNode.RemoveAndDestroyChild(SceneNode.Name);
            SceneNode = null;
        }
    }
}
