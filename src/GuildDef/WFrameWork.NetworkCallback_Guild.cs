/*
 * Applies server replies to guild requests: each public static method takes the decoded response
 * Hashtable, checks the fields it needs and copies the values into the shared static state of
 * Guild.instance, Member.instance, Root.Instance.UserInfo and Posting, then passes the result on
 * through ui.Validate, ui.SetView or a message box. Many handlers build on data that an earlier
 * handler stored: a list passed to ui.Validate under an index pair is fetched back through
 * ui.GetDataRef with the same pair, edited in place and passed again. A handler that edits such a
 * list does nothing when the list was never stored or has another type. Numbers in the response
 * are unboxed as long before being narrowed, and most list handlers record the server time in
 * ui.receiveTime_view under the index their data went to.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GuildDef
{
/// <summary>
/// Holds only static handlers, each named after the request whose reply it handles; none keeps
/// state of its own, so all results live in the static objects and in whatever the ui calls keep.
/// </summary>
internal class NetworkCallback : CallBackBase
{
#region [Guild Core]
    /// <summary>
    /// Any reply whose "result" is missing or is not exactly the string "ok" is treated as a taken
    /// name, so a failed request also shows the name-exists message.
    /// </summary>
    public static void CheckGuildName( System.Collections.Hashtable data )
    {
        if ( data["result"] != null && data["result"].ToString() == "ok" )
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_CREATE_CHECK_NAME_POSSIBLE"
                                                        , "CONFIRM");
        else
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_CREATE_CHECK_NAME_EXIST"
                                                        , "CONFIRM");
    }

    /// <summary>
    /// A reply without "guildKey" is ignored; otherwise the gold balance from the reply replaces
    /// the local value, the top menu is told to refresh, and the main guild view is opened.
    /// </summary>
    public static void CreateGuild( System.Collections.Hashtable data )
    {
        if ( data["guildKey"] != null )
        {
            if ( Root.Instance.UserInfo == null ) return;

            // Hashtable values are boxed, and a boxed long can only be unboxed as long, so a
            // direct (int) cast would throw InvalidCastException; the narrowing from long to int
            // afterwards is unchecked and wraps for values outside the int range.
            Root.Instance.UserInfo.Gold = (int)(long)data["gold"];
            Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

            ui.SetView( View.Main );
        }
    }

    /// <summary>
    /// Clears the local guild and returns to the office view once the server confirms with a
    /// "guildKey"; the body is the same as DeactivateGuild.
    /// </summary>
    public static void DeleteGuild( System.Collections.Hashtable data )
    {
        if ( data["guildKey"] != null )
        {
            if (Root.Instance.UserInfo == null)
                return;

            // Setting the static instance to null drops every cached guild value, so later
            // handlers that read Guild.instance must first get a fresh reply from GetMyGuild.
            Guild.instance = null;
            ui.SetView( View.Office );
        }
    }

    public static void DeactivateGuild( System.Collections.Hashtable data )
    {
        if ( data["guildKey"] != null )
        {
            if (Root.Instance.UserInfo == null)
                return;

            Guild.instance = null;
            ui.SetView( View.Office );
        }
    }

    /// <summary>
    /// Rebuilds the player's guild from a full reply: a non-zero "guildKey" with a "guild" table
    /// creates a new Guild and loads its members and skills, while a zero key means the player has
    /// no guild. Both paths end by putting the state back to Idle.
    /// </summary>
    public static void GetMyGuild( System.Collections.Hashtable data )
    {
        if ( data["guildKey"] == null )
            return;

        // Read before Guild.instance is replaced, so the kicked message below appears only when
        // the player had a guild before this reply and the server now reports none.
        bool isWasBelonged = Guild.isExist;
        if ((int)(long)data["guildKey"] != 0 )
        {
            if ( data["guild"] != null )
            {
                // A new Guild is built from the reply and not merged into the old one, so any
                // values set on the previous instance are lost here.
                Guild.instance = new Guild((System.Collections.Hashtable)data["guild"]);
                // Member records are built from two lists sent together, "userInfos" and
                // "guildMembers"; both come from the same reply.
                Guild.instance.AddMembers((System.Collections.ArrayList)data["userInfos"], (System.Collections.ArrayList)data["guildMembers"]);
                Guild.instance.AddSkills(data);

                // The pending sign-up count is passed under index 5 only for the guild master; for
                // other members index 5 is left as it was.
                if(data["applySignUpListCount"] != null && Guild.isMaster)
                    ui.Validate(5, (object)(int)(long)data["applySignUpListCount"]);

                ui.Validate();
                ui.receiveTime_view[3] = TimeHelper.GetServerCurrentTime();

                // Leaves the Find state for the main view without another network call, since this
                // reply already carries the data the main view needs.
                if ( ui.CurrentState == UIGuild.State.Find )
                    ui.SetViewWithoutNetworkCall( View.Main );

                // GuildAlert is stored as an int flag: 1 when Guild.Alarm is true and 0 otherwise;
                // the same conversion is repeated after attendance, raid, siege and reward updates
                // below.
                Root.Instance.UserInfo.GuildAlert = Guild.Alarm == true ? 1 : 0;
            }
        }
        else//if user has no guild
        {
            if ( isWasBelonged == true )
                MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                            , "UI_LABEL_GUILD_WAS_KICKED_DESC"
                                                            , "CONFIRM");
            Guild.instance = null;
            ui.SetView( View.Office );
        }

        ui.ChangeState( UIGuild.State.Idle );
    }

    /// <summary>
    /// Compares the guild key in the reply with the local guild to catch membership changes made
    /// elsewhere: no local guild with a non-zero key means the player was accepted, a local guild
    /// with a zero key means the player was removed, and only when both agree are the sign-up and
    /// recommended lists rebuilt.
    /// </summary>
    public static void GetRecommendedGuilds( System.Collections.Hashtable data )
    {
        if ( data["guildKey"] == null )
            return;

        // Example: the player applied to a guild and was accepted while this screen was open, so
        // Guild.isExist is false but the reply's key is non-zero; the permitted message is shown
        // and the main view opened instead of filling in recommendations.
        if ( Guild.isExist == false && (int)(long)data["guildKey"] != 0 )
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_WAS_PERMITTED_DESC"
                                                        , "CONFIRM");
            ui.SetView( View.Main );
        }
        else if ( Guild.isExist == true && (int)(long)data["guildKey"] == 0 )
        {
            Guild.instance = null;

            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_WAS_KICKED_DESC"
                                                        , "CONFIRM");
            ui.SetView( View.Office );
        }
        else
        {
            // Guilds the player has already applied to are built first, because the recommended
            // list below is filtered against them.
            List<Guild> applySignUpGuilds = new List<Guild>();
            ArrayList tempList = data["myApplySignUpList"] == null ? new ArrayList() : (ArrayList)data["myApplySignUpList"];
            for ( int j=0, jn=tempList.Count ; j < jn ; ++j )
            {
                System.Collections.Hashtable table = (System.Collections.Hashtable)tempList[j];
                Guild guild = new Guild(table);
                applySignUpGuilds.Add(guild);
            }
            ui.Validate( 0 , 1 , applySignUpGuilds );

            List<Guild> recommendedGuilds = new List<Guild>();
            tempList = data["recommendedGuilds"] == null ? new ArrayList() : (ArrayList)data["recommendedGuilds"];
            for ( int j=0, jn=tempList.Count ; j < jn ; ++j )
            {
                System.Collections.Hashtable guildTable = (System.Collections.Hashtable)tempList[j];
                uint guildKey = 0;
                // Entries whose "guildKey" does not parse as uint are skipped. An entry is also
                // dropped when its key equals the player's own guild or any guild already applied
                // to, so a guild never shows in both lists.
                if ( uint.TryParse( guildTable["guildKey"].ToString() , out guildKey ) == true )
                {
                    bool isExist = Guild.isExist == true ? (Guild.instance.key == guildKey) : false;
                    for ( int k=0, kn=applySignUpGuilds.Count ; k < kn ; ++k )
                    {
                        if (applySignUpGuilds[k].key == guildKey)
                            isExist = true;
                    }
                    if ( isExist == false ) recommendedGuilds.Add( new Guild((System.Collections.Hashtable)tempList[j]) );
                }
            }
            // The target depends on membership: without a guild the list goes to view 0 slot 0,
            // with one it goes to view 3 slot 2; the receive time below uses the same view index,
            // 0 or 3.
            ui.Validate( Guild.isExist == false ? 0 : 3 
                       , Guild.isExist == false ? 0 : 2
                       , recommendedGuilds
                       );

            ui.receiveTime_view[Guild.isExist == false ? 0 : 3] = TimeHelper.GetServerCurrentTime();
        }
    }

    /// <summary>
    /// On a positive sign-up key the applied guild is moved from the recommended list (0,0) to the
    /// applied list (0,1) in place; a zero key opens the main view, as the existing comment
    /// describes.
    /// </summary>
    public static void ApplySignUp( System.Collections.Hashtable data )
    {
        if ( Root.Instance.UserInfo == null ) return;

        if ( data["guildSignUpKey"] != null )
        {
            // A sign-up key of 0 means no pending application was made, so the main screen is
            // shown, as for immediate membership; forced, so that its lobby tab is loaded even
            // when the request came from a guild's detail view (no main tab chosen yet).
            uint guildSignUpKey = (uint)(long)data["guildSignUpKey"];
            if ( guildSignUpKey > 0 )
            {
                object recommendedGuildsObject = null;
                // When no recommended list of the expected type is stored, nothing is moved and no
                // view change happens.
                if ( ui.GetDataRef( 0 , 0 , ref recommendedGuildsObject , type:typeof(List<Guild>) ) == true )
                {
                    List<Guild>  recommendedGuilds = (List<Guild>)recommendedGuildsObject;
                    for ( int i=0, n=recommendedGuilds.Count ; i < n ; ++i )
                    {
                        // The reply's "guildKey" is unboxed on each pass; only the first matching
                        // guild is moved, and the break right after RemoveAt keeps the loop from
                        // reading past the shortened list.
                        if ( recommendedGuilds[i].key == (uint)(long)data["guildKey"] )
                        {
                            object appliedGuildsObject = null;
                            if ( ui.GetDataRef( 0 , 1 , ref appliedGuildsObject , type:typeof(List<Guild>) ) == true )
                            {
                                List<Guild> appliedGuilds = (List<Guild>)appliedGuildsObject;
                                // The same Guild object is added to the applied list and removed
                                // from the recommended one, so both views share it and nothing new
                                // is built.
                                appliedGuilds.Add(recommendedGuilds[i]);
                            }
                            recommendedGuilds.RemoveAt(i);
                            break;
                        }
                    }
                    ui.SetView(View.Office , false);
                    ui.Validate( 0 , 0 , recommendedGuilds );
                }                
            }
            else
                ui.SetView( View.Main , true );
        }
    }

    /// <summary>
    /// Removes the first applied guild whose key matches the reply; when none matches, the list is
    /// passed again unchanged.
    /// </summary>
    public static void CancelSignUp( System.Collections.Hashtable data )
    {
        if ( data["guildKey"] != null )
        {
            // Cast through int before uint, so a negative value in the reply becomes a large uint
            // and matches no applied guild.
            uint guildKey = (uint)(int)(long)data["guildKey"];
            object appliedGuildsObject = null;
            if ( ui.GetDataRef( 0 , 1 , ref appliedGuildsObject , type:typeof(List<Guild>) ) == true )
            {
                List<Guild>  appliedGuilds = (List<Guild>)appliedGuildsObject;
                for ( int i=0, n=appliedGuilds.Count ; i < n ; ++i )
                {
                    if ( appliedGuilds[i].key == guildKey )
                    {
                        appliedGuilds.RemoveAt(i);
                        break;
                    }
                }
                ui.Validate( 0 , 1 , appliedGuilds );
            }
        }
    }
#endregion


#region [Guild Management]
    /// <summary>
    /// Builds one Member per entry in "userInfos", then attaches each entry of "applySignUpUsers"
    /// to the member with the same userKey. A sign-up entry with an unparsable key or no matching
    /// member is dropped, while members without a sign-up entry stay in the list.
    /// </summary>
    public static void GetApplySignUpUsers( System.Collections.Hashtable data )
    {
        List<Member> members = new List<Member>();

        ArrayList tempList = data["userInfos"] == null ? new ArrayList() : (ArrayList)data["userInfos"];
        for ( int i=0, n=tempList.Count ; i < n ; ++i )
            members.Add(new Member((System.Collections.Hashtable)tempList[i]));

        tempList = data["applySignUpUsers"] == null ? new ArrayList() : (ArrayList)data["applySignUpUsers"];
        for ( int i=0, n=tempList.Count ; i < n ; ++i )
        {
            System.Collections.Hashtable table = (System.Collections.Hashtable)tempList[i];
            uint userKey = 0;
            if ( uint.TryParse( table["userKey"].ToString() , out userKey ) == true )
            {
             // Only the first member with a matching key receives the table; duplicate userInfos
             // entries for one key keep the rest without sign-up data.
             for ( int j=0, jn=members.Count ; j < jn ; ++j )
              if ( members[j].key == userKey )
              {
               members[j].AddSignUpTable(table);
               break;
              }
            }
        }

        // The pending count passed under index 5 is the number of members built from "userInfos",
        // not the number of sign-up entries matched.
        ui.Validate( 5 , (object)members.Count );

        Guild.instance.changePermissionMembers = members;
        ui.Validate();

        ui.receiveTime_view[5] = TimeHelper.GetServerCurrentTime();
    }

    /// <summary>
    /// Moves the accepted applicant from the permission list into the guild's member list and
    /// passes the new pending count under index 5; an unknown key leaves both lists unchanged.
    /// </summary>
    public static void PermitSignUp( System.Collections.Hashtable data )
    {
        if ( data["permitUserKey"] != null )
        {
            uint permitUserKey = 0;
            if ( uint.TryParse( data["permitUserKey"].ToString() , out permitUserKey ) == true )
            {
                // The list is edited in place, so the removal below changes
                // Guild.instance.permissionMembers itself.
                List<Member> members = Guild.instance.permissionMembers;
                for ( int i=0, n=members.Count ; i < n ; ++i )
                {
                    if ( members[i].key == permitUserKey )
                    {
                        if (Guild.instance != null) Guild.instance.members.Add(members[i]);
                        members.RemoveAt(i);
                        break;
                    }
                }
                ui.Validate( 5 , (object)members.Count );
                ui.Validate();
            }
        }
    }

    /// <summary>
    /// Like PermitSignUp but only removes the applicant; the member list of the guild is not
    /// touched.
    /// </summary>
    public static void RejectSignUp( System.Collections.Hashtable data )
    {
        if ( data["rejectUserKey"] != null )
        {
            uint rejectUserKey = 0;
            if ( uint.TryParse( data["rejectUserKey"].ToString() , out rejectUserKey ) == true )
            {
                List<Member> members = Guild.instance.permissionMembers;
                for ( int i=0, n=members.Count ; i < n ; ++i )
                {
                    if ( members[i].key == rejectUserKey )
                    {
                        members.RemoveAt(i);
                        break;
                    }
                }
                ui.Validate( 5 , (object)members.Count );
                ui.Validate();
            }
        }
    }

    /// <summary>
    /// Removes the first member with the banned key from Guild.instance.members in place; a key
    /// that parses but matches nobody still ends with ui.Validate.
    /// </summary>
    public static void BanGuildMember( System.Collections.Hashtable data )
    {
        if ( data["banUserKey"] != null )
        {
            uint banUserKey = 0;
            if ( uint.TryParse( data["banUserKey"].ToString() , out banUserKey ) == true )
            {
                List<Member> members = Guild.instance.members;
                for ( int i=0, n=members.Count ; i < n ; ++i )
                {
                    if ( members[i].key == banUserKey )
                    { members.RemoveAt(i); break; }
                }

                ui.Validate();
            }
        }
    }

    /// <summary>
    /// All three fields must be present; the new master's key and nickname are both taken from the
    /// reply, and a key that does not parse as uint skips the view change as well.
    /// </summary>
    public static void DelegateGuildMaster( System.Collections.Hashtable data )
    {
        if ( data["guildKey"] != null && data["newMasterUserKey"] != null && data["newMasterUserNickName"] != null )
        {
            uint masterKey = 0;
            if ( uint.TryParse( data["newMasterUserKey"].ToString() , out masterKey ) == true )
            {
                Guild.instance.changeMasterKey = masterKey;
                Guild.instance.changeMasterName = data["newMasterUserNickName"].ToString();
                ui.SetView(View.Main );
            }
        }
    }

    /// <summary>
    /// A sub-master key of 0 is ignored. The key is added to the local set of sub-master keys
    /// whether or not it was already there, so the result depends on how subMasterKeys handles
    /// duplicates.
    /// </summary>
    public static void AssignSubMaster( System.Collections.Hashtable data )
    {
        if ( data["subMasterCount"] != null && data["subMasterUserKey"] != null )
        {
            uint subMasterKey = (uint)(long)data["subMasterUserKey"];
            if ( subMasterKey > 0 )
            {
                Guild.instance.subMasterKeys.Add(subMasterKey);
                ui.Validate();
            }
        }
    }

    /// <summary>
    /// Mirrors AssignSubMaster; removing a key that is not stored leaves subMasterKeys unchanged,
    /// and ui.Validate runs either way.
    /// </summary>
    public static void DismissSubMaster( System.Collections.Hashtable data )
    {
        if ( data["subMasterCount"] != null && data["subMasterUserKey"] != null )
        {
            uint subMasterKey = (uint)(long)data["subMasterUserKey"];
            if ( subMasterKey > 0 )
            {
                Guild.instance.subMasterKeys.Remove(subMasterKey);
                ui.Validate();
            }
        }
    }


    public static void UpdateGuildSignUpType( System.Collections.Hashtable data )
    {
        if ( data["signUpType"] != null )
        {
            // Only the exact string "0" maps to Free; any other value, such as "1" or "2", is
            // stored as Permit.
            Guild.instance.changeSignUpType = data["signUpType"].ToString() == "0" ? EGuildSignUpType.Free : EGuildSignUpType.Permit;
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_MANAGE_SAVE_SUCCESS_DESC"
                                                        , "CONFIRM");
        }
    }

    /// <summary>
    /// The reply only confirms success and carries no text, so the stored notice is taken from
    /// ui.inputNoticeString; that value must still hold the submitted text when this reply arrives.
    /// </summary>
    public static void UpdateGuildNotice( System.Collections.Hashtable data )
    {
        if (data["result"] != null && data["result"].ToString() == "ok")
        {
            Guild.instance.changeNotice = ui.inputNoticeString;
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_MANAGE_SAVE_SUCCESS_DESC"
                                                        , "CONFIRM");
        }
    }

    /// <summary>
    /// Same pattern as UpdateGuildNotice, with the introduction text read from ui.inputIntroString.
    /// </summary>
    public static void UpdateGuildDesc( System.Collections.Hashtable data )
    {
        if (data["result"] != null && data["result"].ToString() == "ok")
        {
            Guild.instance.changeIntro = ui.inputIntroString;
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_MANAGE_SAVE_SUCCESS_DESC"
                                                        , "CONFIRM");
        }
    }

    /// <summary>
    /// Requires both "name" and "cash"; the cash balance from the reply replaces the local one
    /// before the new name is stored, and a top-menu refresh is broadcast without requiring a
    /// listener.
    /// </summary>
    public static void ChangeGuildName( System.Collections.Hashtable data )
    {
        if (data["name"] != null && data["cash"] != null)
        {
            Root.Instance.UserInfo.SetCash( (int)(long)data["cash"] );
            Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
            
            Guild.instance.changeName = data["name"].ToString();
            ui.Validate();

            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_MANAGE_SAVE_SUCCESS_DESC"
                                                        , "CONFIRM");
        }
    }

    /// <summary>
    /// Every entry in "guildLogs" becomes a Log in reply order; a missing list gives an empty one,
    /// which is still passed under index 4 and stamps the receive time.
    /// </summary>
    public static void GetGuildLog( System.Collections.Hashtable data )
    {
        List<Log> logs = new List<Log>();

        ArrayList tempList = data["guildLogs"] == null ? new ArrayList() : (ArrayList)data["guildLogs"];
        for ( int i=0, n=tempList.Count ; i < n ; ++i )
            logs.Add(new Log((System.Collections.Hashtable)tempList[i]));

        ui.Validate( 4 , (object)logs );

        ui.receiveTime_view[4] = TimeHelper.GetServerCurrentTime();
    }
#endregion


#region [Guild Find Office]
    /// <summary>
    /// Shows a single search result in the same slot that GetRecommendedGuilds fills, view 0 slot 0
    /// without a guild or view 3 slot 2 with one, so a found guild replaces the recommendations; a
    /// missing "guild" or an unparsable key shows nothing.
    /// </summary>
    public static void FindGuildByName( System.Collections.Hashtable data )
    {
        if ( data["guild"] != null )
        {
            List<Guild> guild = new List<Guild>();
            System.Collections.Hashtable table = (System.Collections.Hashtable)data["guild"];
            uint guildKey = 0;
            if ( uint.TryParse( table["guildKey"].ToString() , out guildKey ) == true )
            {
                guild.Add(new Guild(table));
                ui.Validate( !Guild.isExist ? 0 : 3 
                           , !Guild.isExist ? 0 : 2
                           , guild
                           );

                ui.receiveTime_view[!Guild.isExist ? 0 : 3] = TimeHelper.GetServerCurrentTime();
            }
        }
    }
#endregion


#region [Guild Board Posting]
    /// <summary>
    /// Loads one page of board postings into the dictionary stored at (3,3). Page 0 starts from an
    /// empty dictionary, later pages are merged in by posting key, and the page fields on Posting
    /// are recomputed from the merged set.
    /// </summary>
    public static void GetGuildBoardByGuildKey( System.Collections.Hashtable data )
    {
        if ( data["page"] != null )
        {
            Dictionary<uint,Posting> postings = null;
            object guildNoticesObject = null;
            if ( ui.GetDataRef( 3 , 3 , ref guildNoticesObject , type:typeof(Dictionary<uint,Posting>) ) == true )
            {
                postings = (Dictionary<uint,Posting>)guildNoticesObject;
                // Clearing only on page 0 lets later pages add to what earlier pages loaded, while
                // a reload from the first page drops postings deleted on the server.
                if ( (int)(long)data["page"] == 0 )
                    postings.Clear();
            }
            else
                postings = new Dictionary<uint,Posting>();

            if ( postings != null )
            {
                ArrayList tempList = data["guildBoards"] == null ? new ArrayList() : (ArrayList)data["guildBoards"];
                for ( int i=0, n=tempList.Count ; i < n ; ++i )
                {
                    System.Collections.Hashtable table = (System.Collections.Hashtable)tempList[i];
                    if ( table["guildBoardKey"] != null )
                    {
                        uint postingKey = 0;
                        if ( uint.TryParse( table["guildBoardKey"].ToString() , out postingKey ) == true )
                        {
                            // A new key gets a Posting built from the table; an existing key keeps
                            // its object and is refreshed with the message and the creation time,
                            // which DateTime.Parse reads and which throws FormatException on text
                            // it cannot parse.
                            if ( postings.ContainsKey(postingKey) == false )
                                postings[postingKey] = new Posting(table);
                            else
                                postings[postingKey].Refresh( table["message"].ToString() , DateTime.Parse( table["createDateTime"].ToString() ) );
                        }
                    }
                }

                List<KeyValuePair<uint,Posting>> sortList = postings.ToList();
                // The comparer takes r before l, so the list is sorted newest first by posting
                // date.
                sortList.Sort( ( l , r ) => DateTime.Compare( r.Value.date , l.Value.date ) );

                // Page count is the integer quotient plus one for any remainder: 23 postings at 10
                // per page give 2 + 1 = 3 pages, 20 give 2; a countPerPage of zero or less gives
                // 0.
                Posting.totalPageCount = Posting.countPerPage <= 0 ? 0 : (sortList.Count/Posting.countPerPage) + ( sortList.Count%Posting.countPerPage <= 0 ? 0 : 1 );
                // Clamp raises an empty board's count of 0 to 1, so there is always at least one
                // page; a positive count is left as it is.
                Posting.totalPageCount = Mathf.Clamp( Posting.totalPageCount , 1 , Posting.totalPageCount );
                Posting.changePageIndex = Posting.pageIndex;
                Posting.sortedList     = sortList;

                // A page with fewer than 10 entries is treated as the last one; the constant 10 is
                // separate from Posting.countPerPage used above.
                Posting.isLastPosting = tempList.Count < 10;

                ui.Validate( 3 , 3 , postings );

                ui.receiveTime_view[3] = TimeHelper.GetServerCurrentTime();
            }
        }
    }

    /// <summary>
    /// Stores a post or an edit after the server accepts it: the posting is rebuilt locally from
    /// the typed text, the dictionary at (3,3) is resorted and the page fields recomputed; only
    /// edits show the saved message.
    /// </summary>
    public static void RefreshPosting( System.Collections.Hashtable data )
    {
        if ( data["guildBoardKey"] != null )
        {
            object guildNoticesObject = null;
            if ( ui.GetDataRef( 3 , 3 , ref guildNoticesObject , type:typeof(Dictionary<uint,Posting>) ) == true )
            {
                Dictionary<uint,Posting> postings = (Dictionary<uint,Posting>)guildNoticesObject;
                // Converted through int to uint like the other board keys, so it matches the keys
                // stored by GetGuildBoardByGuildKey.
                uint boardKey = (uint)(int)(long)data["guildBoardKey"];
                bool isExist = postings.ContainsKey(boardKey);

                // A new Posting replaces any existing entry under the key, so values held only on
                // the old object are not carried over. An edit takes ui.inputEditBoxString and a
                // new post takes ui.inputPostingString, and the author key is 0 when no user info
                // is loaded.
                Posting refreshedPosting = new Posting();
                refreshedPosting.Refresh( boardKey , Root.Instance.UserInfo == null ? 0 : Root.Instance.UserInfo.Key , isExist ? ui.inputEditBoxString : ui.inputPostingString );
                postings[boardKey] = refreshedPosting;

                List<KeyValuePair<uint,Posting>> sortList = postings.ToList();
                sortList.Sort( ( l , r ) => DateTime.Compare( r.Value.date , l.Value.date ) );
                
                Posting.totalPageCount = Posting.countPerPage <= 0 ? 0 : (sortList.Count/Posting.countPerPage) + ( sortList.Count%Posting.countPerPage <= 0 ? 0 : 1 );
                Posting.totalPageCount = Mathf.Clamp( Posting.totalPageCount , 1 , Posting.totalPageCount );
                Posting.changePageIndex = Posting.pageIndex;
                Posting.sortedList = sortList;

                if ( isExist == true )
                {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                                , "UI_LABEL_GUILD_MANAGE_SAVE_SUCCESS_DESC"
                                                                , "CONFIRM");
                }
                
                ui.Validate( 3 , 3 , postings );
            }
        }
    }

    /// <summary>
    /// Removes a posting only when its key is stored; if it is missing, the sort, page count and
    /// ui.Validate are all skipped.
    /// </summary>
    public static void DeleteGuildBoard( System.Collections.Hashtable data )
    {
        if ( data["guildBoardKey"] != null )
        {
            object guildNoticesObject = null;
            if ( ui.GetDataRef( 3 , 3 , ref guildNoticesObject , type:typeof(Dictionary<uint,Posting>) ) == true )
            {
                Dictionary<uint,Posting> postings = (Dictionary<uint,Posting>)guildNoticesObject;
                uint boardKey = (uint)(int)(long)data["guildBoardKey"];
                if ( postings.ContainsKey(boardKey) == true )
                {
                    postings.Remove(boardKey);

                    List<KeyValuePair<uint,Posting>> sortList = postings.ToList();
                    sortList.Sort( ( l , r ) => DateTime.Compare( r.Value.date , l.Value.date ) );

                    Posting.totalPageCount = Posting.countPerPage <= 0 ? 0 : (sortList.Count/Posting.countPerPage) + ( sortList.Count%Posting.countPerPage <= 0 ? 0 : 1 );
                    Posting.totalPageCount = Mathf.Clamp( Posting.totalPageCount , 1 , Posting.totalPageCount );
                    Posting.changePageIndex = Posting.pageIndex;
                    Posting.sortedList = sortList;
                    
                    ui.Validate( 3 , 3 , postings );
                }
            }
        }
    }
#endregion


#region [Guild Manage Management]
    /// <summary>
    /// The attendance count comes from the reply, while the member's attendance time is set to the
    /// current server time on the client.
    /// </summary>
    public static void CheckAttendance( System.Collections.Hashtable data )
    {
        if ( data["attendanceCount"] != null )
        {
            int attendanceCount = (int)(long)data["attendanceCount"];
            Guild.instance.changeAttendanceCount = attendanceCount;
            Member.instance.changeAttendanceDateTime = TimeHelper.GetServerCurrentTime();
            ui.Validate();

            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_SUCCESS_ATTEND_DESC"
                                                        , "CONFIRM");
            Root.Instance.UserInfo.GuildAlert = Guild.Alarm == true ? 1 : 0;
        }
    }

    /// <summary>
    /// Attendance rewards arrive as mail: each mail key adds one to the unread mail count. An empty
    /// or missing list changes nothing, so no reward time is recorded and no message is shown.
    /// </summary>
    public static void ReceiveAttendanceReward( System.Collections.Hashtable data )
    {
        ArrayList mailKeys = data["mailKeys"] == null ? new ArrayList() : (ArrayList)data["mailKeys"];

        if ( mailKeys.Count > 0 )
        {
            MailInfo.notConfirmCount += mailKeys.Count;
            Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);

            Member.instance.changeRewardDateTime = TimeHelper.GetServerCurrentTime();
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_SUCCESS_RECEIVE_ATTENDANCE_REWARD_DESC"
                                                        , "CONFIRM");
            ui.Validate();
            Root.Instance.UserInfo.GuildAlert = Guild.Alarm == true ? 1 : 0;
        }
    }

    /// <summary>
    /// Stores the emblem string from the reply and returns to the manage view after the
    /// confirmation box.
    /// </summary>
    public static void UpdateGuildEmblem( System.Collections.Hashtable data )
    {
        if ( data["emblem"] != null )
        {
            Guild.instance.changeEmblem = data["emblem"].ToString();
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_MANAGE_SAVE_SUCCESS_DESC"
                                                        , "CONFIRM");
            ui.SetView( View.Manage );
        }
    }
#endregion


#region [Guild Manage Info]

    /// <summary>
    /// Adds members to the Guild stored at (1,0), which may be a visited guild and not the player's
    /// own; the reply's lists are cast without a null check.
    /// </summary>
    public static void GetGuildMembers( System.Collections.Hashtable data )
    {
        object guildMembersObject = null;
        if ( ui.GetDataRef( 1, 0 , ref guildMembersObject , type:typeof(Guild) ) == true )
        {
            Guild guild = (Guild)guildMembersObject;
            guild.AddMembers((System.Collections.ArrayList)data["userInfos"], (System.Collections.ArrayList)data["guildMembers"]);

            ui.Validate();
            ui.receiveTime_view[1] = TimeHelper.GetServerCurrentTime();
        }
    }

    /// <summary>
    /// Every entry in "mySignUpList" is built into a Guild and the list is passed under (0,1), the
    /// slot CancelSignUp and ApplySignUp edit.
    /// </summary>
    public static void GetMySignUpList( System.Collections.Hashtable data )
    {
        List<Guild> myRecommendedGuilds = new List<Guild>();

        ArrayList tempList = data["mySignUpList"] == null ? new ArrayList() : (ArrayList)data["mySignUpList"];
        for ( int i=0, n=tempList.Count ; i < n ; ++i )
        {
            Guild guild = new Guild((System.Collections.Hashtable)tempList[i]);
            myRecommendedGuilds.Add(guild);
        }
        ui.Validate( 0 , 1 , myRecommendedGuilds );

        ui.receiveTime_view[0] = TimeHelper.GetServerCurrentTime();
    }
    
    /// <summary>
    /// Opens the guild screen for another player's guild through the static UIGuild.instance. The
    /// screen is initialized first if it has not started, and its root object is activated last,
    /// after the guild has been passed to Validate.
    /// </summary>
    public static void GetGuildByUserKey_Visit( System.Collections.Hashtable data )
    {
        if ( data["guild"] != null )
        {
            UIGuild instance = UIGuild.instance;
            if ( instance != null )
            {
                if ( instance.mStart == false )
                    instance.Initialize();

                // The receive time for view 1 is set ten seconds before the current server time.
                instance.receiveTime_view[1] = TimeHelper.GetServerCurrentTime().Subtract(TimeSpan.FromSeconds(10.0d));

                instance.Validate( 1 
                                 , 0
                                 , (Guild)(new Guild((System.Collections.Hashtable)data["guild"]))
                                 );

                instance.gameObject.SetActive(true);
            }
        }
        else
            MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                        , "UI_LABEL_GUILD_VISIT_NOTEXIST_GUILD"
                                                        , "CONFIRM");
    }
#endregion


#region [Guild Rank]
    /// <summary>
    /// Ranking pages are added together: a requestIndex of 0 starts a new list, and any later index
    /// adds to the list stored at (3,0), or to a new one if none is stored; the whole list is
    /// sorted again after each page.
    /// </summary>
    public static void GetGuildRank( System.Collections.Hashtable data )
    {
        List<Guild> guilds = null;
        
        if ( ui.guildLevelRank.requestIndex == 0 ) //첫번째 요청일 경우 새로운 컨테이너 생성
            guilds = new List<Guild>();            
        else
        {
            object guildsObject = null;
            if ( ui.GetDataRef( 3 , 0 , ref guildsObject , type:typeof(List<Guild>) ) == true )
                guilds = (List<Guild>)guildsObject;
            else
                guilds = new List<Guild>();
        }

        ArrayList tempList = data["guilds"] == null ? new ArrayList() : (ArrayList)data["guilds"];
        for ( int i=0, n=tempList.Count ; i < n ; ++i )
            guilds.Add(new Guild((System.Collections.Hashtable)tempList[i]));

        Align.Sort( ref guilds , Align.Type.Rank , Align.State.Up );

        ui.receiveTime_view[3] = TimeHelper.GetServerCurrentTime();
        ui.Validate( 3 , 0 , guilds );
    }

    /// <summary>
    /// Builds the ranking for the player's guild: the reply's guilds are sorted by rank, the
    /// player's own guild is appended at the end when it is missing from them, and its position is
    /// stored in changeMyGuildIndex.
    /// </summary>
    public static void GetMyGuildRank( System.Collections.Hashtable data )
    {
        List<Guild> guilds = new List<Guild>();
        
        bool isOverRankExist = false;
        ArrayList tempList = data["guilds"] == null ? new ArrayList() : (ArrayList)data["guilds"];
        for ( int i=0, n=tempList.Count ; i < n ; ++i )
        {
            guilds.Add(new Guild((System.Collections.Hashtable)tempList[i]));
            // guilds[i] is the entry just added, since the list starts empty and grows by one per
            // pass, so i indexes the new Guild.
            if ( isOverRankExist == false && guilds[i].key == Guild.instance.key )
                isOverRankExist = true;
        }
        Align.Sort( ref guilds , Align.Type.Rank , Align.State.Up );

        // Appended after sorting, so a guild outside the returned range always ends up last.
        // Example: three top guilds returned without the player's, so the list has four entries
        // and changeMyGuildIndex becomes 3.
        if ( isOverRankExist == false )
            guilds.Add(Guild.instance);

        if ( Guild.isExist )
            for ( int i=0, n=guilds.Count ; i < n ; ++i )
            {
                if ( guilds[i].key == Guild.instance.key )
                {
                    ui.guildLevelRank.changeMyGuildIndex = i;
                    break;
                }
            }

        ui.receiveTime_view[3] = TimeHelper.GetServerCurrentTime();
        ui.Validate( 3 , 1 , guilds );
    }
#endregion


#region [Guild Raid]
    /// <summary>
    /// Checks the entry count from the reply against the server maximum under
    /// "maxes"/"guildRaidCount", then checks raid possibility against the synced score before
    /// changing scene; either failure shows a message and returns to the raid view.
    /// </summary>
    public static void EnterRaid( System.Collections.Hashtable data )
    {
        if ( data["raidCount"] != null )
        {
            // The server's count replaces the local one before the comparison, so the check uses
            // server data. Example: a maximum of 3 lets counts 0, 1 and 2 enter and blocks 3.
            Member.instance.raid.changeAttendanceCount = (int)(long)data["raidCount"];

            if ( Member.instance.raid.attendanceCount < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "guildRaidCount") )
            {
                Guild.instance.changeSyncRaidScore = (uint)(long)data["raidScore"];
                if (Guild.instance.possibleRaidBySyncRaidScore == true)
                {                
                    RaidInfo raidInfo = GameDataManager.Instance.GetRaidInfo();
                    if ( raidInfo != null )
                    {
                        // Before the scene change the previous battle record is reset and the deck
                        // string from the reply is stored; mode and dungeon ID are assigned after
                        // raidInfo.Init(). When GetRaidInfo returns null, nothing happens and no
                        // message is shown.
                        Siege.Record.instance.Reset();
                        Member.instance.raid.changeDeckString = data["raidDeck"].ToString();
                        raidInfo.Init();
                        raidInfo.mode            = RaidInfo.Mode.Guild;
                        raidInfo.dungeonID       = (int)ui.currentRaidDungeonID;
                        SceneManager.Instance.ChangeScene("10.PlayRaid", true);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                                , "UI_LABEL_GUILD_RAID_CLEAR_ERROR"
                                                                , "CONFIRM" );
                    ui.SetView( View.Raid );
                }
            }
            else
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                            , "UI_LABEL_GUILD_SIEGE_ENTER_COUNT_ERROR"
                                                            , "CONFIRM" );
                ui.SetView( View.Raid );
            }
        }
    }

    /// <summary>
    /// Stores the player's score and counts one more raid entry locally, adding one to the count
    /// last set by EnterRaid.
    /// </summary>
    public static void FinishRaid( System.Collections.Hashtable data )
    {
        if ( data["myScore"] != null )
        {
            Member.instance.raid.changeScore          = (uint)(int)(long)data["myScore"];
            Member.instance.raid.changeAttendanceCount = Member.instance.raid.attendanceCount + 1; 
            
            Root.Instance.UserInfo.GuildAlert = Guild.Alarm == true ? 1 : 0;
            Debug.Log( "[Guild-Siege] accumulated score : " + (int)(long)data["raidScore"] );
		}
    }

    public static void UpdateRaidDeck( System.Collections.Hashtable data )
    {
        if ( data["raidDeck"] != null )
        {
            Member.instance.raid.changeDeckString = data["raidDeck"].ToString();
        }
    }

    /// <summary>
    /// Records the reward area ID and the reward start and end times; DateTime.Parse throws
    /// FormatException when either time string cannot be parsed.
    /// </summary>
    public static void ReceiveRaidReward( System.Collections.Hashtable data )
    {
        if ( data["battleAreaID"] != null )
        {
            Guild.instance.changeRaidRewardID          = (int)(long)data["battleAreaID"];
            Guild.instance.changeRaidRewardDateTime    = DateTime.Parse( data["raidRewardStartDateTime"].ToString() );
            Guild.instance.changeRaidRewardEndDateTime = DateTime.Parse( data["raidRewardEndDateTime"].ToString() );
            ui.Validate();
        }
    }

    /// <summary>
    /// Same paging as GetGuildRank, but stored at (8,1), sorted with Align.Type.Raid and
    /// Align.State.Down, with raid ranks assigned after sorting.
    /// </summary>
    public static void GetGuildBeforeRaidRank( System.Collections.Hashtable data )
    {
        List<Guild> guilds = null;
        if ( ui.guildRaidRank.requestIndex == 0 )
            guilds = new List<Guild>(); 
        else
        {
            object guildsObject = null;
            if ( ui.GetDataRef( 8 , 1 , ref guildsObject , type:typeof(List<Guild>) ) == true )
                guilds = (List<Guild>)guildsObject;
            else
                guilds = new List<Guild>();
        }

        ArrayList temp = data["guilds"] == null ? new ArrayList() : (ArrayList)data["guilds"];
        for ( int i=0, n=temp.Count ; i < n ; ++i )
            guilds.Add(new Guild((System.Collections.Hashtable)temp[i]));

        Align.Sort( ref guilds , Align.Type.Raid , Align.State.Down );
        int rank = 0;
        // Guilds with a positive last raid score get consecutive ranks in list order starting at
        // 1; a score of 0 gives rank 0 and uses no number. Example: scores 900, 400, 0 give ranks
        // 1, 2, 0.
        for ( int i=0, n=guilds.Count ; i < n ; ++i )
            guilds[i].raidRank = guilds[i].lastRaidScore > 0 ? ++rank : 0;

        ui.receiveTime_view[8] = TimeHelper.GetServerCurrentTime();
        ui.Validate( 8 , 1 , guilds );
    }
#endregion


#region [Guild Siege Warfare]
    /// <summary>
    /// Siege entry follows EnterRaid: the server count is checked against
    /// "maxes"/"guildSiegeWarfareCount". On success the battle record is reset, drop infos are set
    /// with null, the deck is stored and the siege scene is loaded; a null BattleInfo does nothing.
    /// </summary>
    public static void EnterSiegeWarfare( System.Collections.Hashtable data )
    {
        if ( data["siegeWarfareCount"] != null )
        {
            Member.instance.siege.changeAttendanceCount = (int)(long)data["siegeWarfareCount"];

            if ( Member.instance.siege.attendanceCount < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>( "maxes" , "guildSiegeWarfareCount" ) )
            {
                BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();

                if (battleInfo != null)
                {
                    Siege.Record.instance.Reset();

                    GameDataManager.Instance.SettingDropInfosByEnterDungeon(null);

                    // The deck string is stored before battleInfo.Enter reads
                    // Member.instance.siege.deck on the next line.
                    Member.instance.siege.changeDeckString = data["siegeWarfareDeck"].ToString();
                    battleInfo.Enter( ui.currentSiegeDungeonID, Member.instance.siege.deck , null , null );
                    SceneManager.Instance.ChangeScene("10.PlaySiegeBattle", true);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton( "CONFIRM"
                                                            , "UI_LABEL_GUILD_SIEGE_ENTER_COUNT_ERROR"
                                                            , "CONFIRM" );
                ui.SetView( View.Siege );
            }
        }
    }
    
    /// <summary>
    /// Like FinishRaid: the reply's score is stored, the local entry count goes up by one, and the
    /// alert flag is recomputed.
    /// </summary>
    public static void FinishSiegeWarfare( System.Collections.Hashtable data )
    {
        if ( data["siegeWarfareScore"] != null )
        {
            Member.instance.siege.changeScore           = (uint)(int)(long)data["siegeWarfareScore"];
            Member.instance.siege.changeAttendanceCount = Member.instance.siege.attendanceCount + 1; 
            
            Root.Instance.UserInfo.GuildAlert = Guild.Alarm == true ? 1 : 0;
            Debug.Log( "[Guild-Siege] accumulated score : " + (int)(long)data["siegeWarfareScore"] );
		}
    }

    public static void UpdateSiegeWarfareDeck( System.Collections.Hashtable data )
    {
        if ( data["siegeWarfareDeck"] != null )
        {
		    Member.instance.siege.changeDeckString = data["siegeWarfareDeck"].ToString();
        }
    }

    /// <summary>
    /// Builds one Siege.Reward from the reply, holding the silver gained, a character and an item,
    /// each of which may be zero or null. The reward time is set even when the reply grants
    /// nothing.
    /// </summary>
    public static void ReceiveSiegeReward( System.Collections.Hashtable data )
    {
        int addSilver = 0;
        CharInfo charInfo = null;
        InvenItem inven = null;

        if ( data["silver"] != null )
        {
            // Only growth counts as gained silver: a reply total of 1500 over a local 1200 gives
            // 300, and a total equal to or below the local value gives 0. The total still replaces
            // the local value on the next line.
            addSilver = (int)(long)data["silver"] <= Root.Instance.UserInfo.Silver ? 0 : ((int)(long)data["silver"] - Root.Instance.UserInfo.Silver);
            Root.Instance.UserInfo.SetSilver((int)(long)data["silver"]);
            Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
        }

        // A character reward takes precedence: the material branch is checked only when
        // "characterID" is missing or not positive, so at most one of charInfo and inven is set.
        if ( data["characterID"] != null && (int)(long)data["characterID"] > 0 )
        {
            uint characterID = (uint)(int)(long)data["characterID"];
            uint characterKey = (uint)(int)(long)data["resultKey"];
            charInfo = Root.Instance.UserInfo.AddNewCharInfo( characterKey , characterID );
        }
        else if ( data["materialID"] != null && (int)(long)data["materialID"] > 0 )
        {
            uint materialID = (uint)(int)(long)data["materialID"];
            uint materialKey = (uint)(int)(long)data["resultKey"];
            int materialCount = (int)(long)data["materialCount"];
            
            // The goods type of the material ID decides whether it is added as equipment or as a
            // material; any other type adds nothing and leaves inven null.
            EGoodsType goodsType = GameHelper.GetGoodsTypeByID( materialID );
            if ( goodsType == EGoodsType.Equipment )
            {
                Root.Instance.UserInfo.AddNewEquipItem( materialKey , materialID , materialCount );
                inven = new EquipItem( materialKey , materialID , materialCount );
            }
            else if ( goodsType == EGoodsType.Material )
            {
                Root.Instance.UserInfo.AddNewMaterialItem( materialKey , materialID , materialCount );
                inven = new MaterialItem( materialKey , materialID , materialCount );
            }
        }

        Member.instance.siege.changeRewardDateTime = TimeHelper.GetServerCurrentTime();
        Member.instance.siege.reward = new Siege.Reward( addSilver , charInfo , inven ); 

        ui.Validate();

        Root.Instance.UserInfo.GuildAlert = Guild.Alarm == true ? 1 : 0;
    }

    /// <summary>
    /// Same paging and rank assignment as GetGuildBeforeRaidRank, using siege scores,
    /// Align.Type.Siege and view 6 slot 1.
    /// </summary>
    public static void GetGuildBeforeSiegeWarfareRank( System.Collections.Hashtable data )
    {
        List<Guild> guilds = null;
        if ( ui.guildSiegeRank.requestIndex == 0 )
            guilds = new List<Guild>(); 
        else
        {
            object guildsObject = null;
            if ( ui.GetDataRef( 6 , 1 , ref guildsObject , type:typeof(List<Guild>) ) == true )
                guilds = (List<Guild>)guildsObject;
            else
                guilds = new List<Guild>();
        }

        ArrayList temp = data["guilds"] == null ? new ArrayList() : (ArrayList)data["guilds"];
        for ( int i=0, n=temp.Count ; i < n ; ++i )
            guilds.Add(new Guild((System.Collections.Hashtable)temp[i]));

        Align.Sort( ref guilds , Align.Type.Siege , Align.State.Down );

        int rank = 0;
        for ( int i=0, n=guilds.Count ; i < n ; ++i )
            guilds[i].siegeRank = guilds[i].lastSiegeScore > 0 ? ++rank : 0;

        ui.receiveTime_view[6] = TimeHelper.GetServerCurrentTime();       
        ui.Validate( 6 , 1 , guilds );
    }
#endregion


#region [Guild Skill]
    /// <summary>
    /// Loads skill data into the Guild stored under index 7, which may be any guild shown there,
    /// and passes that same guild back.
    /// </summary>
    public static void GetGuildSKill( System.Collections.Hashtable data )
    {
        object guildSkillObject = null;
        if ( ui.GetDataRef( 7 , ref guildSkillObject , type:typeof(Guild) ) == true )
        {
            Guild guild = (Guild)guildSkillObject;
            guild.AddSkills(data);

            ui.Validate( 7 , (object)guild );
        }
    }

    /// <summary>
    /// Applies an opened skill only when the guild under index 7 is the player's own and the player
    /// is its master: the skill level, guild GP and, when positive, the new member limit are
    /// updated. Validate then receives Guild.instance even when the check fails.
    /// </summary>
    public static void OpenGuildSkill( System.Collections.Hashtable data )
    {
        object guildSkillObject = null;
        if ( ui.GetDataRef( 7 , ref guildSkillObject , type:typeof(Guild) ) == true )
        {
            Guild guild = (Guild)guildSkillObject;
            if ( guild.key == Guild.instance.key && Guild.isMaster == true )
            {
                EGuildSkill skillNo = (EGuildSkill)(int)(long)data["skillNo"];
                Buff skillBuff = Guild.instance.skill.GetBuff(skillNo);

                skillBuff.changeLevel  = (int)(long)data["skillLevel"];
                Guild.instance.changeGP = (int)(long)data["gp"];

                if ( data["maxMemberCount"] != null && (int)(long)data["maxMemberCount"] > 0 )
                    Guild.instance.changeMaxMemberCount = (int)(long)data["maxMemberCount"];
            }

            ui.Validate( 7 , (object)Guild.instance );
        }
    }

    /// <summary>
    /// Under the same own-guild and master check, stores the cash and GP from the reply and reloads
    /// the skills from it, then passes Guild.instance under index 7.
    /// </summary>
    public static void ResetGuildSkill( System.Collections.Hashtable data )
    {
        object guildSkillObject = null;
        if ( ui.GetDataRef( 7 , ref guildSkillObject , type:typeof(Guild) ) == true )
        {
            Guild guild = (Guild)guildSkillObject;
            if ( guild.key == Guild.instance.key && Guild.isMaster == true )
            {
                Root.Instance.UserInfo.SetCash((int)(long)data["cash"]);
                Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

                Guild.instance.changeGP = (int)(long)data["gp"];
                Guild.instance.AddSkills(data);
            }

            ui.Validate( 7 , (object)Guild.instance );
        }
    }
#endregion
}
}
