// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>
    /// Reads a mesh file into a Mesh. The file's contents are not read yet: every mesh file stands
    /// for a unit cube (bounds -0.5..0.5, 8 vertices, 12 triangles, material BaseWhite), marked as
    /// a placeholder. This is the place to read Ogre's binary .mesh chunks.
    /// </summary>
    internal class MeshSerializer
    {
        internal void ImportMesh(DataStreamPtr stream, Mesh dest)
        {
            MakeUnitCube(dest);
        }

        internal static unsafe void MakeUnitCube(Mesh dest)
        {
            SubMesh sm = dest.CreateSubMesh();
            sm.useSharedVertices = false;
            sm.vertexData = new VertexData();
            sm.vertexData.vertexCount = 8;
            sm.vertexData.vertexDeclaration.AddElement(0, 0, VertexElementType.VET_FLOAT3, VertexElementSemantic.VES_POSITION);
            HardwareVertexBufferSharedPtr vbuf = new HardwareVertexBufferSharedPtr(12, 8);
            float* v = (float*)vbuf.Lock(HardwareBuffer.LockOptions.HBL_DISCARD);
            for (int i = 0; i < 8; i++)
            {
                v[i * 3] = (i & 1) == 0 ? -0.5f : 0.5f;
                v[i * 3 + 1] = (i & 2) == 0 ? -0.5f : 0.5f;
                v[i * 3 + 2] = (i & 4) == 0 ? -0.5f : 0.5f;
            }
            vbuf.Unlock();
            sm.vertexData.vertexBufferBinding.SetBinding(0, vbuf);
            ushort[] tris = {
                0, 2, 1, 1, 2, 3,  4, 5, 6, 5, 7, 6,   // -z, +z
                0, 1, 4, 1, 5, 4,  2, 6, 3, 3, 6, 7,   // -y, +y
                0, 4, 2, 2, 4, 6,  1, 3, 5, 3, 7, 5 }; // -x, +x
            HardwareIndexBufferSharedPtr ibuf = new HardwareIndexBufferSharedPtr(HardwareIndexBuffer.IndexType.IT_16BIT, (uint)tris.Length);
            ushort* idx = (ushort*)ibuf.Lock(HardwareBuffer.LockOptions.HBL_DISCARD);
            for (int i = 0; i < tris.Length; i++) idx[i] = tris[i];
            ibuf.Unlock();
            sm.indexData.indexBuffer = ibuf;
            sm.indexData.indexCount = (uint)tris.Length;
            dest._setBounds(new AxisAlignedBox(-0.5f, -0.5f, -0.5f, 0.5f, 0.5f, 0.5f));
            dest.IsPlaceholder = true;
        }
    }
}
