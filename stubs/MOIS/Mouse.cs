// Plain stand-in for the MOIS mouse so the project's code runs here: movement and buttons read
// from the program's window (MouseMove/MouseDown/MouseUp), as they stood at the last Capture.
using System.Drawing;
using System.Windows.Forms;

namespace MOIS
{
    public class Mouse : InputObject
    {
        private readonly MouseState state = new MouseState();
        private readonly Control window;
        private Point last;

        internal Mouse(Control window)
        {
            this.window = window;
            state.width = window.ClientSize.Width;
            state.height = window.ClientSize.Height;
            last = window.PointToClient(Control.MousePosition);
            Listen(window);
        }

        /// <summary>The device sees the whole window, so the window's child controls report too.</summary>
        private void Listen(Control control)
        {
            control.MouseMove += delegate(object sender, MouseEventArgs e)
            {
                Point at = window.PointToClient(control.PointToScreen(e.Location));
                int dx = at.X - last.X, dy = at.Y - last.Y;
                last = at;
                Post(delegate { state.Move(dx, dy); });
            };
            control.MouseDown += delegate(object sender, MouseEventArgs e) { PostButton(e.Button, true); };
            control.MouseUp += delegate(object sender, MouseEventArgs e) { PostButton(e.Button, false); };
            control.ControlAdded += delegate(object sender, ControlEventArgs e) { Listen(e.Control); };
            foreach (Control child in control.Controls)
                Listen(child);
        }

        private void PostButton(MouseButtons button, bool isDown)
        {
            MouseButtonID id;
            if (button == MouseButtons.Left)
                id = MouseButtonID.MB_Left;
            else if (button == MouseButtons.Right)
                id = MouseButtonID.MB_Right;
            else if (button == MouseButtons.Middle)
                id = MouseButtonID.MB_Middle;
            else
                return;
            Post(id, isDown, delegate { state.SetButton(id, isDown); });
        }

        /// <summary>Relative movement counts from the previous Capture.</summary>
        public override void Capture()
        {
            state.X.rel = 0;
            state.Y.rel = 0;
            ApplyPending();
        }

        /// <summary>The device's own state: later captures show through a copy taken earlier.</summary>
        public MouseState_NativePtr MouseState
        {
            get { return new MouseState_NativePtr(state); }
        }
    }

    /// <summary>Handler shape for mouse listeners.</summary>
    public class MouseEvent
    {
    }

    /// <summary>No joystick is attached here, so none is ever created.</summary>
    public abstract class JoyStick : InputObject
    {
    }

    public class Axis
    {
        public int abs;
        public int rel;
    }

    internal class MouseState
    {
        internal readonly Axis X = new Axis();
        internal readonly Axis Y = new Axis();
        internal int width, height;
        internal int buttons;

        internal void Move(int dx, int dy)
        {
            X.rel += dx;
            Y.rel += dy;
            X.abs = System.Math.Max(0, System.Math.Min(width, X.abs + dx));
            Y.abs = System.Math.Max(0, System.Math.Min(height, Y.abs + dy));
        }

        internal void SetButton(MouseButtonID id, bool isDown)
        {
            if (isDown)
                buttons |= 1 << (int)id;
            else
                buttons &= ~(1 << (int)id);
        }
    }

    /// <summary>Points at a mouse's state; the default value points at none (IsNull).</summary>
    public struct MouseState_NativePtr
    {
        private readonly MouseState state;

        internal MouseState_NativePtr(MouseState state)
        {
            this.state = state;
        }

        public bool IsNull
        {
            get { return state == null; }
        }

        public Axis X
        {
            get { return state.X; }
        }

        public Axis Y
        {
            get { return state.Y; }
        }

        /// <summary>Bounds of the absolute position.</summary>
        public int width
        {
            get { return state.width; }
            set { state.width = value; }
        }

        public int height
        {
            get { return state.height; }
            set { state.height = value; }
        }

        public bool ButtonDown(MouseButtonID button)
        {
            return (state.buttons & (1 << (int)button)) != 0;
        }

        /// <summary>Drops position and buttons; a button still held counts again only when pressed anew.</summary>
        public void Clear()
        {
            state.X.abs = state.X.rel = state.Y.abs = state.Y.rel = 0;
            state.buttons = 0;
        }
    }
}
