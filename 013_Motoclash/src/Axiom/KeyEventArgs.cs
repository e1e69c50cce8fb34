/*
 * Adds a key code to the modifier state of InputEventArgs; KeyChar is recomputed on each read by
 * InputReader.GetKeyChar from that key and the modifiers.
 */
#region Namespace Declarations

using Axiom.Input;

#endregion

namespace Axiom
{
	public class KeyEventArgs : InputEventArgs
	{
		protected KeyCodes key;
		
		public KeyEventArgs( KeyCodes key, ModifierKeys modifiers )
			: base( modifiers )
		{
			this.key = key;
		}
		
		public KeyCodes Key
		{
			get
			{
				return key;
			}
		}
		
		public char KeyChar
		{
			get
			{
				return InputReader.GetKeyChar(key, modifiers);
			}
		}
	}
}
