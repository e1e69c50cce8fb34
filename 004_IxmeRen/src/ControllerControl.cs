/*
 * Represents one gamepad button: it stores which Buttons value it watches, whether the button is
 * held, and timing values, and it exposes ButtonDown and ButtonUp events. Code with internal
 * access sets Down and calls FireButtonDown or FireButtonUp, which notify subscribers.
 */
namespace IxmeRen
{
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Handles input for a controller button.
    /// </summary>
    public class ControllerControl
    {
        public delegate void ControllerEventHandler(Buttons pressed, float x, float y);
        public event ControllerEventHandler ButtonDown;
        public event ControllerEventHandler ButtonUp;

        public float ClickDelay = 0.2f;
        private float clickWait = 0.2f;
        public float ClickWait { get { return clickWait; } set { clickWait = value; } }

        public Buttons Button { get { return button; } }
        private bool down;
        public bool Down { get { return down; } internal set { down = value; } }

        private Buttons button;
        public float ToggleDelay { get { return toggleDelay; } }
        private float toggleDelay;
        private float toggleWait;
        internal float ToggleWait { get { return toggleWait; } set { toggleWait = value; } }
        
        internal ControllerControl()
        {
        }
        
        internal ControllerControl(Buttons button)
        {
            this.button = button;
        }

        /// <summary>
        /// toggleDelay is set only here; the other two constructors leave it at zero.
        /// </summary>
        internal ControllerControl(Buttons button, float toggleDelay)
        {
            this.button = button;
            this.toggleDelay = toggleDelay;
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. Otherwise every handler receives this
        /// control's Button and the caller's x and y, unchanged.
        /// </summary>
        internal void FireButtonDown(float x, float y)
        {
            if (this.ButtonDown != null)
            {
                this.ButtonDown(this.Button, x, y);
            }
        }

        internal void FireButtonUp(float x, float y)
        {
            if (this.ButtonUp != null)
            {
                this.ButtonUp(this.Button, x, y);
            }
        }
    }
}
