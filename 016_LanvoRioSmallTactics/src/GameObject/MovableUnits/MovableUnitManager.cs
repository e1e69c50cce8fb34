using System;
using System.Collections.Generic;
using Mogre;

namespace LanvoRio.SmallTactics.GameObject.MovableUnits
{
	/// <summary>
	/// Makes, updates and destroys the units of both sides.
	/// </summary>
	public class MovableUnitManager
	{
		private static List<AbstractMovableUnit> m_movableUnitList = new List<AbstractMovableUnit>();
		private static int m_movableUnitIndex = 0;

		/// <summary>Raised for each unit destroyed, after it is Terminated and before its visual goes.</summary>
		public static event Action<AbstractMovableUnit> MovableUnitDestroyed;

		public static IEnumerable<AbstractMovableUnit> MovableUnitList
		{
			get { return m_movableUnitList; }
		}

		/// <summary>
		/// Makes a unit of the type for the side, with its visual under the scene root. A null
		/// type yields null and makes nothing.
		/// </summary>
		public static AbstractMovableUnit CreateMovableUnit(Type movableUnitType, MovableUnitSide side)
		{
			if (movableUnitType == null)
			{
				return null;
			}

			SceneManager sceneManager = AppContext.OgreWindow.SceneManager;

			// The type needs a public parameterless constructor and must derive from
			// AbstractMovableUnit.
			AbstractMovableUnit unit = (AbstractMovableUnit)movableUnitType.Assembly.CreateInstance(movableUnitType.FullName);

			// The running index keeps visual and scene node names unique.
			MovableObject visual = unit.CreateVisual(sceneManager, "MovableUnit_" + m_movableUnitIndex, side);
			++m_movableUnitIndex;
			unit.CreateSceneNode(sceneManager.RootSceneNode, visual);
			unit.SetupParameters();

			m_movableUnitList.Add(unit);
			return unit;
		}

		/// <summary>The live units of exactly this type and side.</summary>
		public static List<AbstractMovableUnit> SelectMovableUnit(Type movableUnitType, MovableUnitSide side)
		{
			return m_movableUnitList.FindAll(unit =>
				unit.GetType() == movableUnitType && unit.Side == side && unit.State != MovableUnitState.Terminated);
		}

		/// <summary>
		/// Units can be destroyed while others update (a shot may land at once), so a copy of the
		/// list is walked.
		/// </summary>
		public static void Update(float delta)
		{
			foreach (AbstractMovableUnit unit in m_movableUnitList.ToArray())
			{
				unit.Update(delta);
			}
		}

		/// <summary>Terminates the unit, tells the listeners and removes its visual; a unit already gone is left alone.</summary>
		public static void DestroyMovableUnit(AbstractMovableUnit unit)
		{
			if (!m_movableUnitList.Remove(unit))
			{
				return;
			}

			unit.State = MovableUnitState.Terminated;
			if (MovableUnitDestroyed != null)
			{
				MovableUnitDestroyed(unit);
			}
			unit.DestroyVisual();
			unit.DestroySceneNode();
		}

		public static void DestroyAllMovableUnits()
		{
			foreach (AbstractMovableUnit unit in m_movableUnitList.ToArray())
			{
				DestroyMovableUnit(unit);
			}
		}
	}
}
