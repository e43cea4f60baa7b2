/*
 * Loads a table of skill records from a binary stream and serves them by numeric ID. Read parses
 * every record in a fixed field order and keeps only those whose state passes
 * DatabaseHelper.OnCheckAvailableState, storing them in one static dictionary shared by all
 * callers. Sub-skill and material-group references are first stored as raw IDs with null
 * placeholders, and ResolveDependances later swaps in the objects, so it must run after Read (and
 * after the material-group table is loaded) for those getters to return anything. The eSkillID
 * enum lets callers move between a skill's symbolic name and its numeric ID.
 */
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One immutable skill record. Instances are built only inside Read, because the constructor is
/// private, and all fields are set there. Apart from the reference lists that ResolveDependances
/// fills, nothing changes a record after loading.
/// </summary>
public class DataSkill
{
  /// <summary>
  /// Symbolic names for skill IDs, used by GetIDByEnumID and GetEnumIDByID. Values are not in
  /// numeric order and some numbers are skipped, so do not derive an ID from a member's position. A
  /// name here does not guarantee that a record with that ID was loaded.
  /// </summary>
  public enum eSkillID : int
  {
    SKILL1_RACHEL0 = 310001,
    SKILL1_BATHORY0 = 310002,
    SKILL1_RERA0 = 310003,
    SKILL1_XIAKHAN0 = 310004,
    SKILL1_BARAKA0 = 310005,
    SKILL1_YELLOWHOOD_TANK_T = 310006,
    SKILL1_YELLOWHOOD_CLOSE_T = 310007,
    SKILL1_YELLOWHOOD_RANGE_T = 310008,
    SKILL1_YELLOWHOOD_VINIT_BOSS = 320006,
    SKILL1_TREASUREHUNTER_BUCK_BOSS = 320007,
    SKILL1_GOLDFINGER_OTARD_BOSS = 320008,
    SKILL1_ROMAN_DAVIDJOHNSON_BOSS = 320009,
    SKILL1_BLACKFISH_REEDMARIE_BOSS = 320010,
    SKILL1_SAINTWEST_VERBANUS_BOSS = 320011,
    SKILL1_GREEN_SABRINA_BOSS = 320012,
    SKILL1_MIST_ADAMS_BOSS = 320013,
    SKILL1_FROSTI_BROKKR_BOSS = 320014,
    SKILL1_SWESCAPEARMY_LUKE_BOSS = 320015,
    SKILL1_BONGKOOS_BOSS = 320016,
    SKILL1_GARP_BOSS = 320017,
    SKILL1_SAINTWEST_BALLARD_BOSS = 320018,
    SKILL1_LIECHTENSTEIN_BOSS = 320019,
    SKILL1_MAHAR_BOSS = 320020,
    SKILL1_SPOOKY_BOSS = 320021,
    SKILL1_BAILEYSH_BOSS = 320023,
    SKILL1_DUNCAN_BOSS = 320024,
    SKILL1_EMMA_BOSS = 320025,
    SKILL1_BENTEN_BOSS = 320026,
    SKILL1_YAO_BOSS = 320027,
    SKILL1_TANTALO_BOSS = 320028,
    SKILL1_RISIS_BOSS = 320029,
    SKILL1_RERAOGER_BOSS = 320030,
    SKILL1_LEGER_BOSS = 320031,
    SKILL1_LEPIN_BOSS = 320032,
    SKILL01_DEGAS_BOSS = 320033,
    SKILL01_ALICE_BOSS = 320034,
    SKILL01_OBELIA_BOSS = 320035,
    SKILL01_PATRA_BOSS = 320036,
    SKILL01_LUCIFER_BOSS = 320037,
    GUILD_BOSS_ALL_02 = 300001,
    GUILD_BOSS_MON_01 = 300002,
    GUILD_BOSS_TUE_01 = 300003,
    GUILD_BOSS_WED_01 = 300004,
    GUILD_BOSS_WED_01_LINK = 300005,
    GUILD_BOSS_THU_01 = 300006,
    GUILD_BOSS_FRI_01 = 300007,
    GUILD_BOSS_SAT_01 = 300008,
    GUILD_BOSS_SUN_01 = 300009,
    GUILD_BOSS_SUN_03 = 300010,
    GUILD_BOSS_STUN = 300011,
    GUILD_BOSS_BURN = 300012,
    ATTACK_CA_01 = 300013,
    ATTACK_CA_02 = 300014,
    ATTACK_CA_03 = 300015,
    ATTACK_CA_04 = 300016,
    ATTACK_CA_05 = 300017,
    ATTACK_CA_06 = 300018,
    ATTACK_CD_01 = 300019,
    ATTACK_CD_02 = 300020,
    ATTACK_CD_03 = 300021,
    ATTACK_CD_04 = 300022,
    ATTACK_CD_05 = 300023,
    ATTACK_CD_06 = 300024,
    HEALING_A_01 = 300025,
    HEALING_A_03 = 300026,
    HEALING_A_04 = 300027,
    HEALING_A_06 = 300028,
    HEALING_CB_01 = 300029,
    HEALING_CB_03 = 300030,
    HEALING_CB_04 = 300031,
    HEALING_CB_06 = 300032,
    HEALING_CA_01 = 300033,
    HEALING_CA_03 = 300034,
    HEALING_CA_04 = 300035,
    HEALING_CA_06 = 300036,
    HEALING_CD_01 = 300037,
    HEALING_CD_03 = 300038,
    HEALING_CD_04 = 300039,
    HEALING_CD_06 = 300040,
    SPECIALBUFF_A_ME_01 = 300041,
    SPECIALBUFF_A_ME_02 = 300042,
    SPECIALBUFF_A_ME_03 = 300043,
    SPECIALBUFF_A_ME_04 = 300044,
    SPECIALBUFF_A_ME_05 = 300045,
    SPECIALBUFF_A_ME_06 = 300046,
    SPECIALBUFF_A_ALLY_01 = 300047,
    SPECIALBUFF_A_ALLY_02 = 300048,
    SPECIALBUFF_A_ALLY_03 = 300049,
    SPECIALBUFF_A_ALLY_04 = 300050,
    SPECIALBUFF_A_ALLY_05 = 300051,
    SPECIALBUFF_A_ALLY_06 = 300052,
    SPECIALBUFF_CB_ME_01 = 300053,
    SPECIALBUFF_CB_ME_02 = 300054,
    SPECIALBUFF_CB_ME_03 = 300055,
    SPECIALBUFF_CB_ME_04 = 300056,
    SPECIALBUFF_CB_ME_05 = 300057,
    SPECIALBUFF_CB_ME_06 = 300058,
    SPECIALBUFF_CB_ALLY_01 = 300059,
    SPECIALBUFF_CB_ALLY_02 = 300060,
    SPECIALBUFF_CB_ALLY_03 = 300061,
    SPECIALBUFF_CB_ALLY_04 = 300062,
    SPECIALBUFF_CB_ALLY_05 = 300063,
    SPECIALBUFF_CB_ALLY_06 = 300064,
    SPECIALBUFF_CA_ME_01 = 300065,
    SPECIALBUFF_CA_ME_02 = 300066,
    SPECIALBUFF_CA_ME_03 = 300067,
    SPECIALBUFF_CA_ME_04 = 300068,
    SPECIALBUFF_CA_ME_05 = 300069,
    SPECIALBUFF_CA_ME_06 = 300070,
    SPECIALBUFF_CA_ALLY_01 = 300071,
    SPECIALBUFF_CA_ALLY_02 = 300072,
    SPECIALBUFF_CA_ALLY_03 = 300073,
    SPECIALBUFF_CA_ALLY_04 = 300074,
    SPECIALBUFF_CA_ALLY_05 = 300075,
    SPECIALBUFF_CA_ALLY_06 = 300076,
    SPECIALBUFF_CD_ME_01 = 300077,
    SPECIALBUFF_CD_ME_02 = 300078,
    SPECIALBUFF_CD_ME_03 = 300079,
    SPECIALBUFF_CD_ME_04 = 300080,
    SPECIALBUFF_CD_ME_05 = 300081,
    SPECIALBUFF_CD_ME_06 = 300082,
    SPECIALBUFF_CD_ALLY_01 = 300083,
    SPECIALBUFF_CD_ALLY_02 = 300084,
    SPECIALBUFF_CD_ALLY_03 = 300085,
    SPECIALBUFF_CD_ALLY_04 = 300086,
    SPECIALBUFF_CD_ALLY_05 = 300087,
    SPECIALBUFF_CD_ALLY_06 = 300088,
    SHIELD_A_ME_01 = 300089,
    SHIELD_A_ALLY_01 = 300090,
    SHIELD_A_ALLY_02 = 300091,
    SHIELD_CB_ME_01 = 300092,
    SHIELD_CB_ALLY_01 = 300093,
    SHIELD_CB_ALLY_02 = 300094,
    SHIELD_CA_ME_01 = 300095,
    SHIELD_CA_ALLY_01 = 300096,
    SHIELD_CA_ALLY_02 = 300097,
    SHIELD_CD_ME_01 = 300098,
    SHIELD_CD_ALLY_01 = 300099,
    SHIELD_CD_ALLY_02 = 300100,
    UTILITY_A_01 = 300101,
    UTILITY_A_02 = 300102,
    UTILITY_CB_01 = 300103,
    UTILITY_CB_02 = 300104,
    UTILITY_CA_01 = 300105,
    UTILITY_CA_02 = 300106,
    UTILITY_CD_01 = 300107,
    UTILITY_CD_02 = 300108,
    UTILITY_A_11 = 300109,
    UTILITY_A_12 = 300110,
    UTILITY_CB_11 = 300111,
    UTILITY_CB_12 = 300112,
    UTILITY_CA_11 = 300113,
    UTILITY_CA_12 = 300114,
    UTILITY_CD_11 = 300115,
    UTILITY_CD_12 = 300116,
    CC_CB_01 = 300117,
    CC_CB_02 = 300118,
    CC_CB_03 = 300119,
    CC_CB_04 = 300120,
    CC_CB_05 = 300121,
    CC_CB_06 = 300122,
    CC_CB_07 = 300123,
    CC_CB_08 = 300124,
    CC_CB_09 = 300125,
    CC_CB_10 = 300126,
    CC_CB_10_LINK = 300127,
    CC_CB_11 = 300128,
    CC_CB_11_LINK = 300129,
    CC_CA_01 = 300130,
    CC_CA_02 = 300131,
    CC_CA_03 = 300132,
    CC_CA_04 = 300133,
    CC_CA_05 = 300134,
    CC_CA_06 = 300135,
    CC_CA_07 = 300136,
    CC_CA_08 = 300137,
    CC_CA_09 = 300138,
    CC_CA_10 = 300139,
    CC_CA_10_LINK = 300140,
    CC_CA_11 = 300141,
    CC_CA_11_LINK = 300142,
    CC_CD_01 = 300143,
    CC_CD_02 = 300144,
    CC_CD_03 = 300145,
    CC_CD_04 = 300146,
    CC_CD_05 = 300147,
    CC_CD_06 = 300148,
    CC_CD_07 = 300149,
    CC_CD_08 = 300150,
    CC_CD_09 = 300151,
    CC_CD_10 = 300152,
    CC_CD_10_LINK = 300153,
    CC_CD_11 = 300154,
    CC_CD_11_LINK = 300155,
    NATION_COMMON_LV10 = 300156,
    NATION_COMMON_LV15 = 300157,
    NATION_COMMON_LV20 = 300158,
    NATION_COMMON_LV25 = 300159,
    NATION_COMMON_LV35 = 300160,
    NATION_COMMON_LV40 = 300161,
    NATION_COMMON_LV45 = 300162,
    NATION_COMMON_LV50 = 300163,
    NATION_COMMON_LV60 = 300164,
    NATION_COMMON_LV65 = 300165,
    NATION_COMMON_LV70 = 300166,
    NATION_COMMON_LV75 = 300167,
    NATION_ATTACK_LV30 = 300168,
    NATION_ATTACK_LV55 = 300169,
    NATION_ATTACK_LV80 = 300170,
    NATION_DEFENDE_LV30 = 300171,
    NATION_DEFENDE_LV55 = 300172,
    NATION_DEFENDE_LV80 = 300173,
    NATION_DEBUFF_LV30 = 300174,
    NATION_DEBUFF_LV55 = 300175,
    NATION_DEBUFF_LV80 = 300176,
    NATION_HYBRID_LV30 = 300177,
    NATION_HYBRID_LV55 = 300178,
    NATION_HYBRID_LV80 = 300179,
    NATION_SUPPORT_LV30 = 300180,
    NATION_SUPPORT_LV55 = 300181,
    NATION_SUPPORT_LV80 = 300182,
    CC_STUN = 300183,
    CC_PARALYSIS = 300184,
    CC_OBLIVION = 300185,
    CC_SILENCE = 300186,
    CC_FREEZING = 300187,
    CC_FIXED = 300188,
    CC_SLEEP = 300189,
    CC_BLINDNESS = 300190,
    CC_BLEEDING = 300191,
    CC_POISONING = 300192,
    CC_BURN = 300193,
    CC_SLOW = 300194,
    CC_BERSERK = 300195,
    BUFF_DEFEND = 300196,
    SKILL1_YELLOWHOOD_TANK = 300197,
    SKILL1_YELLOWHOOD_CLOSE = 300198,
    SKILL1_YELLOWHOOD_RANGE = 300199,
    SKILL1_YELLOWHOOD_HEAL = 300200,
    SKILL1_YELLOWHOOD_MAGIC = 300201,
    SKILL1_YELLOWHOOD_VINIT = 300202,
    SKILL1_TREASUREHUNTER_TANK = 300203,
    SKILL1_TREASUREHUNTER_CLOSE = 300204,
    SKILL1_TREASUREHUNTER_RANGE = 300205,
    SKILL1_TREASUREHUNTER_HEAL = 300206,
    SKILL1_TREASUREHUNTER_MAGIC = 300207,
    SKILL1_TREASUREHUNTER_BUCK = 300208,
    SKILL1_GOLDFINGER_TANK = 300209,
    SKILL1_GOLDFINGER_CLOSE = 300210,
    SKILL1_GOLDFINGER_RANGE = 300211,
    SKILL1_GOLDFINGER_HEAL = 300212,
    SKILL1_GOLDFINGER_MAGIC = 300213,
    SKILL1_GOLDFINGER_OTARD = 300214,
    SKILL1_GOLDFINGER_OTARD_LINK1 = 300215,
    SKILL1_ROMAN_TANK = 300216,
    SKILL1_ROMAN_CLOSE = 300217,
    SKILL1_ROMAN_RANGE = 300218,
    SKILL1_ROMAN_HEAL = 300219,
    SKILL1_ROMAN_MAGIC = 300220,
    SKILL1_ROMAN_DAVIDJOHNSON = 300221,
    SKILL1_SWESCAPEARMY_TANK = 300222,
    SKILL1_SWESCAPEARMY_CLOSE = 300223,
    SKILL1_SWESCAPEARMY_RANGE = 300224,
    SKILL1_SWESCAPEARMY_HEAL = 300225,
    SKILL1_SWESCAPEARMY_MAGIC = 300226,
    SKILL1_SWESCAPEARMY_LUKE = 300227,
    SKILL1_BLACKFISH_TANK = 300228,
    SKILL1_BLACKFISH_CLOSE = 300229,
    SKILL1_BLACKFISH_RANGE = 300230,
    SKILL1_BLACKFISH_HEAL = 300231,
    SKILL1_BLACKFISH_MAGIC = 300232,
    SKILL1_BLACKFISH_REEDMARIE = 300233,
    SKILL1_SAINTWEST_TANK = 300234,
    SKILL1_SAINTWEST_CLOSE = 300235,
    SKILL1_SAINTWEST_RANGE = 300236,
    SKILL1_SAINTWEST_HEAL = 300237,
    SKILL1_SAINTWEST_MAGIC = 300238,
    SKILL1_SAINTWEST_VERBANUS = 300239,
    SKILL1_SAINTWEST_BALLARD = 300240,
    SKILL1_GREEN_TANK = 300241,
    SKILL1_GREEN_CLOSE = 300242,
    SKILL1_GREEN_RANGE = 300243,
    SKILL1_GREEN_HEAL = 300244,
    SKILL1_GREEN_MAGIC = 300245,
    SKILL1_GREEN_SABRINA = 300246,
    SKILL1_MIST_TANK = 300247,
    SKILL1_MIST_CLOSE = 300248,
    SKILL1_MIST_RANGE = 300249,
    SKILL1_MIST_HEAL = 300250,
    SKILL1_MIST_ADAMS = 300251,
    SKILL1_FROSTI_TANK = 300252,
    SKILL1_FROSTI_CLOSE = 300253,
    SKILL1_FROSTI_RANGE = 300254,
    SKILL1_FROSTI_HEAL = 300255,
    SKILL1_FROSTI_MAGIC = 300256,
    SKILL1_FROSTI_BROKKR = 300257,
    SKILL1_BERNADETTE = 300258,
    SKILL1_DRYAD = 300259,
    SKILL1_NERO = 300260,
    SKILL1_GRYPHONHEAVYCOMMANDER = 300261,
    SKILL1_MAGI = 300262,
    SKILL1_RACHEL = 300263,
    SKILL1_BATHORY = 300264,
    SKILL1_RERA = 300265,
    SKILL1_XIAKHAN = 300266,
    SKILL1_BARAKA = 300267,
    SKILL1_LIECHTENSTEIN = 300268,
    SKILL1_TANTALO = 300269,
    SKILL1_RERAOGER = 300270,
    SKILL1_YAO = 300271,
    SKILL1_BENTEN = 300272,
    SKILL1_BENTEN_LINK1 = 300273,
    SKILL1_DUNCAN = 300274,
    SKILL1_GARP = 300275,
    SKILL1_MAHAR = 300276,
    SKILL1_SPOOKY = 300277,
    SKILL1_BONGKOOS = 300278,
    SKILL1_RISIS = 300279,
    SKILL1_BAILEYSH = 300280,
    SKILL1_BAILEYSH_LINK = 300281,
    SKILL1_EMMA = 300282,
    SKILL1_EMMA_LINK1 = 300283,
    SKILL1_EMMA_LINK2 = 300284,
    SKILL1_LEPIN = 300285,
    SKILL1_LEGER = 300286,
    SKILL2_PALADIN = 300287,
    SKILL2_WARRIOR = 300288,
    SKILL2_KNIGHT = 300289,
    SKILL2_GLADIATOR = 300290,
    SKILL2_BERSERKER = 300291,
    SKILL2_LANCER = 300292,
    SKILL2_CLERIC = 300293,
    SKILL2_PRIEST = 300294,
    SKILL2_WIZARD = 300295,
    SKILL2_SORCERER = 300296,
    SKILL2_ROGUE = 300297,
    SKILL2_ARCHER = 300298,
    SKILL2_GUNNER = 300299,
    SKILL3_KNOCKBACK = 300300,
    SKILL3_STUN = 300301,
    SKILL3_COMBO = 300302,
    SKILL3_EMMA = 300303,
    SKILL3_EMMA_LINK = 300304,
    SKILL3_LEGER = 300305,
    SKILL3_LEGER_LINK = 300306,
    SKILL3_LEPIN = 300307,
    SKILL3_LEPIN_LINK = 300308,
    SKILL3_LESJOURS = 300309,
    SKILL3_LESJOURS_LINK = 300310,
    SKILL3_TREASUREHUNTER03 = 300311,
    SKILL3_TREASUREHUNTER03_LINK = 300312,
    SKILL3_GRYPHONLIGHTHEALER02 = 300313,
    SKILL3_GRYPHONLIGHTHEALER02_LINK = 300314,
    SKILL3_ROMAN08 = 300315,
    SKILL3_ROMAN08_LINK = 300316,
    SKILL3_GRYPHONLIGHTHEALER03 = 300317,
    SKILL3_GRYPHONLIGHTHEALER03_LINK = 300318,
    SKILL3_BLACKFISH01 = 300319,
    SKILL3_BLACKFISH01_LINK = 300320,
    SKILL3_SWREGULARARMY05 = 300321,
    SKILL3_SWREGULARARMY05_LINK = 300322,
    SKILL3_GREENARMY03 = 300323,
    SKILL3_GREENARMY03_LINK = 300324,
    SKILL3_PENCILER01 = 300325,
    SKILL3_PENCILER01_LINK = 300326,
    SKILL3_GRYPHONLIGHTHEALER01 = 300327,
    SKILL3_GRYPHONLIGHTHEALER01_LINK = 300328,
    SKILL3_RERA = 300329,
    SKILL3_SPOOKY = 300330,
    SKILL3_BONGKOOS = 300331,
    SKILL3_RISIS = 300332,
    SKILL3_VINIT = 300333,
    SKILL3_YELLOWHOOD10 = 300334,
    SKILL3_TREASUREHUNTER08 = 300335,
    SKILL3_GOLDFINGER01 = 300336,
    SKILL3_ROMAN04 = 300337,
    SKILL3_SWESCAPEARMY02 = 300338,
    SKILL3_KINBERRA = 300339,
    SKILL3_SWREGULARARMY02 = 300340,
    SKILL3_GREENARMY01 = 300341,
    SKILL3_MIST01 = 300342,
    SKILL3_MARINOSARMY01 = 300343,
    SKILL3_BATHORY = 300344,
    SKILL3_BAILEYSH = 300345,
    SKILL3_BERNADETTE = 300346,
    SKILL3_DRYAD = 300347,
    SKILL3_MAGI = 300348,
    SKILL3_GRETEL = 300349,
    SKILL3_TREASUREHUNTER01 = 300350,
    SKILL3_MINNEA = 300351,
    SKILL3_ROMAN01 = 300352,
    SKILL3_SWESCAPEARMY05 = 300353,
    SKILL3_BLACKFISH03 = 300354,
    SKILL3_SWREGULARARMY04 = 300355,
    SKILL3_RAMEUMEU01 = 300356,
    SKILL3_FROSTIARMY03 = 300357,
    SKILL4_HUMAN = 300358,
    SKILL4_FAIRY = 300359,
    SKILL4_ELF = 300360,
    SKILL4_ELF_LINK = 300361,
    SKILL4_MINOTAUR = 300362,
    SKILL4_GOBLIN = 300363,
    SKILL4_OGRE = 300364,
    SKILL4_ORC = 300365,
    SKILL4_GNOLL = 300366,
    SKILL4_LIZARDMAN = 300367,
    SKILL4_GARGOYLE = 300368,
    SKILL4_UNDEAD = 300369,
    SKILL4_HARPY = 300370,
    SKILL4_HARPY_LINK = 300371,
    SKILL4_VANGA = 300372,
    SKILL4_WEREWOLF = 300373,
    SKILL4_GRYPHON = 300374,
    SKILL4_DWARF = 300375,
    PARTYSKILL_01 = 300376,
    PARTYSKILL_02 = 300377,
    PARTYSKILL_03 = 300378,
    PARTYSKILL_04 = 300379,
    PARTYSKILL_05 = 300380,
    PARTYSKILL_06 = 300381,
    PARTYSKILL_07 = 300382,
    PARTYSKILL_08 = 300383,
    PARTYSKILL_09 = 300384,
    PARTYSKILL_10 = 300385,
    SKILL1_ARGEN = 300386,
    SKILL3_ARGEN = 300387,
    SKILL1_SCARLET = 300388,
    SKILL3_SCARLET = 300389,
    SKILL3_MAHAR = 300390,
    SKILL1_YAO_LINK = 300391,
    SKILL1_BARAKA_LINK1 = 300392,
    SKILL1_LEPIN_LINK = 300393,
    SKILL1_SAINTWEST_BALLARD_LINK1 = 300394,
    SKILL1_SAINTWEST_BALLARD_LINK2 = 300395,
    SKILL1_LEGER_LINK = 300396,
    SKILL1_LUNA = 300397,
    SKILL1_LUNA_LINK = 300398,
    SKILL3_LUNA = 300399,
    SKILL3_LUNA_LINK = 300400,
    SKILL1_DOGULI = 300401,
    SKILL1_HONEYROYAL = 300402,
    SKILL1_MONTA = 300403,
    SKILL1_PERU = 300404,
    SKILL1_HANSEL = 300405,
    SKILL1_TOPACK = 300406,
    SKILL1_ANSTED = 300407,
    SKILL1_VENATO = 300408,
    SKILL1_OPA = 300409,
    SKILL1_NIGRUM = 300410,
    SKILL1_LOUDOVI = 300411,
    SKILL1_VEHEMENS = 300412,
    SKILL1_RISSUE = 300413,
    SKILL1_FORTIOR = 300414,
    SKILL1_CYBELE = 300415,
    SKILL3_HONEYROYAL = 300416,
    SKILL3_HANSEL = 300417,
    SKILL3_HANSEL_LINK = 300418,
    SKILL3_ANSTED = 300419,
    SKILL3_VENATO = 300420,
    SKILL3_NIGRUM = 300421,
    SKILL3_NIGRUM_LINK = 300422,
    SKILL3_LOUDOVI = 300423,
    SKILL3_VEHEMENS = 300424,
    SKILL3_CYBELE = 300425,
    SKILL3_CYBELE_LINK = 300426,
    SKILL1_PETER = 300427,
    SKILL1_SEAL = 300428,
    SKILL1_TENEBRIS = 300429,
    SKILL1_NERIS = 300430,
    SKILL1_PUMKIN = 300431,
    SKILL3_TENEBRIS = 300432,
    SKILL3_PUMKIN = 300433,
    SKILL01_KLEEYU = 300434,
    SKILL01_PHOENIX = 300435,
    SKILL01_SPICA = 300436,
    SKILL01_LOTTO = 300437,
    SKILL01_CAIN = 300438,
    SKILL01_WOLFF = 300439,
    SKILL01_LABIRIN = 300440,
    SKILL01_RAUL = 300441,
    SKILL01_RAMA = 300442,
    SKILL01_BELINDA = 300443,
    SKILL01_DEGAS = 300444,
    SKILL01_DEGAS_LINK = 300445,
    SKILL01_ALICE = 300446,
    SKILL01_OBELIA = 300447,
    SKILL01_PATRA = 300448,
    SKILL01_LUCIFER = 300449,
    SKILL01_LUCIFER_LINK = 300450,
    SKILL03_PHOENIX = 300451,
    SKILL03_SPICA = 300452,
    SKILL03_LOTTO = 300453,
    SKILL03_LOTTO_LINK = 300454,
    SKILL03_LABIRIN = 300455,
    SKILL03_BELINDA = 300456,
    SKILL03_BELINDA_LINK = 300457,
    SKILL03_ALICE = 300458,
    SKILL03_OBELIA = 300459,
    SKILL03_OBELIA_LINK = 300460,
    SKILL03_PATRA = 300461,
    SKILL01_HORAN = 300462,
    SKILL03_HORAN = 300463,
    SKILL2_GLADIATOR02 = 300464,
    SKILL4_DRAGON = 300465,
    SKILL4_DEVIL = 300466,
    SKILL3_TANTALO = 300467,
    SKILL1_RACHEL_LINK = 300468,
    SKILL01_IO = 300469,
    SKILL03_IO = 300470,
    SKILL01_ASTEA = 300471,
    SKILL01_ASTEA_LINK = 300472,
    SKILL03_ASTEA = 300473,
    SKILL01_DRACULA = 300474,
    SKILL03_DRACULA = 300475,
    SKILL03_DRACULA_LINK = 300476,
    SKILL4_VAMPIRE = 300477,
    SKILL01_GALAGOS = 300478,
    SKILL03_GALAGOS = 300479,
    SKILL01_ARACHNE = 300480,
    SKILL03_ARACHNE = 300481,
    /// <summary>
    /// The only negative member. Cast to uint, as GetIDByEnumID does, -1 becomes 4294967295, so a
    /// lookup that ends at this member finds nothing unless a record carries that ID.
    /// </summary>
    SKILL_MAX = -1,
  }
  /// <summary>
  /// Key of the record in the static dictionary. Read adds it with Dictionary.Add, so two available
  /// records with the same ID make Read throw.
  /// </summary>
  private uint _ID;
  private int _ADD_TARGET_NUM;
  private bool _DEPENDENCE;
  private bool _IGNORE_DEFENCE;
  private bool _IS_EFFECT_FOLLOW_SOCKET;
  private float _OCCUR_COOLTIME;
  private float _OCCUR_WAITING_TIME;
  private float _OCCUR_RATE;
  private float _OCCUR_DELAY;
  private float _HIT_RATE;
  private float _TARGET_RANGE;
  private float _COMPARE_VALUE;
  private float _DURATION_TIME;
  private float _APPLY_TICK_START;
  private float _APPLY_TICK;
  /// <summary>
  /// Element count read from the stream just before the values. The Count getters return this
  /// stored number rather than the list's Count, and the two agree because Read adds exactly this
  /// many items.
  /// </summary>
  private uint _ADD_VALUE_DEFAULTCount;
  /// <summary>
  /// Values in file order, indexed 0 to count-1. The indexed getter throws
  /// ArgumentOutOfRangeException for any other index.
  /// </summary>
  private List<float> _ADD_VALUE_DEFAULT = new List<float>();
  private List<uint> _propertyIDADD_VALUE_DEFAULT = new List<uint>();

  private uint _ADD_VALUE_FACTORCount;
  private List<float> _ADD_VALUE_FACTOR = new List<float>();
  private List<uint> _propertyIDADD_VALUE_FACTOR = new List<uint>();

  private float _APPLY_RANGE;
  private float _CAST_TIME;
  private float _OCCUR_COOLTIME_LEVELVALUE;
  private float _DURATION_TIME_LEVELVALUE;
  private uint _ADD_VALUE_FACTOR_LEVELVALUECount;
  private List<float> _ADD_VALUE_FACTOR_LEVELVALUE = new List<float>();
  private List<uint> _propertyIDADD_VALUE_FACTOR_LEVELVALUE = new List<uint>();

  private uint _SUBSKILL_OCCUR_RATECount;
  private List<float> _SUBSKILL_OCCUR_RATE = new List<float>();
  private List<uint> _propertyIDSUBSKILL_OCCUR_RATE = new List<uint>();

  private uint _STATE;
  private uint _SKILL_TYPE;
  private uint _OCCUR_TRIGGER;
  private uint _OCCUR_TRIGGER_TARGET;
  private uint _TARGET_GROUP;
  private uint _TARGET_STATE;
  private uint _TARGET_ATTACK_TYPE;
  private uint _TARGET_ARMOR_TYPE;
  private uint _TARGET_ROLE_TYPE;
  private uint _TARGET_FORM_TYPE;
  private uint _COMPARE_STAT;
  private uint _COMPARE_FUNCTION;
  private uint _RELEASE_TRIGGER;
  private uint _APPLY_TYPE;
  private uint _APPLY_VALUE_SUBJECT;
  private uint _ADD_VALUE_TYPECount;
  private List<uint> _ADD_VALUE_TYPE = new List<uint>();
  private List<uint> _propertyIDADD_VALUE_TYPE = new List<uint>();

  private uint _APPLY_STATCount;
  private List<uint> _APPLY_STAT = new List<uint>();
  private List<uint> _propertyIDAPPLY_STAT = new List<uint>();

  private uint _ANIMATION_TYPE;
  private uint _RECEIVER_EFFECT_SOCKET;
  private uint _PROJECTILE_SOCKET;
  private uint _REACTION_TYPE;
  private string _ICON;
  private string _UI_EFFECT;
  private string _CAST_EFFECT;
  private string _RECEIVER_EFFECT;
  private string _RECEIVER_KEEP_EFFECT;
  private string _PROJECTILE;
  private uint _VALUE_DESCCount;
  private List<string> _VALUE_DESC = new List<string>();
  private List<uint> _propertyIDVALUE_DESC = new List<uint>();

  private string _NAME;
  private string _DESC;
  private uint _SUBSKILL_IDCount;
  /// <summary>
  /// Resolved sub-skill records, parallel by index to _propertyIDSUBSKILL_ID. Read fills it with
  /// nulls, and an entry stays null after ResolveDependances if its ID is not among the loaded
  /// records.
  /// </summary>
  private List<DataSkill> _SUBSKILL_ID = new List<DataSkill>();
  /// <summary>
  /// Raw sub-skill IDs as read from the file, kept so ResolveDependances can look them up once
  /// every record is in the dictionary.
  /// </summary>
  private List<uint> _propertyIDSUBSKILL_ID = new List<uint>();

  private uint _LVUP_MATERIAL_GROUP_IDCount;
  /// <summary>
  /// Resolved material groups, parallel by index to _propertyIDLVUP_MATERIAL_GROUP_ID. These are
  /// null until ResolveDependances runs, and stay null for IDs that DataMaterialGroup.GetByID does
  /// not return.
  /// </summary>
  private List<DataMaterialGroup> _LVUP_MATERIAL_GROUP_ID = new List<DataMaterialGroup>();
  private List<uint> _propertyIDLVUP_MATERIAL_GROUP_ID = new List<uint>();

  /// <summary>
  /// Single material-group reference with no count prefix. It is set only by ResolveDependances
  /// from the ID stored next to it.
  /// </summary>
  private DataMaterialGroup _LVUP_COMMON_MATERIAL_GROUP_ID;
  private uint _propertyIDLVUP_COMMON_MATERIAL_GROUP_ID;
  /// <summary>
  /// Private so that records can only come from Read and always enter through the state filter.
  /// </summary>
  private DataSkill()
  {
  }
  /// <summary>
  /// Shared table of every loaded, available record, keyed by _ID. It is filled by Read, cleared by
  /// Unload and returned directly by GetDicDataSkill.
  /// </summary>
  private static Dictionary<uint, DataSkill> _dicDataSkill = new Dictionary<uint, DataSkill>();
  /// <summary>
  /// Number of records in the file, including ones dropped by the state filter. It can therefore be
  /// larger than the dictionary's Count, and Unload leaves it unchanged.
  /// </summary>
  private static uint _dataSkillCount;
  ~DataSkill()
  {
  }
  /// <summary>
  /// Turns a member name into its numeric ID through EnumHelper.EnumValue, passing the name of the
  /// -1 member as the third argument. If the result is SKILL_MAX, the uint cast yields 4294967295.
  /// </summary>
  public static uint GetIDByEnumID(string enumID)
  {
    var value = (DataSkill.eSkillID)EnumHelper.EnumValue(typeof(DataSkill.eSkillID), enumID, "SKILL_MAX");
    return (uint)value;
  }
  /// <summary>
  /// Name-to-record lookup in one call. It returns null whenever the name's ID has no loaded
  /// record, including records filtered out by state.
  /// </summary>
  public static DataSkill GetByEnumID(string enumID)
  {
    return GetByID(GetIDByEnumID(enumID));
  }
  /// <summary>
  /// The uint goes through the int-based enum, so 4294967295 wraps to -1 and gives "SKILL_MAX". An
  /// ID with no member gives its decimal text, so 300000 gives "300000".
  /// </summary>
  public static string GetEnumIDByID(uint id)
  {
    return ((eSkillID)id).ToString();
  }
  /// <summary>
  /// Returns null rather than throwing for an unknown ID, a filtered-out record, or any ID after
  /// Unload. Callers must check the result.
  /// </summary>
  public static DataSkill GetByID(uint id)
  {
    if(_dicDataSkill.ContainsKey(id))
    {
      return _dicDataSkill[id];
    }
    return null;
  }
  /// <summary>
  /// Returns the live dictionary, not a copy. Adding or removing entries through it changes what
  /// GetByID and ResolveDependances see.
  /// </summary>
  public static Dictionary<uint, DataSkill> GetDicDataSkill()
  {
    return _dicDataSkill;
  }
  /// <summary>
  /// Reports the file's record count from the last Read, not the number of records kept. See
  /// _dataSkillCount.
  /// </summary>
  public static int GetDataCount()
  {
    return (int)_dataSkillCount;
  }
  /// <summary>
  /// Empties the lookup table only. Records already held elsewhere stay valid, and _dataSkillCount
  /// keeps its old value. Read must follow before lookups succeed again, and a second Read without
  /// Unload throws on the first repeated ID.
  /// </summary>
  public static void Unload()
  {
    _dicDataSkill.Clear();
  }
  public uint GetID()
  {
    return _ID;
  }
  public int GetADD_TARGET_NUM()
  {
    return _ADD_TARGET_NUM;
  }
  public bool GetDEPENDENCE()
  {
    return _DEPENDENCE;
  }
  public bool GetIGNORE_DEFENCE()
  {
    return _IGNORE_DEFENCE;
  }
  public bool GetIS_EFFECT_FOLLOW_SOCKET()
  {
    return _IS_EFFECT_FOLLOW_SOCKET;
  }
  public float GetOCCUR_COOLTIME()
  {
    return _OCCUR_COOLTIME;
  }
  public float GetOCCUR_WAITING_TIME()
  {
    return _OCCUR_WAITING_TIME;
  }
  public float GetOCCUR_RATE()
  {
    return _OCCUR_RATE;
  }
  public float GetOCCUR_DELAY()
  {
    return _OCCUR_DELAY;
  }
  public float GetHIT_RATE()
  {
    return _HIT_RATE;
  }
  public float GetTARGET_RANGE()
  {
    return _TARGET_RANGE;
  }
  public float GetCOMPARE_VALUE()
  {
    return _COMPARE_VALUE;
  }
  public float GetDURATION_TIME()
  {
    return _DURATION_TIME;
  }
  public float GetAPPLY_TICK_START()
  {
    return _APPLY_TICK_START;
  }
  public float GetAPPLY_TICK()
  {
    return _APPLY_TICK;
  }
  /// <summary>
  /// Index must be below GetADD_VALUE_DEFAULTCount. The same bound applies to every indexed getter
  /// below, each against its own count.
  /// </summary>
  public float GetADD_VALUE_DEFAULT(int index)
  {
    return _ADD_VALUE_DEFAULT[index];
  }
  public int GetADD_VALUE_DEFAULTCount()
  {
    return (int)_ADD_VALUE_DEFAULTCount;
  }
  public float GetADD_VALUE_FACTOR(int index)
  {
    return _ADD_VALUE_FACTOR[index];
  }
  public int GetADD_VALUE_FACTORCount()
  {
    return (int)_ADD_VALUE_FACTORCount;
  }
  public float GetAPPLY_RANGE()
  {
    return _APPLY_RANGE;
  }
  public float GetCAST_TIME()
  {
    return _CAST_TIME;
  }
  public float GetOCCUR_COOLTIME_LEVELVALUE()
  {
    return _OCCUR_COOLTIME_LEVELVALUE;
  }
  public float GetDURATION_TIME_LEVELVALUE()
  {
    return _DURATION_TIME_LEVELVALUE;
  }
  public float GetADD_VALUE_FACTOR_LEVELVALUE(int index)
  {
    return _ADD_VALUE_FACTOR_LEVELVALUE[index];
  }
  public int GetADD_VALUE_FACTOR_LEVELVALUECount()
  {
    return (int)_ADD_VALUE_FACTOR_LEVELVALUECount;
  }
  public float GetSUBSKILL_OCCUR_RATE(int index)
  {
    return _SUBSKILL_OCCUR_RATE[index];
  }
  public int GetSUBSKILL_OCCUR_RATECount()
  {
    return (int)_SUBSKILL_OCCUR_RATECount;
  }
  public uint GetSTATE()
  {
    return _STATE;
  }
  public uint GetSKILL_TYPE()
  {
    return _SKILL_TYPE;
  }
  public uint GetOCCUR_TRIGGER()
  {
    return _OCCUR_TRIGGER;
  }
  public uint GetOCCUR_TRIGGER_TARGET()
  {
    return _OCCUR_TRIGGER_TARGET;
  }
  public uint GetTARGET_GROUP()
  {
    return _TARGET_GROUP;
  }
  public uint GetTARGET_STATE()
  {
    return _TARGET_STATE;
  }
  public uint GetTARGET_ATTACK_TYPE()
  {
    return _TARGET_ATTACK_TYPE;
  }
  public uint GetTARGET_ARMOR_TYPE()
  {
    return _TARGET_ARMOR_TYPE;
  }
  public uint GetTARGET_ROLE_TYPE()
  {
    return _TARGET_ROLE_TYPE;
  }
  public uint GetTARGET_FORM_TYPE()
  {
    return _TARGET_FORM_TYPE;
  }
  public uint GetCOMPARE_STAT()
  {
    return _COMPARE_STAT;
  }
  public uint GetCOMPARE_FUNCTION()
  {
    return _COMPARE_FUNCTION;
  }
  public uint GetRELEASE_TRIGGER()
  {
    return _RELEASE_TRIGGER;
  }
  public uint GetAPPLY_TYPE()
  {
    return _APPLY_TYPE;
  }
  public uint GetAPPLY_VALUE_SUBJECT()
  {
    return _APPLY_VALUE_SUBJECT;
  }
  public uint GetADD_VALUE_TYPE(int index)
  {
    return _ADD_VALUE_TYPE[index];
  }
  public int GetADD_VALUE_TYPECount()
  {
    return (int)_ADD_VALUE_TYPECount;
  }
  public uint GetAPPLY_STAT(int index)
  {
    return _APPLY_STAT[index];
  }
  public int GetAPPLY_STATCount()
  {
    return (int)_APPLY_STATCount;
  }
  public uint GetANIMATION_TYPE()
  {
    return _ANIMATION_TYPE;
  }
  public uint GetRECEIVER_EFFECT_SOCKET()
  {
    return _RECEIVER_EFFECT_SOCKET;
  }
  public uint GetPROJECTILE_SOCKET()
  {
    return _PROJECTILE_SOCKET;
  }
  public uint GetREACTION_TYPE()
  {
    return _REACTION_TYPE;
  }
  public string GetICON()
  {
    return _ICON;
  }
  public string GetUI_EFFECT()
  {
    return _UI_EFFECT;
  }
  public string GetCAST_EFFECT()
  {
    return _CAST_EFFECT;
  }
  public string GetRECEIVER_EFFECT()
  {
    return _RECEIVER_EFFECT;
  }
  public string GetRECEIVER_KEEP_EFFECT()
  {
    return _RECEIVER_KEEP_EFFECT;
  }
  public string GetPROJECTILE()
  {
    return _PROJECTILE;
  }
  public string GetVALUE_DESC(int index)
  {
    return _VALUE_DESC[index];
  }
  public int GetVALUE_DESCCount()
  {
    return (int)_VALUE_DESCCount;
  }
  /// <summary>
  /// May return null: before ResolveDependances runs, or when the stored ID did not match a loaded
  /// record.
  /// </summary>
  public DataSkill GetSUBSKILL_ID(int index)
  {
    return _SUBSKILL_ID[index];
  }
  public int GetSUBSKILL_IDCount()
  {
    return (int)_SUBSKILL_IDCount;
  }
  /// <summary>
  /// May return null for the same reasons as GetSUBSKILL_ID, with lookup done through
  /// DataMaterialGroup.GetByID.
  /// </summary>
  public DataMaterialGroup GetLVUP_MATERIAL_GROUP_ID(int index)
  {
    return _LVUP_MATERIAL_GROUP_ID[index];
  }
  public int GetLVUP_MATERIAL_GROUP_IDCount()
  {
    return (int)_LVUP_MATERIAL_GROUP_IDCount;
  }
  /// <summary>
  /// Null until ResolveDependances runs. After that it holds whatever DataMaterialGroup.GetByID
  /// returned for the stored ID.
  /// </summary>
  public DataMaterialGroup GetLVUP_COMMON_MATERIAL_GROUP_ID()
  {
    return _LVUP_COMMON_MATERIAL_GROUP_ID;
  }
  /// <summary>
  /// Localizes at every call, so the text follows the current localization rather than the
  /// load-time one. _NAME stays null when its stored length was 0, and that null is what gets
  /// passed.
  /// </summary>
  public string GetNAME()
  {
    return DatabaseHelper.OnLocalization(_NAME);
  }
  /// <summary>
  /// Same as GetNAME, applied to the description key.
  /// </summary>
  public string GetDESC()
  {
    return DatabaseHelper.OnLocalization(_DESC);
  }
  /// <summary>
  /// Parses the whole skill table from the stream's current position. The format has no field tags,
  /// so fields must be read in exactly the order the file was written. Scalars come first, then
  /// count-prefixed arrays, then length-prefixed strings, then ID references, then NAME and DESC.
  /// It always returns true; a short or malformed stream surfaces as an exception from BinaryReader
  /// instead.
  /// </summary>
  public static bool Read(BinaryReader fileStream)
  {
    // Record count comes first. The loop compares the int index against this uint, so it runs
    // exactly this many times. The log shows the file count, not the number kept.
    _dataSkillCount = fileStream.ReadUInt32();
    Debug.Log("[DataFile]SkillCount : " + _dataSkillCount);
    for(int i = 0; i < _dataSkillCount; i++)
    {
      // Every record is read in full even if it will be dropped by the state check, because
      // skipping its bytes would misalign every later record.
      DataSkill temp = new DataSkill();
      temp._ID = fileStream.ReadUInt32();
      temp._ADD_TARGET_NUM = fileStream.ReadInt32();
      // Booleans are stored as 4-byte integers, and any non-zero value reads as true. The same
      // applies to the next two fields.
      temp._DEPENDENCE = fileStream.ReadUInt32() != 0;
      temp._IGNORE_DEFENCE = fileStream.ReadUInt32() != 0;
      temp._IS_EFFECT_FOLLOW_SOCKET = fileStream.ReadUInt32() != 0;
      temp._OCCUR_COOLTIME = fileStream.ReadSingle();
      temp._OCCUR_WAITING_TIME = fileStream.ReadSingle();
      temp._OCCUR_RATE = fileStream.ReadSingle();
      temp._OCCUR_DELAY = fileStream.ReadSingle();
      temp._HIT_RATE = fileStream.ReadSingle();
      temp._TARGET_RANGE = fileStream.ReadSingle();
      temp._COMPARE_VALUE = fileStream.ReadSingle();
      temp._DURATION_TIME = fileStream.ReadSingle();
      temp._APPLY_TICK_START = fileStream.ReadSingle();
      temp._APPLY_TICK = fileStream.ReadSingle();
      temp._APPLY_RANGE = fileStream.ReadSingle();
      temp._CAST_TIME = fileStream.ReadSingle();
      temp._OCCUR_COOLTIME_LEVELVALUE = fileStream.ReadSingle();
      temp._DURATION_TIME_LEVELVALUE = fileStream.ReadSingle();
      // Read here but used only at the end of the record to decide whether the record is kept.
      temp._STATE = fileStream.ReadUInt32();
      temp._SKILL_TYPE = fileStream.ReadUInt32();
      temp._OCCUR_TRIGGER = fileStream.ReadUInt32();
      temp._OCCUR_TRIGGER_TARGET = fileStream.ReadUInt32();
      temp._TARGET_GROUP = fileStream.ReadUInt32();
      temp._TARGET_STATE = fileStream.ReadUInt32();
      temp._TARGET_ATTACK_TYPE = fileStream.ReadUInt32();
      temp._TARGET_ARMOR_TYPE = fileStream.ReadUInt32();
      temp._TARGET_ROLE_TYPE = fileStream.ReadUInt32();
      temp._TARGET_FORM_TYPE = fileStream.ReadUInt32();
      temp._COMPARE_STAT = fileStream.ReadUInt32();
      temp._COMPARE_FUNCTION = fileStream.ReadUInt32();
      temp._RELEASE_TRIGGER = fileStream.ReadUInt32();
      temp._APPLY_TYPE = fileStream.ReadUInt32();
      temp._APPLY_VALUE_SUBJECT = fileStream.ReadUInt32();
      temp._ANIMATION_TYPE = fileStream.ReadUInt32();
      temp._RECEIVER_EFFECT_SOCKET = fileStream.ReadUInt32();
      temp._PROJECTILE_SOCKET = fileStream.ReadUInt32();
      temp._REACTION_TYPE = fileStream.ReadUInt32();
      // Eight 4-byte values are read and discarded. They must stay, because removing them would
      // shift every later field of this and all following records by 32 bytes.
      fileStream.ReadUInt32();
      fileStream.ReadUInt32();
      fileStream.ReadUInt32();
      fileStream.ReadUInt32();
      fileStream.ReadUInt32();
      fileStream.ReadUInt32();
      fileStream.ReadUInt32();
      fileStream.ReadUInt32();
      // Each array is a uint32 count followed by that many elements. A count of 0 reads nothing
      // further and leaves the list empty. The arrays must be read in this order: defaults,
      // factors, level factors, sub-skill rates, value types, stats.
      temp._ADD_VALUE_DEFAULTCount = fileStream.ReadUInt32();
      if(temp._ADD_VALUE_DEFAULTCount != 0)
      {
        for(int j = 0; j < temp._ADD_VALUE_DEFAULTCount; j++)
        {
          var data = fileStream.ReadSingle();
          temp._ADD_VALUE_DEFAULT.Add(data);
        }
      }
      // Same count-then-floats layout as ADD_VALUE_DEFAULT. The two lists have independent counts,
      // so they need not be the same length.
      temp._ADD_VALUE_FACTORCount = fileStream.ReadUInt32();
      if(temp._ADD_VALUE_FACTORCount != 0)
      {
        for(int j = 0; j < temp._ADD_VALUE_FACTORCount; j++)
        {
          var data = fileStream.ReadSingle();
          temp._ADD_VALUE_FACTOR.Add(data);
        }
      }
      temp._ADD_VALUE_FACTOR_LEVELVALUECount = fileStream.ReadUInt32();
      if(temp._ADD_VALUE_FACTOR_LEVELVALUECount != 0)
      {
        for(int j = 0; j < temp._ADD_VALUE_FACTOR_LEVELVALUECount; j++)
        {
          var data = fileStream.ReadSingle();
          temp._ADD_VALUE_FACTOR_LEVELVALUE.Add(data);
        }
      }
      // Float rates are read here. The sub-skill IDs come much later in the record, and nothing in
      // Read requires the two counts to match.
      temp._SUBSKILL_OCCUR_RATECount = fileStream.ReadUInt32();
      if(temp._SUBSKILL_OCCUR_RATECount != 0)
      {
        for(int j = 0; j < temp._SUBSKILL_OCCUR_RATECount; j++)
        {
          var data = fileStream.ReadSingle();
          temp._SUBSKILL_OCCUR_RATE.Add(data);
        }
      }
      // Unlike the earlier arrays, elements here are 4-byte unsigned integers rather than floats.
      // APPLY_STAT below has the same layout.
      temp._ADD_VALUE_TYPECount = fileStream.ReadUInt32();
      if(temp._ADD_VALUE_TYPECount != 0)
      {
        for(int j = 0; j < temp._ADD_VALUE_TYPECount; j++)
        {
          var data = fileStream.ReadUInt32();
          temp._ADD_VALUE_TYPE.Add(data);
        }
      }
      temp._APPLY_STATCount = fileStream.ReadUInt32();
      if(temp._APPLY_STATCount != 0)
      {
        for(int j = 0; j < temp._APPLY_STATCount; j++)
        {
          var data = fileStream.ReadUInt32();
          temp._APPLY_STAT.Add(data);
        }
      }
      // Strings are a uint32 length that counts one trailing byte, followed by the bytes. Read
      // takes length-1 bytes as UTF-8 and discards the last one. For example, a length of 6 gives
      // 5 text bytes plus 1 dropped byte. A length of 1 gives an empty string. A length of 0 reads
      // nothing and leaves the field null.
      int size = (int)fileStream.ReadUInt32();
      if(size > 0)
      {
        byte[] stringData = fileStream.ReadBytes(size - 1);
        fileStream.ReadByte();
        temp._ICON = Encoding.UTF8.GetString(stringData);
      }
      // Same length rule. The six single strings must be read in this order: icon, UI effect, cast
      // effect, receiver effect, receiver keep effect, projectile.
      size = (int)fileStream.ReadUInt32();
      if(size > 0)
      {
        byte[] stringData = fileStream.ReadBytes(size - 1);
        fileStream.ReadByte();
        temp._UI_EFFECT = Encoding.UTF8.GetString(stringData);
      }
      size = (int)fileStream.ReadUInt32();
      if(size > 0)
      {
        byte[] stringData = fileStream.ReadBytes(size - 1);
        fileStream.ReadByte();
        temp._CAST_EFFECT = Encoding.UTF8.GetString(stringData);
      }
      size = (int)fileStream.ReadUInt32();
      if(size > 0)
      {
        byte[] stringData = fileStream.ReadBytes(size - 1);
        fileStream.ReadByte();
        temp._RECEIVER_EFFECT = Encoding.UTF8.GetString(stringData);
      }
      size = (int)fileStream.ReadUInt32();
      if(size > 0)
      {
        byte[] stringData = fileStream.ReadBytes(size - 1);
        fileStream.ReadByte();
        temp._RECEIVER_KEEP_EFFECT = Encoding.UTF8.GetString(stringData);
      }
      size = (int)fileStream.ReadUInt32();
      if(size > 0)
      {
        byte[] stringData = fileStream.ReadBytes(size - 1);
        fileStream.ReadByte();
        temp._PROJECTILE = Encoding.UTF8.GetString(stringData);
      }
      // The list keeps one entry per stored item, so an index here matches the item's position in
      // the file.
      temp._VALUE_DESCCount = fileStream.ReadUInt32();
      if(temp._VALUE_DESCCount != 0)
      {
        for(int j = 0; j < temp._VALUE_DESCCount; j++)
        {
          // Same length rule as the single strings. An entry with a length of 0 adds an empty
          // string to the list.
          size = (int)fileStream.ReadUInt32();
          if(size > 0)
          {
            byte[] stringData = fileStream.ReadBytes(size - 1);
            fileStream.ReadByte();
            temp._VALUE_DESC.Add(Encoding.UTF8.GetString(stringData));
          }
          else
            temp._VALUE_DESC.Add(string.Empty);
        }
      }
      // Only the IDs can be stored now, because the referenced skills may appear later in the
      // file. A null placeholder is added per ID so ResolveDependances can assign by index.
      temp._SUBSKILL_IDCount = fileStream.ReadUInt32();
      if(temp._SUBSKILL_IDCount != 0)
      {
        for(int j = 0; j < temp._SUBSKILL_IDCount; j++)
        {
          uint data = fileStream.ReadUInt32();
          temp._propertyIDSUBSKILL_ID.Add(data);
          temp._SUBSKILL_ID.Add(null);
        }
      }
      // Material groups belong to another table, so only IDs are kept here. A null is added for
      // each so the lists stay parallel.
      temp._LVUP_MATERIAL_GROUP_IDCount = fileStream.ReadUInt32();
      if(temp._LVUP_MATERIAL_GROUP_IDCount != 0)
      {
        for(int j = 0; j < temp._LVUP_MATERIAL_GROUP_IDCount; j++)
        {
          uint data = fileStream.ReadUInt32();
          temp._propertyIDLVUP_MATERIAL_GROUP_ID.Add(data);
          temp._LVUP_MATERIAL_GROUP_ID.Add(null);
        }
      }
      // A single ID with no count in front. It is stored even when it matches nothing, and
      // resolution happens later.
      var tempdataLVUP_COMMON_MATERIAL_GROUP_ID = fileStream.ReadUInt32();
      temp._propertyIDLVUP_COMMON_MATERIAL_GROUP_ID = tempdataLVUP_COMMON_MATERIAL_GROUP_ID;
      // NAME and DESC are the last fields of a record. Both follow the same length rule and store
      // keys that GetNAME and GetDESC localize.
      size = (int)fileStream.ReadUInt32();
      if(size > 0)
      {
        byte[] stringData = fileStream.ReadBytes(size - 1);
        fileStream.ReadByte();
        temp._NAME = Encoding.UTF8.GetString(stringData);
      }
      size = (int)fileStream.ReadUInt32();
      if(size > 0)
      {
        byte[] stringData = fileStream.ReadBytes(size - 1);
        fileStream.ReadByte();
        temp._DESC = Encoding.UTF8.GetString(stringData);
      }
      // The filter runs only after the whole record is consumed. Records that fail are simply not
      // added, which is why GetByID can return null for IDs present in the file.
      if(DatabaseHelper.OnCheckAvailableState(temp._STATE))
      {
        // Dictionary.Add throws ArgumentException on a repeated ID. That stops Read partway and
        // leaves the records read so far in the table.
        _dicDataSkill.Add(temp._ID, temp);
      }
    }
    // Reaching here means all _dataSkillCount records were read. No false path exists.
    return true;
  }
  /// <summary>
  /// Second pass that replaces stored IDs with objects for every record in the table. Call it after
  /// Read and after the material-group data is available, because lookups return whatever the other
  /// tables hold at that moment. Running it again simply reassigns the same lookups. The loop
  /// changes only fields of the stored records, never the dictionary itself, so the enumeration
  /// stays valid.
  /// </summary>
  public static void ResolveDependances()
  {
    foreach(var iter in _dicDataSkill)
    {
      uint propertyID = 0;
      var now = iter.Value;
      // Loops to the stored count, which equals the length of both parallel lists. A sub-skill
      // whose ID was filtered out or missing becomes null here.
      for(int i = 0; i < now._SUBSKILL_IDCount; i++)
      {
        propertyID = now._propertyIDSUBSKILL_ID[i];
        // The target is looked up in this same dictionary, so a record that lists its own ID gets
        // a reference to itself.
        now._SUBSKILL_ID[i] = DataSkill.GetByID(propertyID);
      }
      // Same index-by-index replacement, using the material-group table's lookup.
      for(int i = 0; i < now._LVUP_MATERIAL_GROUP_IDCount; i++)
      {
        propertyID = now._propertyIDLVUP_MATERIAL_GROUP_ID[i];
        now._LVUP_MATERIAL_GROUP_ID[i] = DataMaterialGroup.GetByID(propertyID);
      }
      propertyID = now._propertyIDLVUP_COMMON_MATERIAL_GROUP_ID;
      // Assigned without checking whether the stored ID was meant to be empty. The field ends up
      // as whatever DataMaterialGroup.GetByID returns, which may be null.
      now._LVUP_COMMON_MATERIAL_GROUP_ID = DataMaterialGroup.GetByID(propertyID);
    }
  }
}
