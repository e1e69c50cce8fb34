/*
 * Bundles what is needed to build one new mesh piece: a name, its vertices, the parent's
 * orientation, position and scale, and the hit point, direction, impulse location and x offset.
 * The constructor only copies its arguments into these public fields.
 */
using System.Collections.Generic;

namespace IxmeRen
{
    public struct MeshAdd
    {
        public Mogre.Quaternion parentOrientation;
        public Mogre.Vector3 parentPosition;
        public Mogre.Vector3 parentScale;
        public string name;
        /// <summary>
        /// Copying the struct copies only this list reference, so the copies share one list.
        /// </summary>
        public List<VertexInfo> verts;
        public float xDiff;
        public Mogre.Vector3 direction;
        public Mogre.Vector3 hit;
        public Mogre.Vector3 impulseLocation;
        public MeshAdd(string name, List<VertexInfo> verts, float xDiff,
            Mogre.Vector3 direction, Mogre.Vector3 hit,
            Mogre.Quaternion parentOrientation,
            Mogre.Vector3 parentPosition,
            Mogre.Vector3 parentScale,
            Mogre.Vector3 impulseLocation)
        {
            this.name = name;
            this.verts = verts;
            this.xDiff = xDiff;
            this.direction = direction;
            this.hit = hit;
            this.parentOrientation = parentOrientation;
            this.parentPosition = parentPosition;
            this.parentScale = parentScale;
            this.impulseLocation = impulseLocation;
        }
    }
}
