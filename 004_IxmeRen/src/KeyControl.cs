using MOIS;

namespace IxmeRen
{
    /// <summary>
    /// Represents a key to control in the game
    /// </summary>
    public class KeyControl
    {
        #region Events
        /// <summary>
        /// Event handler for key events, such as KeyDown and KeyUp
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pressed"></param>
        public delegate void KeyEventHandler(string name, KeyCode pressed);

        /// <summary>
        /// Event fired when the key is pressed.  Happens once per key-press, no repeat.
        /// </summary>
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Event fired when the key is released.  Happens once per key-release, no repeat.
        /// </summary>
        public event KeyEventHandler KeyUp;
        #endregion
        #region Private vars
        private string name;
        private KeyCode key;
        private bool down;
        /// <summary>
        /// Both are in seconds; toggleWait counts down, and further KeyDown events wait until it
        /// runs out.
        /// </summary>
        private float toggleDelay; // No jitter time
        private float toggleWait; // How much longer not to jitter
        private bool active;
        #endregion

        #region Public properties
        /// <summary>
        /// Which keycode is this class managing
        /// </summary>
        public KeyCode Key
        {
            get { return key; }
            // Assigning a key also activates the control, which is how a nameless placeholder
            // becomes live.
            set { key = value; active = true;}
        }

        /// <summary>
        /// Time to wait in seconds between key down events
        /// </summary>
        public float ToggleDelay
        {
            get { return toggleDelay; }
        }

        /// <summary>
        /// How much longer to wait until allowing another KeyDown event
        /// </summary>
        internal float ToggleWait
        {
            get { return toggleWait; }
            set { toggleWait = value; }
        }

        /// <summary>
        /// Is this key active.  Inactive keys do not fire events.
        /// </summary>
        public bool Active
        {
            get { return active; }
        }

        /// <summary>
        /// Provides an easy way to see if the key is down or not!
        /// </summary>
        public bool Down
        {
            get { return down; }
            internal set { down = value; }
        }
        #endregion Public Properties

        /// <summary>
        /// Created inactive with no key, so it fires nothing until Key is set.
        /// </summary>
        internal KeyControl(string name)
        {
            this.name = name;
            active = false;
        }

        internal KeyControl(string name, KeyCode key)
        {
            this.name = name;
            Key = key;

            active = true;
        }

        internal KeyControl(string name, KeyCode key, float toggleDelay)
        {
            this.name = name;
            Key = key;
            this.toggleDelay = toggleDelay;

            active = true;
        }

        /// <summary>
        /// Fires only if something is subscribed; with no handlers the press is dropped silently.
        /// </summary>
        internal void FireKeyDown()
        {
            if (KeyDown != null)
            {
                KeyDown(name, Key);
            }
        }

        internal void FireKeyUp()
        {
            if (KeyUp != null)
            {
                KeyUp(name, Key);
            }
        }
    }
}
