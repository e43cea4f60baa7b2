/// <summary>
/// One reward a wave monster drops: an item, a character or, for the Gold type, an amount held in
/// itemID. monsterKey is the monster's index in its wave.
/// </summary>
public class DropMonsterReward
{
	public int monsterKey;
	public EBattleRewardType type;
	public uint itemID;
	public int count;

	public DropMonsterReward(int monsterKey, EBattleRewardType type, uint itemID, int count)
	{
		this.monsterKey = monsterKey;
		this.type = type;
		this.itemID = itemID;
		this.count = count;
	}
}
