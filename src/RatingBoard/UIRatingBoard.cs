/*
 * Holds the data types and helpers for a tip board. Posting is a plain record of one post.
 * Tip.Helper sorts a dungeon ID into a Battle category and maps it to the matching dungeon for a
 * difficulty tab. Tip.Board keeps paging state for a draggable list: its page and request setters
 * raise a sticky isForceReset flag that ResetPosition consumes, so the panel's scroll resets once
 * after a change. CallBackBase shares one static UITipBoard reference with every subclass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RatingBoard; // Posting

namespace RatingBoard
{
    public class Posting
    {
        public uint userKey;
        public string nickName;
        public int level;
        public int like;
        public string text;
        public DateTime date;
        public int requestPage;
        public int highRank;

        public Posting()
        {
        }

        /// <summary>
        /// Leaves text, requestPage and highRank at their defaults (null, 0, 0) for the caller to
        /// fill.
        /// </summary>
        public Posting( uint userKey, string nickName, int level, int like, DateTime date )
        {
            this.userKey = userKey;
            this.nickName = nickName;
            this.level = level;
            this.like = like;
            this.date = date;
        }
    }
}

#region TipBoard extended class

namespace Tip
{
    class Helper
    {
        /// <summary>
        /// Returns Max when the ID has no dungeon, and Error for other dungeon types or for raid
        /// IDs that name neither SINGLE nor MULTI. Normal battles are told apart by the prefix of
        /// their enum ID, with Wave as the fallback.
        /// </summary>
        public static Battle DungeonValue( uint id )
        {
            DataDungeon dungeon = DataDungeon.GetByID( id );
            if( dungeon != null )
            {
                EDungeonType type = (EDungeonType)dungeon.GetTYPE();
                if( type == EDungeonType.BattleNormal )
                {
                    string tmp = DataDungeon.GetEnumIDByID( id );
                    if( tmp.StartsWith( "DAILY_" ) )
                        return Battle.Daily;
                    else if( tmp.StartsWith( "GUILD_" ) )
                        return Battle.Siege;
                    else if( tmp.StartsWith( "I_" ) )
                        return Battle.Item;

                    return Battle.Wave;
                }
                else if( type == EDungeonType.BattleRaid )
                {
                    string tmp = DataDungeon.GetEnumIDByID( id );
                    // SINGLE is checked first, so an ID containing both words counts as Single.
                    if( tmp.Contains( "SINGLE" ) )
                        return Battle.Single;
                    else if( tmp.Contains( "MULTI" ) )
                        return Battle.Multi;
                }

                return Battle.Error;
            }

            return Battle.Max;
        }

        /// <summary>
        /// Each category rewrites a different ID to reach the tab's version. An unrecognised
        /// category or tab value yields null.
        /// </summary>
        public static DataDungeon GetDungeonByLOD( uint id, LODTab tab )
        {
            Battle battle = DungeonValue( id );

            if( battle == Battle.Wave )
            {
                // battle area one_1을 찾는다.
                // 구할 수 없다면 null
                DataDungeon dungeon = DataDungeon.GetByID( id );
                // Wave dungeons are resolved through their battle area: the text before the first
                // underscore is replaced by the tab letter, so "AB_1_2" on the Hard tab becomes
                // "H_1_2".
                string battleAreaName = DataBattleArea.GetEnumIDByID( dungeon.GetBATTLEAREA_ID().GetID() );
                if( string.IsNullOrEmpty( battleAreaName ) == false )
                {
                    DataBattleArea battleArea = null;
                    if( tab == LODTab.Easy )
                        battleArea = DataBattleArea.GetByEnumID( string.Format( "E{0}", battleAreaName.Remove( 0, battleAreaName.IndexOf( "_" ) ) ) );                    
                    else if( tab == LODTab.Normal )
                        battleArea = DataBattleArea.GetByEnumID( string.Format( "N{0}", battleAreaName.Remove( 0, battleAreaName.IndexOf( "_" ) ) ) );                    
                    else if( tab == LODTab.Hard )
                        battleArea = DataBattleArea.GetByEnumID( string.Format( "H{0}", battleAreaName.Remove( 0, battleAreaName.IndexOf( "_" ) ) ) );                    
                    else if( tab == LODTab.VeryHard )
                        battleArea = DataBattleArea.GetByEnumID( string.Format( "V{0}", battleAreaName.Remove( 0, battleAreaName.IndexOf( "_" ) ) ) );

                    if( battleArea != null )
                    {
                        // An area can hold several dungeons, so the entries are sorted by their ID
                        // keys and the first one is returned.
                        Dictionary< uint, DataDungeon > table = GameHelper.GetDungeonByBattleAreaID( battleArea.GetID() );
                        if( table.Count > 0 )
			            {
                            List< KeyValuePair< uint, DataDungeon > > sortedList = table.ToList();
                            sortedList.Sort( delegate( KeyValuePair< uint, DataDungeon > x, KeyValuePair< uint, DataDungeon > y )
                                {
                                    return (int)( x.Key - y.Key );
                                } 
                            );

                            return sortedList[ 0 ].Value;
			            }
                    }
                }

                return null;
            }
            else if( battle ==  Battle.Daily )
            {
                // 던전에서 섬 이름을 구한다.
                // DAILY_LUC -> DAILY_LUC_1_3 // 'C' -> DAILY_LUC_3_3
                string enumID = DataDungeon.GetEnumIDByID( id );
                if( string.IsNullOrEmpty( enumID ) == false )
                {
                    // Only the second token is kept. The middle number is (int)tab + 1, so a tab
                    // value of 1 asks for 2, and the last part is always 3.
                    string[] tmp = enumID.Split( new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries );
                    if( tmp.Length > 1 )
                    {
                        enumID = string.Format( "DAILY_{0}_{1}_3", tmp[ 1 ], (int)tab + 1 );
                        return DataDungeon.GetByEnumID( enumID );
                    }
                }

                return null;
            }
            else if( battle == Battle.Siege )
            {
                // Siege dungeons are returned as they are, whatever the tab.
                return DataDungeon.GetByID( id );
            }
            else if( battle == Battle.Item )
            {
                string enumID = DataDungeon.GetEnumIDByID( id );
                
                if( string.IsNullOrEmpty( enumID ) == false )
                {
                    // Dropping "I_" lets the next Remove work on the segment that follows it. That
                    // whole segment is then replaced, so "I_AB_1_2" on the Easy tab becomes
                    // "I_E_1_2".
                    enumID = enumID.Remove( 0, enumID.IndexOf( "_" ) + 1 );  // I_H1_1_2
                    if( tab == LODTab.Easy )
                        return DataDungeon.GetByEnumID( string.Format( "I_E{0}", enumID.Remove( 0, enumID.IndexOf( "_" ) ) ));
                    else if( tab == LODTab.Normal )
                        return DataDungeon.GetByEnumID( string.Format( "I_N{0}", enumID.Remove( 0, enumID.IndexOf( "_" ) ) ));
                    else if( tab == LODTab.Hard )
                        return DataDungeon.GetByEnumID( string.Format( "I_H{0}", enumID.Remove( 0, enumID.IndexOf( "_" ) ) ));
                    else if( tab == LODTab.VeryHard )
                        return DataDungeon.GetByEnumID( string.Format( "I_V{0}", enumID.Remove( 0, enumID.IndexOf( "_" ) ) ));
                }

                return null;
            }
            else if( battle == Battle.Single || battle == Battle.Multi )
            {
                string enumID = DataDungeon.GetEnumIDByID( id );

                if( string.IsNullOrEmpty( enumID ) == false )
                {
                    // Raid dungeons use the same prefix swap as battle areas, applied to the
                    // dungeon's own enum ID.
                    if( tab == LODTab.Easy )
                        return DataDungeon.GetByEnumID( string.Format( "E{0}", enumID.Remove( 0, enumID.IndexOf( "_" ) ) ) );
                    else if( tab == LODTab.Normal )
                        return DataDungeon.GetByEnumID( string.Format( "N{0}", enumID.Remove( 0, enumID.IndexOf( "_" ) ) ) );
                    else if( tab == LODTab.Hard )
                        return DataDungeon.GetByEnumID( string.Format( "H{0}", enumID.Remove( 0, enumID.IndexOf( "_" ) ) ) );
                    else if( tab == LODTab.VeryHard )
                        return DataDungeon.GetByEnumID( string.Format( "V{0}", enumID.Remove( 0, enumID.IndexOf( "_" ) ) ) );
                }

                return null;
            }

            return null;
        }
    }

    public class Board
    {
        public int totalPageCount;
        public int countPerPage;

        public List< KeyValuePair< uint, Posting > > sortedList;

        public bool isLastPosting = true;
        public Dictionary< uint, Posting > postings = new Dictionary<uint, Posting>();

        public Board( int countPerPage )
        {
            this.countPerPage = countPerPage;
        }

        public int pageIndex { get; private set; }
        /// <summary>
        /// Clamps the value to the valid page range: 9 with totalPageCount 5 becomes 4, and any
        /// value becomes 0 when there are no pages. Only a real page change raises isForceReset.
        /// </summary>
        public int changePageIndex // 0~totalPageCount-1
        {
            set
            {
                value = Mathf.Clamp( value, 0, totalPageCount <= 0 ? 0 : totalPageCount - 1 );
                if( isForceReset == false )
                {
                    // The setter never clears the flag; only ResetPosition does. So several
                    // changes in a row still cause a single reset.
                    isForceReset = pageIndex != value;
                }

                pageIndex = value;
            }
        }

        public int requestIndex { get; private set; }
        public int changeRequestIndex
        {
            set 
            {
                if( requestIndex != value )
                {
                    requestIndex = value;
                }

                if( isForceReset == false )
                {
                    // Setting request 0 forces a reset even when requestIndex was already 0.
                    isForceReset = ( requestIndex == 0 );
                }
            }
        }

        public bool isForceReset { get; private set; }

        /// <summary>
        /// Resets the panel at most once per raised flag. A call with no pending change does
        /// nothing.
        /// </summary>
        public void ResetPosition( UIDraggablePanel ui )
        {
            if( isForceReset )
            {
                ui.ResetPosition();
                isForceReset = false;
            }
        }

        public Order order { get; private set; }
    }

    class CallBackBase
    {
        /// <summary>
        /// Static, so every subclass and instance shares the one board UI reference until it is
        /// replaced.
        /// </summary>
        public static UITipBoard ui;

        /// <summary>
        /// Protected, so only subclasses can be created.
        /// </summary>
        protected CallBackBase()
        {
        }
    }
}

#endregion
