/*
 * Binary stream over a block of unmanaged memory. Add methods write raw values in native layout at
 * m_iPosition and advance it, calling Realloc when a write would pass m_iAllocSize. Get methods
 * read from the same cursor and advance it by the same sizes. A stream that has been written must
 * therefore be rewound with Reset or SetPosition before it is read. No type tags are stored.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.DirectX;

namespace SyriTec
{
	public unsafe partial class CDataStream
	{
		int         m_iPosition = 0;
		int         m_iAllocSize = 0;
		int         m_iGrowSize = 0;
		/// <summary>
		/// Handle from AllocHGlobal; m_pData points into the same block.
		/// </summary>
		IntPtr      m_Alloc;
		sbyte*		m_pData;

		public CDataStream()
		{
			m_iAllocSize = 512;
			m_iGrowSize = 512;
			m_iPosition = 0;
			m_Alloc = Marshal.AllocHGlobal( 512 );
			m_pData = (sbyte*)m_Alloc.ToPointer();
		}

		/// <summary>
		/// Allocates iInitSize bytes up front; the parameterless constructor uses 512.
		/// </summary>
		public CDataStream(int iInitSize)
		{
			m_iAllocSize = iInitSize;
			m_iGrowSize = 512;
			m_iPosition = 0;
			
			// Alloc alloc
			m_Alloc = Marshal.AllocHGlobal( iInitSize );
			m_pData = (sbyte*)m_Alloc.ToPointer();
		}

		/// <summary>
		/// Shifts the written bytes from iPosition onward up by four and writes the int into the
		/// gap, e.g. with 12 bytes written and iPosition 4, bytes 4..11 move to 8..15 and the
		/// cursor ends at 16; memmove handles the overlap.
		/// </summary>
		public void InsertInt( int iData, int iPosition )
		{
			if( (m_iPosition+4) > m_iAllocSize )
			{
				Realloc(4);
			}
			sbyte* pPos = m_pData + iPosition;
			Module1.memmove( pPos + 4, pPos, (uint)(m_iPosition-iPosition) );
			*(int*)(m_pData + iPosition) = iData;
			m_iPosition += 4;
		}

		public void AddBool( [MarshalAs(UnmanagedType.U1)] bool bBool )
		{
			if( (m_iPosition+1) > m_iAllocSize ) 
			{
				Realloc(1);
			}
			*(bool*)(m_pData + m_iPosition) = bBool;
			m_iPosition += 1;
		}

		public void AddByte( byte bData )
		{
			if( (m_iPosition+1) > m_iAllocSize ) 
			{
				Realloc(1);
			}
			*(byte*)(m_pData + m_iPosition) = bData;
			m_iPosition += 1;
		}

		public void AddInt( int iData )
		{
			if( (m_iPosition+4) > m_iAllocSize ) 
			{
				Realloc(4);
			}
			*(int*)(m_pData + m_iPosition) = iData;
			m_iPosition += 4;
		}

		public void AddFloat( float fData )
		{
			if( (m_iPosition+4) > m_iAllocSize ) 
			{
				Realloc(4);
			}
			*(float*)(m_pData + m_iPosition) = fData;
			m_iPosition += 4;
		}

		/// <summary>
		/// Writes the bytes with no length prefix, while GetBinary reads a four-byte length first,
		/// so a matching read needs that int written just before.
		/// </summary>
		public void AddBinary( byte[] data )
		{
			int iLen = data.GetLength(0);
			
			if( (m_iPosition+iLen) > m_iAllocSize ) 
			{
				Realloc(iLen);
			}

			// Copy content
			IntPtr Pos = new IntPtr( m_pData + m_iPosition );
			Marshal.Copy( data, 0, Pos, iLen );

			// Advance position pointer
			m_iPosition += iLen;	
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetBool()
		{
			return *(bool*)(m_pData + m_iPosition++);
		}

		public byte GetByte()
		{
			return *(byte*)(m_pData + m_iPosition++);
		}

		public int GetInt()
		{
			// Advances the cursor by four, then reads at the old position.
			return *(int*)(m_pData + (m_iPosition+=4) - 4);
		}

		public float GetFloat()
		{
			return *(float*)(m_pData + (m_iPosition+=4) - 4);
		}

		/// <summary>
		/// Reads up to a zero terminator at the cursor and moves past the string and its
		/// terminator, e.g. "abc" followed by a zero moves the cursor by 4.
		/// </summary>
		public string GetString()
		{
			string sTemp = new string(m_pData + m_iPosition);
			m_iPosition += sTemp.Length + 1;
			return sTemp;
		}

		public byte[] GetBinary()
		{
			int iLen = *(int*)(m_pData + (m_iPosition += 4) - 4);
			
			// Allocate target buffer
			byte[] temp = new byte[iLen];
			void* pPos = m_pData + m_iPosition;
			IntPtr Pos = new IntPtr(pPos);

			// Advance position pointer
			m_iPosition += iLen;

			// Copy content
			Marshal.Copy( Pos, temp, 0, iLen );
			
			// Return new binary object
			return temp;
		}

		/// <summary>
		/// Returns a pointer into m_pData rather than a copy, and stores the length through iLen.
		/// </summary>
		public void* GetBinary(uint* iLen)
		{

			// Read out length
			*iLen = (uint)*(int*)(m_pData + (m_iPosition += 4) - 4);

			// Return pointer to data and advance position pointer
			void* pTemp = m_pData + m_iPosition;
			m_iPosition += (int)*iLen;
			return pTemp;
		}

		public void Reset()
		{
			SetPosition(0);
		}

		/// <summary>
		/// A position at or past m_iAllocSize is ignored and leaves the cursor unchanged; the limit
		/// is the allocated size, not the written length.
		/// </summary>
		public void SetPosition(uint iPos)
		{
			if( (int)iPos < m_iAllocSize ) 
			{
				m_iPosition = (int)iPos;
			}
		}

		public int GetPosition()
		{
			return m_iPosition;
		}

		public void* GetBaseData()
		{
			return m_pData;
		}
}
}
