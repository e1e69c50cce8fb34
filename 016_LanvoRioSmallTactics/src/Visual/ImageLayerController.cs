/*
 * Builds a stack of image layers from stage settings under one scaled base node and lets the mouse
 * move them. Left drag picks the nearest draggable layer by ray query and moves it, right drag
 * pans the base node, and the wheel zooms about the cursor. The mouse handlers share the button
 * flags, the last cursor position and the selected layer. Initialize must run first, because zoom,
 * reset and right drag use the base node unchecked. A dragged layer halts at each remove-phase
 * threshold before moving freely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows.Forms;

using Mogre;

using LanvoRio.Media.Input;
using LanvoRio.SmallTactics.Scene;
using LanvoRio.SmallTactics.Core;

namespace LanvoRio.SmallTactics.Visual {
    public class ImageLayerController {
        #region Fields

        /// <summary>
        /// Index 0 is the base image, and every later layer's node is a child of its node.
        /// </summary>
        List<ImageLayer> m_imageLayerList = new List<ImageLayer>();

        bool m_lButtonDown;
        bool m_rButtonDown;
        Vector3 m_mouseDownViewPortCoord = Vector3.ZERO;
        /// <summary>
        /// The last cursor position in viewport units, updated on every move. Drag deltas and the
        /// zoom pivot both use it.
        /// </summary>
        Vector3 m_mouseViewPortCoord = Vector3.ZERO;

        /// <summary>
        /// Mirrors the base node's x and y scale. Move deltas are divided by it to get layer-local
        /// distances.
        /// </summary>
        float m_currentScale = 1.0f;

        /// <summary>
        /// The layer picked on left press, or null while nothing is dragged.
        /// </summary>
        ImageLayer m_selectedImageLayer;

        /// <summary>
        /// Root of all layer nodes. It is null before Initialize and after Terminate.
        /// </summary>
        Mogre.SceneNode m_baseNode;

        #endregion

        #region Properties

        public List<ImageLayer> ImageLayerList {
            get { return m_imageLayerList; }
        }

        public Mogre.SceneNode ImageBaseNode {
            get { return m_baseNode; }
        }

        #endregion
        #region Methods

        public void Initialize(Mogre.SceneManager sceneManager, Mogre.SceneNode parentSceneNode, StageSettingsType stageSettings) {
            // Image 0 is required because the other layers are placed against its node and its
            // height.
            if (stageSettings.ImageList.Image.Length == 0) {
                throw new SmallTacticsExeption("Image list length == 0 in StageSettingsType");
            }

            m_baseNode = parentSceneNode.CreateChildSceneNode();
            m_baseNode.SetScale(m_currentScale, m_currentScale, 1.0f);

            ImageLayer imageLayer;

            // 最初のイメージは3Dの場合原点に置く
            imageLayer = new ImageLayer();
            m_imageLayerList.Add(imageLayer);

            ImageType image = stageSettings.ImageList.Image[0];
            imageLayer.Id = image.id;
            imageLayer.Draggable = false;
            // The LeftBottom origin combined with the half-size shift below centres the base image
            // on the base node.
            imageLayer.ImageVisual = VisualUtil.CreateRectangleManualObject(sceneManager, image.materialName, image.materialName, image.width, image.height, GenerateVertexOrigin.LeftBottom);
            imageLayer.ImageVisual.UserObject = imageLayer;

            // 画像はその横幅、高さの半分だけ位置をずらして置く
            imageLayer.ImageSceneNode = m_baseNode.CreateChildSceneNode(new Vector3(-image.width / 2, -image.height / 2, 0));
            imageLayer.ImageSceneNode.AttachObject(imageLayer.ImageVisual);
            imageLayer.InitialPosition = imageLayer.ImageSceneNode.Position;

            // 2枚めからは全部レイヤーを重ねて置く
            for (int i = 1; i < stageSettings.ImageList.Image.Length; i++) {
                imageLayer = new ImageLayer();
                m_imageLayerList.Add(imageLayer);

                image = stageSettings.ImageList.Image[i];
                imageLayer.Id = image.id;
                // A layer is fixed only when the fixed attribute is present and true.
                if (image.fixedSpecified && image.@fixed) {
                    imageLayer.Draggable = false;
                }
                else {
                    imageLayer.Draggable = true;
                }

                imageLayer.ImageVisual = VisualUtil.CreateRectangleManualObject(sceneManager, image.materialName, image.materialName, image.width, image.height, GenerateVertexOrigin.LeftTop);

                imageLayer.ImageVisual.UserObject = imageLayer;

                // Positions are measured from the base image's left-bottom corner, and adding its
                // height reaches the top-left, so image y counts downward. With base height 600, x
                // 100 and y 50, the layer sits at (100, 550, i × gap).
                imageLayer.ImageSceneNode = m_imageLayerList[0].ImageSceneNode.CreateChildSceneNode(new Vector3(image.x, -image.y + stageSettings.ImageList.Image[0].height, i * Constants.ImageBrowseScene_LayerGap));
                imageLayer.ImageSceneNode.AttachObject(imageLayer.ImageVisual);
                imageLayer.InitialPosition = imageLayer.ImageSceneNode.Position;
            }

            if (stageSettings.ImageGroupList != null) {
                string[] idArray;
                ImageLayer imageLayerOfIndexI;
                ImageLayer imageLayerOfIndexJ;
                foreach (var imageGroup in stageSettings.ImageGroupList.ImageGroup) {
                    // Ids may be split by commas or spaces, and empty pieces are dropped. Each
                    // pair of distinct entries is linked both ways, so in a group of three each
                    // layer lists the other two.
                    idArray = imageGroup.memberIds.Split(new char[]{',', ' '}, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < idArray.Length; i++) {
                        imageLayerOfIndexI = FindImageLayerHavingId(idArray[i]);
                        if (imageLayerOfIndexI == null) {
                            // A missing id is skipped here, and it is warned again by every other
                            // member whose inner loop reaches it.
                            logger.WarnFormat("ImageLayer having id '{0}' not found.", idArray[i]);
                            continue;
                        }

                        for (int j = 0; j < idArray.Length; j++) {
                            if (i == j) {
                                continue;
                            }
                            imageLayerOfIndexJ = FindImageLayerHavingId(idArray[j]);
                            if (imageLayerOfIndexJ == null) {
                                logger.WarnFormat("ImageLayer having id '{0}' not found.", idArray[j]);
                                continue;
                            }
                            imageLayerOfIndexI.GroupMemberList.Add(imageLayerOfIndexJ);
                        }
                    }
                }
                
            }
        }

        ImageLayer FindImageLayerHavingId(string id) {
            foreach (var image in m_imageLayerList) {
                if (image.Id == id) {
                    return image;
                }
            }
            return null;
        }
        public void Terminate(){
            if (m_baseNode == null) {
                return;
            }
            var sceneManager = m_baseNode.Creator;
            
            foreach (var imageLayer in m_imageLayerList) {
                imageLayer.ImageSceneNode.DetachObject(imageLayer.ImageVisual);
                sceneManager.DestroyManualObject(imageLayer.ImageVisual);
                // Each visual is detached and destroyed before its node. The list is then emptied,
                // so the null guard above makes a second call do nothing.
                sceneManager.DestroySceneNode(imageLayer.ImageSceneNode);
            }

            sceneManager.DestroySceneNode(m_baseNode);
            m_baseNode = null;
            m_imageLayerList.Clear();
        }

        public void InjectMouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                Ray ray = AppContext.OgreWindow.Camera.GetCameraToViewportRay(
                    e.X / (float)AppContext.OgreWindow.ClientSize.Width,
                    e.Y / (float)AppContext.OgreWindow.ClientSize.Height);

                RaySceneQuery rayQuery = AppContext.OgreWindow.SceneManager.CreateRayQuery(ray);
                // Hits come nearest first, so the filter picks the closest draggable layer.
                rayQuery.SetSortByDistance(true);
                RaySceneQueryResult rayQueryResult = rayQuery.Execute();
                StringBuilder sb = new StringBuilder();
                foreach (var obj in rayQueryResult) {
                    sb.Append(obj.movable.MovableType);
                    sb.Append(":");
                    sb.Append(obj.movable.Name);
                    sb.Append("; ");
                }
                OverlayManager.Singleton.GetOverlayElement("Framework/Elements/DebugPanel/UserText").Caption = sb.ToString();

                if (rayQueryResult.Count > 0) {
                    var selectedObject = ExtractNearestObjectWithFilter(rayQueryResult);
                    if (selectedObject != null) {
                        m_selectedImageLayer = (ImageLayer)selectedObject;
                        m_selectedImageLayer.BeingDragged = true;
                    }
                }
                AppContext.OgreWindow.SceneManager.DestroyQuery(rayQuery);

                m_lButtonDown = true;
            }
            else if (e.Button == MouseButtons.Right) {
                m_rButtonDown = true;
            }

            // Resets the stored cursor so that the next move's delta starts at the press point.
            m_mouseDownViewPortCoord = WindowCoordsToViewPortCoords(e.Location);
            m_mouseViewPortCoord = m_mouseDownViewPortCoord;
        }

        public void InjectMouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                m_lButtonDown = false;
            }
            else if (e.Button == MouseButtons.Right) {
                m_rButtonDown = false;
            }

            // A release of any button drops the selection, not only the left one.
            if (m_selectedImageLayer != null) {
                m_selectedImageLayer.BeingDragged = false;
                m_selectedImageLayer = null;
            }
        }

        public void InjectMouseMove(object sender, MouseEventArgs e) {
            Vector3 mouseViewPortCoord = WindowCoordsToViewPortCoords(e.Location);
            Vector3 mouseMoveVectorOnWindow = mouseViewPortCoord - m_mouseViewPortCoord;
            // Layers live under the scaled base node, so the screen delta is divided by the scale.
            // At scale 2, a 10-unit cursor move shifts the layer 5 local units, which still shows
            // as 10 on screen.
            Vector3 mouseMoveVector = mouseMoveVectorOnWindow / m_currentScale;

            m_mouseViewPortCoord = mouseViewPortCoord;

            if (m_lButtonDown) {
                if (m_selectedImageLayer != null) {
                    OverlayManager.Singleton.GetOverlayElement("Framework/Elements/DebugPanel/UserText3").Caption = "RemovePhase: " + m_selectedImageLayer.RemovePhase.ToString();
                    // Until the last threshold is passed the stopper governs movement; after that
                    // the layer follows the cursor freely.
                    if (m_selectedImageLayer.RemovePhase < Constants.ImageBrowseScene_RemovePhaseUpDistances.Length) {
                        MoveImageLayerWithStopper(mouseMoveVector);
                    }
                    else {
                        m_selectedImageLayer.TranslateAsGroup(mouseMoveVector);
                    }
                }
            }
            else if (m_rButtonDown) {
                // Panning uses the unscaled delta because the base node's position is in its
                // parent's units.
                m_baseNode.Position += mouseMoveVectorOnWindow;
            }
        }

        public void InjectMouseWheel(object sender, MouseEventArgs e) {
            // A zero delta also zooms out.
            if (e.Delta > 0) {
                DoZoom();
            }
            else {
                DoWipe();
            }
        }

        public float ImageScale {
            get {
                return m_currentScale;
            }
            set {
                m_currentScale = value;
                // Before Initialize the value is only stored, and Initialize applies it to the new
                // base node.
                if (m_baseNode != null) {
                    Vector3 scaleVector = new Vector3(m_currentScale, m_currentScale, 1.0f);
                    m_baseNode.SetScale(scaleVector);
                }
            }
        }

        /// <summary>
        /// Zooms around the cursor: the offset from the base node to the cursor grows by the scale
        /// factor, and the node moves back by the growth. With factor 1.25 and the cursor 100 away,
        /// the node shifts 25 away from it.
        /// </summary>
        public void DoZoom() {
            Vector3 currentScale = m_baseNode.GetScale();
            float scalarFactor = currentScale.x * Constants.ImageBrowseScene_ScaleFactor;
            // A step past the maximum is dropped, not clamped, so the scale stays at the last step
            // inside the range.
            if (scalarFactor > Constants.ImageBrowseScene_MaxScale) {
                return;
            }
            Vector3 scaleFactor = new Vector3(scalarFactor, scalarFactor, 1f);
            m_currentScale = scalarFactor;

            m_baseNode.SetScale(scaleFactor);

            Vector3 mouseVector = m_mouseViewPortCoord - m_baseNode.Position;

            Vector3 currentMouseVector = mouseVector * Constants.ImageBrowseScene_ScaleFactor;

            Vector3 moveVector = currentMouseVector - mouseVector;

            m_baseNode.Position -= moveVector;
        }

        /// <summary>
        /// Mirrors DoZoom. The cursor offset shrinks by the factor and the node moves toward the
        /// cursor by the difference. With factor 1.25 and the cursor 100 away, the offset becomes
        /// 80 and the node shifts 20 toward the cursor. A step below the minimum is dropped.
        /// </summary>
        public void DoWipe() {
            Vector3 currentScale = m_baseNode.GetScale();
            float scalarFactor = currentScale.x / Constants.ImageBrowseScene_ScaleFactor;
            if (scalarFactor < Constants.ImageBrowseScene_MinScale) {
                return;
            }
            Vector3 scaleFactor = new Vector3(scalarFactor, scalarFactor, 1f);
            m_currentScale = scalarFactor;

            m_baseNode.SetScale(scaleFactor);

            Vector3 mouseVector = m_mouseViewPortCoord - m_baseNode.Position;

            Vector3 currentMouseVector = mouseVector / Constants.ImageBrowseScene_ScaleFactor;

            Vector3 moveVector = currentMouseVector - mouseVector;

            m_baseNode.Position -= moveVector;
        }

        /// <summary>
        /// Restores each layer's local position and phase state and clears the pan. The zoom scale
        /// is kept.
        /// </summary>
        public void DoReset() {
            foreach (var imageLayer in m_imageLayerList) {
                imageLayer.ImageSceneNode.Position = imageLayer.InitialPosition;
                imageLayer.RemovePhase = 0;
                imageLayer.BeingDragged = false;
                imageLayer.PrevPhaseMoveVector = Vector3.ZERO;
            }
            m_baseNode.Position = Vector3.ZERO;
        }

        /// <summary>
        /// After the first phase, a move more than 120 degrees from the last recorded phase
        /// displacement is ignored (normalised dot product below -0.5). This stops the layer being
        /// pushed back toward its start.
        /// </summary>
        void MoveImageLayerWithStopper(Vector3 mouseMoveVector) {
            if (m_selectedImageLayer.RemovePhase != 0) {
                Vector3 prevPhaseMoveVector = m_selectedImageLayer.PrevPhaseMoveVector;
                if (prevPhaseMoveVector.NormalisedCopy.DotProduct(mouseMoveVector.NormalisedCopy) < -0.5f) {
                    return;
                }
                else {
                    m_selectedImageLayer.TranslateAsGroup(mouseMoveVector);
                }
            }
            else {
                m_selectedImageLayer.TranslateAsGroup(mouseMoveVector);
            }

            Vector3 initialPositionVector = m_selectedImageLayer.ImageSceneNode.Position - m_selectedImageLayer.InitialPosition;

            // Crossing the current threshold pulls the layer back onto it and advances the phase.
            // With threshold 30 and displacement 34, the layer moves back 4 to sit at 30. The
            // caller keeps RemovePhase below the array length, so the inner check holds here.
            if (initialPositionVector.Length > Constants.ImageBrowseScene_RemovePhaseUpDistances[m_selectedImageLayer.RemovePhase]) {
                if (m_selectedImageLayer.RemovePhase < Constants.ImageBrowseScene_RemovePhaseUpDistances.Length) {
                    float offset = initialPositionVector.Length - Constants.ImageBrowseScene_RemovePhaseUpDistances[m_selectedImageLayer.RemovePhase];
                    // 超えた分戻す
                    m_selectedImageLayer.TranslateAsGroup(-offset * initialPositionVector.NormalisedCopy);
                }
                // The displacement before the pull-back becomes the reference direction for the
                // next phase's back-move check.
                m_selectedImageLayer.PrevPhaseMoveVector = initialPositionVector;
                m_selectedImageLayer.RemovePhase++;
            }
        }

        /// <summary>
        /// Maps pixels to orthographic units with y flipped to a bottom-left origin. With ortho
        /// width 800 on a 400-pixel client, x 100 becomes 200. With ortho height 600 on a 300-pixel
        /// client, y 50 becomes 500.
        /// </summary>
        Vector3 WindowCoordsToViewPortCoords(System.Drawing.Point windowCoords) {
            float viewportCoordX = AppContext.OgreWindow.Camera.OrthoWindowWidth / AppContext.OgreWindow.ClientSize.Width * windowCoords.X;
            float viewportCoordY = AppContext.OgreWindow.Camera.OrthoWindowHeight / AppContext.OgreWindow.ClientSize.Height * (AppContext.OgreWindow.ClientSize.Height - windowCoords.Y);

            return new Vector3(viewportCoordX, viewportCoordY, 0);
        }

        object ExtractNearestObjectWithFilter(RaySceneQueryResult rayQueryResult) {
            object selectedObject = null;
            foreach (RaySceneQueryResultEntry entry in rayQueryResult) {
                // Non-draggable layers, the base image among them, are passed over so a fixed
                // layer in front does not block one behind it. The result is null if no draggable
                // layer was hit.
                if (entry.movable.UserObject is ImageLayer && (entry.movable.UserObject as ImageLayer).Draggable) {
                    selectedObject = entry.movable.UserObject;
                    break;
                }
            }

            return selectedObject;
        }

        public void Update(float delta) {
            // The loop starts at 1, so the base image is never updated.
            for (int i = 1; i < m_imageLayerList.Count; i++) {
                m_imageLayerList[i].Update(delta);
            }
        }


        #endregion

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
