using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SdlDotNet.Input;

namespace LanvoRio.Media.Input
{
	/// <summary>
	/// Binds keys of a form to virtual buttons. The form's key events are gathered as they come
	/// and handed to the buttons once a frame in FrameProc.
	/// </summary>
	public static class InputContext
	{
		private static Form s_form;
		private static readonly Dictionary<Keys, List<VirtualButton>> s_keyBindings = new Dictionary<Keys, List<VirtualButton>>();
		private static readonly List<VirtualButton> s_buttons = new List<VirtualButton>();
		private static readonly HashSet<Keys> s_keysDown = new HashSet<Keys>();

		/// <summary>Starts taking the key events of the form.</summary>
		public static void Initialize( Form form )
		{
			if( s_form != null )
				Terminate();

			s_form = form;
			// Keys reach the form even when a child control has the focus.
			s_form.KeyPreview = true;
			s_form.KeyDown += Form_KeyDown;
			s_form.KeyUp += Form_KeyUp;
		}

		public static void BindKey( Keys key, VirtualButton button )
		{
			List<VirtualButton> buttons;
			if( !s_keyBindings.TryGetValue( key, out buttons ) )
			{
				buttons = new List<VirtualButton>();
				s_keyBindings.Add( key, buttons );
			}
			buttons.Add( button );
			AddButton( button );
		}

		/// <summary>
		/// Binds a direction of a joystick's hat to a button. No joystick is opened here (the
		/// SdlDotNet stand-in has none), so only the keys drive the button.
		/// </summary>
		public static void BindJoystickHat( int joystick, int hat, JoystickHatStates direction, VirtualButton button )
		{
			AddButton( button );
		}

		private static void AddButton( VirtualButton button )
		{
			if( !s_buttons.Contains( button ) )
				s_buttons.Add( button );
		}

		/// <summary>Hands the key presses and releases since the last call to the buttons.</summary>
		public static void FrameProc()
		{
			foreach( VirtualButton button in s_buttons )
			{
				button.Latch();
			}
		}

		/// <summary>Stops taking the form's key events and drops all bindings.</summary>
		public static void Terminate()
		{
			if( s_form != null )
			{
				s_form.KeyDown -= Form_KeyDown;
				s_form.KeyUp -= Form_KeyUp;
				s_form = null;
			}
			foreach( VirtualButton button in s_buttons )
			{
				button.Clear();
			}
			s_keyBindings.Clear();
			s_buttons.Clear();
			s_keysDown.Clear();
		}

		private static void Form_KeyDown( object sender, KeyEventArgs e )
		{
			// Auto-repeat sends KeyDown again while a key is held; only the first one counts.
			if( s_keysDown.Add( e.KeyCode ) )
				ForEachBoundButton( e.KeyCode, button => button.Press() );
		}

		private static void Form_KeyUp( object sender, KeyEventArgs e )
		{
			if( s_keysDown.Remove( e.KeyCode ) )
				ForEachBoundButton( e.KeyCode, button => button.Release() );
		}

		private static void ForEachBoundButton( Keys key, Action<VirtualButton> action )
		{
			List<VirtualButton> buttons;
			if( s_keyBindings.TryGetValue( key, out buttons ) )
			{
				foreach( VirtualButton button in buttons )
				{
					action( button );
				}
			}
		}
	}
}
