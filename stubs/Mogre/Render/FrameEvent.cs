// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
namespace Mogre
{
    /// <summary>Times handed to the frame listeners, in seconds.</summary>
    public class FrameEvent
    {
        public float timeSinceLastFrame;
    }

    /// <summary>Holds the frame listener delegate types (Root's FrameStarted/FrameEnded events).</summary>
    public class FrameListener
    {
        public delegate bool FrameStartedHandler(FrameEvent evt);
        public delegate bool FrameEndedHandler(FrameEvent evt);
    }
}
