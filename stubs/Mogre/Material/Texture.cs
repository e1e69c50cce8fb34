// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.IO;

namespace Mogre
{
    /// <summary>A texture; its size comes from its image file.</summary>
    public class Texture : ResourcePtr
    {
        internal Texture(string name, string group) : base(name, group) { }

        public uint Width { get; internal set; }
        public uint Height { get; internal set; }
        internal override uint Size { get { return Width * Height * 4; } }

        /// <summary>Reads the image's width and height (formats System.Drawing knows).</summary>
        internal void ReadSize(Stream stream)
        {
            System.Drawing.Image img;
            try
            {
                img = System.Drawing.Image.FromStream(stream, false, false);
            }
            catch (System.ArgumentException)
            {
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INTERNAL_ERROR, "Unable to load image " + Name, "Image::load");
            }
            using (img)
            {
                Width = (uint)img.Width;
                Height = (uint)img.Height;
            }
        }
    }

    /// <summary>The handle callers hold on a texture (the texture itself here).</summary>
    public class TexturePtr : Texture
    {
        internal TexturePtr(string name, string group) : base(name, group) { }
    }
}
