using System;
using System.Runtime.InteropServices;

namespace PLSM2Helper
{
    /// <summary>The plugin's tile listener (a fast delegate): a function and the object it calls it with.</summary>
    internal struct NativeFastDelegate
    {
        public IntPtr Function;
        public unsafe PagingLandscapeDelegate_Director* Object;
    }

    /// <summary>The native object the plugin calls; its first field is the GCHandle of its PagingLandscapeDelegate.</summary>
    internal struct PagingLandscapeDelegate_Director
    {
        public int Handle;
    }

    /// <summary>Global functions of the native half.</summary>
    internal static class Module1
    {
        public static unsafe void delete(void* memory)
        {
            Marshal.FreeHGlobal((IntPtr)memory);
        }
    }
}
