using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using simulator;
using System;

/// <summary>
/// Event dungeon entry built from a server hashtable, with start and end times compared against
/// server time, not device time.
/// </summary>
public class GameDungeonInfo
{
	/// <summary>
	/// 이벤트 키값.
	/// </summary>
	public uint eventKey { get; protected set; }
	/// <summary>
	/// 이벤트 세부설정.
	/// </summary>
	public int subType { get; protected set; }
	/// <summary>
	/// 던전 ID.
	/// </summary>
	public uint battleAreaID { get; protected set; }
	/// <summary>
	/// 전투지역 데이터 : 던전에 대한 설명이 있음.
	/// </summary>
	public DataBattleArea battleAreaData { get; protected set; }
	/// <summary>
	/// 이벤트 던전 리스트.
	/// </summary>
	public List<DataDungeon> dungeons { get; protected set; }

	/// <summary>
	/// 이벤트 시작시간.
	/// </summary>
	public DateTime startDateTime { get; protected set; }
	/// <summary>
	/// 이벤트 종료시간.
	/// </summary>
	public DateTime endDateTime { get; protected set; }

	public GameDungeonInfo()
	{
	}

	/// <summary>
	/// Numeric fields may arrive as strings or as boxed longs; any other boxed type makes the cast
	/// throw, and a missing key throws on GetType.
	/// </summary>
	public GameDungeonInfo( System.Collections.Hashtable data )
	{
		// 이벤트 키.
		if( data[ "eventKey" ].GetType() == typeof(string) ) this.eventKey = uint.Parse( (string)data[ "eventKey" ] );
		else this.eventKey = (uint)(int)(long)data[ "eventKey" ];

		// 이벤트 세부설정.
		if( data[ "subType" ].GetType() == typeof(string) ) this.subType = int.Parse( (string)data[ "subType" ] );
		else this.subType = (int)(long)data[ "subType" ];

		// 던전 ID.
		this.battleAreaID = uint.Parse( (string)data[ "contents" ] );
		this.battleAreaData = DataBattleArea.GetByID( this.battleAreaID );

		// BattleArea 에서 던전 리스트 얻어서 세팅.
		List<DataDungeon> dungeons = new List<DataDungeon>();
		GameHelper.GetDungeonByBattleAreaID( this.battleAreaID, ref dungeons );
		this.dungeons = dungeons;
		// Sorts dungeons by ascending ID so dungeons[0] is the lowest ID, which remainCount and
		// remainCountString read the entry limit from.
		this.dungeons.Sort(
			(DataDungeon x, DataDungeon y) => {
				// The uint difference is cast to int, so an ID gap of 2^31 or more flips the sign
				// of the comparison.
				return (int)(x.GetID() - y.GetID());
			}
		);

		// 이벤트 시작 시간.
		this.startDateTime = DateTime.Parse( (string)data[ "startDateTime" ] );

		// 이벤트 종료 시간.
		this.endDateTime = DateTime.Parse( (string)data[ "endDateTime" ] );
	}

	/// <summary>
	/// 유저에게 이벤트정보가 유효한가.
	/// </summary>
	public bool isValid
	{
		// True only while server time is strictly before endDateTime; the start time is not
		// checked, so an event not yet begun still counts as valid.
		get
		{
			// 종료된 이벤트 체크.
			return DateTime.Compare( TimeHelper.GetServerCurrentTime(), this.endDateTime ) < 0 ? true : false;
		}
	}

	/// <summary>
	/// 이벤트 타이틀.
	/// </summary>
	public virtual string title
	{
		get { return this.battleAreaData.GetNAME(); }
	}

	/// <summary>
	/// 이벤트 남은 횟수.
	/// </summary>
	public int remainCount
	{
		// Special gives 1 until cleared within this event's start time, then 0; Guerrilla always
		// gives 1; Event gives the first dungeon's ENTER_COUNT minus the user's entries, and this
		// can go negative.
		get
		{
			// 스페셜 일때.
			if( this.battleAreaData.GetEVENT_TYPE() == (uint)EBattleAreaEventType.Special )
			{
				int ret = 0;
				ret = GameDataManager.Instance.isClearedDungeonByEventTime( this.battleAreaID, this.startDateTime )? 0: 1;
				return ret;
			}
			// 게릴라 일때.
			else if( this.battleAreaData.GetEVENT_TYPE() == (uint)EBattleAreaEventType.Guerrilla )
			{
				return 1;
			}
			// 한정 이벤트 일때
			else if( this.battleAreaData.GetEVENT_TYPE() == (uint)EBattleAreaEventType.Event )
			{
				if( this.dungeons.Count > 0 )
					return this.dungeons[0].GetENTER_COUNT() - Root.Instance.UserInfo.GetDungeonEnterCount( (int)this.battleAreaID );
			}

			// Reached by any other event type and by an Event type with no dungeons.
			return 0;
		}
	}

	/// <summary>
	/// 이벤트 남은 횟수 : 문자열.
	/// </summary>
	public string remainCountString
	{
		get
		{
			// 스페셜 일때.
			if( this.battleAreaData.GetEVENT_TYPE() == (uint)EBattleAreaEventType.Special )
			{
				if( GameDataManager.Instance.isClearedDungeonByEventTime( this.battleAreaID, this.startDateTime ) ) return Localization.instance.Get( "UI_LABEL_DUNGEON_EVENT_Special_CLEAR" );
				else return Localization.instance.Get( "UI_LABEL_DUNGEON_EVENT_Special_REMAIN_DESC" );
			}
			// 게릴라 일때.
			else if( this.battleAreaData.GetEVENT_TYPE() == (uint)EBattleAreaEventType.Guerrilla )
			{
				return Localization.instance.Get( "UI_LABEL_DUNGEON_EVENT_Guerrilla_REMAIN_DESC" );
			}
			// 한정 이벤트 일때
			else if( this.battleAreaData.GetEVENT_TYPE() == (uint)EBattleAreaEventType.Event )
			{
				if( this.dungeons.Count > 0 )
					return string.Format( Localization.instance.Get( "UI_LABEL_DUNGEON_EVENT_Event_REMAIN_DESC" ), this.dungeons[0].GetENTER_COUNT() - Root.Instance.UserInfo.GetDungeonEnterCount( (int)this.battleAreaID ), this.dungeons[0].GetENTER_COUNT() );
			}

			// Empty for the same cases in which remainCount returns 0 through its fallthrough.
			return string.Empty;
		}
	}

	/// <summary>
	/// 남은 시간.
	/// </summary>
	public TimeSpan remainTime
	{
		get { return this.endDateTime.Subtract( TimeHelper.GetServerCurrentTime() ); }
	}

	/// <summary>
	/// 남은 시간 : 문자열.
	/// </summary>
	public string remainTimeString
	{
		get { return TimeHelper.GetDiffTimeToCurrentTimeAnGetString( this.endDateTime ); }
	}

	/// <summary>
	/// 남은 시간 비율:0~1.
	/// </summary>
	public float remainTimeRatio
	{
		// Example: a 10 hour event with 2.5 hours left gives 0.25. The ratio is not clamped, so it
		// goes negative after the end and above 1 before the start. A zero or negative event
		// length gives 0.
		get
		{
			float ret = 0f;
			TimeSpan timeSpan = this.endDateTime.Subtract( this.startDateTime );
			TimeSpan remainTimeSpan = this.endDateTime.Subtract( TimeHelper.GetServerCurrentTime() );
			if( timeSpan.TotalSeconds > 0 ) ret = (float)( remainTimeSpan.TotalSeconds / timeSpan.TotalSeconds );
			return ret;
		}
	}
}
