using PLSM2Helper;
using System;
using System.Runtime.InteropServices;

namespace PLSM2Helper
{
  public sealed class PagingLandscapeDelegate : IDisposable
  {
    internal unsafe PagingLandscapeDelegate_Director* _director;
    internal unsafe NativeFastDelegate* _native;

    private void Destroy()
    {
      ReleaseNative();
    }

    private unsafe void ReleaseNative()
    {
      if (_director != null)
      {
        Module1.delete((void*)_native);
        PagingLandscapeDelegate_Director* pagingLandscapeDelegate = _director;
        if (pagingLandscapeDelegate != null)
        {
          // The director's first field holds the GCHandle tying it back to this object; freeing it
          // lets the managed object be collected.
          IntPtr ptr = new IntPtr(*(int*)pagingLandscapeDelegate);
          GCHandle gchandle = (GCHandle)ptr;
          gchandle.Free();
          *(int*)pagingLandscapeDelegate = 0;
          Module1.delete((void*)pagingLandscapeDelegate);
        }
        // Clearing both pointers makes later calls no-ops, so disposing twice frees nothing twice.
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
      GC.SuppressFinalize((object)this);
    }
  }
}
