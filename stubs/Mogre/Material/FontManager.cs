// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A font as declared by a .fontdef script; glyph aspect ratios as set (1 when not set).</summary>
    public class Font : ResourcePtr
    {
        private readonly System.Collections.Generic.Dictionary<uint, float> mAspect = new System.Collections.Generic.Dictionary<uint, float>();

        internal Font(string name, string group) : base(name, group)
        {
            Source = "";
        }

        internal FontType Type { get; set; }
        internal string Source { get; set; }
        internal float TrueTypeSize { get; set; }
        internal uint TrueTypeResolution { get; set; }

        public float GetGlyphAspectRatio(uint id)
        {
            float r;
            return mAspect.TryGetValue(id, out r) ? r : 1f;
        }
    }

    /// <summary>The handle callers hold on a font (the font itself here).</summary>
    public class FontPtr : Font
    {
        internal FontPtr(string name, string group) : base(name, group) { }

        public Font Target { get { return this; } }
    }

    /// <summary>Fonts by name.</summary>
    public class FontManager : ResourceManager
    {
        private static FontManager sSingleton;

        internal FontManager() { sSingleton = this; }

        public static FontManager Singleton { get { return sSingleton ?? new FontManager(); } }

        public new FontPtr GetByName(string name) { return (FontPtr)Find(name); }

        internal FontPtr Create(string name, string group)
        {
            return Register(new FontPtr(name, group));
        }
    }
}
