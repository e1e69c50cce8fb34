/*
 * Plain float vectors with two, three or four public components. They are classes, so assigning
 * one shares the same object rather than copying it.
 */
namespace SyriTec
{
	public class Vec2
	{
		public float X;
		public float Y;

		public Vec2( float x, float y )
		{
			X = x;
			Y = y;
		}
	}

	public class Vec3
	{
		public float X;
		public float Y;
		public float Z;

		public Vec3( float x, float y, float z )
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	public class Vec4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vec4( float x, float y, float z, float w )
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}
	}
}
