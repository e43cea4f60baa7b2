/*
 * Holds one player's tournament state as parsed from server hashtables: identity, rank, leader
 * character, three defense and three offense parties of five slots each, a list of enemy entries
 * and match history. SetTournamentInfo keeps the raw table and fills fields through
 * SetTournamentInfoByHashtable, and AddEnemyInfo builds enemy entries the same way on fresh
 * instances. For other players, defense slots first hold key-only CharInfo placeholders, which
 * SettingCharacterInfos swaps for full entries parsed from a character list. OnNextRound moves a
 * best-of-three series along using currentRound and roundWinCount, and nation skill levels are
 * stored by their position in one nation's skill list.
 */
using System;
using System.Collections.Generic;
using System.Collections;


public class TournamentInfo
{
	/// <summary>
	/// Full character entries parsed by SettingCharacterInfos and searched by key; nothing in this
	/// class clears it, so each SettingCharacterInfos call appends to what is already here.
	/// </summary>
	public List<CharInfo>					listCharInfo									= new List<CharInfo>();
	protected List<History>					listHistory										= new List<History>();
	/// <summary>
	/// AddEnemyInfo keeps at most one entry per userKey here by removing an existing match before
	/// adding.
	/// </summary>
	protected List<TournamentInfo>			listEnemyInfo									= new List<TournamentInfo>();
	
	/// <summary>
	/// Indexed 0 to 2, matching the defenseDeck1..defenseDeck3 keys and the positions in
	/// defenseDeckPowers.
	/// </summary>
	public PartyInfo[]						defensePartyInfos								= new PartyInfo[3];
	public PartyInfo[]						offensePartyInfos								= new PartyInfo[3];
	
	/// <summary>
	/// The raw table last passed to SetTournamentInfo; the string accessors at the end read it and
	/// overwrite existing keys only.
	/// </summary>
	public Hashtable						hashTournament;
	
	
	protected TournamentInfo				currentTargetInfo;
	
	/// <summary>
	/// The raw list last given to SetArrayHistory, kept alongside the parsed listHistory.
	/// </summary>
	public ArrayList arrHistory = null;
	
	/// <summary>
	/// One past match row built by SetArrayHistory, describing the opponent and both ranks.
	/// </summary>
	public class History
	{
		public int userKey;
		public string nickName;
		public int exp;
		public int targetRank;
		public int myRank;
		public bool isWin;
		public int leaderCharacterID;
		public int leaderCharacterLevel;
		public int leaderCharacterEnchantCount;
		public int arenaTitle;
		public DateTime endPlayTime;
	}
		
	/// <summary>
	/// Five fixed slots; AddCharInfo fills the first empty one and RemoveCharInfoBySlotNo closes
	/// gaps, so members normally sit packed from slot 0.
	/// </summary>
	public class PartyInfo
	{
		public bool	isBlind;
		/// <summary>
		/// Either the server-sent power stored through SetAtttackPower or the last value recomputed
		/// by GetAttackPower(true).
		/// </summary>
		protected int attackPower = 0;
		
		public int partyIndex;
		
		public CharInfo[] charInfos	= new CharInfo[5];
		
		public PartyInfo(int index)
		{
			for(int i = 0; i < 5; ++i)
				charInfos[i] = null;
			
			partyIndex = index;
		}
		
		public void Reset()
		{
			for(int i = 0; i < 5; ++i)
				charInfos[i] = null;
		}
		
		/// <summary>
		/// Only updates characters already placed in this party; keys with no matching slot are
		/// skipped. Values go through ToString before parsing, so numeric or string entries both
		/// work.
		/// </summary>
		public void SetCharactersSimpleInfo(Hashtable hash)
		{
			ArrayList linked= (ArrayList)hash["charactersSimpleInfo"];
			
			foreach(Hashtable h in linked)
			{
				uint characterKey =uint.Parse(h["characterKey"].ToString());
				int exp =int.Parse(h["exp"].ToString());
				int enchantCount =int.Parse(h["enchantCount"].ToString());
				
				int ultimateCount =int.Parse(h["ultimateCount"].ToString());
				
				CharInfo ci = GetCharacterInfoByKey(characterKey);
				
				if( ci != null )
				{
					ci.Exp = exp;
					ci.LvEnchant = enchantCount;
					ci.ultimate = ultimateCount;
				}
				
			}
		}
		
		/// <summary>
		/// Linear scan of the five slots; returns null when no slot holds that key.
		/// </summary>
		public CharInfo GetCharacterInfoByKey(uint key)
		{
			for(int i = 0; i < 5; ++i)
			{
				if( charInfos[i] != null && charInfos[i].Key == key )
					return charInfos[i];
			}

			return null;
		}
		
		/// <summary>
		/// Slots holding keys 10, empty, 20 give "10,20"; the trailing comma is cut off, and an
		/// empty party gives an empty string.
		/// </summary>
		public string GetCharacterKeysString()
		{
			string result = string.Empty;
			for(int i = 0; i < 5; ++i)
			{
				if( charInfos[i] != null ){
					result += charInfos[i].Key.ToString();
					result += ",";
				}
			}
			if( result.Length > 0 )
				result = result.Remove( result.Length-1 );
			return result;
		}
		
		/// <summary>
		/// Counts as already present when a slot has the same key or the same root character ID, so
		/// two forms of one root character cannot share a party. A null argument returns false.
		/// </summary>
		public bool IsExistCharInfo(CharInfo charInfo)
		{
			if (charInfo != null)
			{
				for(int i = 0; i < 5; ++i)
				{
					if( charInfos[i] == null )
						continue;
					if( charInfos[i].Key == charInfo.Key ){
						return true;
					}
					
					if( charInfos[i].CharacterData == null )
						continue;
					if(charInfos[i].CharacterData.GetROOT_CHARACTER() != null && 
						charInfo.CharacterData.GetROOT_CHARACTER() != null && charInfos[i].CharacterData.GetROOT_CHARACTER().GetID() == charInfo.CharacterData.GetROOT_CHARACTER().GetID())
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public void SetAtttackPower(int attackPower)
		{
			this.attackPower = attackPower;
		}
		
		/// <summary>
		/// With isMyParty true, recomputes the sum of each member's total power including the
		/// user's nation skill bonus and caches it; otherwise returns the stored value unchanged.
		/// </summary>
		public int GetAttackPower(bool isMyParty = false)
		{
			if(isMyParty)
			{
				attackPower = 0;
				for(int i = 0; i < 5; ++i)
				{
					if(charInfos[i] == null)
						continue;

					if(isMyParty)
					{
						attackPower += charInfos[i].GetTotalAttackPower(Root.Instance.UserInfo.GetNationSkillAttackPower());;
					}
				}
			}

			return attackPower;
		}
		
		/// <summary>
		/// Returns false when the character is already present or all five slots are filled.
		/// </summary>
		public bool AddCharInfo(CharInfo charInfo)
		{
			if (IsExistCharInfo(charInfo)){
				return false;
			}
			
			for(int i = 0; i < 5; ++i)
			{
				if(charInfos[i] ==  null)
				{
					charInfos[i] = charInfo;
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// slotNo must be 0 to 4; it overwrites whatever is there without the duplicate check
		/// AddCharInfo does.
		/// </summary>
		public void SetCharInfo(CharInfo charInfo, int slotNo)
		{
			charInfos[slotNo] = charInfo;
		}
		
		/// <summary>
		/// One left-shifting pass: removing slot 1 from [A,B,C,D,E] gives [A,C,D,E,empty], keeping
		/// members packed from slot 0.
		/// </summary>
		public void RemoveCharInfoBySlotNo(int slotNo)
		{
			charInfos[slotNo] = null;
			
			for (int i = 1; i < 5; ++i)
			{
				if (charInfos[i - 1] == null)
				{
					charInfos[i - 1] = charInfos[i];
					charInfos[i] = null;
				}
			}
		}
		
		/// <summary>
		/// Returns null when slotNo is 5 or more.
		/// </summary>
		public CharInfo GetCharInfo(int slotNo)
		{
			if (charInfos.Length <= slotNo)
				return null;
			
			return charInfos[slotNo];
		}
		
		public int GetCharCount()
		{
			int count = 0;

			for(int i = 0; i < 5; ++i)
			{
				if(charInfos[i] !=  null)
				{
					++count;
				}
			}
			
			return count;
		}
	}
	 
	
	/// <summary>
	/// Used by AddEnemyInfo before filling the instance from a hashtable.
	/// </summary>
	public TournamentInfo()
	{
		for(int i = 0; i < 3; ++i){
			offensePartyInfos[i] = new PartyInfo(i);
			defensePartyInfos[i] = new PartyInfo(i);
		}
	}
	
	public TournamentInfo(Hashtable data)
	{
		for(int i = 0; i < 3; ++i){
			defensePartyInfos[i] = new PartyInfo(i);
			offensePartyInfos[i] = new PartyInfo(i);
		}

		SetTournamentInfo(data);
	}
	
	/// <summary>
	/// Copies identity and leader data from slot 0 of deck 0, so that slot must hold a character.
	/// </summary>
	public TournamentInfo(UserInfo userInfo, int rank = 0)
	{
		for(int i = 0; i < 3; ++i){
			defensePartyInfos[i] = new PartyInfo(i);
			offensePartyInfos[i] = new PartyInfo(i);
		}

		userKey			= (int)userInfo.Key;
		nickName		= userInfo.Nickname;
		arenaTitle		= userInfo.ArenaTitle;
		characterKey	= (int)userInfo.GetCurrentDeckInfo(0).GetCharInfo(0).Key;
		characterID		= (int)userInfo.GetCurrentDeckInfo(0).GetCharInfo(0).ID;
		characterExp	= userInfo.GetCurrentDeckInfo(0).GetCharInfo(0).Exp;
		characterEnchantCount = userInfo.GetCurrentDeckInfo(0).GetCharInfo(0).LvEnchant;
		this.rank		= rank;
		matchCount		= 0;
		currentRound	= 0;
		roundWinCount	= 0;
	}
	
	/// <summary>
	/// Creates only defense parties; offense array elements stay null for instances built here. A
	/// null allyInfo leaves identity fields at their defaults.
	/// </summary>
	public TournamentInfo(int rank, AllyInfo allyInfo)
	{
		for(int i = 0; i < 3; ++i){
			defensePartyInfos[i] = new PartyInfo(i);
		}
		
		if (allyInfo != null)
		{
			userKey			= (int)allyInfo.Key;
			nickName		= allyInfo.Nickname;
			arenaTitle		= allyInfo.arenaTitle;
			characterKey	= (int)allyInfo.GetDeck().GetCharInfo(0).Key;
			characterID		= (int)allyInfo.GetDeck().GetCharInfo(0).ID;
			characterExp	= allyInfo.GetDeck().GetCharInfo(0).Exp;
			characterEnchantCount	= allyInfo.GetDeck().GetCharInfo(0).LvEnchant;
		}
		
		this.rank		= rank;
		matchCount		= 0;
		currentRound	= 0;
		roundWinCount	= 0;
	}

	public int			currentRound			{ get; set; }
	public int			roundWinCount			{ get; set; }
	
	/// <summary>
	/// True as soon as any one of the three parties has no members, so false means all three are
	/// filled.
	/// </summary>
	public bool isEmptyDefenseParty()
	{
		for(int i = 0; i < 3; ++i)
		{
			if( defensePartyInfos[i].GetCharCount() <= 0 )
				return true;
		}

		return false;
	}
	
	public bool isEmptyOffenseParty()
	{
		for(int i = 0; i < 3; ++i)
		{
			if( offensePartyInfos[i].GetCharCount() <= 0 )
				return true;
		}

		return false;
	}
	
	public void InitBattleInfo()
	{
		matchCount		= 0;
		currentRound	= 0;
		roundWinCount	= 0;
	}
	
	/// <summary>
	/// Returns false when the series is over. Win, lose: round 0 win gives wins 1, round 1; round 1
	/// loss gives loseCount 2-1=1, so round 2. A loss in round 2 hits currentRound &gt;= 2 with one
	/// win and ends; a win there reaches two wins and ends.
	/// </summary>
	public bool OnNextRound(bool isWin)
	{
		if (isWin)
		{
			++roundWinCount;
		}
		else
		{
			int loseCount =  (currentRound + 1) - roundWinCount; 
			if (currentRound >= 2 && roundWinCount <= 1)
			{
				return false;
			}
			 
			UnityEngine.Debug.LogError("loseCount L: "+loseCount);
			
			if (loseCount >= 2)
			{
				return false;
			}
		}

		if (roundWinCount >= 2)
		{
			return false;
		}
		
		++currentRound;
		
		return true;
	}
	
	#region Common Tournament information
	public int			userKey					{ get; set; }

	public int			prevRank				{ get; set; }
	public int			rank					{ get; set; }
	
	public int			prevWinRank				{ get; set; }
	public int			beforeRank				{ get; set; }

	public int			matchCount				{ get; set; }
	public int			winCount				{ get; set; }

	public string		nickName				{ get; set; }
	public int			arenaTitle				{ get; set; }
	public int			level					{ get; set; }
	public int			userExp					{ get; set; }
	public int			accumTrophy				{ get; set; }
	public DateTime		startPlayTime			{ get; set; }
	public DateTime		endPlayTime				{ get; set; }
	public DateTime		lastAccumTrophyUpdateTime	{ get; set; }
	public DateTime		lastRankUpdateTime			{ get; set; }

	public int			characterKey			{ get; set; }
	public int			characterID				{ get; set; }
	public int			characterExp			{ get; set; }
	public int			characterEnchantCount	{ get; set; }
	
	/// <summary>
	/// Sums the three defense parties; for the logged-in user each party is recomputed from live
	/// stats, for others the server-sent powers are used.
	/// </summary>
	public int			defenseDeckPower
	{
		
		get
		{
			UnityEngine.Debug.LogError(nickName);
			int attackPower = 0;
			
			for(int i = 0; i < 3; ++i)
			{
				attackPower += defensePartyInfos[i].GetAttackPower(Root.Instance.UserInfo.Key == userKey? true : false);
			}

			return attackPower;
		}
	}
	
	public void ClearEnemyInfo()
	{
		listEnemyInfo.Clear();
	}
	
	/// <summary>
	/// Levels by position in the nation's skill list; empty until NationSkill is set or after
	/// ResetNationSkill.
	/// </summary>
	private int[]							 nationSkillLevel								= new int[0];
	public Hashtable NationSkill 
	{
		set
		{
			// Array length comes from server config as (max - min) / step + 1; with min 10, max
			// 50, step 10 that is 5 entries read from skillNo1..skillNo5. The step must be
			// nonzero, and a null table gives all zeros.
			int minLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] {"etc", "nationSkillMinUserLevel"});
			int maxLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] {"etc", "nationSkillMaxUserLevel"});
			int interval = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] {"etc", "nationSkillUserLevelStep"});
			nationSkillLevel = new int[(maxLevel - minLevel) / interval + 1];
			for (int i = 0; i < nationSkillLevel.Length; ++i)
			{
				nationSkillLevel[i] = (value == null) ? 0 : int.Parse(value["skillNo" + (i + 1)].ToString());
			}
		}
	}
	
	/// <summary>
	/// Returns -1 outside the array, including whenever no levels have been set.
	/// </summary>
	public int GetNationSkillLevelByIndex(int idx)
	{
		return (idx <= -1 || idx >= nationSkillLevel.Length) ? -1 : nationSkillLevel[idx];
	}
	
	/// <summary>
	/// Maps a skill ID to its position in the nation's skill list, then to the stored level; -1
	/// when the nation or skill is not found.
	/// </summary>
	public int GetNationSkillLevelById(uint id)
	{
		DataNation nation = DataNation.GetByEnumID(ENation.SaintWest.ToString().ToUpper());
		if (nation != null)
		{
			for (int i = 0; i < nation.GetSKILL_IDCount(); ++i)
			{
				DataSkill skill = nation.GetSKILL_ID(i);
				if (skill != null && skill.GetID() == id)
				{
					return GetNationSkillLevelByIndex(i);
				}
			}
		}
		return -1;
	}
	
	public void ResetNationSkill()
	{
		nationSkillLevel = new int[0];
	}
	
	/// <summary>
	/// Lists only skills whose stored level is above zero; positions beyond the stored array are
	/// left out.
	/// </summary>
	public List<DataSkill> GetNationSkillList()
	{
		DataNation nation = DataNation.GetByEnumID(ENation.SaintWest.ToString().ToUpper());
		List<DataSkill> list = new List<DataSkill>();
		if (nation != null)
		{
			for (int i = 0; i < nation.GetSKILL_IDCount(); ++i)
			{
				DataSkill skill = nation.GetSKILL_ID(i);
				if (skill != null && i < nationSkillLevel.Length && nationSkillLevel[i] > 0)
				{
					list.Add(skill);
				}
			}
		}
		return list;
	}
	
	/// <summary>
	/// For the logged-in user's own entry, refreshes leader and title from live data first. The
	/// result is "id,level,enchant,title", the same order SetArrayHistory reads from
	/// targetLeaderCharacterInfo.
	/// </summary>
	public string GetLeaderCharacterInfoString()
	{
		if (Root.Instance.UserInfo.Key == userKey)
		{
			CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(Root.Instance.UserInfo.LeaderCharacterKey);
			characterID = (int)charInfo.ID;
			characterExp = charInfo.Exp;
			characterEnchantCount = charInfo.LvEnchant;
			arenaTitle = Root.Instance.UserInfo.ArenaTitle;
		}
		return characterID + "," + GameHelper.GetCharacterLevel((uint)characterID, characterExp) + "," + characterEnchantCount + "," + arenaTitle;
	}
	
	public void AddEnemyInfo(Hashtable data)
	{
		// 중복되어 있으면 지운 다음 다시 추가 한다
		int userKey = (data["userKey"] == null) ? 0 : int.Parse((string)data["userKey"]);
		// The replacement is appended at the end, so the list order changes; SortByRank restores
		// rank order. A missing userKey is treated as 0.
		TournamentInfo item = GetEnemyInfo(userKey);
		if ( item != null ){
			listEnemyInfo.Remove(item);
		}
		
		item = new TournamentInfo();
		SetTournamentInfoByHashtable(item, data);
		
		listEnemyInfo.Add(item);
		
	}
	
	/// <summary>
	/// Returns null when index is at or past the count.
	/// </summary>
	public TournamentInfo GetEnemyInfoByIndex(int index)
	{
		if (index >= listEnemyInfo.Count)
			return null;
		
		return listEnemyInfo[index];
	}
	
	public int GetEnemyInfoCount()
	{
		return listEnemyInfo.Count;
	}
	
	public TournamentInfo GetEnemyInfo(int userKey)
	{
		// Returns null when no enemy has that userKey.
		return listEnemyInfo.Find(c => c.userKey == userKey);
	}
	
	public void SortByRank()
	{
		// Ascending rank, so rank 1 comes before rank 5.
		listEnemyInfo.Sort((l, r) => l.rank - r.rank);
	}
	
	public void SetCurrentTargetEnemyInfo(TournamentInfo tournamentInfo)
	{
		UnityEngine.Debug.LogError("### SetCurrentTargetEnemyInfo : "+ tournamentInfo.nickName);
		// Keeps the given object itself, so later changes to that enemy entry are seen through
		// GetCurrentTargetTournamentInfo.
		currentTargetInfo = tournamentInfo;
	}
	
	public TournamentInfo GetCurrentTargetTournamentInfo()
	{
		return currentTargetInfo;
	}
	
	private static System.Comparison<TournamentInfo> comparison = null;
	
	public CharInfo GetCharInfoByKey(uint key)
	{
		return listCharInfo.Find(c => c.Key == key);
	}
	
	/// <summary>
	/// Entries whose characterID has no valid character data are skipped.
	/// </summary>
	public void SettingCharacterInfos( ArrayList characters )
	{
		// 캐릭터 정보
		for(int i = 0; i < characters.Count; ++i)
		{
			Hashtable luaTable = (Hashtable)characters[i];
			
			uint rootCharacterID = uint.Parse((string)luaTable["characterID"]);
			
			if(GameHelper.isValidCharacterData( (uint)rootCharacterID ) == false)
				continue;
			
			uint characterKey = uint.Parse((string)luaTable["characterKey"]);
			
			CharInfo charInfo = new CharInfo((uint)characterKey, (uint)rootCharacterID);
			GameHelper.SetCharInfoByHashtable(charInfo, luaTable);			
			
			listCharInfo.Add(charInfo);
		}
		
		// For other players, the key-only placeholders in defense slots are replaced by the full
		// entries at the same slot index; keys missing from the list are logged and left as
		// placeholders.
		if (userKey != (long)Root.Instance.UserInfo.Key)
		{
			for(int i = 0; i < 3; ++i)
			{
				for(int j = 0; j < 5; ++j)
				{
					if( defensePartyInfos[i].GetCharInfo(j) == null )
						continue;
					
					uint characterKey = defensePartyInfos[i].GetCharInfo(j).Key;
					
					CharInfo charInfo = GetCharInfoByKey(characterKey);
					
					if( charInfo == null )
					{
						UnityEngine.Debug.LogError("Not Exist CharacterInfo " + characterKey);
						continue;
					}
					
					defensePartyInfos[i].SetCharInfo( charInfo, j);
				}
			}
		}
	}
	
	/// <summary>
	/// Equipment is attached only to characters already in listCharInfo, so this needs
	/// SettingCharacterInfos to have run first.
	/// </summary>
	public void SetEnemyEquipItems(ArrayList equipItems)
	{
		for(int i = 0; i < equipItems.Count; ++i)
		{
			Hashtable luaTable = (Hashtable)equipItems[i];
			uint characterKey = uint.Parse((string)luaTable["characterKey"]);
			CharInfo charInfo = GetCharInfoByKey(characterKey);
			if (charInfo != null)
			{
				charInfo.SetEquipItem(luaTable);	
			}
		}
	}
	/// <summary>
	/// Missing numeric keys default to 0 and a missing nickName to empty, but the four timestamps
	/// and defenseDeckPowers have no default and must be present.
	/// </summary>
	public void SetTournamentInfoByHashtable(TournamentInfo info, Hashtable data, bool isMyInfo = false, bool updateDefenseDeck = true)
	{
		// Common tournament information
		info.userKey			= (data["userKey"] == null)		? 0		: int.Parse((string)data["userKey"]);
		info.rank				= (data["rank"] == null)			? 0		: int.Parse((string)data["rank"]);
		info.beforeRank			= (data["beforeRank"] == null)		? 0		: int.Parse((string)data["beforeRank"]);
		info.matchCount			= (data["matchCount"] == null)		? 0		: int.Parse((string)data["matchCount"]);
		info.winCount			= (data["winCount"] == null)		? 0		: int.Parse((string)data["winCount"]);
		info.nickName			= (data["nickName"] == null)		? string.Empty	: (string)data["nickName"];
		info.arenaTitle			= (data["arenaTitle"] == null)		? 0		: int.Parse((string)data["arenaTitle"]);
		info.userExp			= (data["exp"] == null)				? 0		: int.Parse((string)data["exp"]);
		info.accumTrophy		= (data["accumTrophy"] == null)		? 0		: int.Parse((string)data["accumTrophy"]);
		// Timestamps must match this exact format, e.g. "2000-01-31 13:05:00"; any other layout
		// throws.
		info.startPlayTime		= DateTime.ParseExact((string)data["startPlayTime"], "yyyy-MM-dd HH:mm:ss", null);
		info.endPlayTime		= DateTime.ParseExact((string)data["endPlayTime"], "yyyy-MM-dd HH:mm:ss", null);
		info.lastAccumTrophyUpdateTime = DateTime.ParseExact((string)data["lastAccumTrophyUpdateTime"], "yyyy-MM-dd HH:mm:ss", null);
		info.lastRankUpdateTime	= DateTime.ParseExact((string)data["lastRankUpdateTime"], "yyyy-MM-dd HH:mm:ss", null);
		
		info.characterKey		= (data["characterKey"] == null)	? 0		: int.Parse((string)data["characterKey"]);
		info.characterID		= (data["characterID"] == null)		? 0		: int.Parse((string)data["characterID"]);
		info.characterExp		= (data["characterExp"] == null)	? 0		: int.Parse((string)data["characterExp"]);
		info.characterEnchantCount = (data["characterEnchantCount"] == null) ? 0 : int.Parse((string)data["characterEnchantCount"]);
		
		string[] defenseDeckPowers	= ((string)data["defenseDeckPowers"]).Split(new char[]{','});
		
		// Tournament information
		// Check Updated DefenseDeck
		if (updateDefenseDeck)
		{
			for(int i = 0; i < 3; ++i)
			{
				string[] keyArray		= ((string)data["defenseDeck" + (i + 1)]).Split(new char[]{','});
				
				// Cleared before refilling so members dropped on the server side disappear from
				// the party.
				info.defensePartyInfos[i].Reset();
				
				foreach(string key in keyArray)
				{
					if(string.IsNullOrEmpty(key))
						continue;
					
					uint characterKey = uint.Parse(key);
					
					// A key of 0 marks an empty slot in the list and is skipped.
					if(characterKey <= 0)
						continue;
					
					CharInfo charInfo = null;
					// Own data points at the user's live CharInfo; other players get a placeholder
					// carrying only the key.
					if (isMyInfo)
					{
						charInfo = Root.Instance.UserInfo.GetCharInfoByKey(characterKey);
					}
					else
					{
						charInfo = new CharInfo();
						charInfo.Key = characterKey;
					}
					
					if (charInfo == null)
						continue;
					
					info.defensePartyInfos[i].AddCharInfo( charInfo );
					// Sets party i's power from position i of defenseDeckPowers, repeated after
					// each member is added; a party with no members keeps its previous power.
					if(i < defenseDeckPowers.Length)
					{
						info.defensePartyInfos[i].SetAtttackPower(int.Parse(defenseDeckPowers[i]));
					}
				}
			}
			
			// Only the first defense party gets ID, level, enchant and ultimate from this table;
			// indexing by i relies on members being packed from slot 0.
			Hashtable characters = (Hashtable)data["characters"];
			
			if(characters != null)
			{
				UnityEngine.Debug.LogError("char Count :" + info.defensePartyInfos[0].GetCharCount());
				
				for(int i = 0; i < info.defensePartyInfos[0].GetCharCount(); ++i)
				{
					if( characters.ContainsKey(info.defensePartyInfos[0].GetCharInfo(i).Key.ToString()) ){
						
						CharInfo charInfo = info.defensePartyInfos[0].GetCharInfo(i);
						Hashtable value = (Hashtable)characters[charInfo.Key.ToString()];
						charInfo.ID	= uint.Parse((string)value["characterID"]);
						charInfo.Level = GameHelper.GetCharacterLevel(charInfo.ID, int.Parse((string)value["exp"]));
						charInfo.LvEnchant = int.Parse((string)value["enchantCount"]);
						
						charInfo.ultimate = int.Parse((string)value["ultimateCount"]);;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the raw table so GetHashTournamentInfoString and SetHashTournamentInfoString can read
	/// and update it later.
	/// </summary>
	public void SetTournamentInfo(Hashtable data, bool isMyInfo = false, bool updateDefenseDeck = true)
	{
		hashTournament = data;
		
		SetTournamentInfoByHashtable(this, data, isMyInfo, updateDefenseDeck);
	}
	
	/// <summary>
	/// Returns -1 for any entry that is not the logged-in user; otherwise sums the cached party
	/// powers without recomputing them.
	/// </summary>
	public int GetTotalAttackPower()
	{
		if(userKey != (long)Root.Instance.UserInfo.Key)
		{
			return -1;
		}
		
		int attackPower = 0;
		for(int i = 0; i < 3; ++i)
		{
			attackPower += defensePartyInfos[i].GetAttackPower(false);
		}
		
		return attackPower;
	}
	
	/// <summary>
	/// Rebuilds listHistory from scratch. Rows with targetUserKey 0 are skipped, and
	/// targetLeaderCharacterInfo needs four comma-separated numbers.
	/// </summary>
	public void SetArrayHistory(ArrayList data)
	{
		
		arrHistory = data;
		
		listHistory.Clear();
		
		// data는 루아 araay 이다
		foreach(Hashtable value in data)
		{
			History history = new History();
			
			history.userKey		= int.Parse((string)value["targetUserKey"]);
			if(history.userKey == 0)
				continue;
			
			history.exp			= int.Parse((string)value["targetUserExp"]);
			history.myRank		= int.Parse((string)value["myRank"]);
			history.targetRank	= int.Parse((string)value["targetRank"]);
			// Only the value 1 counts as a win; any other number is a loss.
			history.isWin		= int.Parse((string)value["isWin"]) == 1 ? true : false;
			string[] strArray	= ((string)value["targetLeaderCharacterInfo"]).Split(new char[]{','});
			UnityEngine.Debug.LogError((string)value["targetLeaderCharacterInfo"]);
			// characterID, characterLevel, enchantLevel, arenaTitle
			history.leaderCharacterID			= int.Parse(strArray[0]);
			history.leaderCharacterLevel		= int.Parse(strArray[1]);
			history.leaderCharacterEnchantCount = int.Parse(strArray[2]);
			history.arenaTitle					= int.Parse(strArray[3]);
			history.nickName					= (string)value["targetNickName"];
			history.endPlayTime = DateTime.ParseExact((string)value["endPlayTime"], "yyyy-MM-dd HH:mm:ss", null);
			listHistory.Add(history);

		}
		
		
	}
	
	/// <summary>
	/// Returns null when index is at or past the count.
	/// </summary>
	public History GetHistoryByIndex(int index)
	{
		if (listHistory.Count <= index)
			return null;

		return listHistory[index];
	}

	public int GetHistoryCount()
	{
		return listHistory.Count;
	}

	/// <summary>
	/// Empty string when no table is stored or the key is absent.
	/// </summary>
	public string GetHashTournamentInfoString(string key)
	{
		if ( hashTournament == null || !hashTournament.ContainsKey(key))
			return string.Empty;

		return (string)hashTournament[key];
	}

	/// <summary>
	/// Only overwrites a key that already exists; new keys are never added.
	/// </summary>
	public void SetHashTournamentInfoString(string key, string value)
	{
		if (hashTournament == null || !hashTournament.ContainsKey(key))
			return;				
		
		hashTournament[key] = value;
	}
	#endregion
}
