/*
 * Represents a draggable image with a scene node, a rest position and a group of layers that move
 * and change state with it. Setting BeingDragged or RemovePhase, or calling TranslateAsGroup,
 * copies the change to each member's own field or node, one level deep. Update springs a layer
 * that is not being dragged back toward InitialPosition.
 */
using System.Collections.Generic;
using Mogre;

namespace LanvoRio.SmallTactics.Visual
{
    public class ImageLayer
    {
        public string Id { get; set; }

        public SceneNode ImageSceneNode { get; set; }

        public Vector3 InitialPosition { get; set; }

        public ManualObject ImageVisual { get; set; }

        private List<ImageLayer> m_groupMemberList = new List<ImageLayer>();
        public List<ImageLayer> GroupMemberList { get { return m_groupMemberList; } }

        private bool m_beingDragged; 
        public bool BeingDragged
        {
            get
            {
                return m_beingDragged;
            }
            set
            {
                m_beingDragged = value;
                foreach (ImageLayer layer in GroupMemberList)
                {
                    // The setter writes the member's field, not its property, so the member's own
                    // group is not touched.
                    layer.m_beingDragged = value;
                }
            }
        }

        public Vector3 PrevPhaseMoveVector { get; set; }

        private int m_removePhase;
        public int RemovePhase 
        {
            get 
            {
                return m_removePhase;
            } 
            set 
            {
                m_removePhase = value;
                foreach (ImageLayer layer in GroupMemberList)
                {
                    layer.m_removePhase = value;
                }
            } 
        }

        public bool Draggable { get; set; }

        public ImageLayer()
        {
            this.BeingDragged = false;
            this.PrevPhaseMoveVector = Vector3.ZERO;
        }

        public void Update(float delta)
        {
            // Spring-back runs only when the phase is not -1 and is below the number of configured
            // up distances.
            if (m_removePhase != -1 && !BeingDragged && m_removePhase < Constants.ImageBrowseScene_RemovePhaseUpDistances.Length)
            {
                Vector3 toMove = this.InitialPosition - this.ImageSceneNode.Position;
                // Each frame covers SpringConstant * delta of the remaining gap; at 0.1, a 20-unit
                // gap becomes 18. Within 1 unit the layer snaps home, and the phase resets on this
                // layer only.
                this.ImageSceneNode.Position += toMove * Constants.ImageBrowseScene_SpringConstant * delta;

                if ((this.ImageSceneNode.Position - this.InitialPosition).Length <= 1.0f)
                {
                    this.ImageSceneNode.Position = this.InitialPosition;
                    this.m_removePhase = 0;
                    this.PrevPhaseMoveVector = Vector3.ZERO;
                }
            }
        }

        public void TranslateAsGroup(Vector3 moveVector)
        {
            this.ImageSceneNode.Position += moveVector;
            foreach (ImageLayer layer in this.GroupMemberList)
            {
                layer.ImageSceneNode.Position += moveVector;
            }
        }
    }
}
