// Plain stand-in for the XNA Framework game pad so the project's code runs here: no pad is ever
// connected, so every state read is the neutral one.
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One
    }

    public struct Vector2
    {
        public float X;
        public float Y;
    }
}

namespace Microsoft.Xna.Framework.Input
{
    public enum Buttons
    {
        Start,
        LeftTrigger,
        RightTrigger
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState();
        }
    }

    /// <summary>A pad's reading; the default is a pad that is not connected, at rest.</summary>
    public struct GamePadState
    {
        public bool IsConnected
        {
            get { return false; }
        }

        public GamePadThumbSticks ThumbSticks
        {
            get { return new GamePadThumbSticks(); }
        }

        public GamePadTriggers Triggers
        {
            get { return new GamePadTriggers(); }
        }

        public bool IsButtonDown(Buttons button)
        {
            return false;
        }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left
        {
            get { return new Vector2(); }
        }

        public Vector2 Right
        {
            get { return new Vector2(); }
        }
    }

    public struct GamePadTriggers
    {
        public float Left
        {
            get { return 0; }
        }

        public float Right
        {
            get { return 0; }
        }
    }
}
