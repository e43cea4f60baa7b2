/*
 * Loads nation records from a binary table into a static dictionary keyed by id, and serves them
 * by numeric id or by the name of an eNationID member. Read parses records in file order and keeps
 * only those whose state passes DatabaseHelper.OnCheckAvailableState. Actor and skill references
 * are stored as raw ids, with a null placeholder for each. ResolveDependances later replaces each
 * placeholder with the result of DataActor.GetByID or DataSkill.GetByID, so GetACTOR_ID and
 * GetSKILL_ID return nulls until it has run. Unload empties the dictionary, but the header count
 * stays.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;

public class DataNation
{
    private uint _ID;
    private uint _STATE;
    /// <summary>
    /// Read fills this with nulls, one per id in _propertyIDACTOR_ID at the same position;
    /// ResolveDependances replaces them by position.
    /// </summary>
    private List<DataActor> _ACTOR_ID = new List<DataActor>();
    private List<uint> _propertyIDACTOR_ID = new List<uint>();
    private List<DataSkill> _SKILL_ID = new List<DataSkill>();
    private List<uint> _propertyIDSKILL_ID = new List<uint>();
    private string _NAME;
    private string _DESC;
    private uint _ACTOR_IDCount;
    private uint _SKILL_IDCount;
    
    /// <summary>
    /// The record count from the table header includes records later dropped by the state check, so
    /// it can be larger than the dictionary.
    /// </summary>
    private static uint _dataNationCount;
    public enum eNationID : int
    {
		GREEN= 1000000,
		SAINTWEST= 1000001,
		MARINOS= 1000002,
		ESTORIS= 1000003,
		WASTED= 1000004,
		FROSTI = 1000005,
        NATION_MAX = -1,
    }

    private DataNation()
    {
    }

    private static Dictionary<uint, DataNation> _dicDataNation = new Dictionary<uint, DataNation>();

    ~DataNation()
    {
    }

    public static uint GetIDByEnumID(string enumID)
    {
        eNationID eID = eNationID.NATION_MAX;
        // If the helper yields NATION_MAX (-1), the cast to uint gives 4294967295, and GetByEnumID
        // then returns null unless some record has that id.
        eID = (eNationID)EnumHelper.EnumValue(typeof(eNationID), enumID, "NATION_MAX");
        return (uint)eID;
    }

    public static DataNation GetByEnumID(string enumID)
    {
        uint id = GetIDByEnumID(enumID);
        return GetByID(id);
    }

    public static string GetEnumIDByID(uint id)
    {
        // An id with no matching member prints as its number; for example, 1000006 gives
        // "1000006".
        string strEnumID = ((eNationID)id).ToString();
        return strEnumID;
    }

    public static DataNation GetByID(uint id)
    {
        if (_dicDataNation.ContainsKey(id))
        {
            return _dicDataNation[id];
        }

        return null;
    }

    public static Dictionary<uint, DataNation> GetDicDataNation()
    {
        return _dicDataNation;
    }

    public static int GetDataCount()
    {
        return (int)_dataNationCount;
    }

    public static void Unload()
    {
		_dicDataNation.Clear();
    }

    public uint GetID()
    {
        return _ID;
    }
    
    public uint GetSTATE()
    {
        return _STATE;
    }
    
    public DataActor GetACTOR_ID(int index)
    {
        return _ACTOR_ID[index];
    }
    
    public int GetACTOR_IDCount()
    {
        return (int)_ACTOR_IDCount;
    }
    
    public DataSkill GetSKILL_ID(int index)
    {
        return _SKILL_ID[index];
    }
    
    public int GetSKILL_IDCount()
    {
        return (int)_SKILL_IDCount;
    }
    
    public string GetNAME()
    {
        return DatabaseHelper.OnLocalization(_NAME);
    }
    
    public string GetDESC()
    {
        return DatabaseHelper.OnLocalization(_DESC);
    }

    public static bool Read(BinaryReader fileStream)
    {
        _dataNationCount = fileStream.ReadUInt32();
        UnityEngine.Debug.Log("[DataFile]NationCount : " + _dataNationCount);
        for (int i = 0; i < _dataNationCount; i++)
        {
            DataNation newData = new DataNation();
            newData._ID = fileStream.ReadUInt32();
            newData._STATE = fileStream.ReadUInt32();
            uint iRefCount = fileStream.ReadUInt32();
            // A second header word follows the reference count; it is read only to keep the stream
            // in step.
            fileStream.ReadUInt32();
            newData._ACTOR_IDCount = fileStream.ReadUInt32();
            if (newData._ACTOR_IDCount > 0)
            {
                for (int j = 0; j < newData._ACTOR_IDCount; j++)
                {
                    uint property = fileStream.ReadUInt32();
                    newData._propertyIDACTOR_ID.Add(property);
                    newData._ACTOR_ID.Add(null);
                }
            }
            newData._SKILL_IDCount = fileStream.ReadUInt32();
            if (newData._SKILL_IDCount > 0)
            {
                for (int j = 0; j < newData._SKILL_IDCount; j++)
                {
                    uint property = fileStream.ReadUInt32();
                    newData._propertyIDSKILL_ID.Add(property);
                    newData._SKILL_ID.Add(null);
                }
            }
            int rawStrLength = (int)fileStream.ReadUInt32();
            if (rawStrLength > 0)
            {
                // The stored length counts one trailing byte: a length of 6 reads 5 bytes of text
                // and skips the sixth. A length of 0 reads nothing and leaves the field null.
                byte[] rawStr = fileStream.ReadBytes(rawStrLength - 1);
                fileStream.ReadByte();
                newData._NAME = Encoding.UTF8.GetString(rawStr);
            }
            rawStrLength = (int)fileStream.ReadUInt32();
            if (rawStrLength > 0)
            {
                byte[] rawStr = fileStream.ReadBytes(rawStrLength - 1);
                fileStream.ReadByte();
                newData._DESC = Encoding.UTF8.GetString(rawStr);
            }

            // Rejected records were still read in full, so the next record starts at the right
            // byte. A repeated kept id makes Dictionary.Add throw.
            if (DatabaseHelper.OnCheckAvailableState(newData._STATE) == true)
            {
                _dicDataNation.Add(newData._ID, newData);
            }
        }
        return true;
    }

    public static void ResolveDependances()
    {
        uint uvalue = 0;
        foreach (var kvp in _dicDataNation)
        {
            uvalue = 0;
            DataNation curData = kvp.Value;
            for (int i = 0; i < curData._ACTOR_IDCount; i++)
            {
                // Both lists were filled to _ACTOR_IDCount in Read, so index i pairs each id with
                // its own slot. Whatever the lookup returns at call time is what stays stored.
                uvalue = curData._propertyIDACTOR_ID[i];
                curData._ACTOR_ID[i] = DataActor.GetByID(uvalue);
            }
            for (int i = 0; i < curData._SKILL_IDCount; i++)
            {
                uvalue = curData._propertyIDSKILL_ID[i];
                curData._SKILL_ID[i] = DataSkill.GetByID(uvalue);
            }
        }
    }
}
