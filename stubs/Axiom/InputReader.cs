// Plain stand-in for the Axiom input layer so the project's code runs here: key codes, mouse
// buttons, the reader base and its event shapes. Compiled into Motoclash (013), which holds
// Axiom's InputEventArgs and KeyEventArgs that these types and its classes share.
using System;
using Axiom.Input;

namespace Axiom.Input
{
    /// <summary>Keys by name, each with its own value.</summary>
    public enum KeyCodes
    {
        A, B, D, E, F, G, R, S, T, W,
        D0, D9,
        F1, F3,
        Escape, Space, Enter, Delete,
        Left, Right, Up, Down, PageUp, PageDown,
        PrintScreen, RightControl,
        OpenBracket, CloseBracket
    }

    [Flags]
    public enum ModifierKeys
    {
        Shift = 1,
        Control = 2,
        Alt = 4
    }

    [Flags]
    public enum MouseButtons
    {
        None = 0,
        Button0 = 1,
        Button1 = 2
    }

    /// <summary>
    /// Reads a window's keyboard and mouse. Capture takes in what happened since the last call:
    /// the state (keys, buttons, relative motion) changes, and with UseKeyboardEvents or
    /// UseMouseEvents set the matching events are raised in the order the input came.
    /// </summary>
    public abstract class InputReader
    {
        public bool UseKeyboardEvents { get; set; }
        public bool UseMouseEvents { get; set; }

        public event KeyboardEventHandler KeyDown;
        public event KeyboardEventHandler KeyUp;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMoved;

        public abstract void Initialize(Mogre.RenderWindow parent, bool useKeyboard, bool useMouse, bool useGamepad, bool ownMouse);

        public abstract void Capture();

        public abstract bool IsMousePressed(MouseButtons button);

        /// <summary>Mouse motion over the last Capture.</summary>
        public abstract int RelativeMouseX { get; }
        public abstract int RelativeMouseY { get; }

        protected void OnKey(KeyEventArgs e, bool down)
        {
            KeyboardEventHandler handler = down ? KeyDown : KeyUp;
            if (UseKeyboardEvents && handler != null) handler(this, e);
        }

        protected void OnMouseDown(MouseEventArgs e) { RaiseMouse(MouseDown, e); }
        protected void OnMouseUp(MouseEventArgs e) { RaiseMouse(MouseUp, e); }
        protected void OnMouseMoved(MouseEventArgs e) { RaiseMouse(MouseMoved, e); }

        private void RaiseMouse(MouseEventHandler handler, MouseEventArgs e)
        {
            if (UseMouseEvents && handler != null) handler(this, e);
        }

        /// <summary>The character a key types (US layout), or '\0' for a key that types none.</summary>
        public static char GetKeyChar(KeyCodes keyCode, ModifierKeys modifiers)
        {
            bool shift = (modifiers & ModifierKeys.Shift) != 0;
            string name = keyCode.ToString();
            if (name.Length == 1) return shift ? name[0] : char.ToLowerInvariant(name[0]);
            switch (keyCode)
            {
                case KeyCodes.D0: return shift ? ')' : '0';
                case KeyCodes.D9: return shift ? '(' : '9';
                case KeyCodes.Space: return ' ';
                case KeyCodes.OpenBracket: return shift ? '{' : '[';
                case KeyCodes.CloseBracket: return shift ? '}' : ']';
                default: return '\0';
            }
        }
    }
}

namespace Axiom
{
    public delegate void KeyboardEventHandler(object sender, KeyEventArgs e);

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    /// <summary>A mouse event: the button, the position in the window and the motion (Z is the wheel).</summary>
    public class MouseEventArgs : InputEventArgs
    {
        public MouseEventArgs(MouseButtons button, ModifierKeys modifiers, float x, float y, float relativeX, float relativeY, float relativeZ)
            : base(modifiers)
        {
            Button = button;
            X = x;
            Y = y;
            RelativeX = relativeX;
            RelativeY = relativeY;
            RelativeZ = relativeZ;
        }

        public MouseButtons Button { get; private set; }
        public float X { get; private set; }
        public float Y { get; private set; }
        public float RelativeX { get; private set; }
        public float RelativeY { get; private set; }
        public float RelativeZ { get; private set; }
    }
}
