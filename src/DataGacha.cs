/*
 * Loads gacha table records from a binary stream into a static dictionary keyed by record ID, and
 * serves lookups by numeric ID or by eGachaID member name. Read must run first. It parses every
 * record in file order, keeps only those whose state passes DatabaseHelper.OnCheckAvailableState,
 * and stores them for GetByID, GetByEnumID and GetDicDataGacha. The name and description getters
 * pass the stored text through DatabaseHelper.OnLocalization; the other getters return fields
 * exactly as read. Unload empties the dictionary but leaves the header count unchanged.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

public class DataGacha
{
    /// <summary>
    /// Members map names to record IDs in the 151xxxx and 152xxxx ranges, and declaration order
    /// does not follow value order. For example, CHAR_TICKET_CASH_A is 1510065 while the later
    /// CHAR_TICKET_CASH_A_S is 1510008. Code must therefore not rely on member order or on
    /// contiguous values.
    /// </summary>
    public enum eGachaID
    {
        CHAR_SHOP_B_S = 1510001,
        CHAR_SHOP_D_B = 1510002,
        CHAR_SHOP_D_C = 1510003,
        CHAR_TICKET_CASH_U = 1510004,
        CHAR_TICKET_CASH_SSS = 1510005,
        CHAR_TICKET_CASH_SS = 1510006,
        CHAR_TICKET_CASH_S = 1510007,
        CHAR_TICKET_CASH_A = 1510065,
        CHAR_TICKET_CASH_B = 1510066,
        CHAR_TICKET_CASH_C = 1510067,
        CHAR_TICKET_CASH_D = 1510068,
        CHAR_TICKET_CASH_A_S = 1510008,
        CHAR_TICKET_CASH_S_SS = 1510009,
        CHAR_TICKET_CASH_S_SSS = 1510010,
        CHAR_TICKET_CASH_S_U = 1510011,
        CHAR_TICKET_CASH_SS_SSS = 1510012,
        CHAR_TICKET_CASH_SS_U = 1510013,
        CHAR_TICKET_CASH_SSS_U = 1510014,
        CHAR_TICKET_REWARD_U = 1510015,
        CHAR_TICKET_REWARD_SSS = 1510016,
        CHAR_TICKET_REWARD_SS = 1510017,
        CHAR_TICKET_REWARD_S = 1510018,
        CHAR_TICKET_REWARD_S_SS = 1510019,
        CHAR_TICKET_REWARD_S_SSS = 1510020,
        CHAR_TICKET_REWARD_S_U = 1510021,
        CHAR_TICKET_REWARD_SS_SSS = 1510022,
        CHAR_TICKET_REWARD_SS_U = 1510023,
        CHAR_TICKET_REWARD_SSS_U = 1510024,
        CHAR_COMBINE_C = 1510025,
        CHAR_COMBINE_B = 1510026,
        CHAR_COMBINE_A = 1510027,
        CHAR_COMBINE_S = 1510028,
        CHAR_COMBINE_SS = 1510029,
        CHAR_COMBINE_SSS = 1510030,
        CHAR_COMBINE_U = 1510031,
        ITEM_SHOP_R_L_EQUIPMENT = 1510058,
        ITEM_SHOP_R_L_MATERIAL = 1520002,
        ITEM_SHOP_N_R_EQUIPMENT = 1520003,
        ITEM_SHOP_N_R_MATERIAL = 1510056,
        ITEM_SHOP_N_M_EQUIPMENT = 1520005,
        ITEM_SHOP_N_M_MATERIAL = 1510057,
        ITEM_TICKET_CASH_A = 1510035,
        ITEM_TICKET_CASH_B = 1510036,
        ITEM_TICKET_CASH_C_A = 1510037,
        ITEM_TICKET_CASH_B_A = 1510038,
        ITEM_TICKET_REWARD_A = 1510039,
        ITEM_TICKET_REWARD_B = 1510040,
        ITEM_TICKET_REWARD_C_A = 1510041,
        ITEM_TICKET_REWARD_B_A = 1510042,
        CHAR_TICKET_CASH_BATHORY = 1510043,
        CHAR_TICKET_CASH_RACHEL = 1510044,
        CHAR_TICKET_CASH_RERA = 1510045,
        CHAR_TICKET_CASH_XIAKHAN = 1510046,
        CHAR_TICKET_CASH_BARAKA = 1510047,
        CHAR_TICKET_CASH_CYBELE = 1510048,
        CHAR_TREASURE_B_S = 1510049,
        CHAR_TREASURE_D_B = 1510050,
        CHAR_TREASURE_D_C = 1510051,
        ITEM_TREASURE_R_L_EQUIPMENT = 1520007,
        ITEM_TREASURE_R_L_MATERIAL = 1520008,
        ITEM_TREASURE_N_R_EQUIPMENT = 1520009,
        ITEM_TREASURE_N_R_MATERIAL = 1520010,
        ITEM_TREASURE_N_M_EQUIPMENT = 1520011,
        ITEM_TREASURE_N_M_MATERIAL = 1520012,
        EQUIPMENT_TICKET = 1510052,
        CHAR_TICKET_CASH_LEPINE = 1510053,
        CHAR_TICKET_CASH_YELLOWHOOD08 = 1510054,
        ITEM_SHOP_DUNGEONTICKET = 1510055,
        ITEM_MATERIAL_ADVANCED = 1510059,
        ITEM_MATERIAL_ADVANCED_SUB = 1510060,
        ITEM_SHOP_LV3_EQUIPMENT = 1510061,
        ITEM_SHOP_LV4_EQUIPMENT = 1510062,
        ITEM_SHOP_LV5_EQUIPMENT = 1510063,
        ITEM_SHOP_LV6_EQUIPMENT = 1510073,
        ITEM_SHOP_LV7_EQUIPMENT = 1510074,
        CHAR_SHOP_RARE = 1510064,
        CHAR_SHOP_RARE_A_S = 1510069,
        CHAR_SHOP_RARE_S = 1510070,
        ITEM_TICKET_RAID_EQUIPMENT = 1510071,
        ITEM_TICKET_DAILY_EQUIPMENT = 1510072,
        ITEM_SIEGE_R_L_EQUIPMENT = 1520013,
        ITEM_SIEGE_R_L_MATERIAL = 1520014,
        ITEM_SIEGE_N_R_EQUIPMENT = 1520015,
        ITEM_SIEGE_N_R_MATERIAL = 1520016,
        ITEM_SIEGE_N_M_EQUIPMENT = 1520017,
        ITEM_SIEGE_N_M_MATERIAL = 1520018,
        CHAR_SIEGE_B_S = 1510081,
        CHAR_SIEGE_D_B = 1510082,
        CHAR_SIEGE_D_C = 1510083,
        GACHA_MAX = -1
    }

    /// <summary>
    /// These fields are set only by Read. A string field stays null when its length prefix in the
    /// file is zero.
    /// </summary>
    uint _ID;
    uint _STATE;
    uint _TYPE;
    string _ROLE_RATIO;
    string _GRADE_RATIO;
    string _RARE_RATIO;
    string _ICON;
    string _NAME;
    string _DESC;
    string _PITS;
    /// <summary>
    /// Holds the record count from the file header, including records the state check later drops.
    /// </summary>
    static uint _dataGachaCount;

    /// <summary>
    /// Registry keyed by _ID. Read fills it, Unload empties it, and every lookup method reads from
    /// it.
    /// </summary>
    static Dictionary<uint, DataGacha> _dicDataGacha = new Dictionary<uint, DataGacha>();

    /// <summary>
    /// GACHA_MAX, whose value is -1, is passed as the fallback name. If that member is the result,
    /// the uint cast yields 4294967295, and GetByEnumID then finds nothing unless a record carries
    /// that ID.
    /// </summary>
    public static uint GetIDByEnumID(string enumID)
    {
        eGachaID enumValue = (eGachaID)EnumHelper.EnumValue(typeof(eGachaID), enumID, "GACHA_MAX");
        return (uint)enumValue;
    }

    public static DataGacha GetByEnumID(string enumID)
    {
        return GetByID(GetIDByEnumID(enumID));
    }

    /// <summary>
    /// An id with no matching member is returned as its decimal digits, as Enum.ToString does for
    /// undefined values.
    /// </summary>
    public static string GetEnumIDByID(uint id)
    {
        return ((eGachaID)id).ToString();
    }

    /// <summary>
    /// Returns null both for IDs absent from the file and for IDs whose record was rejected by the
    /// state check in Read.
    /// </summary>
    public static DataGacha GetByID(uint id)
    {
        if (_dicDataGacha.ContainsKey(id))
            return _dicDataGacha[id];

        return null;
    }

    /// <summary>
    /// Hands out the live dictionary rather than a copy, so a caller's changes are seen by GetByID
    /// and cleared by Unload.
    /// </summary>
    public static Dictionary<uint, DataGacha> GetDicDataGacha()
    {
        return _dicDataGacha;
    }

    /// <summary>
    /// Being private, instances are created only inside Read.
    /// </summary>
    private DataGacha()
    {
    }

    ~DataGacha()
    {
    }

    /// <summary>
    /// Can exceed the dictionary's Count because it includes filtered records, and it still reports
    /// the old value after Unload.
    /// </summary>
    public static int GetDataCount() { return (int)_dataGachaCount; }
    public static void Unload() { _dicDataGacha.Clear(); }
    public uint GetID() { return _ID; }
    public uint GetSTATE() { return _STATE; }
    public uint GetTYPE() { return _TYPE; }
    public string GetROLE_RATIO() { return _ROLE_RATIO; }
    public string GetGRADE_RATIO() { return _GRADE_RATIO; }
    public string GetRARE_RATIO() { return _RARE_RATIO; }
    public string GetICON() { return _ICON; }
    /// <summary>
    /// The result depends on OnLocalization; _NAME itself may be null when its length prefix was
    /// zero.
    /// </summary>
    public string GetNAME() { return DatabaseHelper.OnLocalization(_NAME); }
    public string GetDESC() { return DatabaseHelper.OnLocalization(_DESC); }
    public string GetPITS() { return _PITS; }

    /// <summary>
    /// The record layout is fixed: ID, STATE and TYPE as 32-bit values, seven more 32-bit values,
    /// then seven length-prefixed strings. The fields must be read in exactly this order, because a
    /// single missed read shifts every later field and record.
    /// </summary>
    public static bool Read( BinaryReader fileStream )
    {
        _dataGachaCount = fileStream.ReadUInt32();
        Debug.Log("[DataFile]GachaCount : " + _dataGachaCount);
	
        for ( int i=0; i<_dataGachaCount; ++i )
        {
            DataGacha cDataGacha = new DataGacha();
            cDataGacha._ID = fileStream.ReadUInt32();
            cDataGacha._STATE = fileStream.ReadUInt32();
            cDataGacha._TYPE = fileStream.ReadUInt32();
            // These seven values are read only to move the stream past them; none is kept.
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            {
                // The length includes one trailing byte that is consumed but not decoded. For
                // example, length 6 reads five bytes as UTF-8 text and drops the sixth, length 1
                // gives an empty string, and length 0 reads nothing and leaves the field null.
                int length = (int)fileStream.ReadUInt32();
                if (0 < length)
                {
	                byte[] bytes = fileStream.ReadBytes(length - 1);
                    fileStream.ReadByte();
                    cDataGacha._ROLE_RATIO = UTF8Encoding.UTF8.GetString(bytes);
                }
            }
            {
                int length = (int)fileStream.ReadUInt32();
                if (0 < length)
                {
	                byte[] bytes = fileStream.ReadBytes(length - 1);
                    fileStream.ReadByte();
                    cDataGacha._GRADE_RATIO = UTF8Encoding.UTF8.GetString(bytes);
                }
            }
            {
                int length = (int)fileStream.ReadUInt32();
                if (0 < length)
                {
	                byte[] bytes = fileStream.ReadBytes(length - 1);
                    fileStream.ReadByte();
                    cDataGacha._RARE_RATIO = UTF8Encoding.UTF8.GetString(bytes);
                }
            }
            {
                int length = (int)fileStream.ReadUInt32();
                if (0 < length)
                {
	                byte[] bytes = fileStream.ReadBytes(length - 1);
                    fileStream.ReadByte();
                    cDataGacha._ICON = UTF8Encoding.UTF8.GetString(bytes);
                }
            }
            {
                int length = (int)fileStream.ReadUInt32();
                if (0 < length)
                {
	                byte[] bytes = fileStream.ReadBytes(length - 1);
                    fileStream.ReadByte();
                    cDataGacha._NAME = UTF8Encoding.UTF8.GetString(bytes);
                }
            }
            {
                int length = (int)fileStream.ReadUInt32();
                if (0 < length)
                {
	                byte[] bytes = fileStream.ReadBytes(length - 1);
                    fileStream.ReadByte();
                    cDataGacha._DESC = UTF8Encoding.UTF8.GetString(bytes);
                }
            }
            {
                int length = (int)fileStream.ReadUInt32();
                if (0 < length)
                {
	                byte[] bytes = fileStream.ReadBytes(length - 1);
                    fileStream.ReadByte();
                    cDataGacha._PITS = UTF8Encoding.UTF8.GetString(bytes);
                }
            }

	        // Rejected records are still fully read so the stream stays aligned. Dictionary.Add
	        // throws on a repeated ID, so Read needs unique IDs in the file and an empty
	        // dictionary, which means calling Unload before reading again.
	        if(DatabaseHelper.OnCheckAvailableState(cDataGacha._STATE))
                _dicDataGacha.Add(cDataGacha._ID, cDataGacha);
        }
        // Returns true whenever the loop finishes. A truncated stream ends in an exception from
        // the reader rather than a false result.
        return true;
    }

    public static void ResolveDependances()
    {
    }
}
