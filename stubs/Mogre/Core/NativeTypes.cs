// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Ogre
{
    /// <summary>The native camera type behind Mogre.Camera; only its pointer is handed around.</summary>
    public struct Camera
    {
    }
}
