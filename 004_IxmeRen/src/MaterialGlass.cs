/*
 * Copies a mesh's vertex positions into a world-space array and its indices into one flat array,
 * or writes that array back into the mesh. The first call to UpdateMeshInformation, while vertices
 * is empty, sizes both arrays and turns each local position into world space. Any later call skips
 * sizing, turns each stored world position back into local space and writes it into the vertex
 * buffer; indices are read again on every call. Shared vertex data is taken only once, and
 * submeshes that use it get their indices offset to where it was placed.
 */
using System;

using Mogre;

namespace IxmeRen
{
    public class MaterialGlass : DestructibleMaterial
    {
        uint vertex_count;
        uint index_count;
        /// <summary>
        /// World-space positions, filled on the first call and written back on later ones; its
        /// being empty is what selects the read path.
        /// </summary>
        Mogre.Vector3[] vertices = new Mogre.Vector3[0];
        ulong[] indices = new ulong[0];

        public MaterialGlass(EngineGameState gameState, MeshPtr mesh) : base(gameState)
        {
        }

        public unsafe void UpdateMeshInformation(MeshPtr mesh, Mogre.Vector3 position, Quaternion orientation, Mogre.Vector3 scale)
        {
            CEDebug.WriteLine("Pos: " + position.ToString());
        
            // [--GENERAL INITIALZATION--]
            bool added_shared = false;
            uint current_offset = 0;
            uint shared_offset = 0;
            uint next_offset = 0;
            uint index_offset = 0;

            // True means stored positions are written back into the mesh; it is cleared below on
            // the first call, when nothing is stored yet.
            bool useSoftwareBlendBuffers = true;


            // [--CALCULATE VERTICES AND INDICES--]
            if (vertices.Length == 0)
            {
                useSoftwareBlendBuffers = false;
            }

            if (!useSoftwareBlendBuffers)
            {
                vertex_count = index_count = 0;

                // [--COUNT THE NUMBER OF VERTICES AND INDICES--]
                ushort i;
                for (i = 0; i < mesh.NumSubMeshes; i++)
                {
                    SubMesh submesh = mesh.GetSubMesh(i);
                    if (submesh.useSharedVertices)
                    {
                        if (!added_shared)
                        {
                            // Shared vertex data counts once however many submeshes use it, while
                            // indices are counted for every submesh.
                            vertex_count +=
                                mesh.sharedVertexData.vertexCount;
                            added_shared = true;
                        }
                    }
                    else
                    {
                        vertex_count += submesh.vertexData.vertexCount;
                    }
                    index_count += submesh.indexData.indexCount;
                }

                // [--ALLOCATE SPACE FOR THE VERTICES AND INDICES--]
                vertices = new Mogre.Vector3[vertex_count];
                indices = new ulong[index_count];
            }

            added_shared = false;

            // [--RUN THROUGH THE SUBMESHES AGAIN, ADDING VERTICES AND INDICES--]
            for (ushort i = 0; i < mesh.NumSubMeshes; i++)
            {
                SubMesh submesh = mesh.GetSubMesh(i);
                VertexData vertex_data =
                    submesh.useSharedVertices ? mesh.sharedVertexData : submesh.vertexData;

                if (!submesh.useSharedVertices ||
                    (submesh.useSharedVertices && !added_shared))
                {
                    if (submesh.useSharedVertices)
                    {
                        added_shared = true;
                        // Remembers where the shared block starts, so later submeshes that use it
                        // index into the same range.
                        shared_offset = current_offset;
                    }

                    VertexElement posElem =
                        vertex_data.vertexDeclaration.FindElementBySemantic(
                            VertexElementSemantic.VES_POSITION);

                    HardwareVertexBufferSharedPtr vbuf =
                        vertex_data.vertexBufferBinding.GetBuffer(posElem.Source);

                    // The write-back path needs a writable lock; the read path only needs
                    // read-only access.
                    byte* vertex =
                        (byte*)vbuf.Lock(useSoftwareBlendBuffers ?
                            HardwareBuffer.LockOptions.HBL_NORMAL :
                            HardwareBuffer.LockOptions.HBL_READ_ONLY);

                    float* pReal;

                    for (int j = 0; j < (int)vertex_data.vertexCount;
                        ++j, vertex += vbuf.VertexSize)
                    {
                        posElem.BaseVertexPointerToElement(vertex, &pReal);

                        Mogre.Vector3 pt = new Mogre.Vector3(pReal[0], pReal[1], pReal[2]);

                        if (!useSoftwareBlendBuffers)
                        {
                            // Local to world: scale, then rotate, then translate. With identity
                            // orientation, scale (2,2,2) and position (1,0,0), local (1,1,1)
                            // becomes (3,2,2).
                            vertices[current_offset + j] =
                                (orientation * (pt * scale)) + position;
                        }
                        else
                        {
                            byte* pArg = vertex;

                            float* dArgX = (float*)pArg;
                            float* dArgY = (float*)(pArg + 4);
                            float* dArgZ = (float*)(pArg + 8);

                            // This reverses the read transform: (3,2,2) minus (1,0,0) is (2,2,2),
                            // and after unrotating and dividing by (2,2,2) it is (1,1,1) again.
                            Mogre.Vector3 p = (orientation.Inverse() *
                                 (vertices[current_offset + j] - position)) / scale;

                            *dArgX = p.x;
                            *dArgY = p.y;
                            *dArgZ = p.z;
                        }
                    }

                    // On write-back the buffer was locked for writing, so unlocking uploads the
                    // positions written above.
                    vbuf.Unlock();

                    // Advances only when vertices were copied, so a submesh that reuses shared
                    // data leaves the offset unchanged.
                    next_offset += vertex_data.vertexCount;
                }

                IndexData index_data = submesh.indexData;
                uint numTris = index_data.indexCount / 3;
                HardwareIndexBufferSharedPtr ibuf = index_data.indexBuffer;
                // The index width decides whether the locked buffer is read as 32-bit or as 16-bit
                // values.
                bool use32BitIndexes = ((ibuf.Type ==
                    HardwareIndexBuffer.IndexType.IT_32BIT));

                uint* pLong =
                    (uint*)ibuf.Lock(HardwareBuffer.LockOptions.HBL_READ_ONLY);
                // er... hope this doesn't mess up memory
                ushort* pShort = (ushort*)pLong;

                // Mesh indices are local to their own vertex data, so they are shifted to the
                // block's place in the combined array; e.g. if submesh 0 owns 4 vertices, index 2
                // of submesh 1 becomes 6.
                uint offset = (submesh.useSharedVertices) ? shared_offset :
                    current_offset;

                // [--INDEXES--]
                if (use32BitIndexes)
                {
                    for (int k = 0; k < (int)index_data.indexCount; k++)
                    {
                        indices[index_offset++] = pLong[k] + offset;
                    }
                }
                else
                {
                    for (int k = 0; k < (int)index_data.indexCount; k++)
                    {
                        indices[index_offset++] = (ulong)pShort[k] +
                            (ulong)offset;
                    }
                }

                ibuf.Unlock();
                current_offset = next_offset;
            }
        }
    }
}
