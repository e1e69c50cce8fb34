// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System;
using System.Runtime.InteropServices;

namespace Mogre
{
    /// <summary>
    /// An Ogre error. As with the real wrapper, errors reach the caller as SEHException;
    /// the Ogre side of the last one is kept in LastException and IsThrown is set.
    /// Raise it from stand-in code as: throw OgreException.Raise(code, description, source);
    /// </summary>
    public class OgreException : Exception
    {
        public enum ExceptionCodes
        {
            ERR_CANNOT_WRITE_TO_FILE,
            ERR_INVALID_STATE,
            ERR_INVALIDPARAMS,
            ERR_RENDERINGAPI_ERROR,
            ERR_DUPLICATE_ITEM,
            ERR_ITEM_NOT_FOUND,
            ERR_FILE_NOT_FOUND,
            ERR_INTERNAL_ERROR,
            ERR_RT_ASSERTION_FAILED,
            ERR_NOT_IMPLEMENTED
        }

        private static readonly string[] sTypeNames = {
            "IOException", "InvalidStateException", "InvalidParametersException", "RenderingAPIException",
            "ItemIdentityException", "ItemIdentityException", "FileNotFoundException", "InternalErrorException",
            "RuntimeAssertionException", "UnimplementedException" };

        private static OgreException sLast;

        private readonly ExceptionCodes mNumber;
        private readonly string mDescription;
        private readonly string mSource;

        internal OgreException(ExceptionCodes number, string description, string source)
            : base(description)
        {
            mNumber = number;
            mDescription = description;
            mSource = source;
        }

        public static bool IsThrown { get { return sLast != null; } }
        public static OgreException LastException { get { return sLast; } }

        public ExceptionCodes Number { get { return mNumber; } }
        public string Description { get { return mDescription; } }

        public string FullDescription
        {
            get { return "OGRE EXCEPTION(" + (int)mNumber + ":" + sTypeNames[(int)mNumber] + "): " + mDescription + " in " + mSource; }
        }

        /// <summary>Records the error as the last Ogre exception and gives the SEHException to throw.</summary>
        internal static SEHException Raise(ExceptionCodes number, string description, string source)
        {
            sLast = new OgreException(number, description, source);
            return new SEHException(sLast.FullDescription);
        }
    }
}
