// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Runtime.InteropServices;

namespace Mogre
{
    /// <summary>A buffer of bytes in memory; Lock pins it and gives its address.</summary>
    public unsafe class HardwareBuffer : Implementation.Wrapper
    {
        public enum LockOptions { HBL_NORMAL, HBL_DISCARD, HBL_READ_ONLY }

        private byte[] mData;
        private GCHandle mPin;

        internal HardwareBuffer(uint sizeInBytes) { mData = new byte[sizeInBytes]; }

        internal uint SizeInBytes { get { return (uint)mData.Length; } }

        public void* Lock(LockOptions options)
        {
            if (!mPin.IsAllocated) mPin = GCHandle.Alloc(mData, GCHandleType.Pinned);
            return (void*)mPin.AddrOfPinnedObject();
        }

        public void Unlock()
        {
            if (mPin.IsAllocated) mPin.Free();
        }

        public void WriteData(uint offset, uint length, void* pSource, bool discardWholeBuffer = false)
        {
            Marshal.Copy((IntPtr)pSource, mData, (int)offset, (int)length);
        }

        /// <summary>The bytes, for stand-in code that fills or reads buffers.</summary>
        internal byte[] Data { get { return mData; } }
    }

    /// <summary>A buffer of vertices of a fixed size.</summary>
    public class HardwareVertexBuffer : HardwareBuffer
    {
        internal HardwareVertexBuffer(uint vertexSize, uint numVertices) : base(vertexSize * numVertices)
        {
            VertexSize = vertexSize;
        }

        public uint VertexSize { get; private set; }
    }

    /// <summary>The handle callers hold on a vertex buffer (the buffer itself here).</summary>
    public class HardwareVertexBufferSharedPtr : HardwareVertexBuffer
    {
        internal HardwareVertexBufferSharedPtr(uint vertexSize, uint numVertices) : base(vertexSize, numVertices) { }
    }

    /// <summary>A buffer of 16- or 32-bit indices.</summary>
    public class HardwareIndexBuffer : HardwareBuffer
    {
        public enum IndexType { IT_16BIT, IT_32BIT }

        internal HardwareIndexBuffer(IndexType type, uint numIndexes) : base((type == IndexType.IT_32BIT ? 4u : 2u) * numIndexes)
        {
            Type = type;
        }

        public IndexType Type { get; private set; }
        public uint IndexSize { get { return Type == IndexType.IT_32BIT ? 4u : 2u; } }
    }

    /// <summary>The handle callers hold on an index buffer (the buffer itself here).</summary>
    public class HardwareIndexBufferSharedPtr : HardwareIndexBuffer
    {
        internal HardwareIndexBufferSharedPtr(IndexType type, uint numIndexes) : base(type, numIndexes) { }
    }
}
