/*
 * Value struct pairing a name string with one integer; assignment copies both.
 */
namespace LanvoRio.Script
{
	public struct FunctionName
	{
		public string name;
		public int ptr;
    }	
}
