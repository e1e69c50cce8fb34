/*
 * Stores typed values under string keys in one dictionary: numbers, strings, bools, vectors, lists
 * and nested objects. Getters return a default or null for a missing key. They cast with as, so a
 * key that holds another type also yields null. Every setter, and Merge, adds or overwrites
 * entries and then raises DataChanged with null event arguments. Clear and RemoveKey do not raise
 * it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;
using System.IO;

using Microsoft.DirectX;
using Direct3D = Microsoft.DirectX.Direct3D;

namespace SyriTec
{
	/// <summary>
	/// Type tags a stored value can report through GetKeyType, with 0 for unknown.
	/// </summary>
	public enum EDDType
	{
		DD_UNKNOWN = 0,
		DD_OBJECT,
		DD_OBJLIST,
		DD_INT,
		DD_INTLIST,
		DD_FLOAT,
		DD_FLOATLIST,
		DD_STRING,
		DD_STRINGLIST,
		DD_BINARY,
		DD_VEC3,
		DD_VEC3LIST,
		DD_VEC2,
		DD_BOOL,
		DD_VEC4,
		DD_VEC4LIST,
		DD_MATRIX,
		DD_MATRIXLIST
	};

	public partial class CDDObject
	{
		/// <summary>
		/// Holds each value as an object; its runtime type decides which getter can read it back.
		/// </summary>
		private Dictionary<string, Object> m_pHashData;
		private CultureInfo FloatCulture;

		public CDDObject()
		{
			// Locale ID 1033 selects en-US, so number text does not depend on the machine's
			// culture.
			FloatCulture = CultureInfo.GetCultureInfo( 1033 );
			m_pHashData = new Dictionary<string, Object>();
		}

		/// <summary>
		/// Renders the whole object into memory with BuildString, then writes it to sFile in one
		/// call; File.CreateText replaces an existing file.
		/// </summary>
		public void SaveAsText(String sFile)
		{
			StringBuilder   pBuilder = new StringBuilder();

			BuildString( pBuilder, 0 );
	
			StreamWriter    pWriter = File.CreateText( sFile );
			pWriter.Write( pBuilder.ToString() );
			pWriter.Close();
		}

		public void Clear()
		{
			m_pHashData.Clear();
		}

		// Merges the values of two different dd objects.
		public void Merge( CDDObject pOther, [MarshalAs(UnmanagedType.U1)] bool bOverwrite )
		{
			foreach( KeyValuePair<string, Object> pObj in pOther.m_pHashData )
			{
				if( m_pHashData.ContainsKey(pObj.Key) && bOverwrite == true )
				{
						m_pHashData.Remove(pObj.Key);
						m_pHashData.Add(pObj.Key, pObj.Value);
				}
				else
				{
					if( m_pHashData.ContainsKey( pObj.Key ) == false )
					{
						m_pHashData.Add( pObj.Key, pObj.Value );
					}
				}
			}

			if( DataChanged != null )
			{
				DataChanged( this, null );	
			}
		}

		// Returns keyname table.
		public List<string> GetKeyNames()
		{
			List<String> names = new List<String>();
			foreach( string key in m_pHashData.Keys )
			{
				names.Add( key );
			}

			return names;
		}

		// Returns keys type
		public EDDType GetKeyType(string pszID)
		{
			if( false == m_pHashData.ContainsKey(pszID) )
				return EDDType.DD_UNKNOWN;
			
			object Obj = m_pHashData[pszID];

			if( false == (Obj != null ) )
				return EDDType.DD_UNKNOWN;
				
				
			return _GetKeyType( Obj );
		}

		// Returns TRUE if the given object exists inside the class.
		[return: MarshalAs(UnmanagedType.U1)]
		public bool    HasKey( string pszID )
		{
			return m_pHashData.ContainsKey( pszID );
		}

		/// <summary>
		/// A missing key is ignored.
		/// </summary>
		public void    RemoveKey( string pszID )
		{
			m_pHashData.Remove( pszID );
		}

		// Returns specific data form the list based on the ID string.
		[return: MarshalAs(UnmanagedType.U1)]
		public bool    GetBool( string pszID )
		{
			return GetBool( pszID, false );
		}

		public int    GetInt( string pszID )
		{
			return GetInt( pszID, 0 );
		}

		/// <summary>
		/// Returns null both for a missing key and for a value of another type, e.g. a key filled
		/// by SetFloatList.
		/// </summary>
		public List<int>    GetIntList( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return null;

			return m_pHashData[pszID] as List<int>;
		}

		public float    GetFloat( string pszID )
		{
			return GetFloat( pszID, 0.0f );
		}

		public List<float>    GetFloatList( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return null;

			return m_pHashData[pszID] as List<float>;
		}

		public string    GetString( string pszID, string pszDefault )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return pszDefault;

			// Uses ToString rather than a cast, so any stored type reads back as text, e.g. int 5
			// gives "5"; a key holding null throws NullReferenceException.
			return m_pHashData[pszID].ToString();
		}

		public List<string>    GetStringList( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return null;

			return m_pHashData[pszID] as List<string>;
		}

		public CDDObject    GetDDObject( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return null;

			return m_pHashData[pszID] as CDDObject;
		}

		public List<CDDObject>    GetDDList( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return null;

			return m_pHashData[pszID] as List<SyriTec.CDDObject>;
		}

		/// <summary>
		/// A missing key yields a new zero vector, but a key of another type yields null from the
		/// as cast; GetVec3 and GetVec4 behave the same.
		/// </summary>
		public Vec2    GetVec2( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return new Vec2(0.0f, 0.0f);

			return m_pHashData[pszID] as Vec2;
		}
		
		public Vec3    GetVec3( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return new Vec3(0.0f, 0.0f, 0.0f);

			return m_pHashData[pszID] as Vec3;
		}
		
		public List<Vec3> GetVec3List( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return null;

			return m_pHashData[pszID] as List<Vec3>;
		}

		public Vec4    GetVec4( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return new Vec4(0.0f, 0.0f, 0.0f, 0.0f);

			return m_pHashData[pszID] as Vec4;
		}

		public List<Vec4>    GetVec4List( string pszID )
		{
			if( false == m_pHashData.ContainsKey( pszID ) )
				return null;

			return m_pHashData[pszID] as List<Vec4>;
		}

		public void    SetBool( string pszID, [MarshalAs(UnmanagedType.U1)] bool bData )
		{
			m_pHashData[pszID] = bData;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		// Overwrites an existing key or inserts a new key into the object.
		public void    SetInt( string pszID, int iData )
		{
			m_pHashData[pszID] = iData;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		/// <summary>
		/// Stores the list reference itself, so later edits to that list change this object without
		/// raising DataChanged.
		/// </summary>
		public void    SetIntList( string pszID, List<int> pArray )
		{
			m_pHashData[pszID] = pArray;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetFloat( string pszID, float fData )
		{
			m_pHashData[pszID] = fData;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetFloatList( string pszID, List<float> pArray )
		{
			m_pHashData[pszID] = pArray;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetString( string pszID, string pszStr )
		{
			m_pHashData[pszID] = pszStr;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetStringList( string pszID, List<string> pArray )
		{
			m_pHashData[pszID] = pArray;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetDDObject( string pszID, CDDObject pObj )
		{
			m_pHashData[pszID] = pObj;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetDDList( string pszID, List<CDDObject> pArray )
		{
			m_pHashData[pszID] = pArray;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetVec2( string pszID, Vec2 pVec )
		{
			m_pHashData[pszID] = pVec;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetVec3( string pszID, Vec3 pVec )
		{
			m_pHashData[pszID] = pVec;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetVec3List( string pszID, List<Vec3> pVecList )
		{
			m_pHashData[pszID] = pVecList;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		public void    SetVec4( string pszID, Vec4 pVec )
		{
			m_pHashData[pszID] = pVec;
			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}
        
		public void    SetVec4List( string pszID, List<Vec4> pVecList )
		{
			m_pHashData[pszID] = pVecList;

			if( DataChanged != null )
			{
				DataChanged( this, null );
			}
		}

		// Called when ever any of the stored values change.
		public event EventHandler DataChanged;
	}
}
