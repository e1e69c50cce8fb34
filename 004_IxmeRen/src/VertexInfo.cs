/*
 * Holds one vertex's position, normal, texture coordinate, index vector and origPosition, with
 * comparers that order vertices by x or by y position.
 */
using System.Collections.Generic;
using Mogre;

namespace IxmeRen {
    public class VertexInfo {
        /// <summary>
        /// The copy takes position, normal, texCoord and index; origPosition keeps its default
        /// value.
        /// </summary>
        public VertexInfo Clone() {
            VertexInfo info = new VertexInfo();
            info.position = position;
            info.normal = normal;
            info.texCoord = texCoord;
            info.index = index;
            return info;
        }
        public Vector3 position;
        public Vector3 origPosition;
        public Vector3 normal;
        public Vector2 texCoord;
        public Vector3 index;

        public class SortByX : IComparer<VertexInfo> {
            #region IComparer<VertexInfo> Members

            /// <summary>
            /// Equal x gives 0, so a sort with this comparer leaves vertices that share an x in no
            /// defined order.
            /// </summary>
            int IComparer<VertexInfo>.Compare(VertexInfo x, VertexInfo y) {
                if (x.position.x == y.position.x) return 0;
                if (x.position.x < y.position.x) return -1;
                else return 1;
            }

            #endregion
        }

        public class SortByY : IComparer<VertexInfo> {
            #region IComparer<VertexInfo> Members

            int IComparer<VertexInfo>.Compare(VertexInfo x, VertexInfo y) {
                if (x.position.y == y.position.y) return 0;
                if (x.position.y < y.position.y) return -1;
                else return 1;
            }

            #endregion
        }
    }
}
