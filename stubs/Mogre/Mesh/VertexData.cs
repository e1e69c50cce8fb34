// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    public enum VertexElementSemantic
    {
        VES_POSITION = 1, VES_BLEND_WEIGHTS = 2, VES_BLEND_INDICES = 3, VES_NORMAL = 4, VES_DIFFUSE = 5,
        VES_SPECULAR = 6, VES_TEXTURE_COORDINATES = 7, VES_BINORMAL = 8, VES_TANGENT = 9
    }

    internal enum VertexElementType
    {
        VET_FLOAT1 = 0, VET_FLOAT2 = 1, VET_FLOAT3 = 2, VET_FLOAT4 = 3, VET_COLOUR = 4, VET_SHORT1 = 5, VET_SHORT2 = 6,
        VET_SHORT3 = 7, VET_SHORT4 = 8, VET_UBYTE4 = 9, VET_COLOUR_ARGB = 10, VET_COLOUR_ABGR = 11
    }

    /// <summary>One element (position, normal, ...) of a vertex layout.</summary>
    public class VertexElement
    {
        internal VertexElement(ushort source, uint offset, VertexElementType type, VertexElementSemantic semantic, ushort index)
        {
            Source = source;
            Offset = offset;
            Type = type;
            Semantic = semantic;
            Index = index;
        }

        public ushort Source { get; private set; }
        public uint Offset { get; private set; }
        internal VertexElementType Type { get; private set; }
        public VertexElementSemantic Semantic { get; private set; }
        public ushort Index { get; private set; }
        public uint Size { get { return GetTypeSize(Type); } }

        internal static uint GetTypeSize(VertexElementType type)
        {
            switch (type)
            {
                case VertexElementType.VET_FLOAT1: return 4;
                case VertexElementType.VET_FLOAT2: return 8;
                case VertexElementType.VET_FLOAT3: return 12;
                case VertexElementType.VET_FLOAT4: return 16;
                case VertexElementType.VET_SHORT1: return 2;
                case VertexElementType.VET_SHORT2: return 4;
                case VertexElementType.VET_SHORT3: return 6;
                case VertexElementType.VET_SHORT4: return 8;
                default: return 4;
            }
        }

        public unsafe void BaseVertexPointerToElement(void* pBase, float** pElem) { *pElem = (float*)((byte*)pBase + Offset); }
    }

    /// <summary>The layout of a vertex: its elements.</summary>
    public class VertexDeclaration
    {
        private readonly List<VertexElement> mElements = new List<VertexElement>();

        internal VertexElement AddElement(ushort source, uint offset, VertexElementType type, VertexElementSemantic semantic, ushort index = 0)
        {
            VertexElement e = new VertexElement(source, offset, type, semantic, index);
            mElements.Add(e);
            return e;
        }

        public VertexElement[] GetElements() { return mElements.ToArray(); }

        public VertexElement FindElementBySemantic(VertexElementSemantic sem, ushort index = 0)
        {
            return mElements.Find(e => e.Semantic == sem && e.Index == index);
        }
    }

    /// <summary>Which vertex buffer serves which source index.</summary>
    public class VertexBufferBinding
    {
        private readonly Dictionary<ushort, HardwareVertexBufferSharedPtr> mBindings = new Dictionary<ushort, HardwareVertexBufferSharedPtr>();

        internal void SetBinding(ushort index, HardwareVertexBufferSharedPtr buffer) { mBindings[index] = buffer; }

        public HardwareVertexBufferSharedPtr GetBuffer(ushort index)
        {
            HardwareVertexBufferSharedPtr b;
            if (!mBindings.TryGetValue(index, out b))
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "No buffer is bound to that index.", "VertexBufferBinding::getBuffer");
            return b;
        }
    }

    /// <summary>Vertices: count, layout and buffers.</summary>
    public class VertexData
    {
        /// <summary>
        /// Ogre's VertexData also has a vertexStart; this one has none, so vertices count from the
        /// start of the buffers.
        /// </summary>
        public uint vertexCount;
        public VertexDeclaration vertexDeclaration = new VertexDeclaration();
        public VertexBufferBinding vertexBufferBinding = new VertexBufferBinding();
    }

    /// <summary>Indices: count and buffer.</summary>
    public class IndexData
    {
        /// <summary>
        /// There is no indexStart as in Ogre's IndexData, so indices count from the start of the
        /// buffer.
        /// </summary>
        public uint indexCount;
        public HardwareIndexBufferSharedPtr indexBuffer;
    }

    /// <summary>What a draw call would take: the kind of primitives and the data.</summary>
    public class RenderOperation
    {
        public enum OperationTypes
        {
            OT_POINT_LIST = 1, OT_LINE_LIST = 2, OT_LINE_STRIP = 3, OT_TRIANGLE_LIST = 4, OT_TRIANGLE_STRIP = 5, OT_TRIANGLE_FAN = 6
        }

        public OperationTypes operationType = OperationTypes.OT_TRIANGLE_LIST;
        internal VertexData vertexData;
        internal IndexData indexData;
    }
}
