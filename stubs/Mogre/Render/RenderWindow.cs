// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Windows.Forms;

namespace Mogre
{
    /// <summary>
    /// A render window: a plain WinForms Form made for it, or the existing control named by
    /// externalWindowHandle. Its size is the control's client size. Nothing is drawn.
    /// </summary>
    public class RenderWindow : RenderTarget
    {
        private readonly Control mControl;
        private readonly bool mOwnsControl;
        private bool mClosed;

        internal RenderWindow(string name, Control control, bool ownsControl)
            : base(name)
        {
            mControl = control;
            mOwnsControl = ownsControl;
            Form form = control as Form;
            if (form != null) form.FormClosed += delegate { mClosed = true; };
            control.Disposed += delegate { mClosed = true; };
        }

        public override uint Width { get { return mClosed ? 0u : (uint)Math.Abs(mControl.ClientSize.Width); } }
        public override uint Height { get { return mClosed ? 0u : (uint)Math.Abs(mControl.ClientSize.Height); } }
        internal bool IsClosed { get { return mClosed; } }

        /// <summary>The native handle of the window ("WINDOW" / "HWND").</summary>
        public void GetCustomAttribute(string name, out IntPtr pData)
        {
            pData = mClosed ? IntPtr.Zero : mControl.Handle;
        }

        public void WindowMovedOrResized() { }

        internal void Destroy()
        {
            if (mClosed) return;
            mClosed = true;
            if (mOwnsControl) mControl.Dispose();
        }

        public override void Dispose()
        {
            Destroy();
            base.Dispose();
        }
    }
}
