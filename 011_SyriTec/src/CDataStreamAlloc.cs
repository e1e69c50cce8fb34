using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SyriTec
{
	public unsafe partial class CDataStream
	{
		// Copies a block handed over by native code, so the stream owns what it reads.
		public CDataStream( void* pData, int iSize )
		{
			m_iAllocSize = iSize;
			m_iGrowSize = 512;
			m_iPosition = 0;
			m_Alloc = Marshal.AllocHGlobal( iSize );
			m_pData = (sbyte*)m_Alloc.ToPointer();
			Module1.memmove( m_pData, pData, (uint)iSize );
		}

		~CDataStream()
		{
			Marshal.FreeHGlobal( m_Alloc );
		}

		// Grows the block by at least iNeeded bytes.
		private void Realloc( int iNeeded )
		{
			m_iAllocSize += Math.Max( iNeeded, m_iGrowSize );
			m_Alloc = Marshal.ReAllocHGlobal( m_Alloc, new IntPtr( m_iAllocSize ) );
			m_pData = (sbyte*)m_Alloc.ToPointer();
		}

		// Null-terminated ANSI, as GetString reads it.
		public void AddString( string sString )
		{
			AddBinary( Encoding.Default.GetBytes( sString + "\0" ) );
		}
	}
}
