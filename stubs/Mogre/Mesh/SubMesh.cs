// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A part of a mesh with one material: its own or the shared vertices, and indices.</summary>
    public class SubMesh
    {
        public bool useSharedVertices;
        public VertexData vertexData;
        public IndexData indexData = new IndexData();
        internal RenderOperation.OperationTypes operationType = RenderOperation.OperationTypes.OT_TRIANGLE_LIST;

        internal SubMesh(Mesh parent)
        {
            Parent = parent;
            MaterialName = "BaseWhite";
        }

        internal Mesh Parent { get; private set; }
        public string MaterialName { get; set; }

        public void _getRenderOperation(RenderOperation op)
        {
            op.operationType = operationType;
            op.vertexData = useSharedVertices ? Parent.sharedVertexData : vertexData;
            op.indexData = indexData;
        }
    }

    /// <summary>A pose of one target (0 = shared geometry, else sub-mesh index + 1); its vertex offsets are not kept.</summary>
    public class Pose
    {
        internal Pose(ushort target, string name)
        {
            Target = target;
            Name = name ?? "";
        }

        public ushort Target { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>The poses of a mesh.</summary>
    public class PoseList : System.Collections.Generic.List<Pose>
    {
    }
}
