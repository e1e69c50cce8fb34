// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A plane n.p + d = 0.</summary>
    public struct Plane
    {
        internal Vector3 normal;
        internal float d;

        public Plane(Vector3 normal, float constant) { this.normal = normal; d = -constant; }
    }
}
