// Plain stand-in for the Newton physics library (MogreNewt) so the project's code runs here:
// bodies move by simple integration and touch where their world-space bounds overlap.
using System;
using System.Collections.Generic;
using System.IO;
using Mogre;

namespace MogreNewt.CollisionPrimitives
{
    /// <summary>A box of the given size centred on the body.</summary>
    public class Box : Collision
    {
        public Box(World world, Vector3 size) : this(world, size, Quaternion.IDENTITY) { }

        public Box(World world, Vector3 size, Quaternion orient) : base(world)
        {
            SetPoints(Corners(size * -0.5f, size * 0.5f), orient, Vector3.ZERO);
        }
    }

    /// <summary>An ellipsoid with the given radii; its bounds are those of the enclosing box.</summary>
    public class Ellipsoid : Collision
    {
        public Ellipsoid(World world, Vector3 size) : base(world)
        {
            SetPoints(Corners(-size, size), Quaternion.IDENTITY, Vector3.ZERO);
        }
    }

    /// <summary>A cylinder along the x axis; its bounds are those of the enclosing box.</summary>
    public class Cylinder : Collision
    {
        /// <summary>The cylinder turned by orient and moved by pos in the body's space.</summary>
        public Cylinder(World world, float radius, float height, Quaternion orient, Vector3 pos) : base(world)
        {
            SetPoints(Corners(new Vector3(-height / 2, -radius, -radius), new Vector3(height / 2, radius, radius)), orient, pos);
        }
    }

    /// <summary>The convex hull of a point cloud, or of the mesh vertices of the entities on a node.</summary>
    public class ConvexHull : Collision
    {
        public ConvexHull(World world, Vector3[] verts, Quaternion orient, float tolerance) : base(world)
        {
            SetPoints(verts, orient, Vector3.ZERO);
        }

        /// <summary>The vertices of the node's entities, scaled by the node's scale.</summary>
        public ConvexHull(World world, SceneNode node, float tolerance) : base(world)
        {
            SetPoints(MeshPoints.Of(node, false), Quaternion.IDENTITY, Vector3.ZERO);
        }
    }

    /// <summary>A static triangle mesh; contacts use the bounds of its vertices.</summary>
    public class TreeCollision : Collision
    {
        public TreeCollision(World world) : base(world) { }

        public TreeCollision(World world, Vector3[] vertices, IndexData indexData, bool optimize) : base(world)
        {
            SetPoints(vertices ?? new Vector3[0], Quaternion.IDENTITY, Vector3.ZERO);
        }

        internal void SetVertices(IList<Vector3> vertices) { SetPoints(vertices, Quaternion.IDENTITY, Vector3.ZERO); }
    }

    /// <summary>Builds a tree collision from the entities on a node and its children.</summary>
    public class TreeCollisionSceneParser : TreeCollision
    {
        public TreeCollisionSceneParser(World world) : base(world) { }

        public void parseScene(SceneNode startNode)
        {
            SetVertices(MeshPoints.Of(startNode, true));
        }
    }

    /// <summary>Saves and loads a tree collision's vertices (count, then x y z floats).</summary>
    public class TreeCollisionSerializer
    {
        public void exportTreeCollision(TreeCollision collision, Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(collision.mPoints.Length);
            foreach (Vector3 v in collision.mPoints) { writer.Write(v.x); writer.Write(v.y); writer.Write(v.z); }
            writer.Flush();
        }

        public void importTreeCollision(Stream stream, TreeCollision collision)
        {
            BinaryReader reader = new BinaryReader(stream);
            Vector3[] vertices = new Vector3[reader.ReadInt32()];
            for (int i = 0; i < vertices.Length; i++) vertices[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            collision.SetVertices(vertices);
        }
    }

    /// <summary>Reads vertex positions of the entities attached to a node through the mesh buffers.</summary>
    internal static class MeshPoints
    {
        internal static List<Vector3> Of(SceneNode node, bool children)
        {
            List<Vector3> points = new List<Vector3>();
            Collect(node, Vector3.UNIT_SCALE, Quaternion.IDENTITY, Vector3.ZERO, children, points);
            return points;
        }

        private static void Collect(SceneNode node, Vector3 scale, Quaternion orient, Vector3 pos, bool children, List<Vector3> points)
        {
            scale = scale * node.GetScale();
            SceneNode.ObjectIterator it = node.GetAttachedObjectIterator();
            while (it.MoveNext())
            {
                Entity ent = it.Current as Entity;
                if (ent == null) continue;
                MeshPtr mesh = ent.GetMesh();
                if (mesh.sharedVertexData != null) Read(mesh.sharedVertexData, scale, orient, pos, points);
                for (ushort i = 0; i < mesh.NumSubMeshes; i++)
                {
                    SubMesh sub = mesh.GetSubMesh(i);
                    if (!sub.useSharedVertices && sub.vertexData != null) Read(sub.vertexData, scale, orient, pos, points);
                }
            }
            if (!children) return;
            Node.ChildNodeIterator ci = node.GetChildIterator();
            while (ci.MoveNext())
            {
                SceneNode child = ci.Current as SceneNode;
                if (child != null)
                    Collect(child, scale, orient * child.Orientation, pos + orient * (scale * child.Position), true, points);
            }
        }

        private static unsafe void Read(VertexData data, Vector3 scale, Quaternion orient, Vector3 pos, List<Vector3> points)
        {
            VertexElement elem = data.vertexDeclaration.FindElementBySemantic(VertexElementSemantic.VES_POSITION);
            if (elem == null) return;
            HardwareVertexBufferSharedPtr buf = data.vertexBufferBinding.GetBuffer(elem.Source);
            byte* vertex = (byte*)buf.Lock(HardwareBuffer.LockOptions.HBL_READ_ONLY);
            for (uint i = 0; i < data.vertexCount; i++, vertex += buf.VertexSize)
            {
                float* p;
                elem.BaseVertexPointerToElement(vertex, &p);
                points.Add(orient * (new Vector3(p[0], p[1], p[2]) * scale) + pos);
            }
            buf.Unlock();
        }
    }
}
