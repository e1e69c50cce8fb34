// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    [System.Flags]
    public enum SceneType : ushort
    {
        ST_GENERIC = 1,
        ST_EXTERIOR_CLOSE = 2,
        ST_EXTERIOR_REAL_FAR = 8
    }

    public enum ShadowTechnique
    {
        SHADOWTYPE_NONE = 0x00,
        SHADOWTYPE_STENCIL_MODULATIVE = 0x12
    }

    public enum PolygonMode { PM_POINTS = 1, PM_WIREFRAME = 2, PM_SOLID = 3 }

    public enum ProjectionType { PT_ORTHOGRAPHIC, PT_PERSPECTIVE }

    public enum BillboardOrigin { BBO_CENTER, BBO_BOTTOM_LEFT }

}
