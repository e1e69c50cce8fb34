namespace SyriTec
{
	// The C runtime calls the class uses, in managed form.
	internal static unsafe class Module1
	{
		// Copies from the far end when moving up, so overlapping blocks come out right.
		public static void* memmove( void* pDest, void* pSrc, uint iCount )
		{
			byte* d = (byte*)pDest;
			byte* s = (byte*)pSrc;
			if( d > s )
			{
				for( uint i = iCount; i > 0; i-- )
					d[i - 1] = s[i - 1];
			}
			else
			{
				for( uint i = 0; i < iCount; i++ )
					d[i] = s[i];
			}
			return pDest;
		}

		public static int iswspace( char c )
		{
			return char.IsWhiteSpace( c ) ? 1 : 0;
		}

		public static int iswdigit( char c )
		{
			return ( c >= '0' && c <= '9' ) ? 1 : 0;
		}
	}
}
