// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;

namespace Mogre.Implementation
{
    /// <summary>Base of the wrapped Ogre objects; Dispose ends the object's use.</summary>
    public class Wrapper : IDisposable
    {
        internal bool IsDisposed { get; private set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }
}
