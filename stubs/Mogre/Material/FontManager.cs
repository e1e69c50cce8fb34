// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A font as declared by a .fontdef script; its glyphs are not read.</summary>
    public class Font : ResourcePtr
    {
        internal Font(string name, string group) : base(name, group) { }

        /// <summary>1, as Ogre gives for a glyph the font does not define (no glyph is defined here).</summary>
        public float GetGlyphAspectRatio(uint id) { return 1f; }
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

        public FontPtr GetByName(string name) { return (FontPtr)Find(name); }

        internal FontPtr Create(string name, string group)
        {
            return Register(new FontPtr(name, group));
        }
    }
}
