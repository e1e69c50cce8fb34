// Plain stand-in for the MOIS keyboard so the project's code runs here: key state read from the
// program's window (KeyDown/KeyUp), as it stood at the last Capture.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MOIS
{
    public class Keyboard : InputObject
    {
        public enum Modifier
        {
            Shift,
            Ctrl,
            Alt
        }

        private readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private readonly HashSet<Modifier> modifiers = new HashSet<Modifier>();

        internal Keyboard(Control window)
        {
            // A form sees the keys of whichever of its controls has the focus.
            Form form = window as Form;
            if (form != null)
                form.KeyPreview = true;
            window.KeyDown += delegate(object sender, KeyEventArgs e) { Post(e, true); };
            window.KeyUp += delegate(object sender, KeyEventArgs e) { Post(e, false); };
        }

        private void Post(KeyEventArgs e, bool isDown)
        {
            KeyCode code;
            // Only keys whose WinForms name, upper-cased after "KC_", names a KeyCode are tracked
            // (Keys.Escape gives KC_ESCAPE), unlike OIS, which reads keys by scan code; other keys
            // still update the modifiers.
            bool known = Enum.TryParse("KC_" + e.KeyCode.ToString().ToUpperInvariant(), out code);
            bool shift = e.Shift, ctrl = e.Control, alt = e.Alt;
            Post(known ? (object)code : null, isDown, delegate
            {
                if (known)
                {
                    if (isDown)
                        down.Add(code);
                    else
                        down.Remove(code);
                }
                SetModifier(Modifier.Shift, shift);
                SetModifier(Modifier.Ctrl, ctrl);
                SetModifier(Modifier.Alt, alt);
            });
        }

        private void SetModifier(Modifier modifier, bool isDown)
        {
            if (isDown)
                modifiers.Add(modifier);
            else
                modifiers.Remove(modifier);
        }

        public override void Capture()
        {
            ApplyPending();
        }

        public bool IsKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public bool IsModifierDown(Modifier modifier)
        {
            return modifiers.Contains(modifier);
        }
    }
}
