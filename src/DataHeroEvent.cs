/*
 * Loads hero event records from a binary stream into a static dictionary keyed by ID. Each record
 * holds a list of reward type numbers and a list of reward value strings, read as two separately
 * counted arrays. Read must run before GetByID, GetByEnumID or GetDicDataHeroEvent can return
 * anything. Records that fail DatabaseHelper.OnCheckAvailableState are parsed but not stored. The
 * two lists line up by index, but each count comes from the file on its own and nothing checks
 * them against each other.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

public class DataHeroEvent
{
    /// <summary>
    /// HEROEVENT_MAX is -1 and serves as the fallback name in GetIDByEnumID, where the uint cast
    /// turns it into 4294967295.
    /// </summary>
    public enum eHeroEventID
    {
        HERO_EVENT_1 = 1700001,
        HERO_EVENT_2 = 1700002,
        HERO_EVENT_3 = 1700003,
        HERO_EVENT_4 = 1700004,
        HERO_EVENT_5 = 1700005,
        HEROEVENT_MAX = -1
    }

    uint _ID;
    uint _STATE;
    List<uint> _REWARD_TYPE = new List<uint>();
    List<uint> _propertyIDREWARD_TYPE = new List<uint>();
    uint _REWARD_TYPECount;
    List<string> _REWARD_VALUE = new List<string>();
    List<uint> _propertyIDREWARD_VALUE = new List<uint>();
    uint _REWARD_VALUECount;
    static uint _dataHeroEventCount;

    /// <summary>
    /// Filled only by Read and emptied by Unload. Lookups return null for any ID not stored here.
    /// </summary>
    static Dictionary<uint, DataHeroEvent> _dicDataHeroEvent = new Dictionary<uint, DataHeroEvent>();

    public static uint GetIDByEnumID(string enumID)
    {
        eHeroEventID enumValue = (eHeroEventID)EnumHelper.EnumValue(typeof(eHeroEventID), enumID, "HEROEVENT_MAX");
        return (uint)enumValue;
    }

    public static DataHeroEvent GetByEnumID(string enumID)
    {
        return GetByID(GetIDByEnumID(enumID));
    }

    public static string GetEnumIDByID(uint id)
    {
        return ((eHeroEventID)id).ToString();
    }

    public static DataHeroEvent GetByID(uint id)
    {
        if (_dicDataHeroEvent.ContainsKey(id))
            return _dicDataHeroEvent[id];

        return null;
    }

    public static Dictionary<uint, DataHeroEvent> GetDicDataHeroEvent()
    {
        return _dicDataHeroEvent;
    }

    private DataHeroEvent()
    {
    }

    ~DataHeroEvent()
    {
    }

    public static int GetDataCount() { return (int)_dataHeroEventCount; }
    public static void Unload() { _dicDataHeroEvent.Clear(); }
    public uint GetID() { return _ID; }
    public uint GetSTATE() { return _STATE; }
    /// <summary>
    /// An index outside 0 to GetREWARD_TYPECount() - 1 throws ArgumentOutOfRangeException from the
    /// list.
    /// </summary>
    public uint GetREWARD_TYPE(int index) { return _REWARD_TYPE[index]; }
    public int GetREWARD_TYPECount() { return (int)_REWARD_TYPECount; }
    public string GetREWARD_VALUE(int index) { return _REWARD_VALUE[index]; }
    /// <summary>
    /// Returns the stored count, which matches the list length since empty strings are kept
    /// on load.
    /// </summary>
    public int GetREWARD_VALUECount() { return (int)_REWARD_VALUECount; }

    public static bool Read( BinaryReader fileStream )
    {
        // This header count includes records later rejected by the state check, so GetDataCount
        // can exceed the dictionary size.
        _dataHeroEventCount = fileStream.ReadUInt32();
        Debug.Log("[DataFile]HeroEventCount : " + _dataHeroEventCount);
	
        for ( int i=0; i<_dataHeroEventCount; ++i )
        {
            DataHeroEvent cDataHeroEvent = new DataHeroEvent();
            cDataHeroEvent._ID = fileStream.ReadUInt32();
            cDataHeroEvent._STATE = fileStream.ReadUInt32();
            // A count of N is followed by N 32-bit values. A count of 0 leaves the list empty and
            // reads nothing more for it.
            cDataHeroEvent._REWARD_TYPECount = fileStream.ReadUInt32();
            if (cDataHeroEvent._REWARD_TYPECount != 0)
            {
                for (int j=0; j<cDataHeroEvent._REWARD_TYPECount; ++j )
                {
                    uint _value = fileStream.ReadUInt32();
                    cDataHeroEvent._REWARD_TYPE.Add( _value );
                }
            }
            cDataHeroEvent._REWARD_VALUECount = fileStream.ReadUInt32();
            if (cDataHeroEvent._REWARD_VALUECount != 0)
            {
                for (int j=0; j<cDataHeroEvent._REWARD_VALUECount; ++j )
                {
                    int length = (int)fileStream.ReadUInt32();
                    // A zero-length value is stored as an empty string, so later values stay
                    // aligned by index with reward types.
                    if (0 < length)
                    {
	                    // The length counts one trailing byte. For length 4, three bytes become
	                    // the string and the fourth is read and dropped; length 1 gives an empty
	                    // string.
	                    byte[] bytes = fileStream.ReadBytes(length - 1);
                        fileStream.ReadByte();
                        string _value = UTF8Encoding.UTF8.GetString(bytes);
                        cDataHeroEvent._REWARD_VALUE.Add( _value );
                    }
                    else
                        cDataHeroEvent._REWARD_VALUE.Add( string.Empty );
                }
            }

	        // Dictionary.Add throws on a repeated ID, so reading twice without Unload fails on the
	        // first record that is stored again.
	        if(DatabaseHelper.OnCheckAvailableState(cDataHeroEvent._STATE))
                _dicDataHeroEvent.Add(cDataHeroEvent._ID, cDataHeroEvent);
        }
        return true;
    }

    public static void ResolveDependances()
    {
    }
}
