/*
 * A unit variant drawn with RailGunner.mesh that fires FastLinearBullet. It sets materials by side
 * just as Gunner does, and SetupParameters loads the RailGunner constants after the base call has
 * made the unit Active.
 */
using Mogre;
using LanvoRio.SmallTactics.GameObject.Bullets;

namespace LanvoRio.SmallTactics.GameObject.MovableUnits
{
	public class RailGunner : AbstractMovableUnit
	{
		public override MovableObject CreateVisual( SceneManager sceneManager, string visualUID,	 MovableUnitSide side )
		{
			var entity = sceneManager.CreateEntity( visualUID, "RailGunner.mesh" );
			// Player units get the player pair, and every other side gets the computer pair.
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
			// Calling the base first keeps the Active state and lets the lines below overwrite its
			// default resource value.
			base.SetupParameters();

			BulletType = typeof( FastLinearBullet );

			// Hit points begin equal to the maximum.
			MaxHitPoint = HitPoint = Constants.MovableUnit_RailGunner_MaxHitPoint;
			Speed = Constants.MovableUnit_RailGunner_MoveSpeed;
			FireInterval = Constants.MovableUnit_RailGunner_FireInterval;
			ShootRange = Constants.MovableUnit_RailGunner_ShootRange;
			// Recoverable resources are 60% of production cost; a cost of 50 gives 30.
			CollectableResources = Constants.MovableUnit_RailGunner_ProductionResources * 0.6f;
		}
		
	}
}
