// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>Ogre's maths helpers, in float.</summary>
    public static class Math
    {
        public const float PI = (float)System.Math.PI;
        internal const float fDeg2Rad = PI / 180f;
        internal const float fRad2Deg = 180f / PI;

        public static float Abs(float f) { return System.Math.Abs(f); }
        public static float Sin(Radian r) { return (float)System.Math.Sin(r.ValueRadians); }
        public static float Cos(Radian r) { return (float)System.Math.Cos(r.ValueRadians); }
        public static Radian ATan2(float y, float x) { return new Radian((float)System.Math.Atan2(y, x)); }
        public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
    }
}
