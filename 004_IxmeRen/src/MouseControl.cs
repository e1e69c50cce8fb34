/*
 * Holds the state of one bound mouse button and raises its down and up events. The button is fixed
 * at construction, while Down and the wait values are set from outside; the events are raised only
 * through the internal Fire methods.
 */
namespace IxmeRen
{
    using MOIS;

    /// <summary>
    /// A mouse button bound as a control: Controls sets its state each frame and raises its events
    /// with the cursor position.
    /// </summary>
    public class MouseControl
    {
        public delegate void MouseEventHandler(MouseButtonID pressed, float x, float y);
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;

        /// <summary>
        /// ClickDelay and clickWait both start at 0.2; this class only stores them.
        /// </summary>
        public float ClickDelay = 0.2f;
        private float clickWait = 0.2f;
        public float ClickWait { get { return clickWait; } set { clickWait = value; } }

        public MouseButtonID Button { get { return button; } }
        private bool down;
        public bool Down { get { return down; } internal set { down = value; } }

        private MouseButtonID button;
        public float ToggleDelay { get { return toggleDelay; } }
        private float toggleDelay;
        private float toggleWait;
        internal float ToggleWait { get { return toggleWait; } set { toggleWait = value; } }

        internal MouseControl(MouseButtonID button)
        {
            this.button = button;
        }

        internal void FireMouseDown(float x, float y)
        {
            // Without subscribers nothing happens; handlers get this control's button and the
            // given coordinates.
            if (this.MouseDown != null)
            {
                this.MouseDown(this.Button, x, y);
            }
        }

        internal void FireMouseUp(float x, float y)
        {
            if (this.MouseUp != null)
            {
                this.MouseUp(this.Button, x, y);
            }
        }
    }
}
