/*
 * Static helpers for Ogre scene objects. CreateRectangleManualObject builds a textured quad as a
 * triangle fan, and GenerateVertex picks which corner, or the center, sits at the local origin.
 * The Destroy methods tear down manual objects, scene nodes and animations. ParseCoordinate2 reads
 * an "x, y" pair, and SetupOrthoCamera frames an orthographic view whose area starts at the
 * origin.
 */
using System;
using log4net;
using LogManager = log4net.LogManager;
using Mogre;
using System.Reflection;

namespace LanvoRio.SmallTactics.Visual
{
    public class VisualUtil
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 四角形のManualObjectを生成します。
        /// </summary>
        /// <param name="materialName">指定のマテリアル(テクスチャ)</param>
        /// <param name="width">四角形の幅</param>
        /// <param name="height">四角形の高さ</param>
        /// <param name="vertexOrigin">描画の原点</param>
        public static ManualObject CreateRectangleManualObject(SceneManager sceneManager, string name, string materialName, float width, float height, GenerateVertexOrigin vertexOrigin)
        {
            // Returns null instead of throwing when sceneManager is null, so callers must check
            // the result.
            if (sceneManager == null)
            {
                logger.Error("Couldn't create ManualObject. Reason: sceneManager == null");
                return null;
            }

            ManualObject imageVisual = sceneManager.CreateManualObject(name);
            imageVisual.EstimateVertexCount(4);
            // A fan of four vertices forms two triangles, (0,1,2) and (0,2,3), which together
            // cover the quad.
            imageVisual.Begin(materialName, RenderOperation.OperationTypes.OT_TRIANGLE_FAN);
            VisualUtil.GenerateVertex(imageVisual, width, height, vertexOrigin);
            imageVisual.End();

            imageVisual.CastShadows = false;

            return imageVisual;
        }

        /// <summary>
        /// Shared log text for the three vertex generators when manualObject is null.
        /// </summary>
        private static string ErrorMessage = "Couldn't generate vertex. Reason: manualObject == null";

        public static void GenerateVertex(ManualObject manualObject, float width, float height, GenerateVertexOrigin origin)
        {
            // An origin other than these three adds no vertices.
            if (origin == GenerateVertexOrigin.LeftTop)
            {
                GenerateVertexLeftTop(manualObject, width, height);
            }
            else if (origin == GenerateVertexOrigin.LeftBottom)
            {
                GenerateVertexLeftBottom(manualObject, width, height);
            }
            else if (origin == GenerateVertexOrigin.Center)
            {
                GenerateVertexCenter(manualObject, width, height);
            }
        }

        private static void GenerateVertexLeftTop(ManualObject manualObject, float width, float height)
        {
            if (manualObject == null)
            {
                logger.Error(ErrorMessage);
                return;
            }

            // Vertices run bottom-left, bottom-right, top-right, top-left, counterclockwise seen
            // from +Z to match the UNIT_Z normal. V is 1 at the bottom, so the texture shows
            // upright. Here the top-left corner is the origin: width 4 and height 2 give (0,-2),
            // (4,-2), (4,0) and (0,0).
            manualObject.Position(new Vector3(0.0f, -height, 0.0f));
            manualObject.TextureCoord(0.0f, 1.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(width, -height, 0.0f));
            manualObject.TextureCoord(1.0f, 1.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(width, 0.0f, 0.0f));
            manualObject.TextureCoord(1.0f, 0.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(0.0f, 0.0f, 0.0f));
            manualObject.TextureCoord(0.0f, 0.0f);
            manualObject.Normal(Vector3.UNIT_Z);
        }

        private static void GenerateVertexLeftBottom(ManualObject manualObject, float width, float height)
        {
            if (manualObject == null)
            {
                logger.Error(ErrorMessage);
                return;
            }

            // The bottom-left corner is the origin, so the quad spans 0 to width on X and 0 to
            // height on Y.
            manualObject.Position(new Vector3(0.0f, 0.0f, 0.0f));
            manualObject.TextureCoord(0.0f, 1.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(width, 0.0f, 0.0f));
            manualObject.TextureCoord(1.0f, 1.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(width, height, 0.0f));
            manualObject.TextureCoord(1.0f, 0.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(0.0f, height, 0.0f));
            manualObject.TextureCoord(0.0f, 0.0f);
            manualObject.Normal(Vector3.UNIT_Z);
        }

        private static void GenerateVertexCenter(ManualObject manualObject, float width, float height)
        {
            if (manualObject == null)
            {
                logger.Error(ErrorMessage);
                return;
            }

            // The quad is centered on the origin: width 4 and height 2 span -2 to 2 on X and -1 to
            // 1 on Y.
            manualObject.Position(new Vector3(-width / 2.0f, -height / 2.0f, 0.0f));
            manualObject.TextureCoord(0.0f, 1.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(width / 2.0f, -height / 2.0f, 0.0f));
            manualObject.TextureCoord(1.0f, 1.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(width / 2.0f, height / 2.0f, 0.0f));
            manualObject.TextureCoord(1.0f, 0.0f);
            manualObject.Normal(Vector3.UNIT_Z);

            manualObject.Position(new Vector3(-width / 2.0f, height / 2.0f, 0.0f));
            manualObject.TextureCoord(0.0f, 0.0f);
            manualObject.Normal(Vector3.UNIT_Z);
        }

        public static void DestroyManualObject(ManualObject manualObject)
        {
            if (manualObject == null)
            {
                logger.Warn("Couldn't destroy ManualObject. Reason: manualObject == null");
                return;
            }

            // The object must be attached to a node. It is detached first, then destroyed by the
            // scene manager that created that node.
            SceneNode parentSceneNode = manualObject.ParentSceneNode;
            parentSceneNode.DetachObject(manualObject);
            parentSceneNode.Creator.DestroyManualObject(manualObject);
        }
        public static void DestroySceneNode(SceneNode sceneNode)
        {
            // The node is destroyed through its parent by name, so it must have a parent.
            sceneNode.ParentSceneNode.RemoveAndDestroyChild(sceneNode.Name);
        }

        /// <summary>
        /// Animation、AnimationStateのデストラクタ
        /// </summary>
        public static void DestroyAnimation(SceneManager sceneManager, string animationName)
        {
            if (sceneManager == null)
            {
                logger.Warn("Couldn't destroy Animation & AnimationState. Reason: sceneManager == null");
                return;
            }

            // The animation state is destroyed before the animation of the same name.
            sceneManager.DestroyAnimationState(animationName);
            sceneManager.DestroyAnimation(animationName);
        }

        public static Vector2 ParseCoordinate2(string coordinate2)
        {
            try
            {
                // Example: "12, 34" gives (12, 34), and extra parts, as in "1,2,3", are ignored. A
                // null string, a missing comma or a part that is not an integer is logged and
                // yields the default zero vector.
                string[] coordinate = coordinate2.Split(',');
                int x = int.Parse(coordinate[0].Trim());
                int y = int.Parse(coordinate[1].Trim());

                return new Vector2(x, y);
            }
            catch (Exception e)
            {
                logger.ErrorFormat("Parse failed. coordinate2: {0} Exception: {1}", coordinate2, e.ToString());
                return new Vector2();
            }
        }

        public static void SetupOrthoCamera(Camera camera, float width, float height, float depth)
        {
            //正射影モードに設定
            camera.ProjectionType = ProjectionType.PT_ORTHOGRAPHIC;

            //表示範囲の幅と高さを指定
            camera.OrthoWindowWidth = width;
            camera.OrthoWindowHeight = height;

            //カメラを上から見下ろす位置に移動
            camera.Position = new Vector3(width / 2, height / 2, depth);
            // With identity orientation an Ogre camera looks down -Z. Placing it at half the width
            // and height makes the view cover 0 to width on X and 0 to height on Y. For 800 by 600
            // the camera sits at (400, 300, depth).
            camera.Orientation = Quaternion.IDENTITY;
        }
    }
}
