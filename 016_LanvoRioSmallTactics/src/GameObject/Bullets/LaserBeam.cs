/*
 * Beam bullet that animates instead of travelling and lives for m_effectDuration seconds. During
 * the first half it grows from the shooter toward the target; during the second half its start
 * slides to the target while it shrinks, and its cloned material fades from white through blue to
 * transparent. Damage is dealt once, just after the halfway point. SceneNode sits at the beam's
 * start and is turned toward the target on each Update, while m_modelSceneNode carries the entity
 * and is stretched along z to the current length.
 */
using System;
using Mogre;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.Audio.PlayImpl;

namespace LanvoRio.SmallTactics.GameObject.Bullets
{
    public class LaserBeam : AbstractBullet
    {
        /// <summary>
        /// Beam lifetime in seconds; half of it marks the switch from growing to shrinking and the
        /// moment damage is dealt.
        /// </summary>
        private float m_effectDuration = 0.5f;
        private float m_effectTimer;
        private float m_colorR = 1, m_colorG = 1, m_colorB = 1, m_colorA = 1;
        private Vector3 m_laserBeginPosition = Vector3.ZERO;

        /// <summary>
        /// Shared across all beams to give every cloned material a distinct name; it only ever
        /// increases.
        /// </summary>
        static int m_materialIndex;
        private MaterialPtr m_materialPtr;
        private SceneNode m_modelSceneNode;
        private bool m_damegeGave;

        public override void CreateVisualAndSceneNode(SceneNode parentSceneNode, String visualName)
        {
            // レーザー本体の見えと輝きを再現するためにMaterialを複製する
            MaterialPtr bombMaterialPtr =
                (MaterialPtr)MaterialManager.Singleton.GetByName(Constants.Material_Bomb);
            Entity entity = parentSceneNode.Creator.CreateEntity(visualName + "_LaserBeam", "LaserBeam.mesh");
            // Each beam gets its own clone because the SetDiffuse and SetAmbient calls in Update
            // change the material for every entity that uses it.
            m_materialPtr = bombMaterialPtr.Clone(Constants.Material_LaserBeam + m_materialIndex.ToString());
            ++m_materialIndex;
            entity.SetMaterialName(m_materialPtr.Name);

            SceneNode subSceneNode = parentSceneNode.CreateChildSceneNode();
            m_modelSceneNode = subSceneNode.CreateChildSceneNode();
            // Lifts the model 0.09 units above the start node.
            m_modelSceneNode.Position = new Vector3(0, 0.09f, 0);
            m_modelSceneNode.AttachObject(entity);

            this.SceneNode = subSceneNode;
        }

        public override void SetupParameters(AbstractMovableUnit owner, AbstractMovableUnit target)
        {
            base.SetupParameters(owner, target);

            AttackPoint = Constants.Bullet_Laser_Power;
            TravelRange = Constants.Bullet_Laser_TravelRange;

            Vector3 vectorOwnerToTarget = target.SceneNode.Position - owner.SceneNode.Position;
            // The constant range is replaced by the owner-to-target distance, and Update
            // recomputes it on each call from the current positions.
            TravelRange = vectorOwnerToTarget.Length;

            SceneNode.SetDirection(-vectorOwnerToTarget, Node.TransformSpace.TS_WORLD);

            m_laserBeginPosition = owner.SceneNode.Position;
        }

        public override void PlaySound()
        {
            AppAudioContext.LaserBeamFired.Play();
        }

        public override void Update(float delta)
        {
            if (this.Target.State != MovableUnitState.Normal)
            {
                this.State = BulletState.Terminated;
                return;
            }

            // 発射元が生存している間は始点を発射元の位置に追従させる
            if (this.Owner.State == MovableUnitState.Normal)
            {
                // Once the owner is no longer Normal, the last known start position is kept.
                m_laserBeginPosition = this.Owner.SceneNode.Position;
            }

            // 攻撃できる時間を満了したら消滅
            if (m_effectTimer >= m_effectDuration)
            {
                this.State = BulletState.Terminated;
                return;
            }
            // Because the expiry check comes before this increment, a beam always draws at least
            // one frame before it terminates.
            m_effectTimer += delta;

            // Fraction of the lifetime: 0 at creation and 1 at m_effectDuration; with 0.5 s, 0.125
            // s elapsed gives 0.25.
            float time = m_effectTimer / m_effectDuration;
            //   「前半」： m_laserBeginPositionからTarget.SceneNode.Positionへ手前から伸びるアニメーション
            //   「後半」： Target.SceneNode.Positionへ着弾後、m_laserBeginPositionへ戻っていくアニメーション

            Vector3 beginToEndDist = Target.SceneNode.Position - m_laserBeginPosition;
            TravelRange = beginToEndDist.Length;

            SceneNode.SetDirection(-beginToEndDist, Node.TransformSpace.TS_WORLD);

            if (time < 0.5f)
            {
                // 前半

                // 伸びるアニメ
                float animTime = time * 2; // 0.0 ~ 0.5 ⇒ 0.0 ~ 1.0
                float length = animTime * TravelRange;
                // Example: time 0.25 gives animTime 0.5, so the model is stretched to half the
                // start-to-target distance.
                m_modelSceneNode.SetScale(0.4f, 0.4f, length);

                // 始点を移動している。最終的には終端から戻るような演出になる。
                SceneNode.Position = m_laserBeginPosition;
            }
            else
            {
                // 後半

                // 縮むアニメ
                float animTime = (1.0f - time) * 2; // 0.5 ~ 1.0 ⇒ 1.0 ~ 0.0
                float length = animTime * TravelRange;
                m_modelSceneNode.SetScale(0.4f, 0.4f, length);

                // 終端の移動アニメ
                float animTime2 = (time - 0.5f) * 2; // 0.5 ~ 1.0 ⇒ 0.0 ~ 1.0
                // animTime plus animTime2 always equals 1, so start plus length stays on the
                // target; at time 0.75 the start sits halfway and the length is half the distance.
                SceneNode.Position = m_laserBeginPosition + beginToEndDist * animTime2;
            }

            // ここからは発光部分のアニメーション

            // 白っぽくなる
            if (time < 0.5f)
            {
                m_colorR = m_colorG = m_colorB = m_colorA = 1.0f;
            }
            else
            {
                float animTime = (time - 0.5f) * 2; // 0.5 ~ 1.0 ⇒ 0.0 ~ 1.0

                // Second-half colour ramp: red drops to 0 over the first third, green falls at
                // slope 1.5 through the first two thirds, and blue falls in the last third. At
                // animTime 0.5 this gives R 0, G 0.25, B 1 and alpha 0.5.
                if (animTime < 0.33f)
                {
                    m_colorR = 1.0f - animTime * 3.0f;
                    m_colorG = 1.0f - animTime * (3.0f / 2.0f);
                    m_colorB = 1.0f;

                }
                else if (animTime < 0.66f)
                {
                    m_colorR = 0.0f;
                    m_colorG = 1.0f - animTime * (3.0f / 2.0f);
                    m_colorB = 1.0f;

                }
                else
                {
                    m_colorR = 0.0f;
                    m_colorG = 0.0f;
                    m_colorB = 1.0f - (animTime - 0.66f) * 3.0f;
                }

                m_colorA = 1.0f - animTime;
            }

            // Written on every Update, so the cloned material always shows the colour computed for
            // this frame.
            m_materialPtr.SetDiffuse(m_colorR, m_colorG, m_colorB, m_colorA);
            m_materialPtr.SetAmbient(m_colorR, m_colorG, m_colorB);

            // ダメージをアニメーション半分時点与える
            if (!m_damegeGave && m_effectTimer > m_effectDuration / 2.0f)
            {
                m_damegeGave = true;

                // 攻撃対象が生存しているときのみ攻撃判定とする
                if (this.Target.State == MovableUnitState.Normal)
                {
                    this.Target.Damage(AttackPoint);
                }
            }
        }

        public override void DestroyVisualAndSceneNode()
        {
            MovableObject modelObject = m_modelSceneNode.GetAttachedObject((ushort)0);
            m_modelSceneNode.DetachObject(modelObject);
            this.SceneNode.Creator.DestroyEntity(modelObject as Entity);
            // The per-beam clone is unloaded by its unique name, so clones do not pile up in
            // MaterialManager.
            MaterialManager.Singleton.Unload(m_materialPtr.Name);
            m_materialPtr = null;

            // Removes m_modelSceneNode before the beam node itself is removed from its parent.
            this.SceneNode.RemoveAndDestroyAllChildren();
            this.SceneNode.ParentSceneNode.RemoveAndDestroyChild(this.SceneNode.Name);

            this.SceneNode = null;
        }
    }
}
