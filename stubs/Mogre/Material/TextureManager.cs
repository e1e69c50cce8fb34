// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>Textures by name; loading reads the image's size from the resource file.</summary>
    public class TextureManager : ResourceManager
    {
        private static TextureManager sSingleton;

        internal TextureManager()
        {
            sSingleton = this;
            DefaultNumMipmaps = 5;
        }

        public static TextureManager Singleton { get { return sSingleton ?? new TextureManager(); } }

        public int DefaultNumMipmaps { get; set; }

        internal TexturePtr GetByName(string name) { return (TexturePtr)Find(name); }

        internal TexturePtr Load(string name, string group) { return Load(name, group, TextureType.TEX_TYPE_2D, DefaultNumMipmaps); }

        public TexturePtr Load(string name, string group, TextureType texType, int numMipmaps, float gamma = 1f)
        {
            TexturePtr tex = GetByName(name);
            if (tex != null) return tex;
            using (DataStreamPtr stream = ResourceGroupManager.Singleton.OpenResource(name, group))
            {
                tex = new TexturePtr(name, group);
                tex.ReadSize(stream.Stream);
            }
            Register(tex).Load();
            return tex;
        }
    }
}
