/*
 * ParseFile loads the whole text and resets the read state, then ParseObject fills the root object
 * key by key. Each key is an ID token, '=' and a type word that goes to ParseValue, which reads
 * the value or recurses into ParseObject and ParseObjList for braced parts. All reading goes
 * through GetNextToken, which advances the shared index over the loaded text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SyriTec
{
	// Reads the .cdd text CDDObject.SaveAsText writes: per key `"ID" = type value;`, objects and lists
	// in braces, `#` starts a comment. A value with no known type word is an int or a string.
	public partial class CDDParse
	{
		public CDDParse()
		{
			// A fixed culture, so float text parses the same whatever the machine's locale.
			m_FloatCulture = CultureInfo.GetCultureInfo( 1033 );
		}

		public CDDObject ParseFile( string sFile )
		{
			m_sFile = sFile;
			m_sFilePath = DeriveFilePath( sFile );
			m_sBase = File.ReadAllText( sFile );
			// Index, line and size are reset on each call, so one parser can read several files in
			// turn.
			m_iIndex = 0;
			m_iLine = 1;
			m_iSize = m_sBase.Length;

			CDDObject pObj = new CDDObject();
			ParseObject( pObj );
			return pObj;
		}

		// Reads keys into pObj up to the closing brace or the end of the text.
		private void ParseObject( CDDObject pObj )
		{
			string sID = null;
			string sBuffer = null;

			while( GetNextToken( ref sID ) && sID != "}" )
			{
				// A token character where an ID is expected is passed over rather than read as a
				// key; this is how the opening brace of a nested object is skipped.
				if( sID.Length > 0 && IsTokenChar( sID[0] ) )
				{
					continue;
				}

				GetNextToken( ref sBuffer );
				if( sBuffer != "=" )
				{
					throw new FormatException( m_sFile + "(" + m_iLine + "): '=' expected after " + sID + ", found '" + sBuffer + "'" );
				}

				GetNextToken( ref sBuffer );
				ParseValue( sBuffer, sID, pObj );
			}
		}

		private void ParseValue( string sType, string sID, CDDObject pObj )
		{
			string sBuffer = null;
			EDDType eType;

			// The type word is matched case-insensitively after a DD_ prefix, so "vec3list"
			// selects DD_VEC3LIST; a word that matches no member, such as a bare number, is itself
			// the value.
			if( !Enum.TryParse( "DD_" + sType, true, out eType ) )
			{
				ParseUnknown( sType, sID, pObj );
				return;
			}

			switch( eType )
			{
			case EDDType.DD_OBJECT:
				CDDObject pChild = new CDDObject();
				ParseObject( pChild );
				pObj.SetDDObject( sID, pChild );
				break;
			case EDDType.DD_OBJLIST:
				ParseObjList( sID, pObj );
				break;
			case EDDType.DD_INT:
				GetNextToken( ref sBuffer );
				pObj.SetInt( sID, Convert.ToInt32( sBuffer ) );
				break;
			case EDDType.DD_FLOAT:
				GetNextToken( ref sBuffer );
				pObj.SetFloat( sID, Convert.ToSingle( sBuffer, m_FloatCulture ) );
				break;
			case EDDType.DD_BOOL:
				GetNextToken( ref sBuffer );
				pObj.SetBool( sID, Convert.ToBoolean( sBuffer ) );
				break;
			case EDDType.DD_STRING:
				GetNextToken( ref sBuffer );
				pObj.SetString( sID, sBuffer );
				break;
			case EDDType.DD_INTLIST:
				ParseIntList( sID, pObj );
				break;
			case EDDType.DD_FLOATLIST:
				ParseFloatList( sID, pObj );
				break;
			case EDDType.DD_STRINGLIST:
				ParseStringList( sID, pObj );
				break;
			case EDDType.DD_VEC2:
				List<float> f = InternalParseFloatList();
				pObj.SetVec2( sID, new Vec2( f[0], f[1] ) );
				break;
			case EDDType.DD_VEC3:
				// The first three numbers make the vector; with fewer than three, the list is
				// empty and indexing it throws.
				pObj.SetVec3( sID, ToVec3List( InternalParseFloatList() )[0] );
				break;
			case EDDType.DD_VEC4:
				pObj.SetVec4( sID, ToVec4List( InternalParseFloatList() )[0] );
				break;
			case EDDType.DD_VEC3LIST:
				ParseVec3List( sID, pObj );
				break;
			case EDDType.DD_VEC4LIST:
				ParseVec4List( sID, pObj );
				break;
			// Members with no case here, such as DD_UNKNOWN from the word "unknown", also go to
			// ParseUnknown.
			default:
				ParseUnknown( sType, sID, pObj );
				break;
			}
		}

		private void ParseObjList( string sID, CDDObject pObj )
		{
			string sBuffer = null;
			List<CDDObject> pList = new List<CDDObject>();

			// The opening brace of the list, then one braced object per item.
			GetNextToken( ref sBuffer );
			// Tokens other than an opening brace, such as the comma after each item, are ignored;
			// each '{' starts an item that ParseObject reads up to its own closing brace.
			while( GetNextToken( ref sBuffer ) && sBuffer != "}" )
			{
				if( sBuffer == "{" )
				{
					CDDObject pItem = new CDDObject();
					ParseObject( pItem );
					pList.Add( pItem );
				}
			}

			pObj.SetDDList( sID, pList );
		}

		private static List<Vec3> ToVec3List( List<float> f )
		{
			List<Vec3> pList = new List<Vec3>();
			// Numbers are taken three at a time and a partial group is dropped: seven numbers give
			// vectors at i = 0 and 3, and the seventh is left over.
			for( int i = 0; i + 2 < f.Count; i += 3 )
			{
				pList.Add( new Vec3( f[i], f[i + 1], f[i + 2] ) );
			}
			return pList;
		}

		private static List<Vec4> ToVec4List( List<float> f )
		{
			List<Vec4> pList = new List<Vec4>();
			for( int i = 0; i + 3 < f.Count; i += 4 )
			{
				pList.Add( new Vec4( f[i], f[i + 1], f[i + 2], f[i + 3] ) );
			}
			return pList;
		}

		// Next token into sBuffer: a token character, a quoted string (without its quotes) or a word.
		// Returns false, with an empty buffer, at the end of the text.
		private bool GetNextToken( ref string sBuffer )
		{
			sBuffer = "";
			SkipSpaces();
			while( m_iIndex < m_iSize && m_sBase[m_iIndex] == '#' )
			{
				SkipToEOL();
				SkipSpaces();
			}

			if( m_iIndex >= m_iSize )
			{
				return false;
			}

			int iStart = m_iIndex;
			if( m_sBase[m_iIndex] == '"' )
			{
				// No escapes: the string runs to the next quote, or to the end of the text if none
				// follows; an empty pair yields an empty buffer but still returns true.
				int iEnd = m_sBase.IndexOf( '"', iStart + 1 );
				m_iIndex = iEnd < 0 ? m_iSize : iEnd + 1;
				sBuffer = m_sBase.Substring( iStart + 1, ( iEnd < 0 ? m_iSize : iEnd ) - iStart - 1 );
			}
			else if( IsTokenChar( m_sBase[m_iIndex] ) )
			{
				sBuffer = m_sBase.Substring( m_iIndex++, 1 );
			}
			else
			{
				// A word ends at whitespace or at a token character, which is left for the next
				// call.
				while( m_iIndex < m_iSize && !IsTokenChar( m_sBase[m_iIndex] ) && Module1.iswspace( m_sBase[m_iIndex] ) == 0 )
				{
					m_iIndex++;
				}
				sBuffer = m_sBase.Substring( iStart, m_iIndex - iStart );
			}
			return true;
		}
	}
}
