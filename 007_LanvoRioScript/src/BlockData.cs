/*
 * Value struct holding a type string and three integers; assignment copies all four fields.
 */
namespace LanvoRio.Script
{
	public struct BlockData
	{
		public string type;
		public int bp;
		public int ifP;
		public int thenP;
    }	
}
