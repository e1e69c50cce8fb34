/*
 * Stores typed values by key and turns them into text and binary form. ms_TypeMap ties each stored
 * runtime type to an EDDType, and both BuildString and ToDataStream switch on that type and skip
 * DD_UNKNOWN keys. ToDataStream and FromDataStream mirror each other: per key an ID, a type byte
 * and the value. Lists and vectors are prefixed by a count, and nested objects are written and
 * read recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SyriTec
{
	public partial class CDDObject
	{
		/// <summary>
		/// Matched on the exact runtime type, so any value whose type is not listed, such as a
		/// double, counts as DD_UNKNOWN.
		/// </summary>
		private static readonly Dictionary<Type, EDDType> ms_TypeMap = new Dictionary<Type, EDDType>()
		{
			{ typeof(CDDObject), EDDType.DD_OBJECT },
			{ typeof(List<CDDObject>), EDDType.DD_OBJLIST },
			{ typeof(int), EDDType.DD_INT },
			{ typeof(List<int>), EDDType.DD_INTLIST },
			{ typeof(float), EDDType.DD_FLOAT },
			{ typeof(List<float>), EDDType.DD_FLOATLIST },
			{ typeof(string), EDDType.DD_STRING },
			{ typeof(List<string>), EDDType.DD_STRINGLIST },
			{ typeof(Vec3), EDDType.DD_VEC3 },
			{ typeof(List<Vec3>), EDDType.DD_VEC3LIST },
			{ typeof(Vec2), EDDType.DD_VEC2 },
			{ typeof(bool), EDDType.DD_BOOL },
			{ typeof(Vec4), EDDType.DD_VEC4 },
			{ typeof(List<Vec4>), EDDType.DD_VEC4LIST },
		};

		private EDDType _GetKeyType( object Obj )
		{
			EDDType eType;
			return ms_TypeMap.TryGetValue( Obj.GetType(), out eType ) ? eType : EDDType.DD_UNKNOWN;
		}

		/// <summary>
		/// U1 marshals the bool as one byte for native callers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool    GetBool( string pszID, [MarshalAs(UnmanagedType.U1)] bool bDefault )
		{
			// A missing key gives the default; a key that holds another type makes the unboxing
			// cast throw, as GetInt does on a float key.
			if( false == m_pHashData.ContainsKey( pszID ) )
				return bDefault;

			return (bool)m_pHashData[pszID];
		}

		public int    GetInt( string pszID, int iDefault )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return iDefault;

			return (int)m_pHashData[pszID];
		}

		public float    GetFloat( string pszID, float fDefault )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return fDefault;

			return (float)m_pHashData[pszID];
		}

		public string    GetString( string pszID )
		{
			return GetString( pszID, "" );
		}

		// Writes the keys as .cdd text: one "ID" = type value; line per key, read back by CDDParse.
		public void BuildString( StringBuilder pBuilder, int iIndent )
		{
			// One tab per nesting level; children are written at iIndent + 1 and object list items
			// at iIndent + 2.
			string sIndent = new string( '\t', iIndent );

			foreach( string sKey in m_pHashData.Keys )
			{
				EDDType eType = GetKeyType( sKey );
				if( eType == EDDType.DD_UNKNOWN )
					continue;

				object Obj = m_pHashData[sKey];
				pBuilder.Append( sIndent ).Append( '"' ).Append( sKey ).Append( "\" = " );
				// The type word is the enum name without "DD_", in lower case: DD_VEC3LIST becomes
				// "vec3list", which CDDParse matches back case-insensitively. A float key writes
				// "Speed" = float 1.5; for example.
				pBuilder.Append( eType.ToString().Substring( 3 ).ToLower() ).Append( ' ' );

				switch( eType )
				{
				case EDDType.DD_OBJECT:
					pBuilder.AppendLine( "{" );
					((CDDObject)Obj).BuildString( pBuilder, iIndent + 1 );
					pBuilder.Append( sIndent ).Append( '}' );
					break;
				case EDDType.DD_OBJLIST:
					pBuilder.AppendLine( "{" );
					foreach( CDDObject pObj in (List<CDDObject>)Obj )
					{
						// Each item sits in its own braces followed by a comma, which CDDParse
						// ignores between items.
						pBuilder.Append( sIndent ).AppendLine( "\t{" );
						pObj.BuildString( pBuilder, iIndent + 2 );
						pBuilder.Append( sIndent ).AppendLine( "\t}," );
					}
					pBuilder.Append( sIndent ).Append( '}' );
					break;
				case EDDType.DD_FLOAT:
					// The "R" format writes enough digits for the float to parse back to the same
					// value.
					pBuilder.Append( FloatText( (float)Obj ) );
					break;
				case EDDType.DD_STRING:
					pBuilder.Append( '"' ).Append( Obj ).Append( '"' );
					break;
				case EDDType.DD_INTLIST:
					pBuilder.Append( ListText( (List<int>)Obj, i => i.ToString() ) );
					break;
				case EDDType.DD_FLOATLIST:
					pBuilder.Append( ListText( (List<float>)Obj, FloatText ) );
					break;
				case EDDType.DD_STRINGLIST:
					pBuilder.Append( ListText( (List<string>)Obj, s => "\"" + s + "\"" ) );
					break;
				case EDDType.DD_VEC2:
					pBuilder.Append( ListText( new List<float> { ((Vec2)Obj).X, ((Vec2)Obj).Y }, FloatText ) );
					break;
				case EDDType.DD_VEC3:
					pBuilder.Append( Vec3Text( (Vec3)Obj ) );
					break;
				case EDDType.DD_VEC4:
					pBuilder.Append( Vec4Text( (Vec4)Obj ) );
					break;
				case EDDType.DD_VEC3LIST:
					pBuilder.Append( ListText( (List<Vec3>)Obj, Vec3Text ) );
					break;
				case EDDType.DD_VEC4LIST:
					pBuilder.Append( ListText( (List<Vec4>)Obj, Vec4Text ) );
					break;
				// DD_INT and DD_BOOL have no case and land here: an int appends its digits and a
				// bool appends True or False, which Convert.ToBoolean reads back.
				default:
					pBuilder.Append( Obj );
					break;
				}

				// Every key ends with ';', even after a closing brace.
				pBuilder.AppendLine( ";" );
			}
		}

		private static string ListText<T>( List<T> pList, Converter<T, string> pText )
		{
			return "{ " + string.Join( ", ", pList.ConvertAll( pText ) ) + " }";
		}

		private string FloatText( float f )
		{
			return f.ToString( "R", FloatCulture );
		}

		private string Vec3Text( Vec3 v )
		{
			return ListText( new List<float> { v.X, v.Y, v.Z }, FloatText );
		}

		private string Vec4Text( Vec4 v )
		{
			return ListText( new List<float> { v.X, v.Y, v.Z, v.W }, FloatText );
		}

		// Writes the key count (patched in at the start once known), then per key its ID, type and value.
		public void ToDataStream( CDataStream pStream )
		{
			// The count belongs before this object's keys but is known only after the loop, so the
			// start position is kept.
			int iStart = pStream.GetPosition();
			int iCount = 0;

			foreach( string sKey in m_pHashData.Keys )
			{
				EDDType eType = GetKeyType( sKey );
				if( eType == EDDType.DD_UNKNOWN )
					continue;

				object Obj = m_pHashData[sKey];
				pStream.AddString( sKey );
				// The type takes one byte, which GetByte reads back in FromDataStream.
				pStream.AddByte( (byte)eType );

				switch( eType )
				{
				case EDDType.DD_OBJECT:
					((CDDObject)Obj).ToDataStream( pStream );
					break;
				case EDDType.DD_OBJLIST:
					AddList( pStream, (List<CDDObject>)Obj, o => o.ToDataStream( pStream ) );
					break;
				case EDDType.DD_INT:
					pStream.AddInt( (int)Obj );
					break;
				case EDDType.DD_INTLIST:
					AddList( pStream, (List<int>)Obj, pStream.AddInt );
					break;
				case EDDType.DD_FLOAT:
					pStream.AddFloat( (float)Obj );
					break;
				case EDDType.DD_FLOATLIST:
					AddList( pStream, (List<float>)Obj, pStream.AddFloat );
					break;
				case EDDType.DD_STRING:
					pStream.AddString( (string)Obj );
					break;
				case EDDType.DD_STRINGLIST:
					AddList( pStream, (List<string>)Obj, pStream.AddString );
					break;
				case EDDType.DD_BOOL:
					pStream.AddBool( (bool)Obj );
					break;
				case EDDType.DD_VEC2:
					// A Vec2 is written as a counted list of two floats, as a Vec3 is with count 3
					// and a Vec4 with count 4, so FromDataStream reads all three with ReadList.
					AddList( pStream, new List<float> { ((Vec2)Obj).X, ((Vec2)Obj).Y }, pStream.AddFloat );
					break;
				case EDDType.DD_VEC3:
					AddVec3( pStream, (Vec3)Obj );
					break;
				case EDDType.DD_VEC4:
					AddVec4( pStream, (Vec4)Obj );
					break;
				case EDDType.DD_VEC3LIST:
					AddList( pStream, (List<Vec3>)Obj, v => AddVec3( pStream, v ) );
					break;
				case EDDType.DD_VEC4LIST:
					AddList( pStream, (List<Vec4>)Obj, v => AddVec4( pStream, v ) );
					break;
				}
				// Only keys actually written are counted, so skipped DD_UNKNOWN keys don't throw
				// off the count the reader loops on.
				iCount++;
			}

			pStream.InsertInt( iCount, iStart );
		}

		private static void AddList<T>( CDataStream pStream, List<T> pList, Action<T> pAdd )
		{
			// The count comes first, then each item through pAdd; an empty list writes just the
			// count 0.
			pStream.AddInt( pList.Count );
			pList.ForEach( pAdd );
		}

		private static void AddVec3( CDataStream pStream, Vec3 v )
		{
			AddList( pStream, new List<float> { v.X, v.Y, v.Z }, pStream.AddFloat );
		}

		private static void AddVec4( CDataStream pStream, Vec4 v )
		{
			AddList( pStream, new List<float> { v.X, v.Y, v.Z, v.W }, pStream.AddFloat );
		}

		// Reads what ToDataStream wrote, from the stream's current position.
		public void FromDataStream( CDataStream pStream )
		{
			// Reads the count of this object's keys; nested objects read their own count in
			// ReadObject.
			int iCount = pStream.GetInt();

			for( int i = 0; i < iCount; i++ )
			{
				string sKey = pStream.GetString();
				EDDType eType = (EDDType)pStream.GetByte();
				object Obj;

				switch( eType )
				{
				case EDDType.DD_OBJECT:
					Obj = ReadObject( pStream );
					break;
				case EDDType.DD_OBJLIST:
					Obj = ReadList( pStream, () => ReadObject( pStream ) );
					break;
				case EDDType.DD_INT:
					Obj = pStream.GetInt();
					break;
				case EDDType.DD_INTLIST:
					Obj = ReadList( pStream, pStream.GetInt );
					break;
				case EDDType.DD_FLOAT:
					Obj = pStream.GetFloat();
					break;
				case EDDType.DD_FLOATLIST:
					Obj = ReadList( pStream, pStream.GetFloat );
					break;
				case EDDType.DD_STRING:
					Obj = pStream.GetString();
					break;
				case EDDType.DD_STRINGLIST:
					Obj = ReadList( pStream, pStream.GetString );
					break;
				case EDDType.DD_BOOL:
					Obj = pStream.GetBool();
					break;
				case EDDType.DD_VEC2:
					List<float> f = ReadList( pStream, pStream.GetFloat );
					// Uses the first two floats of the list; a shorter list throws when indexed.
					Obj = new Vec2( f[0], f[1] );
					break;
				case EDDType.DD_VEC3:
					Obj = ReadVec3( pStream );
					break;
				case EDDType.DD_VEC4:
					Obj = ReadVec4( pStream );
					break;
				case EDDType.DD_VEC3LIST:
					Obj = ReadList( pStream, () => ReadVec3( pStream ) );
					break;
				case EDDType.DD_VEC4LIST:
					Obj = ReadList( pStream, () => ReadVec4( pStream ) );
					break;
				default:
					// An unrecognised type byte stops the read; keys already read stay in this
					// object.
					throw new InvalidDataException( "Unknown data type " + (int)eType + " for key " + sKey );
				}

				m_pHashData[sKey] = Obj;
			}
		}

		private static CDDObject ReadObject( CDataStream pStream )
		{
			CDDObject pObj = new CDDObject();
			pObj.FromDataStream( pStream );
			return pObj;
		}

		private static List<T> ReadList<T>( CDataStream pStream, Func<T> pRead )
		{
			List<T> pList = new List<T>();
			// Reads the count, then calls pRead that many times; a count of zero or less gives an
			// empty list.
			for( int i = pStream.GetInt(); i > 0; i-- )
				pList.Add( pRead() );
			return pList;
		}

		private static Vec3 ReadVec3( CDataStream pStream )
		{
			List<float> f = ReadList( pStream, pStream.GetFloat );
			// The first three floats make the vector; any extras were already consumed by
			// ReadList, so the stream stays in step.
			return new Vec3( f[0], f[1], f[2] );
		}

		private static Vec4 ReadVec4( CDataStream pStream )
		{
			List<float> f = ReadList( pStream, pStream.GetFloat );
			return new Vec4( f[0], f[1], f[2], f[3] );
		}
	}
}
