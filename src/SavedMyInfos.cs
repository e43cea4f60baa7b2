using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// savedMyInfos.cs 덱 세팅 해제시 내 상태 보관용999
public class SavedMyInfos
{
    // 계정이 다를 수 있다.
    public string nickName;
    /// <summary>
    /// Snapshot restored when deck setup is undone; it may belong to another account, so nickname
    /// and profile are kept too.
    /// </summary>
    public string profile;
    public int lastDungeonID;
    public int deckIndex;
    public int selectedDeckKey;
    public int selectedNation;
    public int arenaTitle;
    public int maxCurrentDeckCount;

    public int level;
    public int exp;

    public Hashtable nationSkill;
    public int NationSkillUserLevel;
    public int charNewCount;

    /// <summary>
    /// Lists are created empty so a snapshot never holds null lists.
    /// </summary>
    public List<CharInfo> listCharInfo = new List<CharInfo>(); // 캐릭터 목록
	public List<DeckInfo> listDeckInfo = new List<DeckInfo>(); // 현재 덱목록
}
