// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.IO;
using System.Text;

namespace Mogre
{
    /// <summary>
    /// Reads Ogre's binary chunk files (.mesh, .skeleton): a header id and version string, then
    /// chunks of an id (ushort) and a length (uint, counting the 6 header bytes) in little endian.
    /// Strings end with '\n', bools are one byte. A chunk's children follow its own fields; as in
    /// Ogre, a child list ends at the first chunk id that does not belong to it.
    /// </summary>
    internal class ChunkReader
    {
        internal const ushort HEADER = 0x1000;
        private const int HeaderSize = 6;

        private readonly BinaryReader mReader;

        internal ChunkReader(Stream stream)
        {
            mReader = new BinaryReader(stream);
        }

        internal long Position { get { return mReader.BaseStream.Position; } }
        internal bool Eof { get { return mReader.BaseStream.Position + HeaderSize > mReader.BaseStream.Length; } }

        /// <summary>Reads the file header and returns the version string, e.g. "[MeshSerializer_v1.41]".</summary>
        internal string ReadHeader(string what)
        {
            if (mReader.ReadUInt16() != HEADER)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INTERNAL_ERROR, "Invalid file: no header", what);
            return ReadString();
        }

        /// <summary>
        /// The next chunk's id and end position when its id is one of those given (any id when none
        /// are given); otherwise the chunk is left unread and false returned.
        /// </summary>
        internal bool NextChunk(out ushort id, out long end, params ushort[] ids)
        {
            id = 0;
            end = 0;
            if (Eof) return false;
            long start = Position;
            id = mReader.ReadUInt16();
            end = start + mReader.ReadUInt32();
            if (ids.Length == 0 || Array.IndexOf(ids, id) >= 0) return true;
            mReader.BaseStream.Position = start;
            return false;
        }

        /// <summary>Goes on at the end of a chunk whose remaining content is not read.</summary>
        internal void Skip(long end)
        {
            mReader.BaseStream.Position = System.Math.Min(end, mReader.BaseStream.Length);
        }

        internal string ReadString()
        {
            MemoryStream bytes = new MemoryStream();
            int c;
            while ((c = mReader.BaseStream.ReadByte()) >= 0 && c != '\n') bytes.WriteByte((byte)c);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        internal bool ReadBool() { return mReader.ReadByte() != 0; }
        internal ushort ReadUShort() { return mReader.ReadUInt16(); }
        internal uint ReadUInt() { return mReader.ReadUInt32(); }
        internal float ReadFloat() { return mReader.ReadSingle(); }
        internal byte[] ReadBytes(int count) { return mReader.ReadBytes(count); }
        internal Vector3 ReadVector3() { return new Vector3(ReadFloat(), ReadFloat(), ReadFloat()); }

        /// <summary>A quaternion as stored: x, y, z, w.</summary>
        internal Quaternion ReadQuaternion()
        {
            float x = ReadFloat(), y = ReadFloat(), z = ReadFloat();
            return new Quaternion(ReadFloat(), x, y, z);
        }
    }

    /// <summary>
    /// Reads a .mesh file into a Mesh: shared and dedicated geometry (vertex declaration and
    /// buffers), sub-meshes (material, indices, operation), skeleton link, bounds, edge lists,
    /// poses and pose/morph animations. An empty file (a blank placeholder) stands for a unit cube
    /// (bounds -0.5..0.5, 8 vertices, 12 triangles, material BaseWhite), marked as a placeholder.
    /// </summary>
    internal class MeshSerializer
    {
        private const ushort M_MESH = 0x3000;
        private const ushort M_SUBMESH = 0x4000;
        private const ushort M_SUBMESH_OPERATION = 0x4010;
        private const ushort M_SUBMESH_BONE_ASSIGNMENT = 0x4100;
        private const ushort M_SUBMESH_TEXTURE_ALIAS = 0x4200;
        private const ushort M_GEOMETRY = 0x5000;
        private const ushort M_GEOMETRY_VERTEX_DECLARATION = 0x5100;
        private const ushort M_GEOMETRY_VERTEX_ELEMENT = 0x5110;
        private const ushort M_GEOMETRY_VERTEX_BUFFER = 0x5200;
        private const ushort M_GEOMETRY_VERTEX_BUFFER_DATA = 0x5210;
        private const ushort M_MESH_SKELETON_LINK = 0x6000;
        private const ushort M_MESH_BONE_ASSIGNMENT = 0x7000;
        private const ushort M_MESH_LOD = 0x8000;
        private const ushort M_MESH_BOUNDS = 0x9000;
        private const ushort M_SUBMESH_NAME_TABLE = 0xA000;
        private const ushort M_EDGE_LISTS = 0xB000;
        private const ushort M_POSES = 0xC000;
        private const ushort M_POSE = 0xC100;
        private const ushort M_POSE_VERTEX = 0xC111;
        private const ushort M_ANIMATIONS = 0xD000;
        private const ushort M_ANIMATION = 0xD100;
        private const ushort M_ANIMATION_BASEINFO = 0xD105;
        private const ushort M_ANIMATION_TRACK = 0xD110;
        private const ushort M_ANIMATION_MORPH_KEYFRAME = 0xD111;
        private const ushort M_ANIMATION_POSE_KEYFRAME = 0xD112;
        private const ushort M_ANIMATION_POSE_REF = 0xD113;
        private const ushort M_TABLE_EXTREMES = 0xE000;

        private ChunkReader mReader;
        // Files of Ogre 1.8 and later store a normals flag with each pose.
        private bool mPoseNormals;

        internal void ImportMesh(DataStreamPtr stream, Mesh dest)
        {
            if (stream.Size == 0)
            {
                MakeUnitCube(dest);
                return;
            }
            mReader = new ChunkReader(stream.Stream);
            // Any version string is read on here, while Ogre throws when it has no serializer for
            // the file's version.
            string version = mReader.ReadHeader("MeshSerializer::importMesh");
            int dot = version.LastIndexOf('.'), minor;
            // Only the part after the last dot counts: "[MeshSerializer_v1.100]" gives minor 100
            // and true, "[MeshSerializer_v1.41]" gives 41 and false.
            mPoseNormals = dot >= 0 && int.TryParse(version.Substring(dot + 1).TrimEnd(']'), out minor) && (minor == 8 || minor >= 100);
            ushort id;
            long end;
            while (mReader.NextChunk(out id, out end))
            {
                if (id == M_MESH) ReadMesh(dest);
                else mReader.Skip(end);
            }
        }

        private void ReadMesh(Mesh mesh)
        {
            mReader.ReadBool(); // skeletally animated
            ushort id;
            long end;
            while (mReader.NextChunk(out id, out end, M_GEOMETRY, M_SUBMESH, M_MESH_SKELETON_LINK, M_MESH_BONE_ASSIGNMENT,
                M_MESH_LOD, M_MESH_BOUNDS, M_SUBMESH_NAME_TABLE, M_EDGE_LISTS, M_POSES, M_ANIMATIONS, M_TABLE_EXTREMES))
            {
                switch (id)
                {
                    case M_GEOMETRY:
                        mesh.sharedVertexData = ReadGeometry();
                        break;
                    case M_SUBMESH:
                        ReadSubMesh(mesh);
                        break;
                    case M_MESH_SKELETON_LINK:
                        mesh.SkeletonName = mReader.ReadString();
                        break;
                    case M_MESH_BOUNDS:
                        Vector3 min = mReader.ReadVector3(), max = mReader.ReadVector3();
                        mesh._setBounds(new AxisAlignedBox(min.x, min.y, min.z, max.x, max.y, max.z));
                        mReader.Skip(end);
                        break;
                    case M_EDGE_LISTS:
                        // Only the flag is set; the edge data, which Ogre's reader builds into the
                        // mesh's edge lists, is passed over.
                        mesh.IsEdgeListBuilt = true;
                        mReader.Skip(end);
                        break;
                    case M_POSES:
                        while (mReader.NextChunk(out id, out end, M_POSE)) ReadPose(mesh);
                        break;
                    case M_ANIMATIONS:
                        while (mReader.NextChunk(out id, out end, M_ANIMATION)) ReadAnimation(mesh);
                        break;
                    // Bone assignments, LOD levels, the sub-mesh name table and extremes end up
                    // here and are skipped, so none of them reach the mesh, whereas Ogre's reader
                    // keeps them.
                    default:
                        mReader.Skip(end);
                        break;
                }
            }
        }

        private void ReadSubMesh(Mesh mesh)
        {
            SubMesh sm = mesh.CreateSubMesh();
            sm.MaterialName = mReader.ReadString();
            sm.useSharedVertices = mReader.ReadBool();
            uint indexCount = mReader.ReadUInt();
            bool idx32 = mReader.ReadBool();
            HardwareIndexBufferSharedPtr ibuf = new HardwareIndexBufferSharedPtr(
                idx32 ? HardwareIndexBuffer.IndexType.IT_32BIT : HardwareIndexBuffer.IndexType.IT_16BIT, indexCount);
            Array.Copy(mReader.ReadBytes((int)ibuf.SizeInBytes), ibuf.Data, (int)ibuf.SizeInBytes);
            sm.indexData.indexBuffer = ibuf;
            sm.indexData.indexCount = indexCount;
            ushort id;
            long end;
            while (mReader.NextChunk(out id, out end, M_GEOMETRY, M_SUBMESH_OPERATION, M_SUBMESH_BONE_ASSIGNMENT, M_SUBMESH_TEXTURE_ALIAS))
            {
                if (id == M_GEOMETRY)
                {
                    sm.vertexData = ReadGeometry();
                    continue;
                }
                if (id == M_SUBMESH_OPERATION) sm.operationType = (RenderOperation.OperationTypes)mReader.ReadUShort();
                // Bone assignments and texture aliases are skipped, while Ogre's reader stores
                // both on the sub-mesh.
                mReader.Skip(end);
            }
        }

        private VertexData ReadGeometry()
        {
            VertexData data = new VertexData();
            data.vertexCount = mReader.ReadUInt();
            ushort id;
            long end;
            while (mReader.NextChunk(out id, out end, M_GEOMETRY_VERTEX_DECLARATION, M_GEOMETRY_VERTEX_BUFFER))
            {
                if (id == M_GEOMETRY_VERTEX_DECLARATION)
                {
                    while (mReader.NextChunk(out id, out end, M_GEOMETRY_VERTEX_ELEMENT))
                    {
                        ushort source = mReader.ReadUShort();
                        VertexElementType type = (VertexElementType)mReader.ReadUShort();
                        VertexElementSemantic semantic = (VertexElementSemantic)mReader.ReadUShort();
                        ushort offset = mReader.ReadUShort();
                        data.vertexDeclaration.AddElement(source, offset, type, semantic, mReader.ReadUShort());
                        mReader.Skip(end);
                    }
                    continue;
                }
                ushort bindIndex = mReader.ReadUShort();
                ushort vertexSize = mReader.ReadUShort();
                if (!mReader.NextChunk(out id, out end, M_GEOMETRY_VERTEX_BUFFER_DATA))
                    throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Can't find vertex buffer data area", "MeshSerializerImpl::readGeometryVertexBuffer");
                HardwareVertexBufferSharedPtr vbuf = new HardwareVertexBufferSharedPtr(vertexSize, data.vertexCount);
                Array.Copy(mReader.ReadBytes((int)vbuf.SizeInBytes), vbuf.Data, (int)vbuf.SizeInBytes);
                data.vertexBufferBinding.SetBinding(bindIndex, vbuf);
                mReader.Skip(end);
            }
            return data;
        }

        private void ReadPose(Mesh mesh)
        {
            string name = mReader.ReadString();
            mesh.CreatePose(mReader.ReadUShort(), name);
            if (mPoseNormals) mReader.ReadBool(); // normals follow each vertex offset
            ushort id;
            long end;
            // The vertex offsets are not kept; nothing is drawn.
            while (mReader.NextChunk(out id, out end, M_POSE_VERTEX)) mReader.Skip(end);
        }

        private void ReadAnimation(Mesh mesh)
        {
            Animation anim = mesh.CreateAnimation(mReader.ReadString(), mReader.ReadFloat());
            ushort id;
            long end;
            while (mReader.NextChunk(out id, out end, M_ANIMATION_BASEINFO, M_ANIMATION_TRACK))
            {
                if (id == M_ANIMATION_BASEINFO)
                {
                    // The base info is skipped, so the animation gets no base key frame, which
                    // Ogre's reader sets from it.
                    mReader.Skip(end);
                    continue;
                }
                VertexAnimationType type = (VertexAnimationType)mReader.ReadUShort();
                VertexAnimationTrack track = anim.CreateVertexTrack(mReader.ReadUShort(), type);
                while (mReader.NextChunk(out id, out end, M_ANIMATION_MORPH_KEYFRAME, M_ANIMATION_POSE_KEYFRAME))
                {
                    if (id == M_ANIMATION_MORPH_KEYFRAME)
                    {
                        // The key's vertex positions are not kept; nothing is drawn.
                        mReader.Skip(end);
                        continue;
                    }
                    VertexPoseKeyFrame kf = track.CreateVertexPoseKeyFrame(mReader.ReadFloat());
                    while (mReader.NextChunk(out id, out end, M_ANIMATION_POSE_REF))
                    {
                        ushort poseIndex = mReader.ReadUShort();
                        kf.AddPoseReference(poseIndex, mReader.ReadFloat());
                        mReader.Skip(end);
                    }
                }
            }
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
                // Bit 0 of the vertex number picks x, bit 1 y and bit 2 z, so vertex 6 (binary
                // 110) lies at (-0.5, 0.5, 0.5).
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
