/*
 * Routes native paging-landscape event callbacks to a managed handler. The constructor allocates
 * an unmanaged director that holds a GCHandle to this instance. It also builds a native delegate
 * that pairs a cdecl pointer to the static Invoke with that director. When the plugin fires,
 * Invoke turns the director back into this instance and wraps the raw event pointer. Dispose frees
 * both native blocks and the handle.
 */
using PLSM2Helper;
using System;
using System.Runtime.InteropServices;

namespace PLSM2Helper
{
  public sealed class PagingLandscapeDelegate : IDisposable
  {
    internal unsafe PagingLandscapeDelegate_Director* _director;
    internal unsafe NativeFastDelegate* _native;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void DirectorInvoke(IntPtr director, IntPtr evt);

    /// <summary>
    /// Held in a static field so the function pointer stays valid for as long as the type is
    /// loaded; every instance shares this one pointer and is told apart by its director argument.
    /// </summary>
    private static readonly DirectorInvoke sInvoke = Invoke;

    private readonly PagingLandscapeEventHandler mHandler;

    /// <summary>Makes the director and the native listener that PLSM2Options.SetOption hands to the plugin.</summary>
    public unsafe PagingLandscapeDelegate(PagingLandscapeEventHandler handler)
    {
      mHandler = handler;
      _director = (PagingLandscapeDelegate_Director*)Marshal.AllocHGlobal(sizeof(PagingLandscapeDelegate_Director));
      // This normal handle keeps the instance reachable from native code until ReleaseNative frees
      // it.
      _director->Handle = (int)GCHandle.ToIntPtr(GCHandle.Alloc(this));
      _native = (NativeFastDelegate*)Marshal.AllocHGlobal(sizeof(NativeFastDelegate));
      _native->Function = Marshal.GetFunctionPointerForDelegate(sInvoke);
      _native->Object = _director;
    }

    /// <summary>What the plugin calls: the director's GCHandle leads back to the managed handler.</summary>
    private static unsafe void Invoke(IntPtr director, IntPtr evt)
    {
      // The director argument is the Object pointer set in the constructor.
      PagingLandscapeDelegate target = (PagingLandscapeDelegate)GCHandle.FromIntPtr(new IntPtr(((PagingLandscapeDelegate_Director*)director)->Handle)).Target;
      target.mHandler(new PagingLandscapeEvent((Ogre.PagingLandscapeEvent*)evt));
    }

    private void Destroy()
    {
      ReleaseNative();
    }

    private unsafe void ReleaseNative()
    {
      // Because both pointers are nulled afterwards, a second release is a no-op.
      if (_director != null)
      {
        Module1.delete((void*)_native);
        PagingLandscapeDelegate_Director* pagingLandscapeDelegate = _director;
        if (pagingLandscapeDelegate != null)
        {
          // The int at the start of the director is read back as the GCHandle value.
          IntPtr ptr = new IntPtr(*(int*)pagingLandscapeDelegate);
          GCHandle gchandle = (GCHandle)ptr;
          gchandle.Free();
          *(int*)pagingLandscapeDelegate = 0;
          Module1.delete((void*)pagingLandscapeDelegate);
        }
        _director = (PagingLandscapeDelegate_Director*)null;
        _native = (NativeFastDelegate*)null;
      }
    }

    protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        ReleaseNative();
      }
      else
      {
        ReleaseNative();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
