// Plain stand-in for the PLSM2 paging landscape scene manager plugin so the project's code runs
// here. Compiled into the Mogre stand-in, as Ogre loads the plugin into its own process: a scene
// manager of type ST_EXTERIOR_REAL_FAR takes its world geometry from the config file. No
// heightmap is read: the terrain is flat at height ScaleY. Tiles near a rendering camera load
// and tiles left behind unload, each raising the registered listeners. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Ogre
{
    /// <summary>What a tile listener is called with: the tile's page, the tile in the page, its world bounds.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PagingLandscapeEvent
    {
        public uint PageX, PageZ, TileX, TileZ;
        public Mogre.Vector3 Minimum, Maximum;
    }

    /// <summary>
    /// The block getOption("PageGetTileVertexData") fills: page, tile and level of detail go in;
    /// the vertex count, the vertices (world space, owned by the landscape) and a GCHandle of the
    /// Mogre.IndexData of the tile's triangle list (to be freed by the caller) come out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct PagingLandscapeTileData
    {
        public uint PageX, PageZ, TileX, TileZ, Lod;
        public uint VertexCount;
        public Mogre.Vector3* Vertices;
        public IntPtr IndexData;
    }

    /// <summary>A tile listener as the plugin takes it (a fast delegate): a function and the object it is called with.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PagingLandscapeDelegate
    {
        public IntPtr Function;
        public IntPtr Object;
    }
}

namespace Mogre
{
    internal unsafe class PagingLandscape
    {
        /// <summary>The listener's function: (object, PagingLandscapeEvent*).</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void TileListener(IntPtr obj, IntPtr evt);

        private readonly int mPagesX, mPagesZ, mTilesPerPage, mTileSize, mVisibleTiles;
        private readonly float mScaleX, mScaleZ, mHeight;
        private readonly List<Ogre.PagingLandscapeDelegate> mLoadListeners = new List<Ogre.PagingLandscapeDelegate>();
        private readonly List<Ogre.PagingLandscapeDelegate> mUnloadListeners = new List<Ogre.PagingLandscapeDelegate>();
        private readonly Dictionary<long, uint> mLoaded = new Dictionary<long, uint>();
        private readonly Dictionary<long, GCHandle> mVertices = new Dictionary<long, GCHandle>();

        /// <summary>Reads PageSize and TileSize (vertices a side), Width and Height (pages), ScaleX/Y/Z and VisibleRenderables (tiles around the camera).</summary>
        internal PagingLandscape(string configFile)
        {
            ConfigFile cfg = new ConfigFile();
            cfg.Load(configFile, "=", true);
            Func<string, float> get = key => float.Parse(cfg.GetSetting(key), CultureInfo.InvariantCulture);
            mTileSize = (int)get("TileSize");
            mTilesPerPage = ((int)get("PageSize") - 1) / (mTileSize - 1);
            mPagesX = (int)get("Width");
            mPagesZ = (int)get("Height");
            mScaleX = get("ScaleX");
            mScaleZ = get("ScaleZ");
            mHeight = get("ScaleY");
            mVisibleTiles = (int)get("VisibleRenderables");
        }

        private float TileWidth { get { return (mTileSize - 1) * mScaleX; } }
        private float TileDepth { get { return (mTileSize - 1) * mScaleZ; } }

        /// <summary>add/removeLoadTileListener, add/removeUnloadTileListener with a PagingLandscapeDelegate*.</summary>
        internal bool SetOption(string key, IntPtr value)
        {
            List<Ogre.PagingLandscapeDelegate> list = key.EndsWith("UnloadTileListener") ? mUnloadListeners : key.EndsWith("LoadTileListener") ? mLoadListeners : null;
            if (list == null) return false;
            Ogre.PagingLandscapeDelegate listener = *(Ogre.PagingLandscapeDelegate*)value;
            if (key.StartsWith("add")) list.Add(listener);
            else list.Remove(listener);
            return true;
        }

        internal bool GetOption(string key, IntPtr dest)
        {
            if (key != "PageGetTileVertexData") return false;
            Ogre.PagingLandscapeTileData* data = (Ogre.PagingLandscapeTileData*)dest;
            long id = TileId((int)(data->PageX * mTilesPerPage + data->TileX), (int)(data->PageZ * mTilesPerPage + data->TileZ));
            GCHandle vertices;
            if (!mVertices.TryGetValue(id, out vertices))
                mVertices[id] = vertices = GCHandle.Alloc(TileVertices(id), GCHandleType.Pinned);
            data->VertexCount = (uint)(mTileSize * mTileSize);
            data->Vertices = (Vector3*)vertices.AddrOfPinnedObject();
            data->IndexData = GCHandle.ToIntPtr(GCHandle.Alloc(TileIndices()));
            return true;
        }

        private static long TileId(int x, int z) { return ((long)x << 32) | (uint)z; }

        private Vector3 Corner(long id)
        {
            return new Vector3(-mPagesX * mTilesPerPage * TileWidth / 2 + (int)(id >> 32) * TileWidth, mHeight,
                -mPagesZ * mTilesPerPage * TileDepth / 2 + (int)id * TileDepth);
        }

        private Vector3[] TileVertices(long id)
        {
            Vector3 corner = Corner(id);
            Vector3[] vertices = new Vector3[mTileSize * mTileSize];
            for (int z = 0; z < mTileSize; z++)
                for (int x = 0; x < mTileSize; x++)
                    vertices[z * mTileSize + x] = corner + new Vector3(x * mScaleX, 0, z * mScaleZ);
            return vertices;
        }

        private IndexData TileIndices()
        {
            int quads = mTileSize - 1;
            IndexData data = new IndexData();
            data.indexCount = (uint)(quads * quads * 6);
            data.indexBuffer = new HardwareIndexBufferSharedPtr(HardwareIndexBuffer.IndexType.IT_16BIT, data.indexCount);
            ushort* index = (ushort*)data.indexBuffer.Lock(HardwareBuffer.LockOptions.HBL_DISCARD);
            for (int z = 0; z < quads; z++)
                for (int x = 0; x < quads; x++)
                {
                    ushort a = (ushort)(z * mTileSize + x), b = (ushort)(a + 1), c = (ushort)(a + mTileSize), d = (ushort)(c + 1);
                    *index++ = a; *index++ = c; *index++ = b;
                    *index++ = b; *index++ = c; *index++ = d;
                }
            data.indexBuffer.Unlock();
            return data;
        }

        /// <summary>
        /// Called for each camera rendered: the tiles within VisibleRenderables of it load; tiles no
        /// camera has wanted since the frame before unload.
        /// </summary>
        internal void Update(Camera camera, uint frame)
        {
            Vector3 pos = camera.DerivedPosition - Corner(0);
            int cx = (int)System.Math.Floor(pos.x / TileWidth), cz = (int)System.Math.Floor(pos.z / TileDepth);
            for (int x = System.Math.Max(0, cx - mVisibleTiles); x <= System.Math.Min(mPagesX * mTilesPerPage - 1, cx + mVisibleTiles); x++)
                for (int z = System.Math.Max(0, cz - mVisibleTiles); z <= System.Math.Min(mPagesZ * mTilesPerPage - 1, cz + mVisibleTiles); z++)
                {
                    long id = TileId(x, z);
                    bool loaded = mLoaded.ContainsKey(id);
                    mLoaded[id] = frame;
                    if (!loaded) Raise(mLoadListeners, id);
                }
            foreach (KeyValuePair<long, uint> tile in new List<KeyValuePair<long, uint>>(mLoaded))
                if (tile.Value + 1 < frame)
                {
                    mLoaded.Remove(tile.Key);
                    Raise(mUnloadListeners, tile.Key);
                }
        }

        private void Raise(List<Ogre.PagingLandscapeDelegate> listeners, long id)
        {
            int x = (int)(id >> 32), z = (int)id;
            Ogre.PagingLandscapeEvent evt = new Ogre.PagingLandscapeEvent();
            evt.PageX = (uint)(x / mTilesPerPage);
            evt.PageZ = (uint)(z / mTilesPerPage);
            evt.TileX = (uint)(x % mTilesPerPage);
            evt.TileZ = (uint)(z % mTilesPerPage);
            evt.Minimum = Corner(id);
            evt.Maximum = evt.Minimum + new Vector3(TileWidth, 0, TileDepth);
            foreach (Ogre.PagingLandscapeDelegate listener in listeners.ToArray())
                Marshal.GetDelegateForFunctionPointer(listener.Function, typeof(TileListener)).DynamicInvoke(listener.Object, (IntPtr)(&evt));
        }
    }
}
