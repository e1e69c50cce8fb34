// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>Materials by name: those declared by .material scripts and those made in code.</summary>
    public class MaterialManager : ResourceManager
    {
        private static MaterialManager sSingleton;
        private FilterOptions mMin = FilterOptions.FO_LINEAR, mMag = FilterOptions.FO_LINEAR, mMip = FilterOptions.FO_POINT;

        internal MaterialManager()
        {
            sSingleton = this;
            DefaultAnisotropy = 1;
            MaterialPtr baseWhite = Create("BaseWhite", ResourceGroupManager.INTERNAL_RESOURCE_GROUP_NAME);
            baseWhite.Load();
            MaterialPtr noLighting = Create("BaseWhiteNoLighting", ResourceGroupManager.INTERNAL_RESOURCE_GROUP_NAME);
            noLighting.GetTechnique(0).SetLightingEnabled(false);
            noLighting.Load();
        }

        public static MaterialManager Singleton { get { return sSingleton ?? new MaterialManager(); } }

        public MaterialPtr GetByName(string name) { return (MaterialPtr)Find(name); }

        /// <summary>The name, when a material has it; else the Ogre error "Could not find material".</summary>
        internal string RequireName(string name, string source)
        {
            if (GetByName(name) == null)
                throw OgreException.Raise(OgreException.ExceptionCodes.ERR_ITEM_NOT_FOUND, "Could not find material " + name, source);
            return name;
        }

        /// <summary>A new material with one technique of one pass, as Ogre makes them.</summary>
        public MaterialPtr Create(string name, string group, bool isManual = false)
        {
            MaterialPtr mat = new MaterialPtr(name, group);
            mat.CreateTechnique().CreatePass();
            return Register(mat);
        }

        /// <summary>Reads a .material script (a stream of a resource file) into this manager.</summary>
        public void ParseScript(DataStreamPtr stream, string groupName)
        {
            ScriptNames.ParseMaterials(stream, groupName);
        }

        public uint DefaultAnisotropy { get; set; }

        public void SetDefaultTextureFiltering(TextureFilterOptions fo)
        {
            switch (fo)
            {
                case TextureFilterOptions.TFO_NONE: SetDefaultTextureFiltering(FilterOptions.FO_POINT, FilterOptions.FO_POINT, FilterOptions.FO_NONE); break;
                case TextureFilterOptions.TFO_BILINEAR: SetDefaultTextureFiltering(FilterOptions.FO_LINEAR, FilterOptions.FO_LINEAR, FilterOptions.FO_POINT); break;
                case TextureFilterOptions.TFO_TRILINEAR: SetDefaultTextureFiltering(FilterOptions.FO_LINEAR, FilterOptions.FO_LINEAR, FilterOptions.FO_LINEAR); break;
                case TextureFilterOptions.TFO_ANISOTROPIC: SetDefaultTextureFiltering(FilterOptions.FO_ANISOTROPIC, FilterOptions.FO_ANISOTROPIC, FilterOptions.FO_LINEAR); break;
            }
        }

        public void SetDefaultTextureFiltering(FilterOptions minFilter, FilterOptions magFilter, FilterOptions mipFilter)
        {
            mMin = minFilter;
            mMag = magFilter;
            mMip = mipFilter;
        }

        public FilterOptions GetDefaultTextureFiltering(FilterType ftype)
        {
            return ftype == FilterType.FT_MIN ? mMin : (ftype == FilterType.FT_MAG ? mMag : mMip);
        }
    }
}
