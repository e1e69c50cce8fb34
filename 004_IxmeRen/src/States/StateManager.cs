using System.Collections.Generic;

namespace IxmeRen.States
{
    /// <summary>
    /// Owns the stack of active states plus a name lookup of every registered state. Only the top
    /// of the stack is entered and running; states below it are paused until they are popped back
    /// to.
    /// </summary>
    public class StateManager
    {
        /// <summary>A stack is used to manage pushing and popping of states</summary>
        private Stack<State> stateStack;

        /// <summary>A collection of all the states available</summary>
        private Dictionary<string, State> states;

        /// <summary>The engine that created this state manager. (Each engine has a seperate state manager)</summary>
        private EngineApp app;

        public StateManager(EngineApp app)
        {
            this.app = app;
            states = new Dictionary<string, State>();
            stateStack = new Stack<State>();
        }

        /// <summary>Adds a new state to the manager</summary>
        /// <param name="state">The state to add to the manager</param>
        public void AddState(State state)
        {
            // Parent is set before Init so a state can already reach its manager from inside Init.
            state.Parent = this;
            state.Init();
            // Dictionary.Add throws on a duplicate name, but only after Init has already run on
            // the new state.
            states.Add(state.Name, state);
        }

        /// <summary>Finds a state by it's name</summary>
        /// <param name="name">The name of the state to find</param>
        /// <returns>The state if it was found, otherwise null.</returns>
        public State FindByName(string name)
        {
            State state;
            if (name == null || !states.TryGetValue(name, out state)) return null;
            return state;
        }

        /// <summary>Used to start a new state (the intial state) this must be called AFTER AddState is called.</summary>
        /// <param name="state">The state to set as the default state.</param>
        public void Start(State state)
        {
            this.ChangeState(state);
        }

        /// <summary>Changes the current state. Removes all current states from the stack, adds the new state, and calls enter on the new state.</summary>
        /// <param name="state">The state to enter.</param>
        public void ChangeState(State state)
        {
            // Every stacked state gets Exit, including paused ones under the top, before the stack
            // is cleared.
            foreach (State s in stateStack)
            {
                s.Exit();
            }
            this.stateStack.Clear();
            this.stateStack.Push(state);
            state.Enter();
        }

        /// <summary>Pushes a state ontop of the current state. When the new state exits, the previous state will resume. This allows event states like pausing, or starting a new level to be overlayed.</summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool PushState(State state)
        {
            // The current top state can veto the push by returning false from Pause; the new state
            // is then neither pushed nor entered.
            if (stateStack.Count > 0 && !stateStack.Peek().Pause()) return false;
            stateStack.Push(state);
            state.Enter();
            return true;
        }

        /// <summary>Removes the last state added to the manager.</summary>
        public void PopState()
        {
            if (stateStack.Count > 0)
            {
                stateStack.Peek().Exit();
                stateStack.Pop();

            }
            // Resume runs on the newly exposed state only when something is left below; popping an
            // empty stack does nothing.
            if (stateStack.Count > 0) stateStack.Peek().Resume();
        }

        /// <summary>Cleans up all the states. This should only be called at the very shutdown of the application.</summary>
        public void Cleanup()
        {
            // Exit is called on every registered state, whether or not it is on the stack, so a
            // state that was already exited by ChangeState or PopState gets Exit a second time.
            foreach (State s in states.Values)
            {
                s.Exit();
            }
            states.Clear();
        }
    }
}
