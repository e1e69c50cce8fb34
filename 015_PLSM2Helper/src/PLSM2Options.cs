using System.Runtime.InteropServices;

namespace PLSM2Helper
{
    public static class PLSM2Options
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool SetOption(Mogre.SceneManager sceneMgr, string key, Mogre.Camera camera)
        {
            // The camera is passed as a raw native pointer, so the scene manager receives the
            // underlying Ogre object rather than the managed wrapper.
            return sceneMgr.SetOption(key, (void*)(Ogre.Camera*)camera);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool SetOption(Mogre.SceneManager sceneMgr, string key, PagingLandscapeDelegate handler)
        {
            // Only the handler's _native pointer is passed.
            return sceneMgr.SetOption(key, handler._native);
        }
    }
}
