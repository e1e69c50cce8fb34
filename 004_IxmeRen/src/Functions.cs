namespace IxmeRen
{
    using System;
    using System.Windows.Forms;

    using Mogre;

    public static class Functions
    {
        /// <summary>
        /// Checks to see if the mouse has clicked on anything
        /// by firing a ray from where the mouse was.
        /// </summary>
        public static bool Clicked(EngineGameState gameState, int mx, int my)
        {
            // ActualWidth and ActualHeight are in pixels; a zero-sized viewport would make the
            // divisions below produce infinity or NaN.
            var width = gameState.Viewport.ActualWidth;
            var height = gameState.Viewport.ActualHeight;

            // Normalises the mouse position to the 0..1 range the camera ray expects, e.g. mx 400
            // on an 800-wide viewport gives 0.5.
            var viewportX = (float)mx / (float)width;
            var viewportY = (float)my / (float)height;

            var mouseRay = gameState.Camera.GetCameraToViewportRay(viewportX, viewportY);

            // Perform a ray cast
            RaySceneQuery query = gameState.SceneMgr.CreateRayQuery(mouseRay);
            RaySceneQueryResult result = query.Execute();

            // A negative value means no hit has been recorded yet, so the first entry is never
            // skipped.
            var shortest_distance = -1.0f;

            foreach (var entry in result)
            {
                // If there is a newer entry, but its not as close, exit
                if (shortest_distance >= 0.0f && shortest_distance < entry.distance)
                {
                    break;
                }

                // If the object is an entity
                if (entry.movable != null && entry.movable.MovableType.CompareTo("Entity") == 0)
                {
                    var me = (Entity)(entry.movable);
                }
            }

            var hit = result.Count > 0;
            result.Dispose();
            query.Dispose();

            // Count was read before Dispose, so the answer does not depend on the disposed result.
            return hit;
        }

        public static string GetResourceDirectory(string group, string filename)
        {
            ResourceGroupManager mgr = ResourceGroupManager.Singleton;
            FileInfoListPtr ptr = mgr.FindResourceFileInfo(group, filename);

            // Either a null target or an empty list means the file is not in the group, and null
            // is returned.
            if (ptr.Target == null)
                return null;

            FileInfoList files = ptr.Target;

            if (files.IsEmpty)
                return null;

            FileInfo_NativePtr info = files[0];
            string path = info.archive.Name;

            // Guarantees a trailing slash so callers can append a filename directly, e.g. "media"
            // becomes "media/".
            if (!path.EndsWith("/"))
                path = path + "/";

            return path;
        }

        public static string GetResourcePath(string group, string filename)
        {
            ResourceGroupManager mgr = ResourceGroupManager.Singleton;
            FileInfoListPtr ptr = mgr.FindResourceFileInfo(group, filename);

            if (ptr.Target == null)
                return null;

            FileInfoList files = ptr.Target;

            if (files.IsEmpty)
                return null;

            FileInfo_NativePtr info = files[0];
            string path = info.archive.Name;
            // A slash is always inserted, so an archive name already ending in "/" yields a
            // doubled separator.
            path = path + "/" + filename;

            return path;
        }

        public static float Distance(Vector3 v1, Vector3 v2)
        {
            return (v1 - v2).Length;
        }
        /// <summary>
        /// Flattens both points onto the XZ plane, e.g. (0,5,0) and (3,0,4) are 5 apart regardless
        /// of height.
        /// </summary>
        public static float DistanceWithoutY(Vector3 v1, Vector3 v2)
        {
            // Vector3 is a struct passed by value, so zeroing y here leaves the caller's vectors
            // untouched.
            v1.y = 0;
            v2.y = 0;
            return (v1 - v2).Length;
        }
    }
}
