// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A texture unit of a pass: texture frame names and the blend settings the code sets.</summary>
    public class TextureUnitState
    {
        private List<string> mFrames = new List<string>();

        internal TextureUnitState(Pass parent)
        {
            Parent = parent;
            TextureType = TextureType.TEX_TYPE_2D;
        }

        internal Pass Parent { get; private set; }
        internal TextureType TextureType { get; private set; }
        public bool IsCubic { get; private set; }
        public float AnimationDuration { get; private set; }

        public string TextureName { get { return mFrames.Count > 0 ? mFrames[0] : ""; } }
        public uint NumFrames { get { return (uint)mFrames.Count; } }
        public string GetFrameTextureName(uint frame) { return frame < mFrames.Count ? mFrames[(int)frame] : ""; }
        public bool IsBlank { get { return mFrames.Count == 0 || mFrames[0].Length == 0; } }
        public bool Is3D() { return TextureType == TextureType.TEX_TYPE_CUBE_MAP; }

        internal void SetTextureName(string name) { SetTextureName(name, TextureType.TEX_TYPE_2D); }

        internal void SetTextureName(string name, TextureType type)
        {
            mFrames = new List<string>();
            if (!string.IsNullOrEmpty(name)) mFrames.Add(name);
            TextureType = type;
            IsCubic = type == TextureType.TEX_TYPE_CUBE_MAP;
            AnimationDuration = 0;
        }

        /// <summary>Frames are "base_0.ext" ... "base_{n-1}.ext".</summary>
        internal void SetAnimatedTextureName(string name, uint numFrames, float duration = 0)
        {
            mFrames = new List<string>();
            int dot = name.LastIndexOf('.');
            string baseName = dot < 0 ? name : name.Substring(0, dot);
            string ext = dot < 0 ? "" : name.Substring(dot);
            for (uint i = 0; i < numFrames; i++) mFrames.Add(baseName + "_" + i + ext);
            AnimationDuration = duration;
            TextureType = TextureType.TEX_TYPE_2D;
            IsCubic = false;
        }

        internal void SetFrames(IEnumerable<string> frames, float duration)
        {
            mFrames = new List<string>(frames);
            AnimationDuration = duration;
            TextureType = TextureType.TEX_TYPE_2D;
            IsCubic = false;
        }

        internal void MarkCubic() { IsCubic = true; }

        /// <summary>One cube map (forUVW) or six separate faces "base_fr/bk/lf/rt/up/dn.ext".</summary>
        internal void SetCubicTextureName(string name, bool forUVW = false)
        {
            mFrames = new List<string>();
            if (forUVW)
            {
                mFrames.Add(name);
                TextureType = TextureType.TEX_TYPE_CUBE_MAP;
            }
            else
            {
                int dot = name.LastIndexOf('.');
                string baseName = dot < 0 ? name : name.Substring(0, dot);
                string ext = dot < 0 ? "" : name.Substring(dot);
                foreach (string suffix in new string[] { "_fr", "_bk", "_lf", "_rt", "_up", "_dn" }) mFrames.Add(baseName + suffix + ext);
                TextureType = TextureType.TEX_TYPE_2D;
            }
            IsCubic = true;
        }

        /// <summary>Width and height of the frame's texture, loaded from its image file when not loaded yet.</summary>
        public Pair<uint, uint> GetTextureDimensions(uint frame = 0)
        {
            if (frame >= mFrames.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Invalid frame number", "TextureUnitState::getTextureDimensions");
            TexturePtr tex = TextureManager.Singleton.GetByName(mFrames[(int)frame]);
            if (tex == null)
            {
                string group = Parent.Parent.Parent.Group;
                tex = TextureManager.Singleton.Load(mFrames[(int)frame], group);
            }
            return new Pair<uint, uint>(tex.Width, tex.Height);
        }

        // ---- blending, kept as set ----

        private LayerBlendOperationEx mAlphaOperation = LayerBlendOperationEx.LBX_MODULATE;
        private LayerBlendOperationEx mColourOperation = LayerBlendOperationEx.LBX_MODULATE;
        private float mAlphaManual = 1f;
        private ColourValue mColourManual = ColourValue.White;

        /// <summary>
        /// Only the operation and one manual alpha are kept: arg1 when source1 is LBS_MANUAL,
        /// otherwise arg2. Source2 and manualBlend are ignored here, whereas Ogre records both
        /// sources, both arguments and the blend factor in the unit's alpha blend mode.
        /// </summary>
        public void SetAlphaOperation(LayerBlendOperationEx op, LayerBlendSource source1 = LayerBlendSource.LBS_TEXTURE,
            LayerBlendSource source2 = LayerBlendSource.LBS_CURRENT, float arg1 = 1f, float arg2 = 1f, float manualBlend = 0f)
        {
            mAlphaOperation = op;
            mAlphaManual = source1 == LayerBlendSource.LBS_MANUAL ? arg1 : arg2;
        }

        /// <summary>
        /// Only the operation and arg1 are kept, and both sources are ignored. Ogre's colour
        /// operation also takes a second colour argument and a manual blend factor, and it stores
        /// all of them.
        /// </summary>
        public void SetColourOperationEx(LayerBlendOperationEx op, LayerBlendSource source1, LayerBlendSource source2, ColourValue arg1)
        {
            mColourOperation = op;
            mColourManual = arg1;
        }

        internal TextureUnitState Clone(Pass parent)
        {
            TextureUnitState t = (TextureUnitState)MemberwiseClone();
            t.Parent = parent;
            t.mFrames = new List<string>(mFrames);
            return t;
        }
    }
}
