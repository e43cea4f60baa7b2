/*
 * Collects one play session's results: the cleared dungeon, gold, damage totals, killed monsters,
 * party characters and collected items. The id lists are rendered as comma-joined strings. Callers
 * add entries during play and read totals or strings afterwards. Reset restores ClearCount to 1
 * but leaves ContinueCount, CollectItemCount and simulateGroups untouched.
 */
using System.Collections.Generic;

/// <summary>
/// 플레이 레코드 정보.
/// </summary>
public class PlayRecordInfo
{
	public uint clearDungeonID = 0;
	public int ClearCount = 1;
	protected int totalDamagedAmount = 0;
	protected int totalAttackedAmount = 0;
	public int GainGold = 0;
	protected List<uint> killedMonsterIDList = new List<uint>();
	public int ContinueCount = 0;
	public int CollectItemCount = 0;

	[UnityEngine.SerializeField] protected List<KeyValuePair<uint, int>> characterList  = new List<  KeyValuePair<uint, int>>();
	[UnityEngine.SerializeField] protected List<uint> itemList = new List<uint>();

	/// <summary>
	/// A two-slot array whose dictionaries are not created here, so both slots start null.
	/// </summary>
	public System.Collections.Generic.Dictionary<uint, simulator.Record>[] simulateGroups = new System.Collections.Generic.Dictionary<uint, simulator.Record>[2];
	
	public void ClearCharacterList()
	{
		this.characterList.Clear();
	}

	public void ClearItemList()
	{
		this.itemList.Clear();
		this.CollectItemCount = 0;
	}
	
	/// <summary>
	/// Joins only character ids and drops levels. For example, (7,3),(9,1) gives "7,9", and an
	/// empty list gives an empty string.
	/// </summary>
	public string GetCharacterIDString()
	{
		string val = string.Empty;
		for( int cn = 0; cn < this.characterList.Count; ++cn )
		{
			if( cn > 0 ) val += ",";
			val += this.characterList[cn].Key.ToString ();
		}
		return val;
	}

	public void AddCharacter( uint id, int level )
	{
		this.characterList.Add( new KeyValuePair<uint, int>( id, level ) );
	}
	
	public string GetEquipmentIDString()
	{
		string val = string.Empty;
		for( int cn = 0; cn < this.itemList.Count; ++cn )
		{
			if( cn > 0 ) val += ",";
			val += this.itemList[cn].ToString ();
		}
		return val;
	}
	
	/// <summary>
	/// Ids stay unique. CollectItemCount grows by count only for a new id, so a repeated id adds
	/// nothing even with a different count.
	/// </summary>
	public void AddItem( uint id, int count = 1 )
	{
		int index = this.itemList.FindIndex( delegate( uint equipID )
		{
			if( id == equipID ) return true;
			return false;
		} );
		if( index < 0 )
		{
			this.itemList.Add( id );
			this.CollectItemCount += count;
		}
	}

	public string GetKillMonsterString()
	{
		string val = string.Empty;
		for( int cn = 0; cn < this.killedMonsterIDList.Count; ++cn )
		{
			if( cn > 0 ) val += ",";
			val += this.killedMonsterIDList[cn].ToString();
		}
		return val;
	}

	public void SetGainGold( int gold )
	{
		this.GainGold = gold;
	}

	/// <summary>
	/// CollectItemCount is left as is here; only ClearItemList zeroes it.
	/// </summary>
	public void Reset()
	{
		this.killedMonsterIDList.Clear();
		this.clearDungeonID = 0;
		this.totalDamagedAmount = 0;
		this.totalAttackedAmount = 0;
		this.GainGold = 0;
		this.ClearCount = 1;
		this.characterList.Clear();
		this.itemList.Clear();
	}

	public void AddKilledMonsterID( uint id )
	{
		this.killedMonsterIDList.Add( id );
	}

	public void AddDamgedAmount( int damage )
	{
		this.totalDamagedAmount += damage;
	}

	public void AddAttackedAmount( int damage )
	{
		this.totalAttackedAmount += damage;
	}

	/// <summary>
	/// Returns the live list, so a caller's changes alter this record.
	/// </summary>
	public List<uint> GetKilledMonsterIDList()
	{
		return this.killedMonsterIDList;
	}

	public int GetTotalDamagedAmount()
	{
		return this.totalDamagedAmount;
	}

	public int GetTotalAttackedAmount()
	{
		return this.totalAttackedAmount;
	}
}
