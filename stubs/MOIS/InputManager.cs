// Plain stand-in for the MOIS input library so the project's code runs here: the input system is
// bound to the program's own WinForms window, whose key and mouse events feed the devices.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MOIS
{
    /// <summary>Settings for the input system; a name may be given more than once.</summary>
    public class ParamList
    {
        internal readonly List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>();

        public void Insert(string name, string value)
        {
            Items.Add(new KeyValuePair<string, string>(name, value));
        }
    }

    public class InputManager
    {
        private readonly Control window;

        private InputManager(Control window)
        {
            this.window = window;
        }

        /// <summary>Binds to the window whose handle is given as "WINDOW" (a number, as IntPtr.ToString writes it).</summary>
        public static InputManager CreateInputSystem(ParamList paramList)
        {
            foreach (KeyValuePair<string, string> item in paramList.Items)
            {
                long handle;
                if (item.Key != "WINDOW" || !long.TryParse(item.Value, out handle))
                    continue;
                Control window = Control.FromHandle(new IntPtr(handle));
                if (window == null)
                    throw new SEHException("OIS: no window for handle " + item.Value);
                return new InputManager(window);
            }
            throw new SEHException("OIS: no WINDOW parameter given");
        }

        /// <summary>Creates the keyboard or mouse of the bound window; buffered or not, it is read on Capture.</summary>
        public InputObject CreateInputObject(Type type, bool buffered)
        {
            switch (type)
            {
                case Type.OISKeyboard:
                    return new Keyboard(window);
                case Type.OISMouse:
                    return new Mouse(window);
                default:
                    throw new SEHException("OIS: no device of type " + type);
            }
        }
    }

    /// <summary>
    /// A device: window events are queued as they come and applied to its state on Capture. A key
    /// or button pressed in a Capture keeps its release, and what came after it, for the next one,
    /// so a quick tap reads as down for one frame.
    /// </summary>
    public abstract class InputObject
    {
        private class Change
        {
            public object Key;
            public bool IsDown;
            public Action Apply;
        }

        private readonly Queue<Change> pending = new Queue<Change>();

        internal void Post(Action change)
        {
            Post(null, false, change);
        }

        /// <summary>A press or release of the given key or button.</summary>
        internal void Post(object key, bool isDown, Action change)
        {
            pending.Enqueue(new Change { Key = key, IsDown = isDown, Apply = change });
        }

        protected void ApplyPending()
        {
            HashSet<object> pressed = new HashSet<object>();
            while (pending.Count > 0)
            {
                Change next = pending.Peek();
                if (next.Key != null && !next.IsDown && pressed.Contains(next.Key))
                    break;
                pending.Dequeue().Apply();
                if (next.Key != null && next.IsDown)
                    pressed.Add(next.Key);
            }
        }

        public abstract void Capture();
    }
}
