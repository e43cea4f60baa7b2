/// <summary>
/// Base state whose four hooks do nothing until a subclass overrides them.
/// </summary>
public class FSMState
{
	public virtual void Enter(string prevState) {}
	public virtual void Exit(string nextState) {}
	
	public virtual void FixedUpdate() {}	
	public virtual void Update() {}
}
