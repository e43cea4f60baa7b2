/*
 * Loads equipment records from a binary data file into one static table keyed by numeric ID, and
 * looks them up by ID or by the name of an eEquipmentID member. Read parses every record in file
 * order, keeps only those whose STATE passes DatabaseHelper.OnCheckAvailableState, and stores only
 * the numeric IDs of linked records. ResolveDependances must run after Read to turn those IDs into
 * references to a DataMaterialGroup and to another DataEquipment; before that call both links are
 * null. Unload empties the shared table but keeps the record count from the last Read.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One instance holds one equipment record. The class also owns the static table of all loaded
/// records, so every lookup method and Read, Unload and ResolveDependances share that single
/// dictionary.
/// </summary>
public class DataEquipment
{
    /// <summary>
    /// Names for equipment IDs. Sword through brooch use blocks of 42 consecutive values from
    /// 400001: thirty LV1 to LV6 entries (six per grade, NORMAL to LEGEND), then five LV7 entries,
    /// one S_HERO_LV6, and six S_LEGEND entries. For example, axe starts at 400001 + 42 = 400043,
    /// and brooch ends at 400546.
    /// </summary>
    public enum eEquipmentID
    {
        /// <summary>
        /// Values are explicit, so adding a name elsewhere never shifts an existing ID. Keep new
        /// entries unique, because GetEnumIDByID turns an ID back into one name.
        /// </summary>
        E_W_SWORD_NORMAL_LV1 = 400001,
        E_W_SWORD_NORMAL_LV2 = 400002,
        E_W_SWORD_NORMAL_LV3 = 400003,
        E_W_SWORD_NORMAL_LV4 = 400004,
        E_W_SWORD_NORMAL_LV5 = 400005,
        E_W_SWORD_NORMAL_LV6 = 400006,
        E_W_SWORD_MAGIC_LV1 = 400007,
        E_W_SWORD_MAGIC_LV2 = 400008,
        E_W_SWORD_MAGIC_LV3 = 400009,
        E_W_SWORD_MAGIC_LV4 = 400010,
        E_W_SWORD_MAGIC_LV5 = 400011,
        E_W_SWORD_MAGIC_LV6 = 400012,
        E_W_SWORD_RARE_LV1 = 400013,
        E_W_SWORD_RARE_LV2 = 400014,
        E_W_SWORD_RARE_LV3 = 400015,
        E_W_SWORD_RARE_LV4 = 400016,
        E_W_SWORD_RARE_LV5 = 400017,
        E_W_SWORD_RARE_LV6 = 400018,
        E_W_SWORD_HERO_LV1 = 400019,
        E_W_SWORD_HERO_LV2 = 400020,
        E_W_SWORD_HERO_LV3 = 400021,
        E_W_SWORD_HERO_LV4 = 400022,
        E_W_SWORD_HERO_LV5 = 400023,
        E_W_SWORD_HERO_LV6 = 400024,
        E_W_SWORD_LEGEND_LV1 = 400025,
        E_W_SWORD_LEGEND_LV2 = 400026,
        E_W_SWORD_LEGEND_LV3 = 400027,
        E_W_SWORD_LEGEND_LV4 = 400028,
        E_W_SWORD_LEGEND_LV5 = 400029,
        E_W_SWORD_LEGEND_LV6 = 400030,
        E_W_SWORD_NORMAL_LV7 = 400031,
        E_W_SWORD_MAGIC_LV7 = 400032,
        E_W_SWORD_RARE_LV7 = 400033,
        E_W_SWORD_HERO_LV7 = 400034,
        E_W_SWORD_LEGEND_LV7 = 400035,
        E_W_SWORD_S_HERO_LV6 = 400036,
        E_W_SWORD_S_LEGEND_LV1 = 400037,
        E_W_SWORD_S_LEGEND_LV2 = 400038,
        E_W_SWORD_S_LEGEND_LV3 = 400039,
        E_W_SWORD_S_LEGEND_LV4 = 400040,
        E_W_SWORD_S_LEGEND_LV5 = 400041,
        E_W_SWORD_S_LEGEND_LV6 = 400042,
        E_W_AXE_NORMAL_LV1 = 400043,
        E_W_AXE_NORMAL_LV2 = 400044,
        E_W_AXE_NORMAL_LV3 = 400045,
        E_W_AXE_NORMAL_LV4 = 400046,
        E_W_AXE_NORMAL_LV5 = 400047,
        E_W_AXE_NORMAL_LV6 = 400048,
        E_W_AXE_MAGIC_LV1 = 400049,
        E_W_AXE_MAGIC_LV2 = 400050,
        E_W_AXE_MAGIC_LV3 = 400051,
        E_W_AXE_MAGIC_LV4 = 400052,
        E_W_AXE_MAGIC_LV5 = 400053,
        E_W_AXE_MAGIC_LV6 = 400054,
        E_W_AXE_RARE_LV1 = 400055,
        E_W_AXE_RARE_LV2 = 400056,
        E_W_AXE_RARE_LV3 = 400057,
        E_W_AXE_RARE_LV4 = 400058,
        E_W_AXE_RARE_LV5 = 400059,
        E_W_AXE_RARE_LV6 = 400060,
        E_W_AXE_HERO_LV1 = 400061,
        E_W_AXE_HERO_LV2 = 400062,
        E_W_AXE_HERO_LV3 = 400063,
        E_W_AXE_HERO_LV4 = 400064,
        E_W_AXE_HERO_LV5 = 400065,
        E_W_AXE_HERO_LV6 = 400066,
        E_W_AXE_LEGEND_LV1 = 400067,
        E_W_AXE_LEGEND_LV2 = 400068,
        E_W_AXE_LEGEND_LV3 = 400069,
        E_W_AXE_LEGEND_LV4 = 400070,
        E_W_AXE_LEGEND_LV5 = 400071,
        E_W_AXE_LEGEND_LV6 = 400072,
        E_W_AXE_NORMAL_LV7 = 400073,
        E_W_AXE_MAGIC_LV7 = 400074,
        E_W_AXE_RARE_LV7 = 400075,
        E_W_AXE_HERO_LV7 = 400076,
        E_W_AXE_LEGEND_LV7 = 400077,
        E_W_AXE_S_HERO_LV6 = 400078,
        E_W_AXE_S_LEGEND_LV1 = 400079,
        E_W_AXE_S_LEGEND_LV2 = 400080,
        E_W_AXE_S_LEGEND_LV3 = 400081,
        E_W_AXE_S_LEGEND_LV4 = 400082,
        E_W_AXE_S_LEGEND_LV5 = 400083,
        E_W_AXE_S_LEGEND_LV6 = 400084,
        E_W_MACE_NORMAL_LV1 = 400085,
        E_W_MACE_NORMAL_LV2 = 400086,
        E_W_MACE_NORMAL_LV3 = 400087,
        E_W_MACE_NORMAL_LV4 = 400088,
        E_W_MACE_NORMAL_LV5 = 400089,
        E_W_MACE_NORMAL_LV6 = 400090,
        E_W_MACE_MAGIC_LV1 = 400091,
        E_W_MACE_MAGIC_LV2 = 400092,
        E_W_MACE_MAGIC_LV3 = 400093,
        E_W_MACE_MAGIC_LV4 = 400094,
        E_W_MACE_MAGIC_LV5 = 400095,
        E_W_MACE_MAGIC_LV6 = 400096,
        E_W_MACE_RARE_LV1 = 400097,
        E_W_MACE_RARE_LV2 = 400098,
        E_W_MACE_RARE_LV3 = 400099,
        E_W_MACE_RARE_LV4 = 400100,
        E_W_MACE_RARE_LV5 = 400101,
        E_W_MACE_RARE_LV6 = 400102,
        E_W_MACE_HERO_LV1 = 400103,
        E_W_MACE_HERO_LV2 = 400104,
        E_W_MACE_HERO_LV3 = 400105,
        E_W_MACE_HERO_LV4 = 400106,
        E_W_MACE_HERO_LV5 = 400107,
        E_W_MACE_HERO_LV6 = 400108,
        E_W_MACE_LEGEND_LV1 = 400109,
        E_W_MACE_LEGEND_LV2 = 400110,
        E_W_MACE_LEGEND_LV3 = 400111,
        E_W_MACE_LEGEND_LV4 = 400112,
        E_W_MACE_LEGEND_LV5 = 400113,
        E_W_MACE_LEGEND_LV6 = 400114,
        E_W_MACE_NORMAL_LV7 = 400115,
        E_W_MACE_MAGIC_LV7 = 400116,
        E_W_MACE_RARE_LV7 = 400117,
        E_W_MACE_HERO_LV7 = 400118,
        E_W_MACE_LEGEND_LV7 = 400119,
        E_W_MACE_S_HERO_LV6 = 400120,
        E_W_MACE_S_LEGEND_LV1 = 400121,
        E_W_MACE_S_LEGEND_LV2 = 400122,
        E_W_MACE_S_LEGEND_LV3 = 400123,
        E_W_MACE_S_LEGEND_LV4 = 400124,
        E_W_MACE_S_LEGEND_LV5 = 400125,
        E_W_MACE_S_LEGEND_LV6 = 400126,
        E_W_STAFF_NORMAL_LV1 = 400127,
        E_W_STAFF_NORMAL_LV2 = 400128,
        E_W_STAFF_NORMAL_LV3 = 400129,
        E_W_STAFF_NORMAL_LV4 = 400130,
        E_W_STAFF_NORMAL_LV5 = 400131,
        E_W_STAFF_NORMAL_LV6 = 400132,
        E_W_STAFF_MAGIC_LV1 = 400133,
        E_W_STAFF_MAGIC_LV2 = 400134,
        E_W_STAFF_MAGIC_LV3 = 400135,
        E_W_STAFF_MAGIC_LV4 = 400136,
        E_W_STAFF_MAGIC_LV5 = 400137,
        E_W_STAFF_MAGIC_LV6 = 400138,
        E_W_STAFF_RARE_LV1 = 400139,
        E_W_STAFF_RARE_LV2 = 400140,
        E_W_STAFF_RARE_LV3 = 400141,
        E_W_STAFF_RARE_LV4 = 400142,
        E_W_STAFF_RARE_LV5 = 400143,
        E_W_STAFF_RARE_LV6 = 400144,
        E_W_STAFF_HERO_LV1 = 400145,
        E_W_STAFF_HERO_LV2 = 400146,
        E_W_STAFF_HERO_LV3 = 400147,
        E_W_STAFF_HERO_LV4 = 400148,
        E_W_STAFF_HERO_LV5 = 400149,
        E_W_STAFF_HERO_LV6 = 400150,
        E_W_STAFF_LEGEND_LV1 = 400151,
        E_W_STAFF_LEGEND_LV2 = 400152,
        E_W_STAFF_LEGEND_LV3 = 400153,
        E_W_STAFF_LEGEND_LV4 = 400154,
        E_W_STAFF_LEGEND_LV5 = 400155,
        E_W_STAFF_LEGEND_LV6 = 400156,
        E_W_STAFF_NORMAL_LV7 = 400157,
        E_W_STAFF_MAGIC_LV7 = 400158,
        E_W_STAFF_RARE_LV7 = 400159,
        E_W_STAFF_HERO_LV7 = 400160,
        E_W_STAFF_LEGEND_LV7 = 400161,
        E_W_STAFF_S_HERO_LV6 = 400162,
        E_W_STAFF_S_LEGEND_LV1 = 400163,
        E_W_STAFF_S_LEGEND_LV2 = 400164,
        E_W_STAFF_S_LEGEND_LV3 = 400165,
        E_W_STAFF_S_LEGEND_LV4 = 400166,
        E_W_STAFF_S_LEGEND_LV5 = 400167,
        E_W_STAFF_S_LEGEND_LV6 = 400168,
        E_W_BOW_NORMAL_LV1 = 400169,
        E_W_BOW_NORMAL_LV2 = 400170,
        E_W_BOW_NORMAL_LV3 = 400171,
        E_W_BOW_NORMAL_LV4 = 400172,
        E_W_BOW_NORMAL_LV5 = 400173,
        E_W_BOW_NORMAL_LV6 = 400174,
        E_W_BOW_MAGIC_LV1 = 400175,
        E_W_BOW_MAGIC_LV2 = 400176,
        E_W_BOW_MAGIC_LV3 = 400177,
        E_W_BOW_MAGIC_LV4 = 400178,
        E_W_BOW_MAGIC_LV5 = 400179,
        E_W_BOW_MAGIC_LV6 = 400180,
        E_W_BOW_RARE_LV1 = 400181,
        E_W_BOW_RARE_LV2 = 400182,
        E_W_BOW_RARE_LV3 = 400183,
        E_W_BOW_RARE_LV4 = 400184,
        E_W_BOW_RARE_LV5 = 400185,
        E_W_BOW_RARE_LV6 = 400186,
        E_W_BOW_HERO_LV1 = 400187,
        E_W_BOW_HERO_LV2 = 400188,
        E_W_BOW_HERO_LV3 = 400189,
        E_W_BOW_HERO_LV4 = 400190,
        E_W_BOW_HERO_LV5 = 400191,
        E_W_BOW_HERO_LV6 = 400192,
        E_W_BOW_LEGEND_LV1 = 400193,
        E_W_BOW_LEGEND_LV2 = 400194,
        E_W_BOW_LEGEND_LV3 = 400195,
        E_W_BOW_LEGEND_LV4 = 400196,
        E_W_BOW_LEGEND_LV5 = 400197,
        E_W_BOW_LEGEND_LV6 = 400198,
        E_W_BOW_NORMAL_LV7 = 400199,
        E_W_BOW_MAGIC_LV7 = 400200,
        E_W_BOW_RARE_LV7 = 400201,
        E_W_BOW_HERO_LV7 = 400202,
        E_W_BOW_LEGEND_LV7 = 400203,
        E_W_BOW_S_HERO_LV6 = 400204,
        E_W_BOW_S_LEGEND_LV1 = 400205,
        E_W_BOW_S_LEGEND_LV2 = 400206,
        E_W_BOW_S_LEGEND_LV3 = 400207,
        E_W_BOW_S_LEGEND_LV4 = 400208,
        E_W_BOW_S_LEGEND_LV5 = 400209,
        E_W_BOW_S_LEGEND_LV6 = 400210,
        E_AR_SHIELD_NORMAL_LV1 = 400211,
        E_AR_SHIELD_NORMAL_LV2 = 400212,
        E_AR_SHIELD_NORMAL_LV3 = 400213,
        E_AR_SHIELD_NORMAL_LV4 = 400214,
        E_AR_SHIELD_NORMAL_LV5 = 400215,
        E_AR_SHIELD_NORMAL_LV6 = 400216,
        E_AR_SHIELD_MAGIC_LV1 = 400217,
        E_AR_SHIELD_MAGIC_LV2 = 400218,
        E_AR_SHIELD_MAGIC_LV3 = 400219,
        E_AR_SHIELD_MAGIC_LV4 = 400220,
        E_AR_SHIELD_MAGIC_LV5 = 400221,
        E_AR_SHIELD_MAGIC_LV6 = 400222,
        E_AR_SHIELD_RARE_LV1 = 400223,
        E_AR_SHIELD_RARE_LV2 = 400224,
        E_AR_SHIELD_RARE_LV3 = 400225,
        E_AR_SHIELD_RARE_LV4 = 400226,
        E_AR_SHIELD_RARE_LV5 = 400227,
        E_AR_SHIELD_RARE_LV6 = 400228,
        E_AR_SHIELD_HERO_LV1 = 400229,
        E_AR_SHIELD_HERO_LV2 = 400230,
        E_AR_SHIELD_HERO_LV3 = 400231,
        E_AR_SHIELD_HERO_LV4 = 400232,
        E_AR_SHIELD_HERO_LV5 = 400233,
        E_AR_SHIELD_HERO_LV6 = 400234,
        E_AR_SHIELD_LEGEND_LV1 = 400235,
        E_AR_SHIELD_LEGEND_LV2 = 400236,
        E_AR_SHIELD_LEGEND_LV3 = 400237,
        E_AR_SHIELD_LEGEND_LV4 = 400238,
        E_AR_SHIELD_LEGEND_LV5 = 400239,
        E_AR_SHIELD_LEGEND_LV6 = 400240,
        E_AR_SHIELD_NORMAL_LV7 = 400241,
        E_AR_SHIELD_MAGIC_LV7 = 400242,
        E_AR_SHIELD_RARE_LV7 = 400243,
        E_AR_SHIELD_HERO_LV7 = 400244,
        E_AR_SHIELD_LEGEND_LV7 = 400245,
        E_AR_SHIELD_S_HERO_LV6 = 400246,
        E_AR_SHIELD_S_LEGEND_LV1 = 400247,
        E_AR_SHIELD_S_LEGEND_LV2 = 400248,
        E_AR_SHIELD_S_LEGEND_LV3 = 400249,
        E_AR_SHIELD_S_LEGEND_LV4 = 400250,
        E_AR_SHIELD_S_LEGEND_LV5 = 400251,
        E_AR_SHIELD_S_LEGEND_LV6 = 400252,
        E_AR_ARMOR_NORMAL_LV1 = 400253,
        E_AR_ARMOR_NORMAL_LV2 = 400254,
        E_AR_ARMOR_NORMAL_LV3 = 400255,
        E_AR_ARMOR_NORMAL_LV4 = 400256,
        E_AR_ARMOR_NORMAL_LV5 = 400257,
        E_AR_ARMOR_NORMAL_LV6 = 400258,
        E_AR_ARMOR_MAGIC_LV1 = 400259,
        E_AR_ARMOR_MAGIC_LV2 = 400260,
        E_AR_ARMOR_MAGIC_LV3 = 400261,
        E_AR_ARMOR_MAGIC_LV4 = 400262,
        E_AR_ARMOR_MAGIC_LV5 = 400263,
        E_AR_ARMOR_MAGIC_LV6 = 400264,
        E_AR_ARMOR_RARE_LV1 = 400265,
        E_AR_ARMOR_RARE_LV2 = 400266,
        E_AR_ARMOR_RARE_LV3 = 400267,
        E_AR_ARMOR_RARE_LV4 = 400268,
        E_AR_ARMOR_RARE_LV5 = 400269,
        E_AR_ARMOR_RARE_LV6 = 400270,
        E_AR_ARMOR_HERO_LV1 = 400271,
        E_AR_ARMOR_HERO_LV2 = 400272,
        E_AR_ARMOR_HERO_LV3 = 400273,
        E_AR_ARMOR_HERO_LV4 = 400274,
        E_AR_ARMOR_HERO_LV5 = 400275,
        E_AR_ARMOR_HERO_LV6 = 400276,
        E_AR_ARMOR_LEGEND_LV1 = 400277,
        E_AR_ARMOR_LEGEND_LV2 = 400278,
        E_AR_ARMOR_LEGEND_LV3 = 400279,
        E_AR_ARMOR_LEGEND_LV4 = 400280,
        E_AR_ARMOR_LEGEND_LV5 = 400281,
        E_AR_ARMOR_LEGEND_LV6 = 400282,
        E_AR_ARMOR_NORMAL_LV7 = 400283,
        E_AR_ARMOR_MAGIC_LV7 = 400284,
        E_AR_ARMOR_RARE_LV7 = 400285,
        E_AR_ARMOR_HERO_LV7 = 400286,
        E_AR_ARMOR_LEGEND_LV7 = 400287,
        E_AR_ARMOR_S_HERO_LV6 = 400288,
        E_AR_ARMOR_S_LEGEND_LV1 = 400289,
        E_AR_ARMOR_S_LEGEND_LV2 = 400290,
        E_AR_ARMOR_S_LEGEND_LV3 = 400291,
        E_AR_ARMOR_S_LEGEND_LV4 = 400292,
        E_AR_ARMOR_S_LEGEND_LV5 = 400293,
        E_AR_ARMOR_S_LEGEND_LV6 = 400294,
        E_AR_BOOT_NORMAL_LV1 = 400295,
        E_AR_BOOT_NORMAL_LV2 = 400296,
        E_AR_BOOT_NORMAL_LV3 = 400297,
        E_AR_BOOT_NORMAL_LV4 = 400298,
        E_AR_BOOT_NORMAL_LV5 = 400299,
        E_AR_BOOT_NORMAL_LV6 = 400300,
        E_AR_BOOT_MAGIC_LV1 = 400301,
        E_AR_BOOT_MAGIC_LV2 = 400302,
        E_AR_BOOT_MAGIC_LV3 = 400303,
        E_AR_BOOT_MAGIC_LV4 = 400304,
        E_AR_BOOT_MAGIC_LV5 = 400305,
        E_AR_BOOT_MAGIC_LV6 = 400306,
        E_AR_BOOT_RARE_LV1 = 400307,
        E_AR_BOOT_RARE_LV2 = 400308,
        E_AR_BOOT_RARE_LV3 = 400309,
        E_AR_BOOT_RARE_LV4 = 400310,
        E_AR_BOOT_RARE_LV5 = 400311,
        E_AR_BOOT_RARE_LV6 = 400312,
        E_AR_BOOT_HERO_LV1 = 400313,
        E_AR_BOOT_HERO_LV2 = 400314,
        E_AR_BOOT_HERO_LV3 = 400315,
        E_AR_BOOT_HERO_LV4 = 400316,
        E_AR_BOOT_HERO_LV5 = 400317,
        E_AR_BOOT_HERO_LV6 = 400318,
        E_AR_BOOT_LEGEND_LV1 = 400319,
        E_AR_BOOT_LEGEND_LV2 = 400320,
        E_AR_BOOT_LEGEND_LV3 = 400321,
        E_AR_BOOT_LEGEND_LV4 = 400322,
        E_AR_BOOT_LEGEND_LV5 = 400323,
        E_AR_BOOT_LEGEND_LV6 = 400324,
        E_AR_BOOT_NORMAL_LV7 = 400325,
        E_AR_BOOT_MAGIC_LV7 = 400326,
        E_AR_BOOT_RARE_LV7 = 400327,
        E_AR_BOOT_HERO_LV7 = 400328,
        E_AR_BOOT_LEGEND_LV7 = 400329,
        E_AR_BOOT_S_HERO_LV6 = 400330,
        E_AR_BOOT_S_LEGEND_LV1 = 400331,
        E_AR_BOOT_S_LEGEND_LV2 = 400332,
        E_AR_BOOT_S_LEGEND_LV3 = 400333,
        E_AR_BOOT_S_LEGEND_LV4 = 400334,
        E_AR_BOOT_S_LEGEND_LV5 = 400335,
        E_AR_BOOT_S_LEGEND_LV6 = 400336,
        E_AR_GAUNTLET_NORMAL_LV1 = 400337,
        E_AR_GAUNTLET_NORMAL_LV2 = 400338,
        E_AR_GAUNTLET_NORMAL_LV3 = 400339,
        E_AR_GAUNTLET_NORMAL_LV4 = 400340,
        E_AR_GAUNTLET_NORMAL_LV5 = 400341,
        E_AR_GAUNTLET_NORMAL_LV6 = 400342,
        E_AR_GAUNTLET_MAGIC_LV1 = 400343,
        E_AR_GAUNTLET_MAGIC_LV2 = 400344,
        E_AR_GAUNTLET_MAGIC_LV3 = 400345,
        E_AR_GAUNTLET_MAGIC_LV4 = 400346,
        E_AR_GAUNTLET_MAGIC_LV5 = 400347,
        E_AR_GAUNTLET_MAGIC_LV6 = 400348,
        E_AR_GAUNTLET_RARE_LV1 = 400349,
        E_AR_GAUNTLET_RARE_LV2 = 400350,
        E_AR_GAUNTLET_RARE_LV3 = 400351,
        E_AR_GAUNTLET_RARE_LV4 = 400352,
        E_AR_GAUNTLET_RARE_LV5 = 400353,
        E_AR_GAUNTLET_RARE_LV6 = 400354,
        E_AR_GAUNTLET_HERO_LV1 = 400355,
        E_AR_GAUNTLET_HERO_LV2 = 400356,
        E_AR_GAUNTLET_HERO_LV3 = 400357,
        E_AR_GAUNTLET_HERO_LV4 = 400358,
        E_AR_GAUNTLET_HERO_LV5 = 400359,
        E_AR_GAUNTLET_HERO_LV6 = 400360,
        E_AR_GAUNTLET_LEGEND_LV1 = 400361,
        E_AR_GAUNTLET_LEGEND_LV2 = 400362,
        E_AR_GAUNTLET_LEGEND_LV3 = 400363,
        E_AR_GAUNTLET_LEGEND_LV4 = 400364,
        E_AR_GAUNTLET_LEGEND_LV5 = 400365,
        E_AR_GAUNTLET_LEGEND_LV6 = 400366,
        E_AR_GAUNTLET_NORMAL_LV7 = 400367,
        E_AR_GAUNTLET_MAGIC_LV7 = 400368,
        E_AR_GAUNTLET_RARE_LV7 = 400369,
        E_AR_GAUNTLET_HERO_LV7 = 400370,
        E_AR_GAUNTLET_LEGEND_LV7 = 400371,
        E_AR_GAUNTLET_S_HERO_LV6 = 400372,
        E_AR_GAUNTLET_S_LEGEND_LV1 = 400373,
        E_AR_GAUNTLET_S_LEGEND_LV2 = 400374,
        E_AR_GAUNTLET_S_LEGEND_LV3 = 400375,
        E_AR_GAUNTLET_S_LEGEND_LV4 = 400376,
        E_AR_GAUNTLET_S_LEGEND_LV5 = 400377,
        E_AR_GAUNTLET_S_LEGEND_LV6 = 400378,
        E_AR_BELT_NORMAL_LV1 = 400379,
        E_AR_BELT_NORMAL_LV2 = 400380,
        E_AR_BELT_NORMAL_LV3 = 400381,
        E_AR_BELT_NORMAL_LV4 = 400382,
        E_AR_BELT_NORMAL_LV5 = 400383,
        E_AR_BELT_NORMAL_LV6 = 400384,
        E_AR_BELT_MAGIC_LV1 = 400385,
        E_AR_BELT_MAGIC_LV2 = 400386,
        E_AR_BELT_MAGIC_LV3 = 400387,
        E_AR_BELT_MAGIC_LV4 = 400388,
        E_AR_BELT_MAGIC_LV5 = 400389,
        E_AR_BELT_MAGIC_LV6 = 400390,
        E_AR_BELT_RARE_LV1 = 400391,
        E_AR_BELT_RARE_LV2 = 400392,
        E_AR_BELT_RARE_LV3 = 400393,
        E_AR_BELT_RARE_LV4 = 400394,
        E_AR_BELT_RARE_LV5 = 400395,
        E_AR_BELT_RARE_LV6 = 400396,
        E_AR_BELT_HERO_LV1 = 400397,
        E_AR_BELT_HERO_LV2 = 400398,
        E_AR_BELT_HERO_LV3 = 400399,
        E_AR_BELT_HERO_LV4 = 400400,
        E_AR_BELT_HERO_LV5 = 400401,
        E_AR_BELT_HERO_LV6 = 400402,
        E_AR_BELT_LEGEND_LV1 = 400403,
        E_AR_BELT_LEGEND_LV2 = 400404,
        E_AR_BELT_LEGEND_LV3 = 400405,
        E_AR_BELT_LEGEND_LV4 = 400406,
        E_AR_BELT_LEGEND_LV5 = 400407,
        E_AR_BELT_LEGEND_LV6 = 400408,
        E_AR_BELT_NORMAL_LV7 = 400409,
        E_AR_BELT_MAGIC_LV7 = 400410,
        E_AR_BELT_RARE_LV7 = 400411,
        E_AR_BELT_HERO_LV7 = 400412,
        E_AR_BELT_LEGEND_LV7 = 400413,
        E_AR_BELT_S_HERO_LV6 = 400414,
        E_AR_BELT_S_LEGEND_LV1 = 400415,
        E_AR_BELT_S_LEGEND_LV2 = 400416,
        E_AR_BELT_S_LEGEND_LV3 = 400417,
        E_AR_BELT_S_LEGEND_LV4 = 400418,
        E_AR_BELT_S_LEGEND_LV5 = 400419,
        E_AR_BELT_S_LEGEND_LV6 = 400420,
        E_AC_RING_NORMAL_LV1 = 400421,
        E_AC_RING_NORMAL_LV2 = 400422,
        E_AC_RING_NORMAL_LV3 = 400423,
        E_AC_RING_NORMAL_LV4 = 400424,
        E_AC_RING_NORMAL_LV5 = 400425,
        E_AC_RING_NORMAL_LV6 = 400426,
        E_AC_RING_MAGIC_LV1 = 400427,
        E_AC_RING_MAGIC_LV2 = 400428,
        E_AC_RING_MAGIC_LV3 = 400429,
        E_AC_RING_MAGIC_LV4 = 400430,
        E_AC_RING_MAGIC_LV5 = 400431,
        E_AC_RING_MAGIC_LV6 = 400432,
        E_AC_RING_RARE_LV1 = 400433,
        E_AC_RING_RARE_LV2 = 400434,
        E_AC_RING_RARE_LV3 = 400435,
        E_AC_RING_RARE_LV4 = 400436,
        E_AC_RING_RARE_LV5 = 400437,
        E_AC_RING_RARE_LV6 = 400438,
        E_AC_RING_HERO_LV1 = 400439,
        E_AC_RING_HERO_LV2 = 400440,
        E_AC_RING_HERO_LV3 = 400441,
        E_AC_RING_HERO_LV4 = 400442,
        E_AC_RING_HERO_LV5 = 400443,
        E_AC_RING_HERO_LV6 = 400444,
        E_AC_RING_LEGEND_LV1 = 400445,
        E_AC_RING_LEGEND_LV2 = 400446,
        E_AC_RING_LEGEND_LV3 = 400447,
        E_AC_RING_LEGEND_LV4 = 400448,
        E_AC_RING_LEGEND_LV5 = 400449,
        E_AC_RING_LEGEND_LV6 = 400450,
        E_AC_RING_NORMAL_LV7 = 400451,
        E_AC_RING_MAGIC_LV7 = 400452,
        E_AC_RING_RARE_LV7 = 400453,
        E_AC_RING_HERO_LV7 = 400454,
        E_AC_RING_LEGEND_LV7 = 400455,
        E_AC_RING_S_HERO_LV6 = 400456,
        E_AC_RING_S_LEGEND_LV1 = 400457,
        E_AC_RING_S_LEGEND_LV2 = 400458,
        E_AC_RING_S_LEGEND_LV3 = 400459,
        E_AC_RING_S_LEGEND_LV4 = 400460,
        E_AC_RING_S_LEGEND_LV5 = 400461,
        E_AC_RING_S_LEGEND_LV6 = 400462,
        E_AC_NECKLACE_NORMAL_LV1 = 400463,
        E_AC_NECKLACE_NORMAL_LV2 = 400464,
        E_AC_NECKLACE_NORMAL_LV3 = 400465,
        E_AC_NECKLACE_NORMAL_LV4 = 400466,
        E_AC_NECKLACE_NORMAL_LV5 = 400467,
        E_AC_NECKLACE_NORMAL_LV6 = 400468,
        E_AC_NECKLACE_MAGIC_LV1 = 400469,
        E_AC_NECKLACE_MAGIC_LV2 = 400470,
        E_AC_NECKLACE_MAGIC_LV3 = 400471,
        E_AC_NECKLACE_MAGIC_LV4 = 400472,
        E_AC_NECKLACE_MAGIC_LV5 = 400473,
        E_AC_NECKLACE_MAGIC_LV6 = 400474,
        E_AC_NECKLACE_RARE_LV1 = 400475,
        E_AC_NECKLACE_RARE_LV2 = 400476,
        E_AC_NECKLACE_RARE_LV3 = 400477,
        E_AC_NECKLACE_RARE_LV4 = 400478,
        E_AC_NECKLACE_RARE_LV5 = 400479,
        E_AC_NECKLACE_RARE_LV6 = 400480,
        E_AC_NECKLACE_HERO_LV1 = 400481,
        E_AC_NECKLACE_HERO_LV2 = 400482,
        E_AC_NECKLACE_HERO_LV3 = 400483,
        E_AC_NECKLACE_HERO_LV4 = 400484,
        E_AC_NECKLACE_HERO_LV5 = 400485,
        E_AC_NECKLACE_HERO_LV6 = 400486,
        E_AC_NECKLACE_LEGEND_LV1 = 400487,
        E_AC_NECKLACE_LEGEND_LV2 = 400488,
        E_AC_NECKLACE_LEGEND_LV3 = 400489,
        E_AC_NECKLACE_LEGEND_LV4 = 400490,
        E_AC_NECKLACE_LEGEND_LV5 = 400491,
        E_AC_NECKLACE_LEGEND_LV6 = 400492,
        E_AC_NECKLACE_NORMAL_LV7 = 400493,
        E_AC_NECKLACE_MAGIC_LV7 = 400494,
        E_AC_NECKLACE_RARE_LV7 = 400495,
        E_AC_NECKLACE_HERO_LV7 = 400496,
        E_AC_NECKLACE_LEGEND_LV7 = 400497,
        E_AC_NECKLACE_S_HERO_LV6 = 400498,
        E_AC_NECKLACE_S_LEGEND_LV1 = 400499,
        E_AC_NECKLACE_S_LEGEND_LV2 = 400500,
        E_AC_NECKLACE_S_LEGEND_LV3 = 400501,
        E_AC_NECKLACE_S_LEGEND_LV4 = 400502,
        E_AC_NECKLACE_S_LEGEND_LV5 = 400503,
        E_AC_NECKLACE_S_LEGEND_LV6 = 400504,
        E_AC_BROOCH_NORMAL_LV1 = 400505,
        E_AC_BROOCH_NORMAL_LV2 = 400506,
        E_AC_BROOCH_NORMAL_LV3 = 400507,
        E_AC_BROOCH_NORMAL_LV4 = 400508,
        E_AC_BROOCH_NORMAL_LV5 = 400509,
        E_AC_BROOCH_NORMAL_LV6 = 400510,
        E_AC_BROOCH_MAGIC_LV1 = 400511,
        E_AC_BROOCH_MAGIC_LV2 = 400512,
        E_AC_BROOCH_MAGIC_LV3 = 400513,
        E_AC_BROOCH_MAGIC_LV4 = 400514,
        E_AC_BROOCH_MAGIC_LV5 = 400515,
        E_AC_BROOCH_MAGIC_LV6 = 400516,
        E_AC_BROOCH_RARE_LV1 = 400517,
        E_AC_BROOCH_RARE_LV2 = 400518,
        E_AC_BROOCH_RARE_LV3 = 400519,
        E_AC_BROOCH_RARE_LV4 = 400520,
        E_AC_BROOCH_RARE_LV5 = 400521,
        E_AC_BROOCH_RARE_LV6 = 400522,
        E_AC_BROOCH_HERO_LV1 = 400523,
        E_AC_BROOCH_HERO_LV2 = 400524,
        E_AC_BROOCH_HERO_LV3 = 400525,
        E_AC_BROOCH_HERO_LV4 = 400526,
        E_AC_BROOCH_HERO_LV5 = 400527,
        E_AC_BROOCH_HERO_LV6 = 400528,
        E_AC_BROOCH_LEGEND_LV1 = 400529,
        E_AC_BROOCH_LEGEND_LV2 = 400530,
        E_AC_BROOCH_LEGEND_LV3 = 400531,
        E_AC_BROOCH_LEGEND_LV4 = 400532,
        E_AC_BROOCH_LEGEND_LV5 = 400533,
        E_AC_BROOCH_LEGEND_LV6 = 400534,
        E_AC_BROOCH_NORMAL_LV7 = 400535,
        E_AC_BROOCH_MAGIC_LV7 = 400536,
        E_AC_BROOCH_RARE_LV7 = 400537,
        E_AC_BROOCH_HERO_LV7 = 400538,
        E_AC_BROOCH_LEGEND_LV7 = 400539,
        E_AC_BROOCH_S_HERO_LV6 = 400540,
        E_AC_BROOCH_S_LEGEND_LV1 = 400541,
        E_AC_BROOCH_S_LEGEND_LV2 = 400542,
        E_AC_BROOCH_S_LEGEND_LV3 = 400543,
        E_AC_BROOCH_S_LEGEND_LV4 = 400544,
        E_AC_BROOCH_S_LEGEND_LV5 = 400545,
        E_AC_BROOCH_S_LEGEND_LV6 = 400546,
        /// <summary>
        /// The ADMIN entries and the JE entries below sit outside the 400001 to 400546 run, each
        /// group starting its own numbering.
        /// </summary>
        E_W_SWORD_ADMIN_LV7=410000,
        E_AR_SHIELD_ADMIN_LV7=410001,
        E_AC_BROOCH_ADMIN_LV7=410002,
        E_JE_RUBY_NORMAL=430000,
        E_JE_RUBY_MAGIC = 430001,
        E_JE_RUBY_RARE = 430002,
        E_JE_RUBY_HERO = 430003,
        E_JE_RUBY_LEGEND = 430004,
        E_JE_SAPPHIRE_NORMAL=431000,
        E_JE_SAPPHIRE_MAGIC = 431001,
        E_JE_SAPPHIRE_RARE = 431002,
        E_JE_SAPPHIRE_HERO = 431003,
        E_JE_SAPPHIRE_LEGEND = 431004,
        E_JE_TOPAZ_NORMAL=432000,
        E_JE_TOPAZ_MAGIC = 432001,
        E_JE_TOPAZ_RARE = 432002,
        E_JE_TOPAZ_HERO = 432003,
        E_JE_TOPAZ_LEGEND = 432004,
        /// <summary>
        /// EQUIPMENT_MAX is -1 in the enum's int type. Cast to uint in GetIDByEnumID it becomes
        /// 4294967295, so it only finds a record if the file held that ID.
        /// </summary>
        EQUIPMENT_MAX = -1
    };

    /// <summary>
    /// Key under which Read stores the record in _dicDataEquipment. GetID returns it.
    /// </summary>
    private uint _ID;
    private int _LEVEL;
    private int _STATIC_ENCHANT_RATE;
    /// <summary>
    /// Filled only by Read, in file order, so index 0 is the first value stored for this record.
    /// </summary>
    private List<float> _MIN_APPLY_VALUE = new List<float>();
    /// <summary>
    /// Count read from the file just before the values. It equals the list length after a complete
    /// Read, and the Count getters return this field rather than the list size.
    /// </summary>
    private uint _MIN_APPLY_VALUECount;
private List<uint> _propertyIDMIN_APPLY_VALUE = new List<uint>();
    private List<float> _MAX_APPLY_VALUE = new List<float>();
    private uint _MAX_APPLY_VALUECount;
private List<uint> _propertyIDMAX_APPLY_VALUE = new List<uint>();
    /// <summary>
    /// Read passes this value to DatabaseHelper.OnCheckAvailableState. A record whose state fails
    /// that check is still parsed but never enters the table.
    /// </summary>
    private uint _STATE;
    private uint _TYPE;
    private uint _GRADE;
    private List<uint> _APPLY_STAT = new List<uint>();
    private uint _APPLY_STATCount;
private List<uint> _propertyIDAPPLY_STAT = new List<uint>();
    private List<uint> _APPLY_STAT_TYPE = new List<uint>();
    private uint _APPLY_STAT_TYPECount;
private List<uint> _propertyIDAPPLY_STAT_TYPE = new List<uint>();
    private uint _GACHA_GRADE;
    private uint _ACQUIRE_TYPE;
    private uint _ALLOW_ROLE;
    private uint _ALLOW_ATKTYPE;
    private uint _ALLOW_ARMORTYPE;
    private uint _ALLOW_CHARGRADE;
    private uint _SCENARIO;
    /// <summary>
    /// Stays null when the file stores a zero length for it. The same holds for _DESC and _NAME.
    /// </summary>
    string _ICON;
/// <summary>
/// Null until ResolveDependances fills it from _propertyIDUPGRADE_MATERIAL_GROUP.
/// </summary>
private DataMaterialGroup _UPGRADE_MATERIAL_GROUP;
    /// <summary>
    /// Raw ID read from the file. Kept so the reference can be resolved after all tables are
    /// loaded.
    /// </summary>
    private uint _propertyIDUPGRADE_MATERIAL_GROUP;
    /// <summary>
    /// Points to another record in this same table. It is set only by ResolveDependances and is
    /// null if the target ID was not loaded.
    /// </summary>
    private DataEquipment _UPGRADE_ITEM_ID;
    private uint _propertyIDUPGRADE_ITEM_ID;
    string _DESC;
    string _NAME;

    /// <summary>
    /// Number of records in the file header of the last Read. It includes records rejected by the
    /// state check, so it can exceed the dictionary's count, and Unload does not reset it.
    /// </summary>
    private static uint _dataEquipmentCount;

    /// <summary>
    /// Private, so records come into being only inside Read.
    /// </summary>
    private DataEquipment() { }
    /// <summary>
    /// Shared by all lookups. Read uses Add, so a second Read without Unload throws
    /// ArgumentException on the first repeated ID.
    /// </summary>
    private static Dictionary<uint, DataEquipment> _dicDataEquipment = new Dictionary<uint, DataEquipment>();

    ~DataEquipment() { }

    /// <summary>
    /// Converts an enum member name to its numeric ID through EnumHelper.EnumValue, passing
    /// "EQUIPMENT_MAX" as the third argument. Whatever eEquipmentID it returns is cast to uint, so
    /// a negative member such as EQUIPMENT_MAX wraps to 4294967295.
    /// </summary>
    public static uint GetIDByEnumID( string enumID )
    {
        eEquipmentID resultID = (eEquipmentID)EnumHelper.EnumValue( typeof(eEquipmentID), enumID, "EQUIPMENT_MAX" );
        return (uint)resultID;
    }

    /// <summary>
    /// Name-based lookup that chains GetIDByEnumID into GetByID. It returns null whenever the
    /// resulting ID is not in the loaded table.
    /// </summary>
    public static DataEquipment GetByEnumID( string enumID )
    {
        return GetByID( GetIDByEnumID(enumID) );
    }

    /// <summary>
    /// Uses enum formatting. For example, 400043 gives "E_W_AXE_NORMAL_LV1". An ID with no named
    /// member, such as 400547, comes back as its decimal digits "400547".
    /// </summary>
    public static string GetEnumIDByID( uint id )
    {
        return ((eEquipmentID)id).ToString();
    }

    /// <summary>
    /// Returns null for an unknown ID and for a record dropped by the state check. After Unload, it
    /// returns null for every ID.
    /// </summary>
    public static DataEquipment GetByID( uint id )
    {
        if( _dicDataEquipment.ContainsKey( id ) )
        {
            return _dicDataEquipment[id];
        }

        return null;
    }

    /// <summary>
    /// Hands out the live dictionary, not a copy. Changes made by a caller alter the table that
    /// every lookup and ResolveDependances use.
    /// </summary>
    public static Dictionary<uint, DataEquipment> GetDicDataEquipment()
    {
        return _dicDataEquipment;
    }

    /// <summary>
    /// Reports the file header count, not the number of records kept. Use
    /// GetDicDataEquipment().Count for the loaded size.
    /// </summary>
    public static int GetDataCount()
    { 
        return (int)_dataEquipmentCount;
    }

    /// <summary>
    /// Clears only the table. Records still referenced elsewhere keep their resolved links, and
    /// Read must run again before lookups succeed.
    /// </summary>
    public static void Unload()
    {
        _dicDataEquipment.Clear();
    }


    public uint GetID() { return this._ID;}
public int GetLEVEL() { return this._LEVEL;}
public int GetSTATIC_ENCHANT_RATE() { return this._STATIC_ENCHANT_RATE;}
/// <summary>
/// The index must be in 0 to GetMIN_APPLY_VALUECount() - 1. Otherwise the List indexer throws
/// ArgumentOutOfRangeException. The same rule holds for the other indexed getters.
/// </summary>
public float GetMIN_APPLY_VALUE(int index){ return _MIN_APPLY_VALUE[index];}
/// <summary>
/// Each of the four arrays has its own count from the file. Nothing here checks that the MIN, MAX,
/// APPLY_STAT and APPLY_STAT_TYPE counts agree, so bound each loop by the matching count.
/// </summary>
public int GetMIN_APPLY_VALUECount() {return (int)_MIN_APPLY_VALUECount;}
public float GetMAX_APPLY_VALUE(int index){ return _MAX_APPLY_VALUE[index];}
public int GetMAX_APPLY_VALUECount() {return (int)_MAX_APPLY_VALUECount;}
public uint GetSTATE() { return this._STATE;}
public uint GetTYPE() { return this._TYPE;}
public uint GetGRADE() { return this._GRADE;}
public uint GetAPPLY_STAT(int index){ return _APPLY_STAT[index];}
public int GetAPPLY_STATCount() {return (int)_APPLY_STATCount;}
public uint GetAPPLY_STAT_TYPE(int index){ return _APPLY_STAT_TYPE[index];}
public int GetAPPLY_STAT_TYPECount() {return (int)_APPLY_STAT_TYPECount;}
public uint GetGACHA_GRADE() { return this._GACHA_GRADE;}
public uint GetACQUIRE_TYPE() { return this._ACQUIRE_TYPE;}
public uint GetALLOW_ROLE() { return this._ALLOW_ROLE;}
public uint GetALLOW_ATKTYPE() { return this._ALLOW_ATKTYPE;}
public uint GetALLOW_ARMORTYPE() { return this._ALLOW_ARMORTYPE;}
public uint GetALLOW_CHARGRADE() { return this._ALLOW_CHARGRADE;}
public uint GetSCENARIO() { return this._SCENARIO;}
/// <summary>
/// Returns the stored UTF-8 text unchanged, without localization. It may be null.
/// </summary>
public string GetICON() { return this._ICON;}

/// <summary>
/// Null until ResolveDependances has run. After that, it is whatever DataMaterialGroup.GetByID
/// returned for the stored ID.
/// </summary>
public DataMaterialGroup GetUPGRADE_MATERIAL_GROUP()
{
    return _UPGRADE_MATERIAL_GROUP;
}
/// <summary>
/// Null before ResolveDependances, and afterwards null when the stored ID has no loaded record.
/// Following this link repeatedly walks a chain of records.
/// </summary>
public DataEquipment GetUPGRADE_ITEM_ID()
{
    return _UPGRADE_ITEM_ID;
}



/// <summary>
/// Passes the stored text through DatabaseHelper.OnLocalization on every call, so the result
/// follows the current localization rather than load time. The stored value may be null.
/// </summary>
public string GetDESC()
{
    return DatabaseHelper.OnLocalization( _DESC );
}


/// <summary>
/// Localized the same way as GetDESC, on each call.
/// </summary>
public string GetNAME()
{
    return DatabaseHelper.OnLocalization( _NAME );
}


    /// <summary>
    /// Parses a block of records from the reader's current position. It reads a uint record count,
    /// then the records back to back. Fields must be read in exactly this order and width, because
    /// the format has no tags; reading one field too few or too many shifts every later value.
    /// BinaryReader reads little-endian, so 4 bytes per uint, int and float. The method returns
    /// true whenever it finishes. A short or cut stream surfaces as an exception from BinaryReader,
    /// and records added before the failure stay in the table.
    /// </summary>
    public static bool Read(BinaryReader fileStream)
    {
        // Stored before the loop, so GetDataCount reflects the header even if parsing fails
        // partway.
        _dataEquipmentCount = fileStream.ReadUInt32();
        UnityEngine.Debug.Log("[DataFile]EquipmentCount : " + _dataEquipmentCount);
        // A count of zero reads nothing more and leaves the table as it was.
        for( int i = 0; i < _dataEquipmentCount; ++i ) {
            // Every instance gets fresh lists from the field initializers, so records never share
            // arrays.
            DataEquipment inst = new DataEquipment();
            // Fixed scalar header in this order: ID, LEVEL, STATIC_ENCHANT_RATE (signed), then
            // nine unsigned fields STATE through SCENARIO.
            inst._ID = fileStream.ReadUInt32();
            inst._LEVEL = fileStream.ReadInt32();
            inst._STATIC_ENCHANT_RATE = fileStream.ReadInt32();
            inst._STATE = fileStream.ReadUInt32();
            inst._TYPE = fileStream.ReadUInt32();
            inst._GRADE = fileStream.ReadUInt32();
            inst._GACHA_GRADE = fileStream.ReadUInt32();
            inst._ACQUIRE_TYPE = fileStream.ReadUInt32();
            inst._ALLOW_ROLE = fileStream.ReadUInt32();
            inst._ALLOW_ATKTYPE = fileStream.ReadUInt32();
            inst._ALLOW_ARMORTYPE = fileStream.ReadUInt32();
            inst._ALLOW_CHARGRADE = fileStream.ReadUInt32();
            inst._SCENARIO = fileStream.ReadUInt32();
            // These three uints are read and discarded. They must still be consumed, or the array
            // counts below would be taken from the wrong bytes.
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            fileStream.ReadUInt32();
            

            // Each array is stored as a uint count followed by that many 4-byte values. For
            // example, a count of 2 consumes 4 + 8 = 12 bytes.
            inst._MIN_APPLY_VALUECount = fileStream.ReadUInt32();
            if( 0 != inst._MIN_APPLY_VALUECount )
            for( int j = 0; j < inst._MIN_APPLY_VALUECount; ++j ) {
                float _min_apply_value = fileStream.ReadSingle();
                inst._MIN_APPLY_VALUE.Add(_min_apply_value);
            }

            inst._MAX_APPLY_VALUECount = fileStream.ReadUInt32();
            if( 0 != inst._MAX_APPLY_VALUECount )
            for( int j = 0; j < inst._MAX_APPLY_VALUECount; ++j ) {
                float _max_apply_value = fileStream.ReadSingle();
                inst._MAX_APPLY_VALUE.Add(_max_apply_value);
            }

            // APPLY_STAT and APPLY_STAT_TYPE hold uints with the same count-then-values layout as
            // the float arrays above.
            inst._APPLY_STATCount = fileStream.ReadUInt32();
            if( 0 != inst._APPLY_STATCount )
            for( int j = 0; j < inst._APPLY_STATCount; ++j ) {
                uint _apply_stat = fileStream.ReadUInt32();
                inst._APPLY_STAT.Add(_apply_stat);
            }

            inst._APPLY_STAT_TYPECount = fileStream.ReadUInt32();
            if( 0 != inst._APPLY_STAT_TYPECount )
            for( int j = 0; j < inst._APPLY_STAT_TYPECount; ++j ) {
                uint _apply_stat_type = fileStream.ReadUInt32();
                inst._APPLY_STAT_TYPE.Add(_apply_stat_type);
            }


        
            // Strings are length-prefixed, and the length includes one trailing byte. For a length
            // of 6, five bytes are decoded as UTF-8 and the sixth is skipped. A length of 0 reads
            // nothing and leaves the field null.
            int iLength = (int)fileStream.ReadUInt32();
            if ( 0 < iLength )
            {
                // Excludes the trailing byte so it does not end up inside the decoded string.
                byte[] szValues = fileStream.ReadBytes(iLength - 1);
                // Consumes the trailing byte so the next field starts at the right place.
                fileStream.ReadByte();
                inst._ICON =  System.Text.Encoding.UTF8.GetString(szValues);
            }//end if

            uint id = 0;

            // Link targets are stored as IDs here and resolved later, because the target record
            // may appear later in this file or in another table.
            id = fileStream.ReadUInt32();
            inst._propertyIDUPGRADE_MATERIAL_GROUP = id;
            
            id = fileStream.ReadUInt32();
            inst._propertyIDUPGRADE_ITEM_ID = id;
            
            // DESC and NAME follow with the same length-prefixed layout as ICON.
            iLength = (int)fileStream.ReadUInt32();
            if ( 0 < iLength )
            {
                byte[] szValues = fileStream.ReadBytes(iLength - 1);
                fileStream.ReadByte();
                inst._DESC =  System.Text.Encoding.UTF8.GetString(szValues);
            }//end if
            iLength = (int)fileStream.ReadUInt32();
            if ( 0 < iLength )
            {
                byte[] szValues = fileStream.ReadBytes(iLength - 1);
                fileStream.ReadByte();
                inst._NAME =  System.Text.Encoding.UTF8.GetString(szValues);
            }//end if

            // The filter is applied only after the whole record has been read, so a rejected
            // record still advances the stream by its full size.
            if (DatabaseHelper.OnCheckAvailableState(inst._STATE))
            {
                // Add throws ArgumentException if the file contains the same ID twice among
                // records that pass the state check.
                _dicDataEquipment.Add(inst._ID, inst);
            }//end if
         }//end for

        return true;
    }

    /// <summary>
    /// Second loading step. Call it after Read has filled the table, because each link is looked up
    /// by ID at call time. A record whose target is missing or was filtered out gets a null link,
    /// and a stored ID of 0 resolves to null unless a record with ID 0 exists. It only sets fields
    /// on existing values and never adds or removes keys, so changing records while enumerating the
    /// dictionary is allowed. Running it again recomputes every link from the stored IDs.
    /// </summary>
    public static void ResolveDependances()
    {
        foreach (KeyValuePair<uint, DataEquipment> pair in _dicDataEquipment)
        {
            uint id = 0;
            DataEquipment inst = pair.Value;

            id = inst._propertyIDUPGRADE_MATERIAL_GROUP;
            // Resolved through DataMaterialGroup.GetByID, so the result depends on what that table
            // holds when this runs.
            inst._UPGRADE_MATERIAL_GROUP = DataMaterialGroup.GetByID(id);
            id = inst._propertyIDUPGRADE_ITEM_ID;
            // Resolved against this same dictionary. A record may end up linked to itself if its
            // stored ID equals its own.
            inst._UPGRADE_ITEM_ID = DataEquipment.GetByID(id);
        }//end foreach
    }
}
