/*
 * Plain value structs carry a script's words, tokens and named values, and NameData's type field
 * records which of its three constructors built it.
 */
using System;
using System.Runtime;

namespace LanvoRio.Script {
	public struct WordData {
		public string type;
		public string str;
		
		public WordData(string tp, string st) {
			type = tp;
			str = st;
		}
	}
	
	public struct TokenData {
		public string operation;
		public int priority;
		public string str;
		
		public TokenData(string ope, int pr, string st) {
			operation = ope;
			priority = pr;
			str = st;
		}
	}
	
	public struct NameData {
		public string name;
		public string text;
		public double val;
		public string type;
		
		/// <summary>
		/// Numbers keep the value in val and in text, which comes from val.ToString() and so
		/// follows the current culture.
		/// </summary>
		public NameData(string name, double val) {
			this.name = name;
			this.val = val;
			this.text = val.ToString();
			this.type = "Number";
		}
		
		public NameData(string name, string val) {
			this.name = name;
			this.val = 0;
			this.text = val;
			this.type = "String";
		}
		
		/// <summary>
		/// A bare name carries no value, with val 0 and empty text.
		/// </summary>
		public NameData(string name) {
			this.name = name;
			this.val = 0;
			this.text = "";
			this.type = "Name";
		}
		
		/// <summary>
		/// Left at its default, so its strings are null and val is 0; no constructed NameData can
		/// equal it, because constructors always set type.
		/// </summary>
		public static readonly NameData Empty;
		
		/// <summary>
		/// All four fields must match; != below is its exact negation.
		/// </summary>
		public static bool operator ==(NameData a, NameData b) {
			return a.name == b.name && a.text == b.text && a.val == b.val && a.type == b.type;
		}
		
		public static bool operator !=(NameData a, NameData b) {
			return a.name != b.name || a.text != b.text || a.val != b.val || a.type != b.type;
		}
	}
}
