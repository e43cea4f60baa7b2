using UnityEngine;

/// A simple state machine.
public class StateMachine<EntityType> where EntityType : class {

    /// <summary>
    /// On each change the old currentState becomes previousState. Update runs globalState before
    /// currentState.
    /// </summary>
    public State<EntityType> currentState;
    public State<EntityType> nextState;
    public State<EntityType> previousState;
    public State<EntityType> globalState;

    public StateMachine() { }

    /// Returns name of current state
    public string GetNameOfCurrentState() {
        if( currentState == null ) {
            return null;
        }
        return currentState.GetType().ToString();
    }

    public string GetNameOfPrevState() {
        if( previousState == null ) {
            return null;
        }
        return previousState.GetType().ToString();
    }

    /// Sets a next state.
    public void SetNextState(State<EntityType> nextState) {
        if( this.nextState != null ) {
            Debug.Log("current nextState == " + nextState);
        }
        // This replaces any pending state, so only the latest call before ExecuteNext takes
        // effect.
        this.nextState = nextState;
    }

    /// Executes the next state (This now become a current state, The current state becomes a prev state)
    public void ExecuteNext() {
        ChangeState(nextState);
        // Cleared after ChangeState, so a SetNextState made inside the new state's Enter is
        // discarded. nextState must be non-null, since Enter is called on it.
        nextState = null;
    }

    /// Swaps between current and new state.
    public void ChangeState(State<EntityType> newState) {
        // Execute the Exit method of the current state
        if( currentState != null ) {
            // previousState only changes when a state was active. Exit runs before the switch and
            // Enter after it.
            previousState = currentState;
            currentState.Exit();
        }

        currentState = newState;

        // Execute the Enter method of the new state
        currentState.Enter();
    }

    /// Run the Execute method of the global state
    /// Run the Execute method of current state.
    public void Update() {
        // If a global state
        if( globalState != null )
            globalState.Update();

        // if there is a current state.
        if( currentState != null )
            currentState.Update();
    }
	
    /// Try to pass any message to the current state
    /// or to the global state.
    public bool HandleMessage(EntityType sender, BaseEvent evt) {
        // The current state sees the message first, and the global state only if the current one
        // does not consume it.
        if( currentState != null && currentState.OnMessage(sender, evt)) {
            return true;
        }

        if( globalState != null && globalState.OnMessage(sender, evt)) {
            return true;
        }

        return false;
    }
}
