/*
 * Three distinct single-bit values, combinable with bitwise OR into masks.
 */
namespace OgreTrackEditor
{
    public enum QueryFlags : int
    {
        NODEKEYFRAME = 1 << 0,
        OTHERS = 1 << 1,
        GIZMO = 1 << 2
    }
}
