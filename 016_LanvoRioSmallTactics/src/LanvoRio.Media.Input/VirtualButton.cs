namespace LanvoRio.Media.Input
{
	/// <summary>
	/// A button of the game's own, driven by the keys (and joystick hat directions) bound to it
	/// in InputContext. Its state changes only in InputContext.FrameProc, so it stays the same
	/// for a whole frame.
	/// </summary>
	public class VirtualButton
	{
		// Number of bound keys held down now, and whether one went down since the last frame.
		private int m_heldCount;
		private bool m_pressedSinceLastFrame;

		private bool m_isDown;
		private bool m_hasDownEdge;

		public VirtualButton( string name )
		{
		}

		/// <summary>Held down during the last frame.</summary>
		public bool IsDown
		{
			get { return m_isDown; }
		}

		/// <summary>Went down during the last frame (once per press).</summary>
		public bool HasDownEdge
		{
			get { return m_hasDownEdge; }
		}

		internal void Press()
		{
			if( m_heldCount == 0 )
				m_pressedSinceLastFrame = true;
			m_heldCount++;
		}

		internal void Release()
		{
			if( m_heldCount > 0 )
				m_heldCount--;
		}

		/// <summary>Takes the presses and releases since the last frame as this frame's state.</summary>
		internal void Latch()
		{
			m_hasDownEdge = m_pressedSinceLastFrame;
			m_isDown = m_heldCount > 0 || m_pressedSinceLastFrame;
			m_pressedSinceLastFrame = false;
		}

		internal void Clear()
		{
			m_heldCount = 0;
			m_pressedSinceLastFrame = false;
			m_isDown = false;
			m_hasDownEdge = false;
		}
	}
}
