/*
 * Loads package records from a binary table into a static dictionary keyed by id, and serves them
 * by numeric id or by an ePackageID member name. Each record holds numeric reward types, a
 * localized name and a list of reward value strings. Read parses records in file order and keeps
 * only those whose state passes DatabaseHelper.OnCheckAvailableState. Nothing refers to other
 * tables, so ResolveDependances has no work and the data is complete once Read returns. A second
 * Read without Unload throws on the first kept id that is already present.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;

public class DataPackage
{
    private uint _ID;
    private uint _STATE;
    /// <summary>
    /// Reward types and values are matched only by position. Their two counts are read separately
    /// from the file, so they can differ, and callers should bound each list by its own count.
    /// </summary>
    private List<uint> _REWARD_TYPE = new List<uint>();
    private List<uint> _propertyIDREWARD_TYPE = new List<uint>();
    private string _NAME;
    private List<string> _REWARD_VALUE = new List<string>();
    private List<uint> _propertyIDREWARD_VALUE = new List<uint>();
    /// <summary>
    /// Both counts come straight from the file. Read adds exactly this many entries to the matching
    /// list, which is what makes the Count getters valid upper bounds for the index getters.
    /// </summary>
    private uint _REWARD_TYPECount;
    private uint _REWARD_VALUECount;
    
    /// <summary>
    /// The header count includes records later dropped by the state check, so GetDataCount can
    /// exceed the number of entries in the dictionary.
    /// </summary>
    private static uint _dataPackageCount;
    /// <summary>
    /// Members are not in numeric order and the values have gaps. Checked across the list, no two
    /// members share a value, so each defined id maps back to a single name in GetEnumIDByID.
    /// </summary>
    public enum ePackageID : int
    {
		P_DAILY_REWARD_VIP_1= 1300000,
		P_DAILY_REWARD_VIP_2= 1300001,
		P_DAILY_REWARD_VIP_3= 1300002,
		P_DAILY_REWARD_VIP_4= 1300003,
		P_DAILY_REWARD_VIP_5= 1300004,
		P_DAILY_REWARD_VIP_6= 1300005,
		P_DAILY_REWARD_VIP_7= 1300006,
		P_DAILY_REWARD_VIP_8= 1300007,
		P_DAILY_REWARD_VIP_9= 1300008,
		P_DAILY_REWARD_VIP_10= 1300009,
		P_DAILY_REWARD_VIP_11= 1300010,
		P_DAILY_REWARD_VIP_12= 1300011,
		P_DAILY_REWARD_VIP_13= 1300012,
		P_DAILY_REWARD_VIP_14= 1300013,
		P_DAILY_REWARD_VIP_15= 1300014,
		P_ACHIEVE_REWARD_VIP_1= 1300015,
		P_ACHIEVE_REWARD_VIP_2= 1300016,
		P_ACHIEVE_REWARD_VIP_3= 1300017,
		P_ACHIEVE_REWARD_VIP_4= 1300018,
		P_ACHIEVE_REWARD_VIP_5= 1300019,
		P_ACHIEVE_REWARD_VIP_6= 1300020,
		P_ACHIEVE_REWARD_VIP_7= 1300021,
		P_ACHIEVE_REWARD_VIP_8= 1300022,
		P_ACHIEVE_REWARD_VIP_9= 1300023,
		P_ACHIEVE_REWARD_VIP_10= 1300024,
		P_ACHIEVE_REWARD_VIP_11= 1300025,
		P_ACHIEVE_REWARD_VIP_12= 1300026,
		P_ACHIEVE_REWARD_VIP_13= 1300027,
		P_ACHIEVE_REWARD_VIP_14= 1300028,
		P_ACHIEVE_REWARD_VIP_15= 1300029,
		P_O_CLEAR_DUNGEON_1= 1300030,
		P_O_CLEAR_DUNGEON_2= 1300031,
		P_O_CLEAR_DUNGEON_3= 1300032,
		P_O_CLEAR_DUNGEON_4= 1300033,
		P_O_CLEAR_DUNGEON_5= 1300034,
		P_O_CLEAR_DUNGEON_6= 1300035,
		/// <summary>
		/// The dungeon series jumps here from 1300035 to 1300059; the numbers in between belong to
		/// tutorial, arena and shop members declared further down.
		/// </summary>
		P_O_CLEAR_DUNGEON_7= 1300059,
		P_O_CLEAR_DUNGEON_8= 1300062,
		P_O_CLEAR_DUNGEON_9= 1300063,
		P_O_CLEAR_DUNGEON_10= 1300064,
		P_O_CLEAR_DUNGEON_11= 1300065,
		P_O_CLEAR_DUNGEON_12= 1300066,
		P_O_CLEAR_DUNGEON_13= 1300067,
		P_O_CLEAR_DUNGEON_14= 1300088,
		/// <summary>
		/// After 1300088 the series resumes at 1300220, directly above the hero tournament block of
		/// 1300200 to 1300219.
		/// </summary>
		P_O_CLEAR_DUNGEON_15= 1300220,
		P_O_CLEAR_DUNGEON_16= 1300221,
		P_O_CLEAR_DUNGEON_17= 1300222,
		P_O_CLEAR_DUNGEON_18= 1300223,
		P_O_CLEAR_DUNGEON_19= 1300224,
		P_O_CLEAR_DUNGEON_20= 1300225,
		P_O_CLEAR_DUNGEON_21= 1300226,
		P_O_CLEAR_DUNGEON_22= 1300227,
		P_O_CLEAR_DUNGEON_23= 1300228,
		P_O_CLEAR_DUNGEON_24= 1300229,
		P_O_CLEAR_DUNGEON_25= 1300230,
		P_O_CLEAR_DUNGEON_26= 1300231,
		P_O_CLEAR_DUNGEON_27= 1300232,
		P_O_CLEAR_DUNGEON_28= 1300233,
		P_O_CLEAR_DUNGEON_29= 1300234,
		P_O_CLEAR_DUNGEON_30= 1300235,
		P_O_CLEAR_DUNGEON_31= 1300236,
		P_O_CLEAR_DUNGEON_32= 1300237,
		P_O_CLEAR_DUNGEON_33= 1300238,
		P_O_CLEAR_DUNGEON_34= 1300239,
		P_O_CLEAR_DUNGEON_35= 1300240,
		P_O_CLEAR_DUNGEON_36= 1300241,
		P_O_CLEAR_DUNGEON_37= 1300242,
		P_O_CLEAR_DUNGEON_38= 1300243,
		P_O_CLEAR_DUNGEON_39= 1300244,
		P_O_CLEAR_DUNGEON_40= 1300245,
		P_TUTORIAL_1= 1300036,
		P_TUTORIAL_2= 1300037,
		P_TUTORIAL_3= 1300038,
		P_TUTORIAL_4= 1300039,
		P_TUTORIAL_5= 1300040,
		P_ARENA_REWARD_VIP_1= 1300041,
		P_ARENA_REWARD_VIP_2= 1300042,
		P_ARENA_REWARD_VIP_3= 1300043,
		P_ARENA_REWARD_VIP_4= 1300044,
		P_ARENA_REWARD_VIP_5= 1300045,
		P_ARENA_REWARD_VIP_6= 1300046,
		P_ARENA_REWARD_VIP_7= 1300047,
		P_ARENA_REWARD_VIP_8= 1300048,
		P_ARENA_REWARD_VIP_9= 1300049,
		P_ARENA_REWARD_VIP_10= 1300050,
		P_ARENA_REWARD_VIP_11= 1300051,
		P_ARENA_REWARD_VIP_12= 1300052,
		P_ARENA_REWARD_VIP_13= 1300053,
		P_ARENA_REWARD_VIP_14= 1300054,
		P_ARENA_REWARD_VIP_15= 1300055,
		P_O_CLEAR_SHOP_1= 1300056,
		P_O_CLEAR_SHOP_2= 1300057,
		P_O_CLEAR_SHOP_3= 1300058,
		P_PACKAGEGOODS_01_01 = 1300069,
		P_PACKAGEGOODS_01_02 = 1300070,
		P_PACKAGEGOODS_01_03 = 1300071,
		P_PACKAGEGOODS_02_01 = 1300072,
		P_PACKAGEGOODS_02_02 = 1300073,
		P_PACKAGEGOODS_02_03 = 1300074,
		P_PACKAGEGOODS_03_01 = 1300075,
		P_PACKAGEGOODS_03_02 = 1300076,
		P_PACKAGEGOODS_03_03 = 1300077,
		P_PACKAGEGOODS_04_01 = 1300078,
		P_PACKAGEGOODS_04_02 = 1300079,
		P_PACKAGEGOODS_04_03 = 1300080,
		P_PACKAGEGOODS_04_04 = 1300087,
		P_PACKAGEGOODS_05_01 = 1300089,
		P_PACKAGEGOODS_05_02 = 1300090,
		P_PACKAGEGOODS_05_03 = 1300091,
		P_PACKAGEGOODS_06_01 = 1300092,
		P_PACKAGEGOODS_06_02 = 1300093,
		P_PACKAGEGOODS_06_03 = 1300094,
		P_PACKAGEGOODS_07_01 = 1300095,
		P_PACKAGEGOODS_07_02 = 1300096,
		P_PACKAGEGOODS_07_03 = 1300097,
		P_PACKAGEGOODS_08_01 = 1300098,
		P_PACKAGEGOODS_08_02 = 1300099,
		P_PACKAGEGOODS_08_03 = 1300100,
		P_PACKAGEGOODS_08_04 = 1300101,
		P_REGISTRATION01= 1300081,
		P_REGISTRATION02= 1300082,
		P_REGISTRATION03= 1300083,
		P_REGISTRATION04= 1300084,
		P_REGISTRATION05= 1300085,
		P_REGISTRATION06= 1300086,
		/// <summary>
		/// RESERVE_EVENT members use their own range, 1310001 to 1310122, apart from the 1300000
		/// block.
		/// </summary>
		RESERVE_EVENT01 = 1310001,
		RESERVE_EVENT02 = 1310002,
		RESERVE_EVENT03 = 1310003,
		RESERVE_EVENT04 = 1310004,
		RESERVE_EVENT05 = 1310005,
		RESERVE_EVENT06 = 1310006,
		RESERVE_EVENT07 = 1310007,
		RESERVE_EVENT08 = 1310008,
		RESERVE_EVENT09 = 1310009,
		RESERVE_EVENT10= 1310010,
		RESERVE_EVENT11= 1310011,
		RESERVE_EVENT12= 1310012,
		RESERVE_EVENT13= 1310013,
		RESERVE_EVENT14= 1310014,
		RESERVE_EVENT15= 1310015,
		RESERVE_EVENT16= 1310016,
		RESERVE_EVENT17= 1310017,
		RESERVE_EVENT18= 1310018,
		RESERVE_EVENT19= 1310019,
		RESERVE_EVENT20= 1310020,
		RESERVE_EVENT21= 1310021,
		RESERVE_EVENT22= 1310022,
		RESERVE_EVENT23= 1310023,
		RESERVE_EVENT24= 1310024,
		RESERVE_EVENT25= 1310025,
		RESERVE_EVENT26= 1310026,
		RESERVE_EVENT27= 1310027,
		RESERVE_EVENT28= 1310028,
		RESERVE_EVENT29= 1310029,
		RESERVE_EVENT30= 1310030,
		RESERVE_EVENT31= 1310031,
		RESERVE_EVENT32= 1310032,
		RESERVE_EVENT33= 1310033,
		RESERVE_EVENT34= 1310034,
		RESERVE_EVENT35= 1310035,
		RESERVE_EVENT36= 1310036,
		RESERVE_EVENT37= 1310037,
		RESERVE_EVENT38= 1310038,
		RESERVE_EVENT39= 1310039,
		RESERVE_EVENT40= 1310040,
		RESERVE_EVENT41= 1310041,
		RESERVE_EVENT42= 1310042,
		RESERVE_EVENT43= 1310043,
		RESERVE_EVENT44= 1310044,
		RESERVE_EVENT45= 1310045,
		RESERVE_EVENT46= 1310046,
		RESERVE_EVENT47= 1310047,
		RESERVE_EVENT48= 1310048,
		RESERVE_EVENT49= 1310049,
		RESERVE_EVENT50= 1310050,
		RESERVE_EVENT51= 1310051,
		RESERVE_EVENT52= 1310052,
		RESERVE_EVENT53= 1310053,
		RESERVE_EVENT54= 1310054,
		RESERVE_EVENT55= 1310055,
		RESERVE_EVENT56= 1310056,
		RESERVE_EVENT57= 1310057,
		RESERVE_EVENT58= 1310058,
		RESERVE_EVENT59= 1310059,
		RESERVE_EVENT60= 1310060,
		RESERVE_EVENT61= 1310061,
		RESERVE_EVENT62= 1310062,
		RESERVE_EVENT63= 1310063,
		RESERVE_EVENT64= 1310064,
		RESERVE_EVENT65= 1310065,
		RESERVE_EVENT66= 1310066,
		RESERVE_EVENT67= 1310067,
		RESERVE_EVENT68= 1310068,
		RESERVE_EVENT69= 1310069,
		RESERVE_EVENT70= 1310070,
		RESERVE_EVENT71= 1310071,
		RESERVE_EVENT72= 1310072,
		RESERVE_EVENT73= 1310073,
		RESERVE_EVENT74= 1310074,
		RESERVE_EVENT75= 1310075,
		RESERVE_EVENT76= 1310076,
		RESERVE_EVENT77= 1310077,
		RESERVE_EVENT78= 1310078,
		RESERVE_EVENT79= 1310079,
		RESERVE_EVENT80= 1310080,
		RESERVE_EVENT81= 1310081,
		RESERVE_EVENT82= 1310082,
		RESERVE_EVENT83= 1310083,
		RESERVE_EVENT84= 1310084,
		RESERVE_EVENT85= 1310085,
		RESERVE_EVENT86= 1310086,
		RESERVE_EVENT87= 1310087,
		RESERVE_EVENT88= 1310088,
		RESERVE_EVENT89= 1310089,
		RESERVE_EVENT90= 1310090,
		RESERVE_EVENT91= 1310091,
		RESERVE_EVENT92= 1310092,
		RESERVE_EVENT93= 1310093,
		RESERVE_EVENT94= 1310094,
		RESERVE_EVENT95= 1310095,
		RESERVE_EVENT96= 1310096,
		RESERVE_EVENT97= 1310097,
		RESERVE_EVENT98= 1310098,
		RESERVE_EVENT99= 1310099,
		RESERVE_EVENT100= 1310100,
		RESERVE_EVENT101= 1310101,
		RESERVE_EVENT102= 1310102,
		RESERVE_EVENT103= 1310103,
		RESERVE_EVENT104= 1310104,
		RESERVE_EVENT105= 1310105,
		RESERVE_EVENT106= 1310106,
		RESERVE_EVENT107= 1310107,
		RESERVE_EVENT108= 1310108,
		RESERVE_EVENT109= 1310109,
		RESERVE_EVENT110= 1310110,
		RESERVE_EVENT111= 1310111,
		RESERVE_EVENT112= 1310112,
		RESERVE_EVENT113= 1310113,
		RESERVE_EVENT114= 1310114,
		RESERVE_EVENT115= 1310115,
		RESERVE_EVENT116= 1310116,
		RESERVE_EVENT117= 1310117,
		RESERVE_EVENT118= 1310118,
		RESERVE_EVENT119= 1310119,
		RESERVE_EVENT120= 1310120,
		RESERVE_EVENT121= 1310121,
		RESERVE_EVENT122= 1310122,
        S_P_SELECT_CHARACTER_1 = 1300060,
        P_SELECT_ITEM_1 = 1300061,
        A_P_SELECT_CHARACTER_1 = 1300068,
        K_MONTH_SELECT_CHARACTER_KINGSGUARDS = 1300102,
        H_MONTH_SELECT_CHARACTER_SUBHERO = 1300103,
        MONTH_SELECT_CHARACTER_1512 = 1300104,
        P_HEROTOURNAMENT_DAILYREWARD_1 = 1300200,
		P_HEROTOURNAMENT_DAILYREWARD_2 = 1300201,
		P_HEROTOURNAMENT_DAILYREWARD_3 = 1300202,
		P_HEROTOURNAMENT_DAILYREWARD_4 = 1300203,
		P_HEROTOURNAMENT_DAILYREWARD_5 = 1300204,
		P_HEROTOURNAMENT_DAILYREWARD_6 = 1300205,
		P_HEROTOURNAMENT_DAILYREWARD_7 = 1300206,
		P_HEROTOURNAMENT_DAILYREWARD_8 = 1300207,
		P_HEROTOURNAMENT_DAILYREWARD_9 = 1300208,
		P_HEROTOURNAMENT_DAILYREWARD_10 = 1300209,
		P_HEROTOURNAMENT_DAILYREWARD_11 = 1300210,
		P_HEROTOURNAMENT_DAILYREWARD_12 = 1300211,
		P_HEROTOURNAMENT_DAILYREWARD_13 = 1300212,
		P_HEROTOURNAMENT_DAILYREWARD_14 = 1300213,
		P_HEROTOURNAMENT_DAILYREWARD_15 = 1300214,
		P_HEROTOURNAMENT_DAILYREWARD_16 = 1300215,
		P_HEROTOURNAMENT_DAILYREWARD_17 = 1300216,
		P_HEROTOURNAMENT_DAILYREWARD_18 = 1300217,
		P_HEROTOURNAMENT_DAILYREWARD_19 = 1300218,
		P_HEROTOURNAMENT_DAILYREWARD_20 = 1300219,
		P_PACKAGEGOODS_09_01 = 1300105,
		P_PACKAGEGOODS_09_02 = 1300106,
		P_PACKAGEGOODS_10_01 = 1300107,
		P_PACKAGEGOODS_10_02 = 1300108,
		P_PACKAGEGOODS_10_03 = 1300109,
		P_PACKAGEGOODS_10_04 = 1300110,
		P_PACKAGEGOODS_11_01 = 1300111,
		P_PACKAGEGOODS_11_02 = 1300112,
		P_PACKAGEGOODS_11_03 = 1300113,
		H_RETURN_S_SELECT_CHARACTER_SUBHERO = 1300114,
		K_RETURN_S_SELECT_CHARACTER_HERO = 1300115,
        /// <summary>
        /// As an int-backed member, -1 becomes 4294967295 when cast to uint in GetIDByEnumID.
        /// </summary>
        PACKAGE_MAX = -1,
    }

    private DataPackage()
    {
    }

    private static Dictionary<uint, DataPackage> _dicDataPackage = new Dictionary<uint, DataPackage>();

    ~DataPackage()
    {
    }

    public static uint GetIDByEnumID(string enumID)
    {
        ePackageID eID = ePackageID.PACKAGE_MAX;
        // If the helper yields PACKAGE_MAX, the cast gives 4294967295, and GetByEnumID returns
        // null unless a record has that id.
        eID = (ePackageID)EnumHelper.EnumValue(typeof(ePackageID), enumID, "PACKAGE_MAX");
        return (uint)eID;
    }

    public static DataPackage GetByEnumID(string enumID)
    {
        uint id = GetIDByEnumID(enumID);
        return GetByID(id);
    }

    public static string GetEnumIDByID(uint id)
    {
        // For example, 1300036 gives "P_TUTORIAL_1", and an id with no member, such as 1300116,
        // gives "1300116".
        string strEnumID = ((ePackageID)id).ToString();
        return strEnumID;
    }

    public static DataPackage GetByID(uint id)
    {
        // Missing ids, including those of records dropped by the state check, return null instead
        // of throwing.
        if (_dicDataPackage.ContainsKey(id))
        {
            return _dicDataPackage[id];
        }

        return null;
    }

    public static Dictionary<uint, DataPackage> GetDicDataPackage()
    {
        // This returns the live dictionary, so any change a caller makes affects what GetByID
        // finds.
        return _dicDataPackage;
    }

    public static int GetDataCount()
    {
        return (int)_dataPackageCount;
    }

    public static void Unload()
    {
		// Only the dictionary is emptied; GetDataCount still reports the count from the last Read.
		_dicDataPackage.Clear();
    }

    public uint GetID()
    {
        return _ID;
    }
    
    public uint GetSTATE()
    {
        return _STATE;
    }
    
    public uint GetREWARD_TYPE(int index)
    {
        // The index must be from 0 to GetREWARD_TYPECount() - 1; outside that range, List throws
        // ArgumentOutOfRangeException.
        return _REWARD_TYPE[index];
    }
    
    public int GetREWARD_TYPECount()
    {
        return (int)_REWARD_TYPECount;
    }
    
    public string GetNAME()
    {
        // _NAME stays null when the file gives it a length of 0.
        return DatabaseHelper.OnLocalization(_NAME);
    }
    
    /// <summary>
    /// Entries with length zero are kept as empty strings in Read, so indexes line up with reward
    /// types up to GetREWARD_VALUECount.
    /// </summary>
    public string GetREWARD_VALUE(int index = 0)
    {
        return _REWARD_VALUE[index];
    }
    
    public int GetREWARD_VALUECount()
    {
        return (int)_REWARD_VALUECount;
    }

    public static bool Read(BinaryReader fileStream)
    {
        // The header count drives the loop. A file shorter than it claims makes BinaryReader throw
        // EndOfStreamException partway through, and records kept before that point stay in the
        // dictionary.
        _dataPackageCount = fileStream.ReadUInt32();
        UnityEngine.Debug.Log("[DataFile]PackageCount : " + _dataPackageCount);
        for (int i = 0; i < _dataPackageCount; i++)
        {
            DataPackage newData = new DataPackage();
            newData._ID = fileStream.ReadUInt32();
            newData._STATE = fileStream.ReadUInt32();
            // The reference count is read only to move past it; unlike the nation table, no extra
            // word follows it.
            uint iRefCount = fileStream.ReadUInt32();
            // A count followed by that many 32-bit reward types; a count of 0 leaves the list
            // empty.
            newData._REWARD_TYPECount = fileStream.ReadUInt32();
            if (newData._REWARD_TYPECount > 0)
            {
                for (int j = 0; j < newData._REWARD_TYPECount; j++)
                {
                    uint property = fileStream.ReadUInt32();
                    newData._REWARD_TYPE.Add(property);
                }
            }
            int rawStrLength = (int)fileStream.ReadUInt32();
            if (rawStrLength > 0)
            {
                // The length includes one trailing byte: a length of 4 reads 3 bytes of text and
                // then skips the fourth.
                byte[] rawStr = fileStream.ReadBytes(rawStrLength - 1);
                fileStream.ReadByte();
                newData._NAME = Encoding.UTF8.GetString(rawStr);
            }
            // The reward values come after the name, each with its own length prefix in the same
            // form as the name.
            newData._REWARD_VALUECount = fileStream.ReadUInt32();
            if (newData._REWARD_VALUECount > 0)
            {
                for (int j = 0; j < newData._REWARD_VALUECount; j++)
                {
                    // An empty reward value is kept as an empty entry, so later values keep their
                    // positions.
                    rawStrLength = (int)fileStream.ReadUInt32();
                    if (rawStrLength > 0)
                    {
                        byte[] rawStr = fileStream.ReadBytes(rawStrLength - 1);
                        fileStream.ReadByte();
                        newData._REWARD_VALUE.Add(Encoding.UTF8.GetString(rawStr));
                    }
                    else
                        newData._REWARD_VALUE.Add(string.Empty);
                }
            }

            // A rejected record has still been read in full, so the stream stays aligned for the
            // next one. A repeated kept id makes Dictionary.Add throw ArgumentException.
            if (DatabaseHelper.OnCheckAvailableState(newData._STATE) == true)
            {
                _dicDataPackage.Add(newData._ID, newData);
            }
        }
        // Every path that finishes returns true, and read failures surface as exceptions instead.
        return true;
    }

    /// <summary>
    /// Reward types and values are plain numbers and strings, so there is nothing to link to other
    /// tables.
    /// </summary>
    public static void ResolveDependances()
    {
    }
}
