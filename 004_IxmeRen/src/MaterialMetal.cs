/*
 * Gives a metal object dents. The constructor clones the entity's mesh, hides the original and
 * reads the clone's vertex positions, normals and indices into managed arrays. GetHit moves each
 * indexed vertex near an impact point inward along the hit normal, limits how far it may stray
 * from where it started and tilts its normal. It then calls UpdateMeshInformation, which writes
 * the arrays back into the clone's hardware buffers. The constructor's call to
 * UpdateMeshInformation allocates and fills the arrays, so every later call only writes them out.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using Mogre;

namespace IxmeRen
{
    public class MaterialMetal : DestructibleMaterial
    { 
        /**
         * Simple vertex/indice information.
         * */
        private VertexInfo[] vertices;
        /// <summary>
        /// Indices into vertices, flattened over all submeshes and already shifted by each
        /// submesh's vertex offset, so they address vertices directly.
        /// </summary>
        private ulong[] indices;

        /**
         * The total vertices and indices.
         * */
        private uint vertex_count = 0;
        /// <summary>
        /// Both counts are set only when the arrays are first built, and GetHit loops over
        /// index_count.
        /// </summary>
        private uint index_count = 0;

        /**
         * Constructor for the metal material.
         */
        public MaterialMetal(EngineGameState gameState, Entity ent)
            : base(gameState)
        {
            // Ogre meshes are shared resources, so the mesh is cloned into the "ClonedEnts" group
            // under the original name plus "_c_" and the state's counter. Later buffer writes then
            // land only on the clone.
            Mogre.MeshPtr newMesh = ent.GetMesh().Clone(
                ent.GetMesh().Name + "_c_" + gameState.Counter,
                "ClonedEnts");
            Entity newEnt = gameState.SceneMgr.CreateEntity(
                "Deformed___" + newMesh.Name,
                newMesh.Name);
            // The new entity carries the same user object, and that creation object records it as
            // its deformed entity.
            newEnt.UserObject = ent.UserObject;
            ((CreationObject)ent.UserObject).EntityDeformed = newEnt;
            // The clone is attached to the original's scene node so it shares that transform, and
            // the original is hidden so only the clone renders.
            ent.ParentSceneNode.AttachObject(newEnt);
            ent.Visible = false;
            // Vertices is still null here, so this call allocates the arrays and fills them from
            // the clone.
            UpdateMeshInformation(newMesh);
        }


        /** 
         * This function deforms the mesh.
         */
        public void GetHit(Mogre.Vector3 loc, Mogre.Vector3 normal,
            float momentum, Mogre.Vector3 position,
            Mogre.Quaternion orientation, Mogre.Vector3 scale,
            Mogre.MeshPtr mesh)
        {
            // Momentum is scaled down by 1000, so momentum 500 gives an impulse of 0.5. Only
            // vertices closer than 2 world units to loc are moved.
            float impulse = momentum * 0.001f;
            float deformRadius = 2;
            // This is the target normal for dented vertices: a vector perpendicular to the
            // reversed hit normal, blended in at the end of the loop.
            Mogre.Vector3 direction = (-normal).Perpendicular;

            // The loop walks every index, so a vertex referenced by several indices is visited
            // once per reference.
            for (int i = 0; i < index_count; ++i)
            {
                VertexInfo currentVertex = vertices[indices[i]];
                Mogre.Vector3 vx1 = currentVertex.normal;
                // Stored positions are mesh-local, so each is brought into world space with the
                // caller's position, orientation and scale before its distance to the hit is
                // measured.
                Mogre.Vector3 w = GetWorldPosition(vertices[indices[i]].position,
                    position, orientation, scale);
                Mogre.Vector3 v = w - loc;
                float d = v.Length;
                if (d >= deformRadius)
                {
                    continue;
                }

                // Influence falls off with distance. With impulse 0.5, a vertex 1 unit away gets
                // 0.5, and one 0.25 away gets 2, which is capped at 1. Zero or negative momentum
                // gives no positive influence, and the vertex is skipped.
                float influence = impulse / d;
                if (influence > 1)
                {
                    influence = 1;
                }
                if (influence <= 0)
                {
                    continue;
                }

                // The push is done in world space as a step of length influence against the
                // normal, and the result is converted back to mesh-local coordinates for storage.
                currentVertex.position = GetLocalPosition(
                    GetWorldPosition(currentVertex.position,
                        position, orientation, scale) +
                    (-normal) * influence,
                    position, orientation, scale);

                /**
                 * Now lets move it away a certain amount from the original
                 * vertex.
                 */
                float bounds = 2;
                // This is the displacement from the position read at load time. Each axis is then
                // limited to the mesh's bounding box size on that axis, keeping its sign.
                Mogre.Vector3 moved = currentVertex.position -
                    currentVertex.origPosition;
                Mogre.Vector3 meshBounds = mesh.Bounds.Size; 
                if (System.Math.Abs(moved.x) > meshBounds.x)
                {
                    moved.x = (moved.x > 0) ? meshBounds.x : -meshBounds.x;
                }
                if (System.Math.Abs(moved.y) > meshBounds.y)
                {
                    moved.y = (moved.y > 0) ? meshBounds.y : -meshBounds.y;
                }
                if (System.Math.Abs(moved.z) > meshBounds.z)
                {
                    moved.z = (moved.z > 0) ? meshBounds.z : -meshBounds.z;
                }
                currentVertex.position = currentVertex.origPosition + moved;
                // After the per-axis limit, the total displacement is capped at bounds. For
                // example, (3,0,0) inside a large box becomes (2,0,0).
                moved = currentVertex.position - currentVertex.origPosition;
                if (moved.Length > bounds)
                {
                    // After Normalise the length is 1, so the vertex ends exactly bounds units
                    // from its start, in the same direction.
                    moved.Normalise();
                    currentVertex.position = currentVertex.origPosition +
                        moved * bounds / moved.Length;
                }

                /**
                 * Calculate the normal of the location so we can
                 * line up the texture to make it look more realistic.
                 */
                Mogre.Vector3 vx2 = new Mogre.Vector3(
                    direction.x * influence + vx1.x * (1 - influence),
                    direction.y * influence + vx1.y * (1 - influence),
                    direction.z * influence + vx1.z * (1 - influence));
                // The new normal is a linear blend. Influence 1 takes the perpendicular direction
                // fully, and 0.5 lands halfway from the old normal.
                currentVertex.normal = vx2;
            }
            // All edits reach the hardware buffers once, after the loop, through the write-back
            // mode of UpdateMeshInformation.
            UpdateMeshInformation(mesh);
        }

        /// <summary>
        /// Local to world: scale, then rotate, then translate. With identity orientation, scale 2
        /// and position (10,0,0), local (1,0,0) maps to (12,0,0).
        /// </summary>
        private Mogre.Vector3 GetWorldPosition(Mogre.Vector3 pt,
            Mogre.Vector3 position, Mogre.Quaternion orientation,
            Mogre.Vector3 scale)
        {
            return (orientation * (pt * scale)) + position;
        }

        /// <summary>
        /// This reverses GetWorldPosition, undoing translation, rotation and scale in the opposite
        /// order, so the example above maps back to (1,0,0).
        /// </summary>
        private Mogre.Vector3 GetLocalPosition(Mogre.Vector3 pt,
           Mogre.Vector3 position, Mogre.Quaternion orientation,
           Mogre.Vector3 scale)
        {
            return orientation.Inverse() * (pt - position) / scale;
        }

        /// <summary>
        /// The mode depends on whether vertices is null. Load mode counts, allocates and copies
        /// positions, normals and indices out of the mesh. Write mode copies the stored positions
        /// and normals back into the same buffers and leaves indices untouched.
        /// </summary>
        public unsafe void UpdateMeshInformation(Mogre.MeshPtr mesh)
        {
            // sharedDone makes sure the mesh-wide shared vertex data is counted and read only
            // once, even when several submeshes use it.
            bool sharedDone = false;
            uint meshVertexCount = 0;
            // sharedOffSet is where shared vertices begin in vertices, currentOffSet is where the
            // current submesh's vertices begin, and indexOffSet is the next free slot in indices.
            uint sharedOffSet = 0;
            uint currentOffSet = 0;
            uint indexOffSet = 0;

            bool updateData = true;
            if (this.vertices == null)
            {
                updateData = false;
            }

            /**
             * We need to calculate the vertex/index counts since we don't want to do
             * numerous dynamic memory reallocations.
             */
            if (!updateData)
            {
                vertex_count = index_count = 0;
                // Two submeshes on 40 shared vertices plus one with 10 of its own give a
                // vertex_count of 50; index_count sums all three index counts.
                for (ushort i = 0; i < mesh.NumSubMeshes; ++i)
                {
                    Mogre.SubMesh subMesh = mesh.GetSubMesh(i);
                    if (subMesh.useSharedVertices)
                    {
                        if (!sharedDone)
                        {
                            vertex_count += mesh.sharedVertexData.vertexCount;
                            sharedDone = true;
                        }
                    }
                    else
                    {
                        vertex_count += subMesh.vertexData.vertexCount;
                    }
                    index_count += subMesh.indexData.indexCount;
                }
                
                // Every slot gets an object before the read loop assigns to its fields.
                vertices = new VertexInfo[vertex_count];
                for (int i = 0; i < vertices.Length; ++i)
                {
                    vertices[i] = new VertexInfo();
                }
                indices = new ulong[index_count];
            }

            /**
             * Retrieve the vertex/index data and populate the structures
             */
            sharedDone = false;
            // Submeshes are visited in the same order in both modes, so the offsets computed here
            // match those used at load time.
            for (ushort i = 0; i < mesh.NumSubMeshes; ++i)
            {
                Mogre.SubMesh subMesh = mesh.GetSubMesh(i);
                Mogre.VertexData vertexData = subMesh.useSharedVertices ?
                    mesh.sharedVertexData : subMesh.vertexData;

                // A submesh with its own vertices is always read, but shared data is read only for
                // the first submesh that uses it, which also records where that data starts.
                if (!subMesh.useSharedVertices ||
                    (subMesh.useSharedVertices && !sharedDone))
                {
                    if (subMesh.useSharedVertices)
                    {
                        sharedDone = true;
                        sharedOffSet = currentOffSet;
                    }

                    /**
                    * Get the pointers needed to get/set positions and normals.
                    */
                    Mogre.VertexElement positions = vertexData.vertexDeclaration.FindElementBySemantic(Mogre.VertexElementSemantic.VES_POSITION);
                    Mogre.VertexElement normals = vertexData.vertexDeclaration.FindElementBySemantic(Mogre.VertexElementSemantic.VES_NORMAL);
                    Mogre.HardwareVertexBufferSharedPtr posBuffer = vertexData.vertexBufferBinding.GetBuffer(positions.Source);
                    Mogre.HardwareVertexBufferSharedPtr normBuffer = vertexData.vertexBufferBinding.GetBuffer(normals.Source);

                    // The buffer is locked read-only and copied into unmanaged scratch memory.
                    // Reads and writes go to the copy, which is uploaded with WriteData after
                    // unlocking.
                    byte* locked = (byte*)posBuffer.Lock(HardwareBuffer.LockOptions.HBL_READ_ONLY);
                    uint posSize = vertexData.vertexCount * posBuffer.VertexSize;
                    byte* start = (byte*)Marshal.AllocHGlobal((int)posSize);
                    for (uint b = 0; b < posSize; ++b) start[b] = locked[b];
                    byte* data = start;

                    for (int j = 0; j < vertexData.vertexCount; ++j)
                    {
                        float* x;
                        // This locates the position element inside the current vertex, which may
                        // sit after other elements in an interleaved buffer.
                        positions.BaseVertexPointerToElement(start, &x);
                        if (!updateData)
                        {
                            Mogre.Vector3 temp = new Mogre.Vector3(
                                (float)*x, (float)*(x + 1), (float)*(x + 2));
                            this.vertices[currentOffSet + j].position = temp;
                            this.vertices[currentOffSet + j].origPosition = temp;
                        }
                        else
                        {
                            // In write mode, x, y and z are stored as three consecutive floats at
                            // the start of the vertex.
                            float* ptr_x = (float*)start;
                            float* ptr_y = (float*)(start + 4);
                            float* ptr_z = (float*)(start + 8);
                            Mogre.Vector3 temp = this.vertices[currentOffSet + j].position;
                            *ptr_x = temp.x;
                            *ptr_y = temp.y;
                            *ptr_z = temp.z;
                        }

                        start += (int)posBuffer.VertexSize;
                    }
                    posBuffer.Unlock();
                    if (updateData)
                    {
                        // The final argument discards the buffer's previous contents while the
                        // full copied range is uploaded.
                        posBuffer.WriteData(0, vertexData.vertexCount *
                            posBuffer.VertexSize, data, true);
                    }
                    // The scratch memory is freed whether or not it was uploaded.
                    Marshal.FreeHGlobal((IntPtr)data);
                    posBuffer.Dispose();

                    /**
                     * Do the normals.
                     * */
                    locked = (byte*)normBuffer.Lock(HardwareBuffer.LockOptions.HBL_READ_ONLY);
                    // Normals follow the same copy, edit and upload sequence, using the normal
                    // element's own buffer and stride.
                    uint normSize = vertexData.vertexCount * normBuffer.VertexSize;
                    start = (byte*)Marshal.AllocHGlobal((int)normSize);
                    for (uint b = 0; b < normSize; ++b) start[b] = locked[b];
                    data = start;
                    for (int j = 0; j < vertexData.vertexCount; ++j)
                    {
                        float* n;
                        normals.BaseVertexPointerToElement(start, &n);
                        if (!updateData)
                        {
                            Mogre.Vector3 temp = new Mogre.Vector3(
                                (float)*n, (float)*(n + 1), (float)*(n + 2));
                            this.vertices[currentOffSet + j].normal = temp;
                        }
                        else
                        {
                            float* ptr_x = n;
                            float* ptr_y = n + 1;
                            float* ptr_z = n + 2;
                            Mogre.Vector3 temp = this.vertices[currentOffSet + j].normal;
                            *ptr_x = temp.x;
                            *ptr_y = temp.y;
                            *ptr_z = temp.z;
                        }
                        start += (int)normBuffer.VertexSize;
                    }
                    normBuffer.Unlock();
                    if (updateData)
                    {
                        normBuffer.WriteData(0, vertexData.vertexCount *
                            normBuffer.VertexSize, data, true);
                    }
                    Marshal.FreeHGlobal((IntPtr)data);
                    normBuffer.Dispose();

                    // This running total of vertices read so far becomes the next submesh's
                    // offset.
                    meshVertexCount += vertexData.vertexCount;
                }

                // Indices are read only in load mode, because deformation moves vertices but never
                // changes connectivity.
                if (!updateData)
                {
                    /**
                    * Now grab indices.
                    */
                    Mogre.IndexData indexData = subMesh.indexData;
                    Mogre.HardwareIndexBufferSharedPtr ibuf = indexData.indexBuffer;
                    // The index width decides whether the locked memory is read as 32-bit or
                    // 16-bit values.
                    bool use32bitindexes = (ibuf.Type ==
                        Mogre.HardwareIndexBuffer.IndexType.IT_32BIT);
                    ulong* li = (ulong*)ibuf.Lock(Mogre.
                        HardwareBuffer.LockOptions.HBL_READ_ONLY);
                    ushort* _li = (ushort*)li;
                    // Submesh-local indices are shifted to positions in vertices, using the shared
                    // block's start for shared submeshes and the submesh's own offset otherwise.
                    // For example, index 3 in a submesh whose vertices start at 40 becomes 43.
                    uint offs = (subMesh.useSharedVertices) ?
                        sharedOffSet : currentOffSet;
                    if (use32bitindexes)
                    {
                        uint* li32 = (uint*)li;
                        for (int j = 0; j < indexData.indexCount; j++)
                        {
                            this.indices[indexOffSet++] = (ulong)li32[j] + offs;
                        }
                    }
                    else
                    {
                        for (int j = 0; j < indexData.indexCount; j++)
                        {
                            this.indices[indexOffSet++] = (ulong)_li[j] +
                                (ulong)offs;
                        }
                    }
                    ibuf.Unlock();
                    ibuf.Dispose();
                }

                // For a submesh on shared data that was already read, meshVertexCount does not
                // grow, so the offset stays where it was.
                currentOffSet = meshVertexCount;
            }
        }
    }
}
