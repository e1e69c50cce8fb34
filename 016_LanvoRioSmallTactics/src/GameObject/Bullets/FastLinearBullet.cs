/*
 * Moves a bullet in a straight line at a fixed velocity from its owner toward where the target
 * stood when it was fired. CreateVisualAndSceneNode builds a two-node hierarchy holding a
 * billboard, and SetupParameters fixes power, speed, range and velocity. Each Update then steps
 * the outer node, tests for a hit in the XZ plane and sets Terminated, and
 * DestroyVisualAndSceneNode tears down the hierarchy it built.
 */
using System;
using Mogre;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.Audio;

namespace LanvoRio.SmallTactics.GameObject.Bullets
{
    class FastLinearBullet : AbstractBullet
    {
        public override void CreateVisualAndSceneNode(SceneNode parentSceneNode, string visualName)
        {
            BillboardSet billboardSet = new BillboardSet(visualName + "_FastLinearBullet");
            billboardSet.SetDefaultDimensions(0.5f, 0.5f);
            billboardSet.MaterialName = Constants.Material_FastLinearBullet;
            billboardSet.CreateBillboard(new Mogre.Vector3(0,0,0));

            SceneNode bulletSceneNode = parentSceneNode.CreateChildSceneNode();
            SceneNode billBoardSceneNode = bulletSceneNode.CreateChildSceneNode();
            billBoardSceneNode.AttachObject(billboardSet);
            // The billboard sits in a child node, so these offsets stay fixed while Update moves
            // only the outer node: a shift of 0.1 toward the camera and a lift of 0.2 on Y.
            billBoardSceneNode.Position -= 0.1f * AppContext.OgreWindow.Camera.Direction;
            billBoardSceneNode.Position += new Vector3(0, 0.2f, 0);

            this.SceneNode = bulletSceneNode;
        }

        public override void SetupParameters(AbstractMovableUnit owner, AbstractMovableUnit target)
        {
            base.SetupParameters(owner, target);

            this.AttackPoint = Constants.Bullet_FastLinearBullet_Power;
            this.Speed = Constants.Bullet_FastLinearBullet_Speed;
            this.TravelRange = Constants.Bullet_FastLinearBullet_TravelRange;
            // The direction is read once from the owner and target positions, so the bullet does
            // not follow a moving target.
            this.Velocity = (target.SceneNode.Position - owner.SceneNode.Position).NormalisedCopy * this.Speed;
        }

        public override void PlaySound()
        {
            AppAudioContext.RailGunFired.Play();
        }

        public override void Update(float delta)
        {
            Vector3 nextPosition = this.SceneNode.Position + this.Velocity * delta;

            //対象がいなくなったら
            if (this.Target.State != MovableUnitState.Active)
            {
                this.State = BulletState.Terminated;
                return;
            }

            //射程外に行ったら
            if ((this.SceneNode.Position - this.InitialPosition).Length >= this.TravelRange)
            {
                this.State = BulletState.Terminated;
                return;
            }

            //判定用変数初期化
            Vector2 currentBulletPos = new Vector2(this.SceneNode.Position.x, this.SceneNode.Position.z);
            Vector2 nextBulletPos = new Vector2(nextPosition.x, nextPosition.z);
            Vector2 targetPosition = new Vector2(this.Target.SceneNode.Position.x, this.Target.SceneNode.Position.z);
            Vector2 bulletDirection = new Vector2(this.Velocity.x, this.Velocity.z);
            Vector2 normalDirection = bulletDirection.Perpendicular;

            //弾丸の進行方向と対象位置の距離
            float distance = Mogre.Math.Abs(bulletDirection.CrossProduct(targetPosition - currentBulletPos)) / bulletDirection.Length;
            //弾丸の現在地点に垂直なベクトルと、対象との外積
            float cross1 = normalDirection.CrossProduct(targetPosition - currentBulletPos);
            //弾丸の次の位置に垂直なベクトルと、対象との外積
            float cross2 = normalDirection.CrossProduct(targetPosition - nextBulletPos);

            //距離が一定以下で次の位置に対象が入っていたら
            bool shouldBeHit = distance <= 0.2f && cross1 * cross2 <= 0;
            if (shouldBeHit)
            {
                this.Target.Damage(AttackPoint);
                this.State = BulletState.Terminated;
            }
            else
            {
                // On a hit the bullet stays at its current position instead.
                this.SceneNode.Position = nextPosition;
            }
        }

        public override void DestroyVisualAndSceneNode()
        {
            // Relies on the layout built by CreateVisualAndSceneNode: child 0 is the billboard
            // node and its object 0 is the billboard set.
            SceneNode childSceneNode = SceneNode.GetChild((ushort)0) as SceneNode;
            MovableObject movableObject = childSceneNode.GetAttachedObject((ushort)0);
            //マテリアルと形状の破棄
            childSceneNode.DetachObject(movableObject);
            childSceneNode.Creator.DestroyBillboardSet(movableObject as BillboardSet);

            //ノードの破棄
            this.SceneNode.RemoveAndDestroyAllChildren();
            this.SceneNode.ParentSceneNode.RemoveAndDestroyChild(this.SceneNode.Name);
            // With no scene node left, Update must not run after this.
            this.SceneNode = null;
        }

    }
}
