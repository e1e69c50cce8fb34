namespace PLSM2Helper
{
    /// <summary>
    /// Callback type receiving each PagingLandscapeEvent raised by the paging scene manager.
    /// </summary>
    public delegate void PagingLandscapeEventHandler(PagingLandscapeEvent e);

    /// <summary>A tile of the paging landscape that loaded or unloaded: its page, its place in the page and its bounds.</summary>
    public class PagingLandscapeEvent
    {
        internal unsafe PagingLandscapeEvent(Ogre.PagingLandscapeEvent* evt)
        {
            PageX = evt->PageX;
            PageZ = evt->PageZ;
            TileX = evt->TileX;
            TileZ = evt->TileZ;
            Bbox = new Mogre.AxisAlignedBox(evt->Minimum.x, evt->Minimum.y, evt->Minimum.z, evt->Maximum.x, evt->Maximum.y, evt->Maximum.z);
        }

        public uint PageX { get; private set; }
        public uint PageZ { get; private set; }
        public uint TileX { get; private set; }
        public uint TileZ { get; private set; }
        public Mogre.AxisAlignedBox Bbox { get; private set; }
    }
}
