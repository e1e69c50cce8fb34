// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A wire frame box around the bounds it is given.</summary>
    public class WireBoundingBox : MovableObject
    {
        private AxisAlignedBox mBox = new AxisAlignedBox();

        public WireBoundingBox() : base(null) { }

        public override string MovableType { get { return "WireBoundingBox"; } }

        public new AxisAlignedBox BoundingBox
        {
            get { return new AxisAlignedBox(mBox); }
            set { mBox = new AxisAlignedBox(value); }
        }
    }
}
