/*
 * Defines a stationary unit whose visual is a fortress mesh coloured by side and whose stats are
 * fixed: no bullet type, hit points from a constant and no collectable resources.
 */
using Mogre;

namespace LanvoRio.SmallTactics.GameObject.MovableUnits
{
	public class Fortress : AbstractMovableUnit
	{
        /// <summary>
        /// Any side other than Player gets the Computer material pair; the normal and highlighted
        /// names are stored on the unit before the entity is given the normal one.
        /// </summary>
        public override MovableObject CreateVisual(SceneManager sceneManager, string visualUID, MovableUnitSide side)
        {
            Entity Entity = sceneManager.CreateEntity(visualUID, "Fortress.mesh");

            if (side == MovableUnitSide.Player)
            {
                MaterialName = "Application/Materials/MovableUnit/Player";
                HighlightedMaterialName = "Application/Materials/MovableUnit/Player/Highlighted";

                Entity.SetMaterialName(MaterialName);
            }
            else
            {
                MaterialName = "Application/Materials/MovableUnit/Computer";
                HighlightedMaterialName = "Application/Materials/MovableUnit/Computer/Highlighted";

                Entity.SetMaterialName(MaterialName);
            }

            Side = side;

            return Entity;
        }

        public override void SetupParameters()
        {
            base.SetupParameters();

            BulletType = null;

            // The chained assignment starts the unit at full health.
            this.MaxHitPoint = 
            this.HitPoint = Constants.MovableUnit_Fortress_MaxHitPoint;
            this.CollectableResources = 0;
            this.ExplosionRadius = 1.5F;
            this.ExplosionEffectDuration = 1.5F;
        }

		public override void Update(float delta)
		{
            // NOTE: ポジションは絶対に移動しないので、Update処理を実行しない。
		}
	}
}
