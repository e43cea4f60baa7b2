/// State base class used by the state machine.
public class State<EntityType> where EntityType : class
{
    public State()
    {
    }

    public virtual void Reset() { }

    public virtual void Enter() { }

    public virtual void Update() { }

    public virtual void Exit() { }

    /// <summary>
    /// Returning true marks evt as consumed, and the base consumes nothing.
    /// </summary>
    public virtual bool OnMessage(EntityType sender, BaseEvent evt) 
    {
        return false;
    }
}
