/*
 * Passes a camera or a landscape delegate to a scene manager's generic option setter as native
 * pointers, and reads one tile's vertices and index data back through the option getter.
 */
using System.Runtime.InteropServices;

namespace PLSM2Helper
{
    public static class PLSM2Options
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool SetOption(Mogre.SceneManager sceneMgr, string key, Mogre.Camera camera)
        {
            // The camera is converted to its native Ogre pointer, then to void*, which the untyped
            // setter takes.
            return sceneMgr.SetOption(key, (void*)(Ogre.Camera*)camera);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool SetOption(Mogre.SceneManager sceneMgr, string key, PagingLandscapeDelegate handler)
        {
            return sceneMgr.SetOption(key, handler._native);
        }

        /// <summary>The world-space vertices and the triangle list of a tile, as the plugin gives them.</summary>
        public static unsafe void GetPageGetTileVertexData(Mogre.SceneManager sceneMgr, uint pageX, uint pageZ, uint tileX, uint tileZ, uint lod,
            ref Mogre.Vector3[] vertices, ref Mogre.IndexData indices)
        {
            Ogre.PagingLandscapeTileData data = new Ogre.PagingLandscapeTileData();
            data.PageX = pageX;
            data.PageZ = pageZ;
            data.TileX = tileX;
            data.TileZ = tileZ;
            data.Lod = lod;
            // On failure the method returns before assigning, so the caller's vertices and indices
            // keep their earlier values.
            if (!sceneMgr.GetOption("PageGetTileVertexData", &data))
                return;
            vertices = new Mogre.Vector3[data.VertexCount];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = data.Vertices[i];
            // The index data comes back as a GCHandle in IntPtr form; its target is taken before
            // the handle is freed, after which the handle cannot be read again.
            GCHandle handle = GCHandle.FromIntPtr(data.IndexData);
            indices = (Mogre.IndexData)handle.Target;
            handle.Free();
        }
    }
}
