/// <summary>
/// One hit, effect or heal passed between two actors. Events are queued on the battle system and
/// run in order by its BattleMessenger, so every event of a frame sees the same battle state.
/// </summary>
public class BattleEvent
{
	public BattleActor sender;
	public BattleActor receiver;

	public BattleEvent(BattleActor sender, BattleActor receiver)
	{
		this.sender = sender;
		this.receiver = receiver;
	}

	public virtual void Process()
	{
	}
}
