// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>
    /// Makes the manager singletons afresh (a new Root starts with empty registries) and
    /// removes a resource group's resources from every manager.
    /// </summary>
    internal static class Managers
    {
        internal static void CreateAll()
        {
            new ResourceGroupManager();
            new MaterialManager();
            new TextureManager();
            new MeshManager();
            new SkeletonManager();
            new FontManager();
            new GpuProgramManager();
            new CompositorManager();
            new ParticleSystemManager();
            new OverlayManager();
        }

        internal static void RemoveGroup(string group)
        {
            MaterialManager.Singleton.RemoveGroup(group);
            TextureManager.Singleton.RemoveGroup(group);
            MeshManager.Singleton.RemoveGroup(group);
            SkeletonManager.Singleton.RemoveGroup(group);
            FontManager.Singleton.RemoveGroup(group);
            GpuProgramManager.Singleton.RemoveGroup(group);
            CompositorManager.Singleton.RemoveGroup(group);
        }
    }
}
