// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>Event data of a viewport update: source is the very Viewport object the code holds.</summary>
    public struct RenderTargetViewportEvent_NativePtr
    {
        public Viewport source;
    }

    /// <summary>Holds the render target listener delegate types.</summary>
    public class RenderTargetListener
    {
        public delegate void PreViewportUpdateHandler(RenderTargetViewportEvent_NativePtr evt);
        public delegate void PostViewportUpdateHandler(RenderTargetViewportEvent_NativePtr evt);
    }
}
