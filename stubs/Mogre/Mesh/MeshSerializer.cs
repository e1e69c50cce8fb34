// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.IO;
using System.Text;

namespace Mogre
{
    /// <summary>
    /// Reads a mesh file into a Mesh: Ogre's binary chunks for sub-meshes (material, indices,
    /// vertex declaration and buffers, operation type), shared geometry, bounds and the names and
    /// lengths of the mesh's animations; other chunks are skipped. An empty file stands for a unit cube (bounds -0.5..0.5, 8 vertices, 12
    /// triangles, material BaseWhite), marked as a placeholder.
    /// </summary>
    internal class MeshSerializer
    {
        internal void ImportMesh(DataStreamPtr stream, Mesh dest)
        {
            if (stream.Size == 0) { MakeUnitCube(dest); return; }
            BinaryReader r = new BinaryReader(stream.Stream);
            if (r.ReadUInt16() != 0x1000)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INTERNAL_ERROR, "Invalid file: no header", "MeshSerializer::importMesh");
            ReadString(r);
            ReadChunks(r, stream.Size, (id, end) => { if (id == 0x3000) ReadMesh(r, dest, end); });
        }

        /// <summary>Reads chunks (id, then length including the 6-byte header) up to end; what read leaves of each is skipped.</summary>
        private static void ReadChunks(BinaryReader r, long end, Action<ushort, long> read)
        {
            while (r.BaseStream.Position + 6 <= end)
            {
                long start = r.BaseStream.Position;
                ushort id = r.ReadUInt16();
                long chunkEnd = start + r.ReadUInt32();
                read(id, chunkEnd);
                r.BaseStream.Position = chunkEnd;
            }
        }

        private static string ReadString(BinaryReader r)
        {
            StringBuilder sb = new StringBuilder();
            for (char c = (char)r.ReadByte(); c != '\n'; c = (char)r.ReadByte()) sb.Append(c);
            return sb.ToString();
        }

        private static void ReadMesh(BinaryReader r, Mesh dest, long end)
        {
            r.ReadBoolean();
            ReadChunks(r, end, (id, chunkEnd) =>
            {
                if (id == 0x5000) dest.sharedVertexData = ReadGeometry(r, chunkEnd);
                else if (id == 0x4000) ReadSubMesh(r, dest, chunkEnd);
                else if (id == 0x9000)
                    dest._setBounds(new AxisAlignedBox(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
                else if (id == 0xD000)
                    ReadChunks(r, chunkEnd, (a, animEnd) => { if (a == 0xD100) dest.CreateAnimation(ReadString(r), r.ReadSingle()); });
            });
        }

        private static void ReadSubMesh(BinaryReader r, Mesh dest, long end)
        {
            SubMesh sm = dest.CreateSubMesh();
            sm.MaterialName = ReadString(r);
            sm.useSharedVertices = r.ReadBoolean();
            uint count = r.ReadUInt32();
            bool idx32 = r.ReadBoolean();
            HardwareIndexBufferSharedPtr ibuf = new HardwareIndexBufferSharedPtr(idx32 ? HardwareIndexBuffer.IndexType.IT_32BIT : HardwareIndexBuffer.IndexType.IT_16BIT, count);
            r.Read(ibuf.Data, 0, ibuf.Data.Length);
            sm.indexData.indexBuffer = ibuf;
            sm.indexData.indexCount = count;
            ReadChunks(r, end, (id, chunkEnd) =>
            {
                if (id == 0x5000) sm.vertexData = ReadGeometry(r, chunkEnd);
                else if (id == 0x4010) sm.operationType = (RenderOperation.OperationTypes)r.ReadUInt16();
            });
        }

        private static VertexData ReadGeometry(BinaryReader r, long end)
        {
            VertexData vd = new VertexData();
            vd.vertexCount = r.ReadUInt32();
            ReadChunks(r, end, (id, chunkEnd) =>
            {
                if (id == 0x5100)
                    ReadChunks(r, chunkEnd, (e, elemEnd) =>
                    {
                        if (e != 0x5110) return;
                        ushort source = r.ReadUInt16(), type = r.ReadUInt16(), semantic = r.ReadUInt16(), offset = r.ReadUInt16(), index = r.ReadUInt16();
                        vd.vertexDeclaration.AddElement(source, offset, (VertexElementType)type, (VertexElementSemantic)semantic, index);
                    });
                else if (id == 0x5200)
                {
                    ushort bind = r.ReadUInt16(), vertexSize = r.ReadUInt16();
                    HardwareVertexBufferSharedPtr vbuf = new HardwareVertexBufferSharedPtr(vertexSize, vd.vertexCount);
                    ReadChunks(r, chunkEnd, (d, dataEnd) => { if (d == 0x5210) r.Read(vbuf.Data, 0, vbuf.Data.Length); });
                    vd.vertexBufferBinding.SetBinding(bind, vbuf);
                }
            });
            return vd;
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
