// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>A text element: caption, font, character height, colours and alignment as set.</summary>
    public class TextAreaOverlayElement : OverlayElement
    {
        public enum Alignment { Left, Right, Center }

        private string mFontName = "";

        internal TextAreaOverlayElement(string name) : base("TextArea", name)
        {
            CharHeight = 0.02f;
            ColourTop = ColourValue.White;
            ColourBottom = ColourValue.White;
        }

        public float CharHeight { get; set; }
        public ColourValue ColourTop { get; set; }
        public ColourValue ColourBottom { get; set; }
        internal Alignment TextAlignment { get; private set; }

        /// <summary>The font; a name no font has is an error, as in Ogre.</summary>
        public string FontName
        {
            get { return mFontName; }
            set
            {
                if (FontManager.Singleton.GetByName(value) == null)
                    throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Could not find font " + value, "TextAreaOverlayElement::setFontName");
                mFontName = value;
            }
        }

        public void SetAlignment(Alignment a) { TextAlignment = a; }

        internal override bool SetParameter(string name, string value)
        {
            switch (name)
            {
                case "char_height": CharHeight = ScriptNames.ParseFloat(value); return true;
                case "font_name": FontName = value; return true;
                case "colour_top": ColourTop = ScriptNames.ParseColour(value); return true;
                case "colour_bottom": ColourBottom = ScriptNames.ParseColour(value); return true;
                case "alignment":
                    SetAlignment(value == "center" ? Alignment.Center : (value == "right" ? Alignment.Right : Alignment.Left));
                    return true;
            }
            // colour and space_width, which Ogre's text area accepts, are not handled here and
            // fall through to the base, which gives false.
            return base.SetParameter(name, value);
        }

        internal override void CopyFromTemplate(OverlayElement template)
        {
            base.CopyFromTemplate(template);
            TextAreaOverlayElement t = template as TextAreaOverlayElement;
            if (t == null) return;
            CharHeight = t.CharHeight;
            ColourTop = t.ColourTop;
            ColourBottom = t.ColourBottom;
            TextAlignment = t.TextAlignment;
            mFontName = t.mFontName;
        }
    }
}
