/*
 * A unit variant drawn with Gunner.mesh that fires LinearBullet. CreateVisual picks the player or
 * computer material pair by side, applies the normal one and records the side. SetupParameters
 * replaces the base stats with the Gunner constants.
 */
using Mogre;
using LanvoRio.SmallTactics.GameObject.Explosions;
using LanvoRio.SmallTactics.GameObject.Bullets;

namespace LanvoRio.SmallTactics.GameObject.MovableUnits
{
	public class Gunner : AbstractMovableUnit
	{
		public override MovableObject CreateVisual( SceneManager sceneManager, string visualUID,	 MovableUnitSide side )
		{
			var entity = sceneManager.CreateEntity( visualUID, "Gunner.mesh" );
			// Any side other than Player gets the computer materials.
			if( side == MovableUnitSide.Player )
			{
				MaterialName = "Application/Materials/MovableUnit/Player";
				HighlightedMaterialName = "Application/Materials/MovableUnit/Player/Highlighted";
				entity.SetMaterialName( MaterialName );
			}
			else
			{
				MaterialName = "Application/Materials/MovableUnit/Computer";
				HighlightedMaterialName = "Application/Materials/MovableUnit/Computer/Highlighted";
				entity.SetMaterialName( MaterialName );
			}

			Side = side;
			return entity;
		}

		public override void SetupParameters()
		{
			// The base call comes first so its Active state is kept and its default resource value
			// is replaced below.
			base.SetupParameters();

			BulletType = typeof( LinearBullet );

			// The unit starts at full hit points.
			MaxHitPoint = HitPoint = Constants.MovableUnit_Gunner_MaxHitPoint;
			Speed = Constants.MovableUnit_Gunner_MoveSpeed;
			FireInterval = Constants.MovableUnit_Gunner_FireInterval;
			ShootRange = Constants.MovableUnit_Gunner_ShootRange;
			// Recoverable resources are 60% of production cost; a cost of 100 gives 60.
			CollectableResources = Constants.MovableUnit_Gunner_ProductionResources * 0.6f;
		}
	}
}
