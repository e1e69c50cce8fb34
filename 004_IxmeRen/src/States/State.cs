/*
 * Base class for states driven by a StateManager: subclasses supply the lifecycle hooks, and the
 * lookup and navigation methods forward to the parent manager, so Parent must be assigned before
 * any of them is called.
 */
namespace IxmeRen.States
{
	public abstract class State
	{
		#region Variables

		/// <summary>
		/// Stays null until set through Parent; FindByName, ChangeState, PushState and PopState all
		/// dereference it.
		/// </summary>
		private StateManager parent;
		private string name;

		#endregion

		#region Constructors

        protected State ( string name )
		{
			this.name = name;
		}

		#endregion

		#region Properties

		public StateManager Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		#endregion

		#region Methods

		public abstract void Enter();
		public abstract void Exit();
		public abstract void Resume();
		public abstract void Init();

		/// <summary>
		/// Default returns false; subclasses may override it.
		/// </summary>
		public virtual bool Pause()
		{
			return false;
		}

		public State FindByName( string name )
		{
			return parent.FindByName( name );
		}

		public void ChangeState( string stateName )
		{
            // The name is resolved through the parent manager before the change is requested.
            parent.ChangeState( FindByName( stateName ) );
		}

		public void ChangeState( State state )
		{
			parent.ChangeState( state );
		}

		public bool PushState( State state )
		{
			return parent.PushState( state );
		}

		public void PopState()
		{
			parent.PopState();
		}

		#endregion
	}
}
