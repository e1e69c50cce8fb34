/*
 * A map tile that also serves as a node in an A*-style route search. It holds its type, materials,
 * scene visual and neighbour list, plus MoveCost, HeuristicCost and Parent, which CaluculateCosts
 * fills in from a parent tile and a goal tile. MapChipComparer orders tiles by the sum of those
 * two costs, so a sorted open list puts the cheapest estimated route first. Highlighted swaps the
 * visual's first section between the normal and highlighted materials.
 */
using System.Collections.Generic;
using Mogre;
using LanvoRio.SmallTactics.Core;

namespace LanvoRio.SmallTactics.GameObject
{
	public class MapChip
	{
		private bool m_hilighted;
		private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		
		public MapChipType Type { get; set; }

		public string MaterialName { get; set; }

		public ManualObject Visual { get; set; }

		private List<MapChip> m_neighborsList = new List<MapChip>();

		public MapChip( MapChipType type, string materialName )
		{
			Type = type;
			MaterialName = materialName;
		}

		public List<MapChip> NeighborsList
		{
			get{ return m_neighborsList; }
		}

		public float MoveCost { get; set; }
		public float HeuristicCost { get; set; }
		public MapChip Parent { get; set; }
		public Vector3 Position { get; set; }

		internal void CaluculateCosts( MapChip parentNode, MapChip goalNode )
		{
			if( parentNode == null )
			{
				var message = "parentNode == null.";
				logger.Error( message );
				throw new SmallTacticsExeption( message );
			}
			if( goalNode == null )
			{
				var message = "goalNode == null.";
				logger.Error( message );
				throw new SmallTacticsExeption( message );
			}

			// Travelled cost adds straight-line distance along the parent chain: a parent cost of
			// 2 plus a tile 1 unit away gives 3.
			MoveCost = parentNode.MoveCost + (Position - parentNode.Position).Length;
			// Estimated remaining cost is the straight distance to the goal divided by 3, so a
			// goal 6 units away gives 2.
			HeuristicCost = (Position - goalNode.Position).Length / 3f;
			
			// The parent link lets the finished route be walked back from the goal to the start.
			Parent = parentNode;
		}

		public string HighlightedMaterialName { get; set; }

		public bool Highlighted
		{
			get { return m_hilighted; }
			set
			{
				// Returns early on an unchanged value, so the material is only touched when the
				// flag flips.
				if( m_hilighted == value )
				{
					return;
				}
				
				m_hilighted = value;
				
				if( m_hilighted )
				{
					// An empty name leaves the current material but still flips the flag; Visual
					// must be assigned before this setter changes the value.
					if( !string.IsNullOrEmpty( HighlightedMaterialName ) )
					{
						Visual.SetMaterialName( 0, HighlightedMaterialName );
					}
				}
				else
				{
					if( !string.IsNullOrEmpty( MaterialName ) )
					{
						Visual.SetMaterialName( 0, MaterialName );
					}
				}
			}
		}
	}

	public class MapChipComparer : IComparer<MapChip>
	{
		public int Compare( MapChip x, MapChip y )
		{
			// Null is rejected with ArgumentException instead of being ordered.
			if( x == null || y == null )
			{
				throw new System.ArgumentException();
			}

			// Only the summed cost counts, and equal sums return 0, so ties keep no defined order.
			if( (x.MoveCost + x.HeuristicCost) < (y.MoveCost + y.HeuristicCost) )
			{
				return -1;
			}
			else if( (x.MoveCost + x.HeuristicCost) > (y.MoveCost + y.HeuristicCost) )
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
	}
}
