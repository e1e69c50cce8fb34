/*
 * Constants for the FMOD Ex binding: a packed version number, the native DLL file name, and reverb
 * flag bits that are combined with bitwise OR.
 */
namespace FMOD
{
    using global::System;

    public class VERSION
    {
        public const int number = 0x00040805;
        public const String dll = "fmodex.dll";
    }

    public class REVERB_FLAGS
    {
        public const uint DECAYTIMESCALE         = 0x00000001;
        public const uint REFLECTIONSSCALE       = 0x00000002;
        public const uint REFLECTIONSDELAYSCALE  = 0x00000004;
        public const uint REVERBSCALE            = 0x00000008;
        public const uint REVERBDELAYSCALE       = 0x00000010;
        public const uint DECAYHFLIMIT           = 0x00000020;
        public const uint ECHOTIMESCALE          = 0x00000040;
        public const uint MODULATIONTIMESCALE    = 0x00000080;
        /// <summary>
        /// DEFAULT is 0x3F, the six flags from DECAYTIMESCALE through DECAYHFLIMIT; ECHOTIMESCALE
        /// and MODULATIONTIMESCALE are left out.
        /// </summary>
        public const uint DEFAULT                = (DECAYTIMESCALE | REFLECTIONSSCALE | REFLECTIONSDELAYSCALE | REVERBSCALE | REVERBDELAYSCALE | DECAYHFLIMIT);
    }
}
