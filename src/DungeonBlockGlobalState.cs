/// <summary>
/// Dungeon Block의 모든 상태에서 실행되는 업무 처리함
/// </summary>
public class DungeonBlockGlobalState : State<DungeonBlock>
{
	public DungeonBlock owner;
	
	public DungeonBlockGlobalState(DungeonBlock o)
	{
		owner = o;
	}
	
	//////////////////////////////////////////////////
	/// State
	//////////////////////////////////////////////////
	public override void Reset()
	{
	}
	
	public override void Update()
	{
	}
	
	/// <summary>
	/// 메세지를 받을 준비
	/// </summary>
	/// <param name="sender"> 보내는 놈 </param>
	/// <param name="evt"> 메세지 정보 </param>
	/// <returns> 메세지를 받으면 처리 됐는지 유무를 리턴 </returns>
	public override bool OnMessage(DungeonBlock sender, BaseEvent evt)
	{
		// Returning false reports the message as unhandled, so callers treat every event as not
		// consumed here.
		return false;
	}
}
