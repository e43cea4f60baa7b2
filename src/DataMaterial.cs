/*
 * Loads material records from a binary data file into a static table keyed by ID and offers
 * lookups and getters over them. Read must run first: it parses each record in stream order,
 * stores the raw IDs of the linked upgrade material and special-shop entry, and keeps only records
 * whose state DatabaseHelper accepts. ResolveDependances then turns those raw IDs into object
 * references by looking them up in this table and in DataSpecialShop. The eMaterialID enum gives
 * code a name for each record ID, and name and description text go through localization each time
 * they are read.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

/// <summary>
/// Each instance holds one parsed record, while the loaded table and record count are static and
/// shared by all callers.
/// </summary>
public class DataMaterial
{
    // DataMaterial의 키로 사용할 내부 값
    private uint _ID = 0;
    /// <summary>
    /// The numeric fields through _EVOLUTION are filled in the same order they appear in each
    /// binary record, and nothing changes them after Read.
    /// </summary>
    private int _LEVEL = 0;
    private int _GACHA_COUNT_MIN = 0;
    private int _GACHA_COUNT_MAX = 0;
    private uint _STATE = 0;
    private uint _TYPE = 0;
    private uint _GRADE = 0;
    private uint _GACHA_GRADE = 0;
    private uint _EVOLUTION = 0;
    /// <summary>
    /// These text fields stay null when their length prefix in the file is zero.
    /// </summary>
    private string _ICON;
    private string _DESC;
    private string _NAME;
    /// <summary>
    /// The link fields start null and are set only by ResolveDependances; before that call only the
    /// raw IDs in the _propertyID fields are known.
    /// </summary>
    private DataMaterial _UPGRADE_ITEM_ID = null;
    private uint _propertyIDUPGRADE_ITEM_ID = 0u;
    private DataSpecialShop _ONLY_SPECIALSHOP_ID = null;
    private uint _propertyIDONLY_SPECIALSHOP_ID = 0u;
    /// <summary>
    /// Holds the record count from the file header, not the number of entries kept in the
    /// dictionary, because records dropped by the state check are still counted.
    /// </summary>
    private static uint _dataMaterialCount = 0;

    /// <summary>
    /// Private, so instances are created only inside Read.
    /// </summary>
    private DataMaterial()
    {
    }

    /// <summary>
    /// Names for record IDs. Declaration order does not follow numeric order, so a neighbouring
    /// name's ID cannot be found by adding one; for example M_CP_LV0 is 2200241 while M_CP_LV1 is
    /// 2200106, and the M_E_*_LV0_06 to _10 group starts at 2200261.
    /// </summary>
    public enum eMaterialID
    {
        // 무기 승급소재 : E_W_LV0_01~05
        M_E_W_LV0_01 = 2200001,
        M_E_W_LV0_02 = 2200002,
        M_E_W_LV0_03 = 2200003,
        M_E_W_LV0_04 = 2200004,
        M_E_W_LV0_05 = 2200005,

        // 갑옷 승급소재 : E_AR_LV0_01~05
        M_E_AR_LV0_01 = 2200006,
        M_E_AR_LV0_02 = 2200007,
        M_E_AR_LV0_03 = 2200008,
        M_E_AR_LV0_04 = 2200009,
        M_E_AR_LV0_05 = 2200010,

        // 장신구 승급소재 : E_AC_LV0_01~05
        M_E_AC_LV0_01 = 2200011,
        M_E_AC_LV0_02 = 2200012,
        M_E_AC_LV0_03 = 2200013,
        M_E_AC_LV0_04 = 2200014,
        M_E_AC_LV0_05 = 2200015,

        // 무기 장비 소재 : E_W_LV0_01~10
        M_E_W_LV0_06 = 2200261,
        M_E_W_LV0_07 = 2200262,
        M_E_W_LV0_08 = 2200263,
        M_E_W_LV0_09 = 2200264,
        M_E_W_LV0_10 = 2200265,

        // 갑옷 장비 소재 : E_AR_LV0_01~10
        M_E_AR_LV0_06 = 2200266,
        M_E_AR_LV0_07 = 2200267,
        M_E_AR_LV0_08 = 2200268,
        M_E_AR_LV0_09 = 2200269,
        M_E_AR_LV0_10 = 2200270,

        // 장신구 장비 소재 : E_AC_LV0_01~10
        M_E_AC_LV0_06 = 2200271,
        M_E_AC_LV0_07 = 2200272,
        M_E_AC_LV0_08 = 2200273,
        M_E_AC_LV0_09 = 2200274,
        M_E_AC_LV0_10 = 2200275,

        // LV0 계열은 이전 버전의 소재들, LV1부터 새로운 버전과 이름 체계가 공유됨.
        // 무기 승급소재 : E_W_LV1_01~5,E_W_LV2_01~05,E_W_LV3~01~05,E_W_LV4_01~05,E_W_LV5_01~05,E_W_LV6_01~05
        M_E_W_LV1_01 = 2200016,
        M_E_W_LV1_02 = 2200017,
        M_E_W_LV1_03 = 2200018,
        M_E_W_LV1_04 = 2200019,
        M_E_W_LV1_05 = 2200020,

        // 갑옷 승급소재 : E_AR_LV1_01~5,E_AR_LV2_01~05,E_AR_LV3~01~05,E_AR_LV4_01~05,E_AR_LV5_01~05,E_AR_LV6_01~05
        M_E_AR_LV1_01 = 2200021,
        M_E_AR_LV1_02 = 2200022,
        M_E_AR_LV1_03 = 2200023,
        M_E_AR_LV1_04 = 2200024,
        M_E_AR_LV1_05 = 2200025,

        // 장신구 승급소재 : E_AC_LV1_01~5,E_AC_LV2_01~05,E_AC_LV3~01~05,E_AC_LV4_01~05,E_AC_LV5_01~05,E_AC_LV6_01~05
        M_E_AC_LV1_01 = 2200026,
        M_E_AC_LV1_02 = 2200027,
        M_E_AC_LV1_03 = 2200028,
        M_E_AC_LV1_04 = 2200029,
        M_E_AC_LV1_05 = 2200030,

        M_E_W_LV2_01 = 2200031,
        M_E_W_LV2_02 = 2200032,
        M_E_W_LV2_03 = 2200033,
        M_E_W_LV2_04 = 2200034,
        M_E_W_LV2_05 = 2200035,

        M_E_AR_LV2_01 = 2200036,
        M_E_AR_LV2_02 = 2200037,
        M_E_AR_LV2_03 = 2200038,
        M_E_AR_LV2_04 = 2200039,
        M_E_AR_LV2_05 = 2200040,

        M_E_AC_LV2_01 = 2200041,
        M_E_AC_LV2_02 = 2200042,
        M_E_AC_LV2_03 = 2200043,
        M_E_AC_LV2_04 = 2200044,
        M_E_AC_LV2_05 = 2200045,

        M_E_W_LV3_01 = 2200046,
        M_E_W_LV3_02 = 2200047,
        M_E_W_LV3_03 = 2200048,
        M_E_W_LV3_04 = 2200049,
        M_E_W_LV3_05 = 2200050,

        M_E_AR_LV3_01 = 2200051,
        M_E_AR_LV3_02 = 2200052,
        M_E_AR_LV3_03 = 2200053,
        M_E_AR_LV3_04 = 2200054,
        M_E_AR_LV3_05 = 2200055,

        M_E_AC_LV3_01 = 2200056,
        M_E_AC_LV3_02 = 2200057,
        M_E_AC_LV3_03 = 2200058,
        M_E_AC_LV3_04 = 2200059,
        M_E_AC_LV3_05 = 2200060,

        M_E_W_LV4_01 = 2200061,
        M_E_W_LV4_02 = 2200062,
        M_E_W_LV4_03 = 2200063,
        M_E_W_LV4_04 = 2200064,
        M_E_W_LV4_05 = 2200065,

        M_E_AR_LV4_01 = 2200066,
        M_E_AR_LV4_02 = 2200067,
        M_E_AR_LV4_03 = 2200068,
        M_E_AR_LV4_04 = 2200069,
        M_E_AR_LV4_05 = 2200070,

        M_E_AC_LV4_01 = 2200071,
        M_E_AC_LV4_02 = 2200072,
        M_E_AC_LV4_03 = 2200073,
        M_E_AC_LV4_04 = 2200074,
        M_E_AC_LV4_05 = 2200075,

        M_E_W_LV5_01 = 2200076,
        M_E_W_LV5_02 = 2200077,
        M_E_W_LV5_03 = 2200078,
        M_E_W_LV5_04 = 2200079,
        M_E_W_LV5_05 = 2200080,

        M_E_AR_LV5_01 = 2200081,
        M_E_AR_LV5_02 = 2200082,
        M_E_AR_LV5_03 = 2200083,
        M_E_AR_LV5_04 = 2200084,
        M_E_AR_LV5_05 = 2200085,

        M_E_AC_LV5_01 = 2200086,
        M_E_AC_LV5_02 = 2200087,
        M_E_AC_LV5_03 = 2200088,
        M_E_AC_LV5_04 = 2200089,
        M_E_AC_LV5_05 = 2200090,

        M_E_W_LV6_01 = 2200091,
        M_E_W_LV6_02 = 2200092,
        M_E_W_LV6_03 = 2200093,
        M_E_W_LV6_04 = 2200094,
        M_E_W_LV6_05 = 2200095,

        M_E_AR_LV6_01 = 2200096,
        M_E_AR_LV6_02 = 2200097,
        M_E_AR_LV6_03 = 2200098,
        M_E_AR_LV6_04 = 2200099,
        M_E_AR_LV6_05 = 2200100,

        M_E_AC_LV6_01 = 2200101,
        M_E_AC_LV6_02 = 2200102,
        M_E_AC_LV6_03 = 2200103,
        M_E_AC_LV6_04 = 2200104,
        M_E_AC_LV6_05 = 2200105,

        // 촉매 : CP_LV0~5
        M_CP_LV0 = 2200241,
        M_CP_LV1 = 2200106,
        M_CP_LV2 = 2200107,
        M_CP_LV3 = 2200108,
        M_CP_LV4 = 2200109,
        M_CP_LV5 = 2200110,

        // 강화재 : IP_LV0~5
        M_IP_LV0 = 2200111,
        M_IP_LV1 = 2200112,
        M_IP_LV2 = 2200113,
        M_IP_LV3 = 2200114,
        M_IP_LV4 = 2200115,
        M_IP_LV5 = 2200116,

        // 룬 승급 재료 : R_TN, R_TM, R_TR, R_DN, R_DM, R_DR, R_HN, R_HM, R_HR, R_CR, R_CH, R_CL
        M_R_TN = 2200117,
        M_R_TM = 2200118,
        M_R_TR = 2200119,
        M_R_DN = 2200120,
        M_R_DM = 2200121,
        M_R_DR = 2200122,
        M_R_HN = 2200123,
        M_R_HM = 2200124,
        M_R_HR = 2200125,
        M_R_CR = 2200126,
        M_R_CH = 2200127,
        M_R_CL = 2200128,

        // 스킬 전용 승급 재료 : S_AN, S_AM, S_AR, S_AH, S_AL, S_DN, S_DM, S_DR, S_DH, S_DL, S_HN, S_HM, S_HR, S_HH, S_HL
        M_S_AN = 2200129,
        M_S_AM = 2200130,
        M_S_AR = 2200131,
        M_S_AH = 2200132,
        M_S_AL = 2200133,
        M_S_DN = 2200134,
        M_S_DM = 2200135,
        M_S_DR = 2200136,
        M_S_DH = 2200137,
        M_S_DL = 2200138,
        M_S_HN = 2200139,
        M_S_HM = 2200140,
        M_S_HR = 2200141,
        M_S_HH = 2200142,
        M_S_HL = 2200143,

        // 던전 전용 입장권 : M_DUNGEONTICKET
        M_DUNGEONTICKET = 2200144,

        // M_C_BS
        M_C_BS_VINIT01 = 2200145,
        M_C_BS_VINIT02 = 2200146,
        M_C_BS_VINIT03 = 2200147,

        M_C_BS_BUCK01 = 2200148,
        M_C_BS_BUCK02 = 2200149,
        M_C_BS_BUCK03 = 2200150,

        M_C_BS_OTARD01 = 2200151,
        M_C_BS_OTARD02 = 2200152,
        M_C_BS_OTARD03 = 2200153,

        M_C_BS_DAVIDJOHNSON01 = 2200154,
        M_C_BS_DAVIDJOHNSON02 = 2200155,
        M_C_BS_DAVIDJOHNSON03 = 2200156,

        M_C_BS_LUKE01 = 2200157,
        M_C_BS_LUKE02 = 2200158,
        M_C_BS_LUKE03 = 2200159,

        M_C_BS_REEDMARIE01 = 2200160,
        M_C_BS_REEDMARIE02 = 2200161,
        M_C_BS_REEDMARIE03 = 2200162,

        M_C_BS_VERBANUS01 = 2200163,
        M_C_BS_VERBANUS02 = 2200164,
        M_C_BS_VERBANUS03 = 2200165,

        M_C_BS_SABRINA01 = 2200166,
        M_C_BS_SABRINA02 = 2200167,
        M_C_BS_SABRINA03 = 2200168,

        M_C_BS_ADAMS01 = 2200169,
        M_C_BS_ADAMS02 = 2200170,
        M_C_BS_ADAMS03 = 2200171,

        M_C_BS_BROKKR01 = 2200172,
        M_C_BS_BROKKR02 = 2200173,
        M_C_BS_BROKKR03 = 2200174,

        // M_C_SC
        M_C_SC_GARFF01 = 2200175,
        M_C_SC_GARFF02 = 2200176,
        M_C_SC_GARFF03 = 2200177,

        M_C_SC_BAILEYSH01 = 2200178,
        M_C_SC_BAILEYSH02 = 2200179,
        M_C_SC_BAILEYSH03 = 2200180,

        M_C_SC_DUNCAN01 = 2200181,
        M_C_SC_DUNCAN02 = 2200182,
        M_C_SC_DUNCAN03 = 2200183,

        M_C_SC_SPOOKY01 = 2200184,
        M_C_SC_SPOOKY02 = 2200185,
        M_C_SC_SPOOKY03 = 2200186,

        M_C_SC_BALLARD01 = 2200187,
        M_C_SC_BALLARD02 = 2200188,
        M_C_SC_BALLARD03 = 2200189,

        M_C_SC_EMMA01 = 2200190,
        M_C_SC_EMMA02 = 2200191,
        M_C_SC_EMMA03 = 2200192,

        M_C_SC_MAHAR01 = 2200193,
        M_C_SC_MAHAR02 = 2200194,
        M_C_SC_MAHAR03 = 2200195,

        M_C_SC_BONGKOOS01 = 2200196,
        M_C_SC_BONGKOOS02 = 2200197,
        M_C_SC_BONGKOOS03 = 2200198,

        M_C_SC_BENTEN01 = 2200199,
        M_C_SC_BENTEN02 = 2200200,
        M_C_SC_BENTEN03 = 2200201,

        M_C_SC_LIECHTENSTEIN01 = 2200202,
        M_C_SC_LIECHTENSTEIN02 = 2200203,
        M_C_SC_LIECHTENSTEIN03 = 2200204,

        M_C_SC_YAO01 = 2200205,
        M_C_SC_YAO02 = 2200206,
        M_C_SC_YAO03 = 2200207,

        M_C_SC_TANTALO01 = 2200208,
        M_C_SC_TANTALO02 = 2200209,
        M_C_SC_TANTALO03 = 2200210,

        M_C_SC_RISIS01 = 2200211,
        M_C_SC_RISIS02 = 2200212,
        M_C_SC_RISIS03 = 2200213,

        M_C_SC_BOLK01 = 2200214,
        M_C_SC_BOLK02 = 2200215,
        M_C_SC_BOLK03 = 2200216,

        M_C_SC_LEGER01 = 2200217,
        M_C_SC_LEGER02 = 2200218,
        M_C_SC_LEGER03 = 2200219,

        // M_C_KG
        M_C_KG_BATHORY01 = 2200220,
        M_C_KG_BATHORY02 = 2200221,
        M_C_KG_BATHORY03 = 2200222,

        M_C_KG_BARAKA01 = 2200223,
        M_C_KG_BARAKA02 = 2200224,
        M_C_KG_BARAKA03 = 2200225,

        M_C_KG_RACHEL01 = 2200226,
        M_C_KG_RACHEL02 = 2200227,
        M_C_KG_RACHEL03 = 2200228,

        M_C_KG_RERA01 = 2200229,
        M_C_KG_RERA02 = 2200230,
        M_C_KG_RERA03 = 2200231,

        M_C_KG_XIAKHAN01 = 2200232,
        M_C_KG_XIAKHAN02 = 2200233,
        M_C_KG_XIAKHAN03 = 2200234,

        // 쿼츠 03.02. 쿼츠 재화 아이템 ID : A_LV00~5
        M_A_LV00 = 2200235,
        M_A_LV01 = 2200236,
        M_A_LV02 = 2200237,
        M_A_LV03 = 2200238,
        M_A_LV04 = 2200239,
        M_A_LV05 = 2200240,

        M_C_SC_LEPIN01 = 2200242,
        M_C_SC_LEPIN02 = 2200243,
        M_C_SC_LEPIN03 = 2200244,

        M_C_SC_DAVIDCRAB01 = 2200245,
        M_C_SC_DAVIDCRAB02 = 2200246,
        M_C_SC_DAVIDCRAB03 = 2200247,

        M_C_SC_GARFFGRYPHON01 = 2200248,
        M_C_SC_GARFFGRYPHON02 = 2200249,
        M_C_SC_GARFFGRYPHON03 = 2200250,

        // 04-01 이벤트 소재 : EM_01 ~ EM_10
        M_EM_01 = 2200251,
        M_EM_02 = 2200252,
        M_EM_03 = 2200253,
        M_EM_04 = 2200254,
        M_EM_05 = 2200255,
        M_EM_06 = 2200256,
        M_EM_07 = 2200257,
        M_EM_08 = 2200258,
        M_EM_09 = 2200259,
        M_EM_10 = 2200260,

        // 장비 소재 : E_JE_LV0_01
        M_JE_LV0_01 = 2200297,

        M_C_SC_LOUDOVI01	= 2200276,
        M_C_SC_LOUDOVI02	= 2200277,
        M_C_SC_LOUDOVI03	= 2200278,

        M_C_SC_CAIN01	= 2200279,
        M_C_SC_CAIN02	= 2200280,
        M_C_SC_CAIN03	= 2200281,

        M_C_SC_DEGAS01	= 2200282,
        M_C_SC_DEGAS02	= 2200283,
        M_C_SC_DEGAS03	= 2200284,

        M_C_SC_ALICE01	= 2200285,
        M_C_SC_ALICE02	= 2200286,
        M_C_SC_ALICE03	= 2200287,

        M_C_SC_OBELIA01	= 2200288,
        M_C_SC_OBELIA02	= 2200289,
        M_C_SC_OBELIA03	= 2200290,

        M_C_SC_PATRA01 = 2200291,
        M_C_SC_PATRA02 = 2200292,
        M_C_SC_PATRA03 = 2200293,

        M_C_SC_LUCIFER01	= 2200294,
        M_C_SC_LUCIFER02	= 2200295,
        M_C_SC_LUCIFER03	= 2200296,

        M_C_SC_DRACULA01	= 2200298,
        M_C_SC_DRACULA02	= 2200299,
        M_C_SC_DRACULA03	= 2200300,
        M_C_SC_IO01	= 2200301,
        M_C_SC_IO02	= 2200302,
        M_C_SC_IO03	= 2200303,
        M_C_SC_ASTEA01	= 2200304,
        M_C_SC_ASTEA02	= 2200305,
        M_C_SC_ASTEA03	= 2200306,
        M_C_SC_ARACHNE01	= 2200307,
        M_C_SC_ARACHNE02	= 2200308,
        M_C_SC_ARACHNE03	= 2200309,
        M_C_SC_GALAGOS01	= 2200310,
        M_C_SC_GALAGOS02	= 2200311,
        M_C_SC_GALAGOS03	= 2200312,

        M_R_LL = 2200313, // R_LL
        /// <summary>
        /// Cast to uint in the default unchecked context, this -1 becomes 4294967295, so
        /// GetIDByEnumID yields that value whenever the conversion produces this member.
        /// </summary>
        MATERIAL_MAX = -1
    }
    /// <summary>
    /// Filled by Read and shared by every lookup; emptied only by Unload.
    /// </summary>
    static Dictionary<uint, DataMaterial> _dicDataMaterial = new Dictionary<uint, DataMaterial>();
    ~DataMaterial()
    {
    }

    /// <summary>
    /// Converts a member name to its value through EnumHelper, also passing "MATERIAL_MAX", then
    /// casts the result to uint; for example "M_CP_LV1" gives 2200106.
    /// </summary>
    static public uint GetIDByEnumID(string enumID)
    {
        eMaterialID e = (eMaterialID)EnumHelper.EnumValue(typeof(eMaterialID), enumID, "MATERIAL_MAX");
        return (uint)e;
    }
    /// <summary>
    /// Chains the name-to-ID conversion with GetByID, so it returns null when the resolved ID has
    /// no loaded record.
    /// </summary>
    static public DataMaterial GetByEnumID(string enumID)
    {
        uint id = GetIDByEnumID(enumID);
        return GetByID(id);
    }
    /// <summary>
    /// Casts the ID back to the enum and formats it; 2200106 gives "M_CP_LV1", while an ID with no
    /// enum member formats as its digits, so 5 gives "5".
    /// </summary>
    static public string GetEnumIDByID(uint id)
    {
        return ((eMaterialID)id).ToString();
    }

    /// <summary>
    /// Returns null for any ID not in the table, which covers IDs absent from the file as well as
    /// records dropped by the state check in Read.
    /// </summary>
    static public DataMaterial GetByID(uint id)
    {
        if (_dicDataMaterial.ContainsKey(id))
        {
            return _dicDataMaterial[id];
        }
        return null;
    }

    /// <summary>
    /// Hands out the live dictionary, so any change a caller makes is seen by every later lookup.
    /// </summary>
    static public Dictionary<uint, DataMaterial> GetDicDataMaterial()
    {
        return _dicDataMaterial;
    }

    /// <summary>
    /// Reports the header count from the last Read, which can exceed the dictionary's size when
    /// records were filtered out; Unload does not reset it.
    /// </summary>
    static public int GetDataCount()
    {
        return (int)_dataMaterialCount;
    }

    /// <summary>
    /// Clears loaded records so a later Read can add the same IDs again without Dictionary.Add
    /// throwing on a duplicate key.
    /// </summary>
    static public void Unload()
    {
        _dicDataMaterial.Clear();
    }

    public uint GetID()
    {
        return _ID;
    }
    public int GetLEVEL()
    {
        return _LEVEL;
    }
    public int GetGACHA_COUNT_MIN()
    {
        return _GACHA_COUNT_MIN;
    }
    public int GetGACHA_COUNT_MAX()
    {
        return _GACHA_COUNT_MAX;
    }
    public uint GetSTATE()
    {
        return _STATE;
    }
    public uint GetTYPE()
    {
        return _TYPE;
    }
    public uint GetGRADE()
    {
        return _GRADE;
    }
    public uint GetGACHA_GRADE()
    {
        return _GACHA_GRADE;
    }
    public uint GetEVOLUTION()
    {
        return _EVOLUTION;
    }
    public string GetICON()
    {
        return _ICON;
    }
    public DataMaterial GetUPGRADE_ITEM_ID()
    {
        return _UPGRADE_ITEM_ID;
    }
    public DataSpecialShop GetONLY_SPECIALSHOP_ID()
    {
        return _ONLY_SPECIALSHOP_ID;
    }

    /// <summary>
    /// The stored key is passed to DatabaseHelper.OnLocalization on every call rather than being
    /// cached.
    /// </summary>
    public string GetDESC()
    {
        return DatabaseHelper.OnLocalization(_DESC);
    }
    public string GetNAME()
    {
        return DatabaseHelper.OnLocalization(_NAME);
    }

    /// <summary>
    /// Reads a u32 record count, then that many records laid out as ID, level, gacha min and max,
    /// state, type, grade, gacha grade, evolution, three ignored u32 values, icon string, upgrade
    /// material ID, special-shop ID, description string and name string. Every field must be
    /// consumed in exactly this order, or each later value is read from the wrong offset. A
    /// duplicate ID among kept records, or a second Read without Unload, makes Dictionary.Add
    /// throw.
    /// </summary>
    public static bool Read(BinaryReader fileStream)
    {
        // Assigned before any record is parsed, so the count reflects the header even if reading
        // stops partway.
        _dataMaterialCount = fileStream.ReadUInt32();
        Debug.Log("[DataFile]MaterialCount : " + _dataMaterialCount.ToString());        
        for (int i = 0; i < _dataMaterialCount; ++i)
        {
            DataMaterial data = new DataMaterial();
            data._ID = fileStream.ReadUInt32();
            data._LEVEL = fileStream.ReadInt32();
            data._GACHA_COUNT_MIN = fileStream.ReadInt32();
            data._GACHA_COUNT_MAX = fileStream.ReadInt32();
            data._STATE = fileStream.ReadUInt32();
            data._TYPE = fileStream.ReadUInt32();
            data._GRADE = fileStream.ReadUInt32();
            data._GACHA_GRADE = fileStream.ReadUInt32();
            data._EVOLUTION = fileStream.ReadUInt32();
            // These three values are read only to move the stream past them; their contents are
            // discarded.
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            // The length counts a trailing byte: with len 5, four bytes are decoded as UTF-8 and
            // the fifth is consumed and ignored. A zero length reads nothing and leaves the field
            // null. The description and name below use the same layout.
            int len = (int)fileStream.ReadUInt32();
            byte[] buffer;
            if (len > 0)
            {
                buffer = fileStream.ReadBytes(len - 1);
                fileStream.ReadByte();
                data._ICON = System.Text.Encoding.UTF8.GetString(buffer);
            }
            // Only raw IDs are stored here because the referenced record may come later in the
            // file or live in another table; ResolveDependances turns them into references once
            // everything is loaded.
            uint ID_UPGRADE_ITEM_ID = fileStream.ReadUInt32();
            data._propertyIDUPGRADE_ITEM_ID = ID_UPGRADE_ITEM_ID;
            uint ID_ONLY_SPECIALSHOP_ID = fileStream.ReadUInt32();
            data._propertyIDONLY_SPECIALSHOP_ID = ID_ONLY_SPECIALSHOP_ID;
            len = (int)fileStream.ReadUInt32();
            if (len > 0)
            {
                byte[] DESCBuffer = fileStream.ReadBytes(len - 1);
                fileStream.ReadByte();
                data._DESC = System.Text.Encoding.UTF8.GetString(DESCBuffer);
            }
            len = (int)fileStream.ReadUInt32();
            if (len > 0)
            {
                byte[] NAMEBuffer = fileStream.ReadBytes(len - 1);
                fileStream.ReadByte();
                data._NAME = System.Text.Encoding.UTF8.GetString(NAMEBuffer);
            }

            // A record whose state fails the check has still been read in full, so the stream
            // stays aligned for the next record, but it is not added to the table.
            if (DatabaseHelper.OnCheckAvailableState(data._STATE))
                _dicDataMaterial.Add(data._ID, data);
        }
        return true;
    }

    /// <summary>
    /// Must run after Read. Each link is looked up in whatever the tables hold at the moment of the
    /// call, so a shop link can only be found if DataSpecialShop already holds that entry. Only
    /// fields of stored objects are assigned here, not dictionary entries, so changing them while
    /// iterating the dictionary is allowed.
    /// </summary>
    public static void ResolveDependances()
    {
        foreach (var itr in _dicDataMaterial)
        {
            uint ID_UPGRADE_ITEM_ID = 0u;
            DataMaterial data = itr.Value;
            ID_UPGRADE_ITEM_ID = data._propertyIDUPGRADE_ITEM_ID;
            // Becomes null when the upgrade ID has no kept record, which includes an ID of 0
            // unless some record uses that ID.
            data._UPGRADE_ITEM_ID = GetByID(ID_UPGRADE_ITEM_ID);
            uint ID_ONLY_SPECIALSHOP_ID = data._propertyIDONLY_SPECIALSHOP_ID;
            data._ONLY_SPECIALSHOP_ID = DataSpecialShop.GetByID(ID_ONLY_SPECIALSHOP_ID);
        }
    }
};
