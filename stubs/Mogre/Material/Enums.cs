// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    public enum SceneBlendType { SBT_TRANSPARENT_ALPHA, SBT_TRANSPARENT_COLOUR, SBT_ADD, SBT_MODULATE }

    public enum SceneBlendFactor
    {
        /// <summary>
        /// Holds only some of Ogre's factors, so later members' numbers differ from Ogre's.
        /// </summary>
        SBF_ONE, SBF_ZERO, SBF_DEST_COLOUR, SBF_SOURCE_COLOUR, SBF_ONE_MINUS_SOURCE_COLOUR, SBF_SOURCE_ALPHA, SBF_ONE_MINUS_SOURCE_ALPHA
    }

    public enum CompareFunction { CMPF_ALWAYS_PASS }

    public enum LayerBlendOperationEx { LBX_SOURCE1, LBX_MODULATE }

    public enum LayerBlendSource { LBS_CURRENT, LBS_TEXTURE, LBS_MANUAL }

    public enum TextureType { TEX_TYPE_1D = 1, TEX_TYPE_2D = 2, TEX_TYPE_3D = 3, TEX_TYPE_CUBE_MAP = 4 }

    public enum TextureFilterOptions { TFO_NONE, TFO_BILINEAR, TFO_TRILINEAR, TFO_ANISOTROPIC }

    public enum FilterType { FT_MIN, FT_MAG, FT_MIP }

    public enum FilterOptions { FO_NONE, FO_POINT, FO_LINEAR, FO_ANISOTROPIC }

}
