/*
 * Carries the modifier-key state of an input event and a Handled flag for handlers to set;
 * IsAltDown, IsShiftDown and IsControlDown each test one bit of the stored ModifierKeys flags.
 */
#region Namespace Declarations

using System;
using Axiom.Input;

#endregion

namespace Axiom
{
	public class InputEventArgs : EventArgs
	{
		protected ModifierKeys modifiers;
		/// <summary>
		/// Starts false; only the public setter changes it.
		/// </summary>
		protected bool handled;
		
		public InputEventArgs( ModifierKeys modifiers )
		{
			this.modifiers = modifiers;
		}
		
		public bool Handled
		{
			get
			{
				return handled;
			}
			
			set
			{
				handled = value;
			}
		}
		
		public bool IsAltDown
		{
			get
			{
				return ( (modifiers & ModifierKeys.Alt) != 0 );
			}
		}
		
		public bool IsShiftDown
		{
			get
			{
				return ( (modifiers & ModifierKeys.Shift) != 0 );
			}
		}
		
		public bool IsControlDown
		{
			get
			{
				return ( (modifiers & ModifierKeys.Control) != 0 );
			}
		}
		
		public ModifierKeys Modifiers
		{
			get
			{
				return modifiers;
			}
		}
	}
}
