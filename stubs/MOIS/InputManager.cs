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

    /// <summary>A device: window events are queued as they come and applied to its state on Capture.</summary>
    public abstract class InputObject
    {
        private readonly Queue<Action> pending = new Queue<Action>();

        internal void Post(Action change)
        {
            pending.Enqueue(change);
        }

        protected void ApplyPending()
        {
            while (pending.Count > 0)
                pending.Dequeue()();
        }

        public abstract void Capture();
    }
}
