// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>An angle in radians.</summary>
    public struct Radian
    {
        private float mRad;

        public Radian(float r) { mRad = r; }
        public Radian(Degree d) { mRad = d.ValueRadians; }

        public float ValueRadians { get { return mRad; } }
        public float ValueDegrees { get { return mRad * Math.fRad2Deg; } }

        public static implicit operator Radian(float r) { return new Radian(r); }
        public static implicit operator Radian(Degree d) { return new Radian(d.ValueRadians); }

        public static Radian operator -(Radian a) { return new Radian(-a.mRad); }
        public static Radian operator *(Radian a, float f) { return new Radian(a.mRad * f); }

        public override string ToString() { return mRad.ToString(); }
    }
}
