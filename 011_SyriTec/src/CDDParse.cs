/*
 * Scans the text in m_sBase with a cursor, m_iIndex, that stops at the bound m_iSize, and counts
 * passed newlines in m_iLine. The list parsers pull tokens through GetNextToken and track brace
 * depth until the outermost '}' closes. They convert each non-punctuation token and store the
 * result in a CDDObject under the given ID. Float tokens use m_FloatCulture. The vector lists are
 * first read as one flat float list and then grouped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;

using Microsoft.DirectX;
using Direct3D = Microsoft.DirectX.Direct3D;

namespace SyriTec
{
	public partial class CDDParse
	{
		#region Member variables
		private string m_sFile;
		private string m_sFilePath;
		/// <summary>
		/// Text being scanned; m_iIndex, m_iLine and m_iSize all refer to this string.
		/// </summary>
		private string m_sBase;
		private int    m_iIndex;
		private int    m_iLine;
		private int    m_iSize;
		private CultureInfo m_FloatCulture;
		#endregion

		#region HelpFunctions
		/// <summary>
		/// Advances past '\r', '\n' and anything iswspace accepts, adding one to m_iLine for each
		/// '\n'; stops at the first other character or at m_iSize.
		/// </summary>
		private void SkipSpaces()
		{
			if( m_iIndex < m_iSize )
			{
				while( m_sBase[m_iIndex] == '\r' || m_sBase[m_iIndex] == '\n' || Module1.iswspace( m_sBase[m_iIndex] ) != 0 ) 
				{
					if( m_sBase[m_iIndex] == '\n' ) 
					{
						m_iLine++;
					}

					// Checking the bound before the next read keeps the loop from indexing past
					// m_iSize when the text ends in whitespace.
					if( ++m_iIndex >= m_iSize ) 
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Leaves the cursor on the '\n' rather than past it, so a following SkipSpaces still
		/// counts that line; with no newline it stops at m_iSize.
		/// </summary>
		private void SkipToEOL()
		{
			if( m_iIndex < m_iSize )
			{
				while( m_sBase[m_iIndex] != '\n' ) 
				{
					if( ++m_iIndex >= m_iSize ) 
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the full path of the directory that contains the given file.
		/// </summary>
		private string DeriveFilePath( string pFilePathAndName )
		{
			return new FileInfo(pFilePathAndName).Directory.FullName;
		}

		/// <summary>
		/// Single characters the tokenizer treats as punctuation; the list parsers use this to drop
		/// separators such as ',' and ';' instead of converting them.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsTokenChar( [MarshalAs(UnmanagedType.U2)]char cChar )
		{
			switch( cChar ) 
			{
			case '=':
			case ',':
			case ';':
			case '{':
			case '}':
			case '(':
			case ')':
			case '#':
				return true;
			default:
				return false;
			};
		}

		
		#endregion

		#region Internal parsing function prototypes
		
		/// <summary>
		/// iMagic is the brace depth: for "{ 1 , 2 }" it goes to 1 at '{', stays there over the
		/// numbers and commas, and returns to 0 at '}', which ends the loop with [1, 2]; nested
		/// braces are flattened into the same list.
		/// </summary>
		private void ParseIntList( string sID, CDDObject pObj )
		{
			string sBuffer = null;
			int iMagic = 0;

			List<int> IntList = new List<int>();

			// Process all the numbers.
			do
			{
				GetNextToken( ref sBuffer );

				if( sBuffer[0] == '{' )
				{
					iMagic += 1;
				}
				else if( sBuffer[0] == '}' )
				{
					iMagic -= 1;
				}
				else
				{
					if( !IsTokenChar( sBuffer[0] ) ) 
					{
						// Convert.ToInt32 throws on a token that is not an integer, so such a
						// token aborts the parse.
						IntList.Add( Convert.ToInt32(sBuffer) );
					}
				}
			} while( iMagic != 0 || sBuffer[0] != '}' );

			pObj.SetIntList( sID, IntList );
		}

		private void ParseFloatList( string sID, CDDObject pObj )
		{
			pObj.SetFloatList( sID, InternalParseFloatList() );
		}

		/// <summary>
		/// Same brace-depth walk as ParseIntList, except that the loop also ends when GetNextToken
		/// returns false; whatever was collected is still stored.
		/// </summary>
		private void ParseStringList( string sID, CDDObject pObj )
		{
			string sBuffer = null;
			int iMagic = 0;
			List<string> pStringList = new List<string>();

			// Process all the strings.
			while( GetNextToken( ref sBuffer ) )
			{
				if( sBuffer[0] == '{' )
				{
					iMagic += 1;
				}
				else if( sBuffer[0] == '}' )
				{
					iMagic -= 1;
				}
				else
				{
					if( !IsTokenChar( sBuffer[0] ) ) 
					{
						pStringList.Add( sBuffer );
					}
				}

				if( iMagic == 0 && sBuffer[0] == '}' ) 
				{
					break;
				}
			}
            
			pObj.SetStringList( sID, pStringList );
		}

		/// <summary>
		/// ToVec3List groups the flat float list; ParseVec4List does the same through ToVec4List.
		/// </summary>
		private void ParseVec3List( string sID, CDDObject pObj )
		{
			pObj.SetVec3List( sID, ToVec3List( InternalParseFloatList() ) );
		}

		private void ParseVec4List( string sID, CDDObject pObj )
		{
			pObj.SetVec4List( sID, ToVec4List( InternalParseFloatList() ) );
		}

		/// <summary>
		/// A value whose first character is not a digit stays a string; a digit-led one becomes an
		/// int only if Int32.Parse accepts the whole token, e.g. "42" gives 42 while "3.5" and "4x"
		/// are stored as strings, and "-5" is a string because '-' is not a digit.
		/// </summary>
		private void ParseUnknown( string sType, string sID, CDDObject pObj )
		{
			if( Module1.iswdigit( sType[0] ) == 0 )
			{
				pObj.SetString( sID, sType );
			}
			else
			{
				// Convert into a number.
				try
				{
					int iTemp = Int32.Parse( sType );
					pObj.SetInt(sID, iTemp);
				}
				catch( Exception )
				{
					pObj.SetString(sID, sType);
				}
			}
		}

		/// <summary>
		/// Float version of the brace walk shared by the float and vector parsers; m_FloatCulture
		/// fixes the number format instead of the thread culture.
		/// </summary>
		private List<float> InternalParseFloatList()
		{
			string sBuffer = null;
			int iMagic = 0;
			List<float> fData = new List<float>();

			// Process all the numbers.
			do
			{
				GetNextToken( ref sBuffer );

				if( sBuffer[0] == '{' )
				{
					iMagic += 1;
				}
				else if( sBuffer[0] == '}' )
				{
					iMagic -=1;
				}
				else
				{
					if( !IsTokenChar( sBuffer[0] ) ) 
					{
						fData.Add( Convert.ToSingle( sBuffer, m_FloatCulture ) );
					}
				}
			} while( iMagic != 0 || sBuffer[0] != '}' );

			return fData;
		}
		#endregion
	}
}
