// Plain stand-in for Axiom's Win32 input reader so the project's code runs here: it reads the
// keys and mouse of the program's own WinForms window (the render window's control) instead of
// DirectInput. Compiled into Motoclash (013) with InputReader.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Axiom.Input;
using Keys = System.Windows.Forms.Keys;
using MouseButtons = Axiom.Input.MouseButtons;

namespace Axiom.Platforms.Win32
{
    public class Win32InputReader : InputReader, IMessageFilter
    {
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;

        private static readonly Dictionary<Keys, KeyCodes> sKeys = new Dictionary<Keys, KeyCodes>
        {
            { Keys.Enter, KeyCodes.Enter }, { Keys.PageUp, KeyCodes.PageUp }, { Keys.PageDown, KeyCodes.PageDown },
            { Keys.PrintScreen, KeyCodes.PrintScreen }, { Keys.OemOpenBrackets, KeyCodes.OpenBracket },
            { Keys.OemCloseBrackets, KeyCodes.CloseBracket }
        };

        /// <summary>Queued input: a press or release names its key or button.</summary>
        private class Change
        {
            public object Key;
            public bool Down;
            public Action Apply;
        }

        private readonly Queue<Change> mPending = new Queue<Change>();
        private Control mWindow;
        private MouseButtons mButtons;
        private Point mLast;
        private int mRelX, mRelY;

        /// <summary>Binds to the window's control: its key messages and mouse events are queued for Capture.</summary>
        public override void Initialize(Mogre.RenderWindow parent, bool useKeyboard, bool useMouse, bool useGamepad, bool ownMouse)
        {
            IntPtr handle;
            parent.GetCustomAttribute("WINDOW", out handle);
            mWindow = Control.FromHandle(handle);
            if (useKeyboard)
            {
                Application.AddMessageFilter(this);
                mWindow.Disposed += delegate { Application.RemoveMessageFilter(this); };
            }
            if (useMouse)
            {
                mLast = mWindow.PointToClient(Control.MousePosition);
                mWindow.MouseMove += delegate(object s, System.Windows.Forms.MouseEventArgs e) { PostMove(e.Location, 0); };
                mWindow.MouseWheel += delegate(object s, System.Windows.Forms.MouseEventArgs e) { PostMove(e.Location, e.Delta); };
                mWindow.MouseDown += delegate(object s, System.Windows.Forms.MouseEventArgs e) { PostButton(e, true); };
                mWindow.MouseUp += delegate(object s, System.Windows.Forms.MouseEventArgs e) { PostButton(e, false); };
            }
        }

        /// <summary>Key messages of the window (WinForms key events do not tell the right Control key from the left).</summary>
        public bool PreFilterMessage(ref Message m)
        {
            bool down = m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN;
            if (!down && m.Msg != WM_KEYUP && m.Msg != WM_SYSKEYUP) return false;
            Control target = Control.FromHandle(m.HWnd);
            if (target == null || (target != mWindow && !mWindow.Contains(target))) return false;
            long info = m.LParam.ToInt64();
            KeyCodes code;
            if (ToKeyCode((Keys)(int)m.WParam, (int)(info >> 16) & 0xFF, (info & 0x1000000) != 0, out code))
            {
                KeyEventArgs e = new KeyEventArgs(code, Modifiers());
                Post(code, down, delegate { OnKey(e, down); });
            }
            return false;
        }

        /// <summary>
        /// The key code of a window key. The right Control key is the extended one with Windows'
        /// scan code 0x1D; the X server's key code 105 (Mono marks both Control keys extended).
        /// </summary>
        private static bool ToKeyCode(Keys key, int scanCode, bool extended, out KeyCodes code)
        {
            if (key == Keys.ControlKey)
            {
                code = KeyCodes.RightControl;
                return scanCode == 105 || (extended && scanCode == 0x1D);
            }
            return sKeys.TryGetValue(key, out code) || Enum.TryParse(key.ToString(), out code);
        }

        private static ModifierKeys Modifiers()
        {
            Keys held = Control.ModifierKeys;
            return ((held & Keys.Shift) != 0 ? ModifierKeys.Shift : 0) | ((held & Keys.Control) != 0 ? ModifierKeys.Control : 0)
                | ((held & Keys.Alt) != 0 ? ModifierKeys.Alt : 0);
        }

        private void PostMove(Point at, int wheel)
        {
            int dx = at.X - mLast.X, dy = at.Y - mLast.Y;
            mLast = at;
            ModifierKeys mods = Modifiers();
            Post(null, false, delegate
            {
                mRelX += dx;
                mRelY += dy;
                OnMouseMoved(new MouseEventArgs(mButtons, mods, at.X, at.Y, dx, dy, wheel));
            });
        }

        private void PostButton(System.Windows.Forms.MouseEventArgs e, bool down)
        {
            MouseButtons button = e.Button == System.Windows.Forms.MouseButtons.Left ? MouseButtons.Button0
                : e.Button == System.Windows.Forms.MouseButtons.Right ? MouseButtons.Button1 : MouseButtons.None;
            if (button == MouseButtons.None) return;
            ModifierKeys mods = Modifiers();
            Post(button, down, delegate
            {
                mButtons = down ? mButtons | button : mButtons & ~button;
                MouseEventArgs args = new MouseEventArgs(button, mods, e.X, e.Y, 0, 0, 0);
                if (down) OnMouseDown(args); else OnMouseUp(args);
            });
        }

        private void Post(object key, bool down, Action change)
        {
            mPending.Enqueue(new Change { Key = key, Down = down, Apply = change });
        }

        /// <summary>
        /// Applies the queued input in order. A key or button pressed in this Capture keeps its
        /// release, and what came after it, for the next one, so a quick tap reads as down for one frame.
        /// </summary>
        public override void Capture()
        {
            mRelX = mRelY = 0;
            HashSet<object> pressed = new HashSet<object>();
            while (mPending.Count > 0)
            {
                Change next = mPending.Peek();
                if (next.Key != null && !next.Down && pressed.Contains(next.Key)) break;
                mPending.Dequeue().Apply();
                if (next.Key != null && next.Down) pressed.Add(next.Key);
            }
        }

        public override bool IsMousePressed(MouseButtons button) { return (mButtons & button) != 0; }

        public override int RelativeMouseX { get { return mRelX; } }
        public override int RelativeMouseY { get { return mRelY; } }
    }
}
