// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A light: its type, position, direction and colours as set.</summary>
    public class Light : MovableObject
    {
        public enum LightTypes { LT_POINT = 0, LT_DIRECTIONAL = 1, LT_SPOTLIGHT = 2 }

        internal Light(string name) : base(name)
        {
            Type = LightTypes.LT_POINT;
            Position = Vector3.ZERO;
            Direction = Vector3.UNIT_Z;
            DiffuseColour = ColourValue.White;
            SpecularColour = ColourValue.Black;
        }

        public override string MovableType { get { return "Light"; } }

        public LightTypes Type { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
        public ColourValue DiffuseColour { get; set; }
        internal ColourValue SpecularColour { get; set; }

        public void SetPosition(float x, float y, float z) { Position = new Vector3(x, y, z); }
        public void SetDiffuseColour(float r, float g, float b) { DiffuseColour = new ColourValue(r, g, b); }
        public void SetSpecularColour(float r, float g, float b) { SpecularColour = new ColourValue(r, g, b); }
    }
}
