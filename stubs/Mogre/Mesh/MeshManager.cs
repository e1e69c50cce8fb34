// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>Meshes by name: read from resource files (see MeshSerializer), made in code, or Ogre's prefabs.</summary>
    public class MeshManager : ResourceManager
    {
        private static MeshManager sSingleton;

        internal MeshManager() { sSingleton = this; }

        public static MeshManager Singleton { get { return sSingleton ?? new MeshManager(); } }

        public MeshPtr GetByName(string name) { return (MeshPtr)Find(name); }

        /// <summary>The mesh of that name, read from its file in the group when not loaded yet.</summary>
        public MeshPtr Load(string filename, string groupName)
        {
            MeshPtr mesh = GetByName(filename);
            if (mesh != null) return mesh;
            LogManager.Singleton.LogMessage("Mesh: Loading " + filename + ".");
            using (DataStreamPtr stream = ResourceGroupManager.Singleton.OpenResource(filename, groupName))
            {
                mesh = new MeshPtr(filename, groupName);
                new MeshSerializer().ImportMesh(stream, mesh);
            }
            Register(mesh).Load();
            return mesh;
        }

        internal MeshPtr CreateManual(string name, string groupName)
        {
            return Register(new MeshPtr(name, groupName));
        }

        /// <summary>Ogre's prefab meshes: a 100-unit cube, a sphere of radius 50, a 200x200 plane.</summary>
        internal MeshPtr GetPrefab(string name)
        {
            MeshPtr mesh = GetByName(name);
            if (mesh != null) return mesh;
            mesh = CreateManual(name, ResourceGroupManager.INTERNAL_RESOURCE_GROUP_NAME);
            mesh.CreateSubMesh();
            if (name == "Prefab_Plane") mesh._setBounds(new AxisAlignedBox(-100, -100, 0, 100, 100, 0));
            else mesh._setBounds(new AxisAlignedBox(-50, -50, -50, 50, 50, 50));
            mesh.Load();
            return mesh;
        }
    }
}
