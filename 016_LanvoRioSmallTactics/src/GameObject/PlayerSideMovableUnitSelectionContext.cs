using System.Collections.Generic;
using Mogre;
using LanvoRio.SmallTactics.GameObject.MovableUnits;

namespace LanvoRio.SmallTactics.GameObject
{
	/// <summary>
	/// The player's live units under command, chosen one by one or by a box on the screen. The
	/// fortress is never chosen; chosen units are highlighted.
	/// </summary>
	public class PlayerSideMovableUnitSelectionContext
	{
		private readonly List<AbstractMovableUnit> m_selectedMovableUnitList = new List<AbstractMovableUnit>();
		private bool m_multipleSelecting;

		public List<AbstractMovableUnit> SelectedMovableUnitList
		{
			get { return m_selectedMovableUnitList; }
		}

		public bool UnitSelected
		{
			get { return m_selectedMovableUnitList.Count > 0; }
		}

		/// <summary>A box is being dragged out.</summary>
		public bool MultipleSelecting
		{
			get { return m_multipleSelecting; }
		}

		public void BeginMultipleSelection()
		{
			m_multipleSelecting = true;
		}

		public void EndMultipleSelection()
		{
			m_multipleSelecting = false;
		}

		/// <summary>Chooses the unit alone.</summary>
		public void SelectSingle( AbstractMovableUnit unit )
		{
			DeSelect();
			if( IsSelectable( unit ) )
			{
				Select( unit );
			}
		}

		/// <summary>Chooses the player's units standing on the ground inside the box (window pixels).</summary>
		public void SelectMultiple( Rect pixelRect )
		{
			DeSelect();

			// The box's corners seen on the ground plane y = 0.
			Vector3[] corners = new Vector3[] {
				GroundPoint( pixelRect.left, pixelRect.top ),
				GroundPoint( pixelRect.right, pixelRect.top ),
				GroundPoint( pixelRect.right, pixelRect.bottom ),
				GroundPoint( pixelRect.left, pixelRect.bottom ) };

			foreach( AbstractMovableUnit unit in MovableUnitManager.MovableUnitList )
			{
				if( IsSelectable( unit ) && IsInside( corners, unit.SceneNode.Position ) )
				{
					Select( unit );
				}
			}
		}

		/// <summary>Lets all chosen units go.</summary>
		public void DeSelect()
		{
			foreach( AbstractMovableUnit unit in m_selectedMovableUnitList )
			{
				unit.Highlighted = false;
			}
			m_selectedMovableUnitList.Clear();
		}

		/// <summary>Lets the unit go; false if it was not chosen.</summary>
		public bool DeSelect( AbstractMovableUnit unit )
		{
			if( !m_selectedMovableUnitList.Remove( unit ) )
				return false;

			unit.Highlighted = false;
			return true;
		}

		private void Select( AbstractMovableUnit unit )
		{
			m_selectedMovableUnitList.Add( unit );
			unit.Highlighted = true;
		}

		private static bool IsSelectable( AbstractMovableUnit unit )
		{
			return unit.Side == MovableUnitSide.Player
				&& unit.State == MovableUnitState.Active
				&& !( unit is Fortress );
		}

		private static Vector3 GroundPoint( int x, int y )
		{
			AppForm window = AppContext.OgreWindow;
			Ray ray = window.Camera.GetCameraToViewportRay(
				(float)x / window.ClientSize.Width, (float)y / window.ClientSize.Height );
			float t = -ray.Origin.y / ray.Direction.y;
			return ray.Origin + ray.Direction * t;
		}

		/// <summary>On the ground plane, the point lies within the convex quadrangle.</summary>
		private static bool IsInside( Vector3[] corners, Vector3 point )
		{
			bool hasPositive = false;
			bool hasNegative = false;
			for( int i = 0; i < corners.Length; i++ )
			{
				Vector3 a = corners[i];
				Vector3 b = corners[( i + 1 ) % corners.Length];
				float cross = ( b.x - a.x ) * ( point.z - a.z ) - ( b.z - a.z ) * ( point.x - a.x );
				if( cross > 0 ) hasPositive = true;
				if( cross < 0 ) hasNegative = true;
			}
			return !( hasPositive && hasNegative );
		}
	}
}
