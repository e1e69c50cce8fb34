// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>An angle in degrees.</summary>
    public struct Degree
    {
        private float mDeg;

        public Degree(float d) { mDeg = d; }

        public float ValueRadians { get { return mDeg * Math.fDeg2Rad; } }

        public static implicit operator Degree(float d) { return new Degree(d); }
        public static implicit operator Degree(Radian r) { return new Degree(r.ValueDegrees); }

        public override string ToString() { return mDeg.ToString(); }
    }
}
