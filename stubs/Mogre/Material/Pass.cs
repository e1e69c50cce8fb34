// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>A pass of a technique: colours, render states, programs and texture units.</summary>
    public class Pass
    {
        public class TextureUnitStateIterator : Implementation.VectorIterator<TextureUnitState>
        {
            internal TextureUnitStateIterator(IEnumerable<TextureUnitState> items) : base(items) { }
        }

        private List<TextureUnitState> mUnits = new List<TextureUnitState>();

        internal Pass(Technique parent)
        {
            Parent = parent;
            Ambient = ColourValue.White;
            Diffuse = ColourValue.White;
            SelfIllumination = ColourValue.Black;
            LightingEnabled = true;
            DepthCheckEnabled = true;
            SourceBlendFactor = SceneBlendFactor.SBF_ONE;
            DestBlendFactor = SceneBlendFactor.SBF_ZERO;
            VertexProgramName = "";
            FragmentProgramName = "";
        }

        internal Technique Parent { get; private set; }

        internal ColourValue Ambient { get; set; }
        internal ColourValue Diffuse { get; set; }
        internal ColourValue SelfIllumination { get; set; }
        public bool LightingEnabled { get; set; }
        public bool DepthCheckEnabled { get; set; }
        internal SceneBlendFactor SourceBlendFactor { get; private set; }
        internal SceneBlendFactor DestBlendFactor { get; private set; }

        public void SetAmbient(float r, float g, float b) { Ambient = new ColourValue(r, g, b); }
        public void SetDiffuse(float r, float g, float b, float a) { Diffuse = new ColourValue(r, g, b, a); }
        public void SetSelfIllumination(float r, float g, float b) { SelfIllumination = new ColourValue(r, g, b); }

        internal void SetSceneBlending(SceneBlendFactor source, SceneBlendFactor dest)
        {
            SourceBlendFactor = source;
            DestBlendFactor = dest;
        }

        public void SetSceneBlending(SceneBlendType sbt)
        {
            switch (sbt)
            {
                case SceneBlendType.SBT_TRANSPARENT_ALPHA: SetSceneBlending(SceneBlendFactor.SBF_SOURCE_ALPHA, SceneBlendFactor.SBF_ONE_MINUS_SOURCE_ALPHA); break;
                case SceneBlendType.SBT_TRANSPARENT_COLOUR: SetSceneBlending(SceneBlendFactor.SBF_SOURCE_COLOUR, SceneBlendFactor.SBF_ONE_MINUS_SOURCE_COLOUR); break;
                case SceneBlendType.SBT_MODULATE: SetSceneBlending(SceneBlendFactor.SBF_DEST_COLOUR, SceneBlendFactor.SBF_ZERO); break;
                case SceneBlendType.SBT_ADD: SetSceneBlending(SceneBlendFactor.SBF_ONE, SceneBlendFactor.SBF_ONE); break;
            }
        }

        // ---- programs ----

        public string VertexProgramName { get; private set; }
        public string FragmentProgramName { get; private set; }
        public bool HasVertexProgram { get { return VertexProgramName.Length > 0; } }
        public bool HasFragmentProgram { get { return FragmentProgramName.Length > 0; } }
        public bool IsProgrammable { get { return HasVertexProgram || HasFragmentProgram; } }
        /// <summary>
        /// Only the name is kept, with no lookup, whereas Ogre looks the program up and raises
        /// ERR_ITEM_NOT_FOUND for an unknown name.
        /// </summary>
        internal void SetVertexProgram(string name) { VertexProgramName = name ?? ""; }
        internal void SetFragmentProgram(string name) { FragmentProgramName = name ?? ""; }

        // ---- texture units ----

        internal TextureUnitState CreateTextureUnitState()
        {
            TextureUnitState t = new TextureUnitState(this);
            mUnits.Add(t);
            return t;
        }

        public TextureUnitState CreateTextureUnitState(string textureName, ushort texCoordSet = 0)
        {
            // texCoordSet is ignored here, whereas Ogre makes it the new unit's texture coordinate
            // set.
            TextureUnitState t = CreateTextureUnitState();
            t.SetTextureName(textureName);
            return t;
        }

        public ushort NumTextureUnitStates { get { return (ushort)mUnits.Count; } }

        public TextureUnitState GetTextureUnitState(ushort index)
        {
            if (index >= mUnits.Count)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_INVALIDPARAMS, "Index out of bounds.", "Pass::getTextureUnitState");
            return mUnits[index];
        }

        public TextureUnitStateIterator GetTextureUnitStateIterator() { return new TextureUnitStateIterator(mUnits); }

        internal Pass Clone(Technique parent)
        {
            Pass p = (Pass)MemberwiseClone();
            p.Parent = parent;
            p.mUnits = new List<TextureUnitState>();
            foreach (TextureUnitState t in mUnits) p.mUnits.Add(t.Clone(p));
            return p;
        }
    }
}
