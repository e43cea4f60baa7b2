/// <summary>
/// Battle area TYPE values of DataBattleArea. The numbered area types are EBattleAreaType; this
/// version adds the endless area, numbered after EBattleAreaType.Max so no story area type equals
/// it.
/// </summary>
public enum eBattleArea
{
	INFINITY = EBattleAreaType.Max + 1,
}
