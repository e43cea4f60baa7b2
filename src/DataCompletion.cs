/*
 * Loads completion records from a binary data stream into one static dictionary keyed by record
 * ID. Only records whose state passes DatabaseHelper.OnCheckAvailableState are kept, and they are
 * then served through static lookups and per-record getters. Read must run first, and
 * ResolveDependances must run after it, once every record is in the dictionary, because it turns
 * each record's stored OPEN_ACHIEVEMENT_ID number into a reference to another record found by the
 * same lookup. Unload empties the shared dictionary, which must happen before a second Read
 * because Read adds without clearing. The enum ties symbolic names to the numeric IDs so callers
 * can look records up by name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class DataCompletion
{
	/// <summary>
	/// Names for record IDs. Each member's value is the ID used as the dictionary key, which is how
	/// GetIDByEnumID and GetEnumIDByID convert between the two. Values are neither in declaration
	/// order nor contiguous, so no ID can be derived from a member's position or from a neighbour's
	/// value.
	/// </summary>
	public enum eCompletionID : int
	{
		TUTORIAL_1 = 1100001,
		TUTORIAL_2 = 1100002,
		TUTORIAL_3 = 1100003,
		TUTORIAL_4 = 1100004,
		TUTORIAL_5 = 1100005,
		M_D_LOGIN_1 = 1110001,
		M_D_LOGIN_2 = 1110002,
		M_D_LOGIN_3 = 1110003,
		M_D_LOGIN_4 = 1110004,
		M_D_CLEAR_DUNGEON_5 = 1110005,
		M_D_ARENA_6 = 1110006,
		M_D_SEND_PRESENT_7 = 1110007,
		M_D_CLEARRAID_8 = 1110008,
		M_D_CLEADAYS_9 = 1110009,
		M_D_ENCHNTEQUIPMENT_10 = 1110010,
		M_D_BAYSHOP_11 = 1110011,
		M_D_BAYSHOP_12 = 1110012,
		M_D_COMBINE_CHARACTER_13 = 1110013,
		M_W_LOGIN_1 = 1110014,
		M_W_CLEAR_DUNGEON_2 = 1110015,
		M_W_COLLECT_CHARACTER_3 = 1110016,
		M_W_ENCHANT_CHARACTER_4 = 1110017,
		M_W_COMBINE_CHARACTER_5 = 1110018,
		M_W_UPGRADE_CHARACTER_6 = 1110019,
		M_W_CLEARRAID_8 = 1110020,
		M_O_CLEAR_DUNGEON_C1 = 1110021,
		M_O_CLEAR_DUNGEON_C2 = 1110022,
		M_O_CLEAR_DUNGEON_C3 = 1110023,
		M_O_CLEAR_DUNGEON_C4 = 1110024,
		M_O_CLEAR_DUNGEON_C5 = 1110025,
		M_O_CLEAR_DUNGEON_C6 = 1110026,
		M_O_CLEAR_DUNGEON_C7 = 1110027,
		M_O_CLEAR_DUNGEON_C8 = 1110028,
		M_O_CLEAR_DUNGEON_C9 = 1110029,
		/// <summary>
		/// The guild and treasure-island members sit here in the list, but their values (1110423
		/// onward and 1110391 onward) lie far past the arena values that follow them; source order
		/// means nothing for IDs.
		/// </summary>
		M_D_GUILD_01 = 1110423,
		M_D_GUILD_02 = 1110424,
		M_D_GUILD_03 = 1110425,
		M_D_ENTERTREASUREISLAND_01 = 1110391,
		M_D_ENTERTREASUREISLAND_02 = 1110392,
		M_D_ENTERTREASUREISLAND_03 = 1110393,
		M_D_ENTERTREASUREISLAND_04 = 1110394,
		M_D_ARENA_10 = 1110030,
		M_D_ARENA_11 = 1110031,
		M_D_ARENA_12 = 1110032,
		M_D_ARENA_13 = 1110033,
		M_O_ARENA_1 = 1110034,
		M_O_ARENA_2 = 1110035,
		M_O_ARENA_3 = 1110036,
		M_O_ARENA_4 = 1110037,
		M_O_ARENA_5 = 1110038,
		M_O_ARENA_6 = 1110039,
		M_O_ARENA_7 = 1110040,
		M_O_ARENA_8 = 1110041,
		M_O_ARENA_9 = 1110042,
		M_O_ARENA_10 = 1110043,
		M_O_ARENA_11 = 1110044,
		M_O_ARENA_12 = 1110045,
		M_O_ARENA_13 = 1110046,
		M_O_ARENA_14 = 1110047,
		M_O_ARENA_15 = 1110048,
		M_O_ARENA_16 = 1110049,
		M_O_ARENA_17 = 1110050,
		M_O_ARENA_18 = 1110051,
		M_O_ARENA_19 = 1110052,
		M_O_ARENA_20 = 1110053,
		M_O_ARENA_21 = 1110054,
		M_O_ARENA_22 = 1110055,
		M_O_ARENA_23 = 1110056,
		M_O_ARENA_24 = 1110057,
		M_O_ARENA_25 = 1110058,
		M_O_ARENA_26 = 1110059,
		M_O_ARENA_27 = 1110060,
		M_O_ENTERTREASUREISLAND_1 = 1110395,
		M_O_ENTERTREASUREISLAND_2 = 1110396,
		M_O_ENTERTREASUREISLAND_3 = 1110397,
		M_O_ENTERTREASUREISLAND_4 = 1110398,
		M_O_ENTERTREASUREISLAND_5 = 1110399,
		M_O_ENTERTREASUREISLAND_6 = 1110400,
		M_O_ENTERTREASUREISLAND_7 = 1110401,
		M_O_ENTERTREASUREISLAND_8 = 1110402,
		M_O_ENTERTREASUREISLAND_9 = 1110403,
		M_O_VICTORYTREASUREISLAND_1 = 1110404,
		M_O_VICTORYTREASUREISLAND_2 = 1110405,
		M_O_VICTORYTREASUREISLAND_3 = 1110406,
		M_O_VICTORYTREASUREISLAND_4 = 1110407,
		M_O_VICTORYTREASUREISLAND_5 = 1110408,
		M_O_VICTORYTREASUREISLAND_6 = 1110409,
		M_O_VICTORYTREASUREISLAND_7 = 1110410,
		M_O_VICTORYTREASUREISLAND_8 = 1110411,
		M_O_VICTORYTREASUREISLAND_9 = 1110412,
		M_O_DEFEATTREASUREISLAND_1 = 1110413,
		M_O_DEFEATTREASUREISLAND_2 = 1110414,
		M_O_DEFEATTREASUREISLAND_3 = 1110415,
		M_O_DEFEATTREASUREISLAND_4 = 1110416,
		M_O_DEFEATTREASUREISLAND_5 = 1110417,
		M_O_DEFEATTREASUREISLAND_6 = 1110418,
		M_O_DEFEATTREASUREISLAND_7 = 1110419,
		M_O_DEFEATTREASUREISLAND_8 = 1110420,
		M_O_DEFEATTREASUREISLAND_9 = 1110421,
		M_O_ARENA_TITLE_1 = 1110061,
		M_O_ARENA_TITLE_2 = 1110062,
		M_O_ARENA_TITLE_3 = 1110063,
		M_O_ARENA_TITLE_4 = 1110064,
		M_O_ARENA_TITLE_5 = 1110065,
		M_O_ARENA_TITLE_6 = 1110066,
		M_O_ARENA_TITLE_7 = 1110067,
		M_O_ARENA_TITLE_8 = 1110068,
		M_O_ARENA_TITLE_9 = 1110069,
		M_O_ARENA_TITLE_10 = 1110070,
		M_O_ARENA_TITLE_11 = 1110071,
		M_O_ARENA_TITLE_12 = 1110072,
		M_O_ARENA_TITLE_13 = 1110073,
		M_O_ARENA_TITLE_14 = 1110074,
		M_O_COLLECT_CHARACTER_1 = 1110075,
		M_O_COLLECT_CHARACTER_2 = 1110076,
		M_O_COLLECT_CHARACTER_3 = 1110077,
		M_O_COLLECT_CHARACTER_4 = 1110078,
		M_O_COLLECT_CHARACTER_5 = 1110079,
		M_O_COLLECT_CHARACTER_6 = 1110080,
		M_O_COLLECT_CHARACTER_7 = 1110081,
		M_O_COLLECT_CHARACTER_8 = 1110082,
		M_O_COLLECT_CHARACTER_9 = 1110083,
		M_O_COLLECT_CHARACTER_BY_GRADE_1 = 1110084,
		M_O_COLLECT_CHARACTER_BY_GRADE_2 = 1110085,
		M_O_COLLECT_CHARACTER_BY_GRADE_3 = 1110086,
		M_O_COLLECT_CHARACTER_BY_GRADE_4 = 1110087,
		M_O_COLLECT_CHARACTER_BY_GRADE_5 = 1110088,
		M_O_COLLECT_CHARACTER_BY_GRADE_6 = 1110089,
		M_O_COLLECT_CHARACTER_BY_GRADE_7 = 1110090,
		M_O_ENCHANT_CHARACTER_1 = 1110091,
		M_O_ENCHANT_CHARACTER_2 = 1110092,
		M_O_ENCHANT_CHARACTER_3 = 1110093,
		M_O_ENCHANT_CHARACTER_4 = 1110094,
		M_O_ENCHANT_CHARACTER_5 = 1110095,
		M_O_ENCHANT_CHARACTER_6 = 1110096,
		M_O_ENCHANT_CHARACTER_7 = 1110097,
		M_O_ENCHANT_CHARACTER_8 = 1110098,
		M_O_ENCHANT_CHARACTER_9 = 1110099,
		M_O_COMBINE_CHARACTER_1 = 1110100,
		M_O_COMBINE_CHARACTER_2 = 1110101,
		M_O_COMBINE_CHARACTER_3 = 1110102,
		M_O_COMBINE_CHARACTER_4 = 1110103,
		M_O_COMBINE_CHARACTER_5 = 1110104,
		M_O_COMBINE_CHARACTER_6 = 1110105,
		M_O_COMBINE_CHARACTER_7 = 1110106,
		M_O_COMBINE_CHARACTER_8 = 1110107,
		M_O_COMBINE_CHARACTER_9 = 1110108,
		M_O_COMBINE_CHARACTER_10 = 1110109,
		M_O_COMBINE_CHARACTER_11 = 1110110,
		M_O_COMBINE_CHARACTER_12 = 1110111,
		M_O_COMBINE_CHARACTER_13 = 1110112,
		M_O_COMBINE_CHARACTER_14 = 1110113,
		M_O_COMBINE_CHARACTER_15 = 1110114,
		M_O_COMBINE_CHARACTER_16 = 1110115,
		M_O_COMBINE_CHARACTER_17 = 1110116,
		M_O_COMBINE_CHARACTER_18 = 1110117,
		M_O_COLLECT_ITEM1 = 1110118,
		M_O_COLLECT_ITEM2 = 1110119,
		M_O_COLLECT_ITEM3 = 1110120,
		M_O_COLLECT_ITEM4 = 1110121,
		M_O_COLLECT_ITEM5 = 1110122,
		M_O_ENCHANT_ITEM_1 = 1110123,
		M_O_ENCHANT_ITEM_2 = 1110124,
		M_O_ENCHANT_ITEM_3 = 1110125,
		M_O_ENCHANT_ITEM_4 = 1110126,
		M_O_ENCHANT_ITEM_5 = 1110127,
		M_O_LOGIN_1 = 1110128,
		M_O_LOGIN_2 = 1110129,
		M_O_LOGIN_3 = 1110130,
		M_O_LOGIN_4 = 1110131,
		M_O_LOGIN_5 = 1110132,
		M_O_LOGIN_6 = 1110133,
		M_O_LOGIN_7 = 1110134,
		M_O_CLEAR_DUNGEON_1 = 1110135,
		M_O_CLEAR_DUNGEON_2 = 1110136,
		M_O_CLEAR_DUNGEON_3 = 1110137,
		M_O_CLEAR_DUNGEON_4 = 1110138,
		M_O_CLEAR_DUNGEON_5 = 1110139,
		M_O_CLEAR_DUNGEON_6 = 1110140,
		M_O_CLEAR_DUNGEON_7 = 1110141,
		M_O_CLEAR_DUNGEON_8 = 1110142,
		M_O_CLEAR_DUNGEON_9 = 1110143,
		M_O_CLEAR_DUNGEON_10 = 1110144,
		M_O_CLEAR_DUNGEON_11 = 1110145,
		M_O_CLEAR_DUNGEON_12 = 1110146,
		M_O_CLEAR_DUNGEON_13 = 1110147,
		M_O_CLEAR_DUNGEON_14 = 1110148,
		M_O_CLEAR_DUNGEON_15 = 1110149,
		M_O_CLEAR_DUNGEON_16 = 1110150,
		M_O_CLEAR_DUNGEON_17 = 1110151,
		M_O_CLEAR_DUNGEON_18 = 1110152,
		M_O_CLEAR_DUNGEON_19 = 1110153,
		M_O_CLEAR_DUNGEON_20 = 1110154,
		M_O_CLEAR_DUNGEON_21 = 1110155,
		M_O_CLEAR_DUNGEON_22 = 1110156,
		M_O_CLEAR_DUNGEON_23 = 1110157,
		M_O_CLEAR_DUNGEON_24 = 1110158,
		M_O_CLEAR_DUNGEON_25 = 1110159,
		M_O_CLEAR_DUNGEON_26 = 1110160,
		M_O_CLEAR_DUNGEON_27 = 1110161,
		M_O_CLEAR_DUNGEON_28 = 1110162,
		M_O_CLEAR_DUNGEON_29 = 1110163,
		M_O_CLEAR_DUNGEON_30 = 1110164,
		M_O_CLEAR_DUNGEON_31 = 1110165,
		M_O_CLEAR_DUNGEON_32 = 1110166,
		M_O_CLEAR_DUNGEON_33 = 1110167,
		M_O_CLEAR_DUNGEON_34 = 1110168,
		M_O_CLEAR_DUNGEON_35 = 1110169,
		M_O_CLEAR_DUNGEON_36 = 1110170,
		M_O_CLEAR_DUNGEON_37 = 1110171,
		M_O_CLEAR_DUNGEON_38 = 1110172,
		M_O_CLEAR_DUNGEON_39 = 1110173,
		M_O_CLEAR_DUNGEON_40 = 1110174,
		M_O_CLEAR_DUNGEON_41 = 1110175,
		M_O_CLEAR_DUNGEON_42 = 1110176,
		M_O_CLEAR_DUNGEON_43 = 1110177,
		M_O_CLEAR_DUNGEON_44 = 1110178,
		M_O_CLEAR_DUNGEON_45 = 1110179,
		M_O_CLEAR_DUNGEON_46 = 1110180,
		M_O_CLEAR_DUNGEON_47 = 1110181,
		M_O_CLEAR_DUNGEON_48 = 1110182,
		M_O_CLEAR_DUNGEON_49 = 1110183,
		M_O_CLEAR_DUNGEON_50 = 1110184,
		M_O_CLEAR_DUNGEON_51 = 1110185,
		M_O_CLEAR_DUNGEON_52 = 1110186,
		M_O_CLEAR_DUNGEON_53 = 1110187,
		M_O_CLEAR_DUNGEON_54 = 1110188,
		M_O_CLEAR_DUNGEON_55 = 1110189,
		M_O_CLEAR_DUNGEON_56 = 1110190,
		M_O_CLEAR_DUNGEON_57 = 1110191,
		M_O_CLEAR_DUNGEON_58 = 1110192,
		M_O_CLEAR_DUNGEON_59 = 1110193,
		M_O_CLEAR_DUNGEON_60 = 1110194,
		M_O_CLEAR_DUNGEON_61 = 1110195,
		M_O_CLEAR_DUNGEON_62 = 1110196,
		M_O_CLEAR_DUNGEON_63 = 1110197,
		M_O_CLEAR_DUNGEON_64 = 1110198,
		M_O_CLEAR_DUNGEON_65 = 1110199,
		M_O_CLEAR_DUNGEON_66 = 1110200,
		M_O_CLEAR_DUNGEON_67 = 1110201,
		M_O_CLEAR_DUNGEON_68 = 1110202,
		M_O_CLEAR_DUNGEON_69 = 1110203,
		M_O_CLEAR_DUNGEON_70 = 1110204,
		M_O_CLEAR_DUNGEON_71 = 1110205,
		M_O_CLEAR_DUNGEON_72 = 1110206,
		M_O_CLEAR_DUNGEON_73 = 1110207,
		M_O_CLEAR_DUNGEON_74 = 1110208,
		M_O_CLEAR_DUNGEON_75 = 1110209,
		M_O_CLEAR_DUNGEON_76 = 1110210,
		M_O_CLEAR_DUNGEON_77 = 1110211,
		M_O_CLEAR_DUNGEON_78 = 1110212,
		M_O_CLEAR_DUNGEON_79 = 1110213,
		M_O_CLEAR_DUNGEON_80 = 1110214,
		M_O_CLEAR_DUNGEON_81 = 1110215,
		M_O_CLEAR_DUNGEON_82 = 1110216,
		M_O_CLEAR_DUNGEON_83 = 1110217,
		M_O_CLEAR_DUNGEON_84 = 1110218,
		M_O_CLEAR_DUNGEON_85 = 1110219,
		M_O_CLEAR_DUNGEON_86 = 1110220,
		M_O_CLEAR_DUNGEON_87 = 1110221,
		M_O_CLEAR_DUNGEON_88 = 1110222,
		M_O_CLEAR_DUNGEON_89 = 1110223,
		M_O_CLEAR_DUNGEON_90 = 1110224,
		M_O_CLEAR_DUNGEON_91 = 1110225,
		M_O_CLEAR_DUNGEON_92 = 1110226,
		M_O_CLEAR_DUNGEON_93 = 1110227,
		M_O_CLEAR_DUNGEON_94 = 1110228,
		M_O_CLEAR_DUNGEON_95 = 1110229,
		M_O_CLEAR_DUNGEON_96 = 1110230,
		M_O_CLEAR_DUNGEON_97 = 1110231,
		M_O_CLEAR_DUNGEON_98 = 1110232,
		M_O_CLEAR_DUNGEON_99 = 1110233,
		M_O_CLEAR_DUNGEON_100 = 1110234,
		M_O_CLEAR_DUNGEON_101 = 1110235,
		M_O_CLEAR_DUNGEON_102 = 1110236,
		M_O_CLEAR_DUNGEON_103 = 1110237,
		M_O_CLEAR_DUNGEON_104 = 1110238,
		M_O_CLEAR_DUNGEON_105 = 1110239,
		M_O_CLEAR_DUNGEON_106 = 1110240,
		M_O_CLEAR_DUNGEON_107 = 1110241,
		M_O_CLEAR_DUNGEON_108 = 1110242,
		M_O_CLEAR_DUNGEON_109 = 1110243,
		M_O_CLEAR_DUNGEON_110 = 1110244,
		M_O_CLEAR_DUNGEON_111 = 1110245,
		M_O_CLEAR_DUNGEON_112 = 1110246,
		M_O_CLEAR_DUNGEON_113 = 1110247,
		M_O_CLEAR_DUNGEON_114 = 1110248,
		M_O_CLEAR_DUNGEON_115 = 1110249,
		M_O_CLEAR_DUNGEON_116 = 1110250,
		M_O_CLEAR_DUNGEON_117 = 1110251,
		M_O_CLEAR_DUNGEON_118 = 1110252,
		M_O_CLEAR_DUNGEON_119 = 1110253,
		M_O_CLEAR_DUNGEON_120 = 1110254,
		M_O_CLEAR_DUNGEON_121 = 1110255,
		/// <summary>
		/// The numbering jumps here from 1110255 to 1110437, so dungeon steps 121 and 122 do not
		/// have adjacent IDs.
		/// </summary>
		M_O_CLEAR_DUNGEON_122 = 1110437,
		M_O_CLEAR_DUNGEON_123 = 1110438,
		M_O_CLEAR_DUNGEON_124 = 1110439,
		M_O_CLEAR_DUNGEON_125 = 1110440,
		M_O_CLEAR_DUNGEON_126 = 1110441,
		M_O_CLEAR_DUNGEON_127 = 1110442,
		M_O_CLEAR_DUNGEON_128 = 1110443,
		M_O_CLEAR_DUNGEON_129 = 1110444,
		M_O_CLEAR_DUNGEON_130 = 1110445,
		M_O_CLEAR_DUNGEON_131 = 1110446,
		M_O_CLEAR_DUNGEON_132 = 1110447,
		M_O_CLEAR_DUNGEON_133 = 1110448,
		M_O_CLEAR_DUNGEON_134 = 1110449,
		M_O_CLEAR_DUNGEON_135 = 1110450,
		M_O_CLEAR_DUNGEON_136 = 1110451,
		M_O_CLEAR_DUNGEON_137 = 1110452,
		M_O_CLEAR_DUNGEON_138 = 1110453,
		M_O_CLEAR_DUNGEON_139 = 1110454,
		M_O_CLEAR_DUNGEON_140 = 1110455,
		/// <summary>
		/// No member has the value 1110456, so GetEnumIDByID(1110456) returns the digits "1110456"
		/// rather than a name.
		/// </summary>
		M_O_CLEAR_DUNGEON_141 = 1110457,
		M_O_CLEAR_DUNGEON_142 = 1110458,
		M_O_CLEAR_DUNGEON_143 = 1110459,
		M_O_CLEAR_DUNGEON_144 = 1110460,
		M_O_CLEAR_DUNGEON_145 = 1110461,
		M_O_CLEAR_DUNGEON_146 = 1110462,
		M_O_CLEAR_DUNGEON_147 = 1110463,
		M_O_CLEAR_DUNGEON_148 = 1110464,
		M_O_CLEAR_DUNGEON_149 = 1110465,
		M_O_CLEAR_DUNGEON_150 = 1110466,
		M_O_CLEAR_DUNGEON_151 = 1110467,
		M_O_CLEAR_DUNGEON_152 = 1110468,
		M_O_CLEAR_DUNGEON_153 = 1110469,
		M_O_CLEAR_DUNGEON_154 = 1110470,
		M_O_CLEAR_DUNGEON_155 = 1110471,
		M_O_CLEAR_DUNGEON_156 = 1110472,
		M_O_CLEAR_DUNGEON_157 = 1110473,
		M_O_CLEAR_DUNGEON_158 = 1110474,
		M_O_CLEAR_DUNGEON_159 = 1110475,
		M_O_CLEAR_DUNGEON_160 = 1110476,
		M_O_CLEAR_DUNGEON_161 = 1110477,
		M_O_CLEAR_DUNGEON_162 = 1110478,
		M_O_CLEAR_DUNGEON_163 = 1110479,
		M_O_CLEAR_DUNGEON_164 = 1110480,
		M_O_CLEAR_DUNGEON_165 = 1110481,
		M_O_CLEAR_DUNGEON_166 = 1110482,
		M_O_CLEAR_DUNGEON_167 = 1110483,
		M_O_CLEAR_DUNGEON_168 = 1110484,
		M_O_CLEAR_DUNGEON_169 = 1110485,
		M_O_CLEAR_DUNGEON_170 = 1110486,
		M_O_CLEAR_DUNGEON_171 = 1110487,
		M_O_CLEAR_DUNGEON_172 = 1110488,
		M_O_CLEAR_DUNGEON_173 = 1110489,
		M_O_CLEAR_DUNGEON_174 = 1110490,
		M_O_CLEAR_DUNGEON_175 = 1110491,
		M_O_CLEAR_DUNGEON_176 = 1110492,
		M_O_CLEAR_DUNGEON_177 = 1110493,
		M_O_CLEAR_DUNGEON_178 = 1110494,
		M_O_CLEAR_DUNGEON_179 = 1110495,
		M_O_CLEAR_DUNGEON_180 = 1110496,
		M_O_CLEAR_DUNGEON_181 = 1110497,
		M_O_CLEARRAID_1 = 1110256,
		M_O_CLEARRAID_2 = 1110257,
		M_O_CLEARRAID_3 = 1110258,
		M_O_CLEARRAID_4 = 1110259,
		M_O_CLEARRAID_5 = 1110260,
		M_O_CONTINUE_1 = 1110261,
		M_O_CONTINUE_2 = 1110262,
		M_O_CONTINUE_3 = 1110263,
		M_O_CONTINUE_4 = 1110264,
		M_O_CONTINUE_5 = 1110265,
		M_O_USERLEVEL_1 = 1110266,
		M_O_USERLEVEL_2 = 1110267,
		M_O_USERLEVEL_3 = 1110268,
		M_O_USERLEVEL_4 = 1110269,
		M_O_USERLEVEL_5 = 1110270,
		M_O_USERLEVEL_6 = 1110271,
		M_O_USERLEVEL_7 = 1110272,
		M_O_USERLEVEL_8 = 1110273,
		M_O_USERLEVEL_9 = 1110274,
		E_D_VIP_LEVEL_1 = 1110275,
		E_D_VIP_LEVEL_2 = 1110276,
		E_D_VIP_LEVEL_3 = 1110277,
		E_D_VIP_LEVEL_4 = 1110278,
		E_D_VIP_LEVEL_5 = 1110279,
		E_D_VIP_LEVEL_6 = 1110280,
		E_D_VIP_LEVEL_7 = 1110281,
		E_D_VIP_LEVEL_8 = 1110282,
		E_D_VIP_LEVEL_9 = 1110283,
		E_D_VIP_LEVEL_10 = 1110284,
		E_D_VIP_LEVEL_11 = 1110285,
		E_D_VIP_LEVEL_12 = 1110286,
		E_D_VIP_LEVEL_13 = 1110287,
		E_D_VIP_LEVEL_14 = 1110288,
		E_D_VIP_LEVEL_15 = 1110289,
		E_D_LOGIN_1 = 1110290,
		E_W_LOGIN_2 = 1110291,
		E_W_LOGIN_3 = 1110292,
		E_W_LOGIN_4 = 1110293,
		E_W_LOGIN_5 = 1110294,
		E_W_LOGIN_6 = 1110295,
		E_W_LOGIN_7 = 1110296,
		E_W_LOGIN_8 = 1110297,
		E_M_PURCHASE_ADD_10 = 1110298,
		E_O_VIP_LEVEL_1 = 1110299,
		E_O_VIP_LEVEL_2 = 1110300,
		E_O_VIP_LEVEL_3 = 1110301,
		E_O_VIP_LEVEL_4 = 1110302,
		E_O_VIP_LEVEL_5 = 1110303,
		E_O_VIP_LEVEL_6 = 1110304,
		E_O_VIP_LEVEL_7 = 1110305,
		E_O_VIP_LEVEL_8 = 1110306,
		E_O_VIP_LEVEL_9 = 1110307,
		E_O_VIP_LEVEL_10 = 1110308,
		E_O_VIP_LEVEL_11 = 1110309,
		E_O_VIP_LEVEL_12 = 1110310,
		E_O_VIP_LEVEL_13 = 1110311,
		E_O_VIP_LEVEL_14 = 1110312,
		E_O_VIP_LEVEL_15 = 1110313,
		E_O_PURCHASE_FIRST_9 = 1110314,
		P_O_PARTY_SYSTEM_1 = 1110315,
		P_O_PARTY_SYSTEM_2 = 1110316,
		P_O_PARTY_SYSTEM_3 = 1110317,
		P_O_PARTY_SYSTEM_4 = 1110318,
		P_O_PARTY_SYSTEM_5 = 1110319,
		P_O_PARTY_SYSTEM_6 = 1110320,
		P_O_PARTY_SYSTEM_7 = 1110321,
		P_O_PARTY_SYSTEM_8 = 1110322,
		P_O_PARTY_SYSTEM_9 = 1110323,
		P_O_PARTY_SYSTEM_10 = 1110324,
		P_O_PARTY_SYSTEM_11 = 1110325,
		P_O_PARTY_SYSTEM_12 = 1110326,
		P_O_PARTY_SYSTEM_13 = 1110327,
		P_O_PARTY_SYSTEM_14 = 1110328,
		P_O_PARTY_SYSTEM_15 = 1110329,
		P_O_PARTY_SYSTEM_16 = 1110330,
		P_O_PARTY_SYSTEM_17 = 1110331,
		P_O_PARTY_SYSTEM_18 = 1110332,
		P_O_PARTY_SYSTEM_19 = 1110333,
		P_O_PARTY_SYSTEM_20 = 1110334,
		/// <summary>
		/// Another jump, from 1110334 to 1110381, between steps 20 and 21.
		/// </summary>
		P_O_PARTY_SYSTEM_21 = 1110381,
		P_O_PARTY_SYSTEM_22 = 1110382,
		P_O_PARTY_SYSTEM_23 = 1110383,
		P_O_PARTY_SYSTEM_24 = 1110384,
		P_O_PARTY_SYSTEM_25 = 1110385,
		P_O_PARTY_SYSTEM_26 = 1110386,
		P_O_PARTY_SYSTEM_27 = 1110387,
		P_O_PARTY_SYSTEM_28 = 1110388,
		P_O_PARTY_SYSTEM_29 = 1110389,
		P_O_PARTY_SYSTEM_30 = 1110390,
		M_O_ARENA_0 = 1110335, //GOOGLE_첫번째_아레나_승리
		SELECT_CHARACTER_1 = 1110336, //필요하지 않음
		M_O_CLEAR_DUNGEON_1_1 = 1110337, //GOOGLE_던전_1_스테이지_1_100%_클리어(TAMED)
		M_O_CLEAR_DUNGEON_1_2 = 1110338, //GOOGLE_던전_1_스테이지_2_100%_클리어(WILD BEAST ARENA )
		M_O_CLEAR_DUNGEON_1_3 = 1110339, //GOOGLE_던전_1_스테이지_3_100%_클리어(PECULIAR ROOM )
		M_O_CLEAR_DUNGEON_1_4 = 1110340, //GOOGLE_던전_1_스테이지_4_100%_클리어(CASTLE BRIDGE )
		M_O_CLEAR_DUNGEON_1_5 = 1110341, //GOOGLE_던전_1_스테이지_5_100%_클리어(HYPERBOSS1 )
		M_O_CLEAR_DUNGEON_1_6 = 1110342, //GOOGLE_던전_1_스테이지_6_100%_클리어(CRATER PASSAGE )
		M_O_CLEAR_DUNGEON_1_7 = 1110343, //GOOGLE_던전_1_스테이지_7_100%_클리어(DRAGON'S NEST )
		M_O_CLEAR_DUNGEON_1_8 = 1110344, //GOOGLE_던전_1_스테이지_8_100%_클리어(SECRET DUNGEON)
		M_O_CLEAR_DUNGEON_1_9 = 1110345, //GOOGLE_던전_1_스테이지_9_100%_클리어(NETHER PASSAGE )
		M_O_CLEAR_DUNGEON_1_10 = 1110346, //GOOGLE_던전_1_스테이지_10_100%_클리어(ENFORCED CELL)
		M_O_CLEAR_DUNGEON_1_11 = 1110347, //GOOGLE_던전_1_스테이지_11_100%_클리어(ARENA_OF_DEVIL)
		M_O_CLEAR_DUNGEON_1_12 = 1110348, //GOOGLE_던전_1_스테이지_12_100%_클리어(HYPERBOSS2)
		M_O_CLEAR_DUNGEON_1_13 = 1110349, //GOOGLE_던전_1_스테이지_13_100%_클리어(DEAD STREET)
		M_O_CLEAR_DUNGEON_1_14 = 1110350, //GOOGLE_던전_1_스테이지_14_100%_클리어(SEALED STREET)
		M_O_CLEAR_DUNGEON_1_15 = 1110351, //GOOGLE_던전_1_스테이지_15_100%_클리어(SIEGE OF NATERIA)
		M_O_CLEAR_DUNGEON_1_16 = 1110352, //GOOGLE_던전_1_스테이지_16_100%_클리어(MOUTH OF FEAR)
		M_O_CLEAR_DUNGEON_1_17 = 1110353, //GOOGLE_던전_1_스테이지_17_100%_클리어(NAGRIFF'S HOLD)
		M_O_CLEAR_DUNGEON_1_18 = 1110354, //GOOGLE_던전_1_스테이지_18_100%_클리어(UNDERWORLD)
		M_O_CLEAR_DUNGEON_1_19 = 1110355, //GOOGLE_던전_1_스테이지_19_100%_클리어(VALGUS)
		M_O_CLEAR_DUNGEON_1_20 = 1110356, //GOOGLE_던전_1_스테이지_20_100%_클리어(SANCTUARY OF WILDNESS)
		GOOGLE_ACHIEVEMENT_01 = 1110357,
		GOOGLE_ACHIEVEMENT_02 = 1110358,
		GOOGLE_ACHIEVEMENT_03 = 1110359,
		GOOGLE_ACHIEVEMENT_04 = 1110360,
		GOOGLE_ACHIEVEMENT_05 = 1110361,
		GOOGLE_ACHIEVEMENT_06 = 1110362,
		GOOGLE_ACHIEVEMENT_07 = 1110363,
		GOOGLE_ACHIEVEMENT_08 = 1110364,
		GOOGLE_ACHIEVEMENT_09 = 1110365,
		GOOGLE_ACHIEVEMENT_10 = 1110366,
		GOOGLE_ACHIEVEMENT_11 = 1110367,
		GOOGLE_ACHIEVEMENT_12 = 1110368,
		GOOGLE_ACHIEVEMENT_13 = 1110369,
		GOOGLE_ACHIEVEMENT_14 = 1110370,
		GOOGLE_ACHIEVEMENT_15 = 1110371,
		GOOGLE_ACHIEVEMENT_16 = 1110372,
		GOOGLE_ACHIEVEMENT_17 = 1110373,
		GOOGLE_ACHIEVEMENT_18 = 1110374,
		GOOGLE_QUEST_01 = 1110375,
		GOOGLE_QUEST_02 = 1110376,
		GOOGLE_QUEST_03 = 1110377,
		GOOGLE_QUEST_04 = 1110378,
		GOOGLE_QUEST_05 = 1110379,
		M_O_CLEARRAID_0 = 1110422,
		Q_O_CLEAR_DUNGEON_1 = 1110426, // 던전 : 클리어 조건
		Q_O_CLEAR_DUNGEON_2 = 1110427,
		Q_O_CLEAR_DUNGEON_3 = 1110428,
		Q_O_CLEAR_DUNGEON_4 = 1110429,
		Q_O_CLEAR_DUNGEON_5 = 1110430,
		Q_O_CLEAR_DUNGEON_6 = 1110431,
		Q_O_CLEAR_DUNGEON_7 = 1110432,
		Q_O_CLEAR_DUNGEON_8 = 1110433,
		Q_O_CLEAR_DUNGEON_9 = 1110434,
		Q_O_CLEAR_DUNGEON_10 = 1110435,
		M_W_LOGIN_2 = 1110436,
		M_D_GUILD_RAID_01 = 1110498, //GOOGLE_담력_훈련_완료
		/// <summary>
		/// Since this is -1 in an int-backed enum, casting this member to uint gives 4294967295,
		/// which is the value GetIDByEnumID returns whenever the lookup yields it.
		/// </summary>
		COMPLETION_MAX = -1,
	}

	/// <summary>
	/// Private, so instances come only from Read, which fills the fields straight from the stream.
	/// </summary>
	private DataCompletion()
	{
	}

	~DataCompletion()
	{
	}

	/// <summary>
	/// Record key in _dicDataCompletion; if two kept records share one, Dictionary.Add in Read
	/// throws.
	/// </summary>
	private uint _ID;
	private int _COUNT;
	private int _LIMIT_USER_LEVEL;
	private int _USER_EXP;
	/// <summary>
	/// Value handed to DatabaseHelper.OnCheckAvailableState; a record whose state fails the check
	/// is read but never stored.
	/// </summary>
	private uint _STATE;
	private uint _CATEGORY;
	private uint _TERM_TYPE;
	private uint _TYPE;
	private uint _REWARD_TYPE;
	/// <summary>
	/// This and the other string fields stay null when the stream gives a length of zero for them.
	/// </summary>
	private string _START_TIME;
	private string _END_TIME;
	private string _GOOGLE_ACHIEVEMENT_ID;
	private string _NAME;
	private string _DESC;
	private string _SUB_DESC;
	private string _CONDITION;
	private string _REWARD_VALUE;
	/// <summary>
	/// Null until ResolveDependances runs, and still null afterwards if the stored ID matches no
	/// kept record.
	/// </summary>
	private DataCompletion _OPEN_ACHIEVEMENT_ID;
	/// <summary>
	/// Raw ID read from the stream; ResolveDependances resolves it into _OPEN_ACHIEVEMENT_ID.
	/// </summary>
	private uint _propertyIDOPEN_ACHIEVEMENT_ID;

	/// <summary>
	/// Shared by every caller for the whole process: Read adds to it, Unload clears it, and
	/// GetDicDataCompletion hands out this same instance.
	/// </summary>
	private static Dictionary<uint, DataCompletion> _dicDataCompletion = new Dictionary<uint, DataCompletion>();
	/// <summary>
	/// Number of records in the stream, set by Read. It also counts records dropped by the state
	/// filter, so it can exceed the dictionary's Count, and Unload leaves it unchanged.
	/// </summary>
	private static uint _dataCompletionCount;

	/// <summary>
	/// Maps an enum member name to its ID through EnumHelper.EnumValue, passing "COMPLETION_MAX" as
	/// the third argument, then casts the result to eCompletionID and on to uint. For example,
	/// "TUTORIAL_1" gives 1100001, and a result of COMPLETION_MAX comes out as 4294967295.
	/// </summary>
	public static uint GetIDByEnumID(string enumID)
	{
		eCompletionID eResult = (eCompletionID)EnumHelper.EnumValue(typeof(eCompletionID), enumID, "COMPLETION_MAX");
		return (uint)eResult;
	}

	/// <summary>
	/// Name-to-record lookup in two steps. It returns null whenever the resolved ID has no kept
	/// record, for example a record dropped by the state filter.
	/// </summary>
	public static DataCompletion GetByEnumID(string enumID)
	{
		return GetByID(GetIDByEnumID(enumID));
	}

	/// <summary>
	/// Casts the ID to the enum and formats it: an ID that matches a member gives the member's
	/// name, and any other ID gives its decimal digits.
	/// </summary>
	public static string GetEnumIDByID(uint id)
	{
		return ((eCompletionID)id).ToString();
	}

	/// <summary>
	/// Returns null rather than throwing for an unknown ID, so callers must null-check the result;
	/// ResolveDependances relies on this for links to missing IDs.
	/// </summary>
	public static DataCompletion GetByID(uint id)
	{
		// Checks for the key first so a missing ID falls through to null instead of making the
		// indexer throw.
		if (_dicDataCompletion.ContainsKey(id))
		{
			return _dicDataCompletion[id];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Returns the shared dictionary itself, so any change a caller makes alters what every later
	/// lookup and ResolveDependances see.
	/// </summary>
	public static Dictionary<uint, DataCompletion> GetDicDataCompletion()
	{
		return _dicDataCompletion;
	}

	/// <summary>
	/// Reports the count stored by Read, not the dictionary size. For example, with three records
	/// in the stream and one filtered out, it returns 3 while the dictionary holds 2.
	/// </summary>
	public static int GetDataCount()
	{
		return (int)_dataCompletionCount;
	}

	/// <summary>
	/// Clears the dictionary only; records already handed out keep their fields and links, and
	/// _dataCompletionCount keeps its last value.
	/// </summary>
	public static void Unload()
	{
		_dicDataCompletion.Clear();
	}

	public uint GetID()
	{
		return _ID;
	}
	
	public int GetCOUNT()
	{
		return _COUNT;
	}
	
	public int GetLIMIT_USER_LEVEL()
	{
		return _LIMIT_USER_LEVEL;
	}
	
	public int GetUSER_EXP()
	{
		return _USER_EXP;
	}
	
	public uint GetSTATE()
	{
		return _STATE;
	}
	
	public uint GetCATEGORY()
	{
		return _CATEGORY;
	}
	
	public uint GetTERM_TYPE()
	{
		return _TERM_TYPE;
	}
	
	public uint GetTYPE()
	{
		return _TYPE;
	}
	
	public uint GetREWARD_TYPE()
	{
		return _REWARD_TYPE;
	}
	
	public string GetSTART_TIME()
	{
		return _START_TIME;
	}
	
	public string GetEND_TIME()
	{
		return _END_TIME;
	}
	
	public string GetGOOGLE_ACHIEVEMENT_ID()
	{
		return _GOOGLE_ACHIEVEMENT_ID;
	}
	
	/// <summary>
	/// Linked record set by ResolveDependances; null before that call or when the stored ID was not
	/// found.
	/// </summary>
	public DataCompletion GetOPEN_ACHIEVEMENT_ID()
	{
		return _OPEN_ACHIEVEMENT_ID;
	}

	/// <summary>
	/// Passes the stored text key through DatabaseHelper.OnLocalization on every call; no getter
	/// exposes the unlocalized value.
	/// </summary>
	public string GetNAME()
	{
		return DatabaseHelper.OnLocalization(_NAME);
	}

	public string GetDESC()
	{
		return DatabaseHelper.OnLocalization(_DESC);
	}

	public string GetSUB_DESC()
	{
		return DatabaseHelper.OnLocalization(_SUB_DESC);
	}
	
	/// <summary>
	/// Returns the raw stored text with no localization, unlike the name and description getters.
	/// </summary>
	public string GetCONDITION()
	{
		return _CONDITION;
	}
	
	public string GetREWARD_VALUE()
	{
		return _REWARD_VALUE;
	}
	
	/// <summary>
	/// Reads one count, then that many fixed-layout records in exactly the field order of the
	/// stream; any change to the layout must be mirrored here, or every later field is read at the
	/// wrong offset. A stream that ends early throws from BinaryReader instead of returning false,
	/// so the method returns true whenever it returns at all. It adds to the dictionary without
	/// clearing it, so Unload must be called before reading again, or Add throws on the first
	/// repeated ID.
	/// </summary>
	public static bool Read(BinaryReader fileStream)
	{
		_dataCompletionCount = fileStream.ReadUInt32();
		
		Debug.Log("[DataFile]CompletionCount : "+ _dataCompletionCount);
		
		// Comparing int i with the uint count widens both to long, so the loop works for any count
		// value.
		for (int i = 0; i < _dataCompletionCount; ++i) 
		{
			// Each record is built and fully read even if the state check later drops it, which
			// keeps the stream positioned at the start of the next record.
			DataCompletion _clsDataFile = new DataCompletion();
			
			// The ID comes first in each record and is the key later used for the dictionary and
			// for links from other records.
			_clsDataFile._ID = fileStream.ReadUInt32();
			_clsDataFile._COUNT = fileStream.ReadInt32();
			_clsDataFile._LIMIT_USER_LEVEL = fileStream.ReadInt32();
			_clsDataFile._USER_EXP = fileStream.ReadInt32();
			_clsDataFile._STATE = fileStream.ReadUInt32();
			_clsDataFile._CATEGORY = fileStream.ReadUInt32();
			_clsDataFile._TERM_TYPE = fileStream.ReadUInt32();
			_clsDataFile._TYPE = fileStream.ReadUInt32();
			_clsDataFile._REWARD_TYPE = fileStream.ReadUInt32();
			
			// Eight 4-byte values follow the numeric fields and are consumed but not stored; they
			// must still be read to reach the string fields.
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			
			int str_Length;
			// Each string is stored as a 4-byte length followed by that many bytes, the last of
			// which is not part of the text.
			str_Length = (int)fileStream.ReadUInt32();
		    
			if (str_Length > 0)
			{
				// Example: a length of 6 reads 5 bytes as UTF-8 text and then drops the sixth byte
				// below; a length of 0 reads nothing and leaves the field null.
				byte[] chars = fileStream.ReadBytes(str_Length-1);
				// Drops the final byte counted by the length, so the reader sits on the next
				// field's length prefix.
				fileStream.ReadByte();
				_clsDataFile._START_TIME = Encoding.UTF8.GetString(chars);
			}
		    
			// Same length-prefixed pattern as above, repeated for each remaining string.
			str_Length = (int)fileStream.ReadUInt32();
		    
			if (str_Length > 0)
			{
				byte[] chars = fileStream.ReadBytes(str_Length-1);
				fileStream.ReadByte();
				_clsDataFile._END_TIME = Encoding.UTF8.GetString(chars);
			}
		    
			str_Length = (int)fileStream.ReadUInt32();
		    
			if (str_Length > 0)
			{
				byte[] chars = fileStream.ReadBytes(str_Length-1);
				fileStream.ReadByte();
				_clsDataFile._GOOGLE_ACHIEVEMENT_ID = Encoding.UTF8.GetString(chars);
			}
		    
			uint tid;
		    
			tid = fileStream.ReadUInt32();
			// Only the number is kept here, because the target record may appear later in the
			// stream; ResolveDependances links it once all records are loaded.
			_clsDataFile._propertyIDOPEN_ACHIEVEMENT_ID = tid;
		    
			// Name, description and sub-description are stored as text keys that their getters
			// localize on each call.
			str_Length = (int)fileStream.ReadUInt32();
			if (str_Length > 0)
			{
				byte[] chars = fileStream.ReadBytes(str_Length - 1);
				fileStream.ReadByte();
				_clsDataFile._NAME = Encoding.UTF8.GetString(chars);
			}

			str_Length = (int)fileStream.ReadUInt32();
			if (str_Length > 0)
			{
				byte[] chars = fileStream.ReadBytes(str_Length - 1);
				fileStream.ReadByte();
				_clsDataFile._DESC = Encoding.UTF8.GetString(chars);
			}

			str_Length = (int)fileStream.ReadUInt32();
			if (str_Length > 0)
			{
				byte[] chars = fileStream.ReadBytes(str_Length - 1);
				fileStream.ReadByte();
				_clsDataFile._SUB_DESC = Encoding.UTF8.GetString(chars);
			}

			str_Length = (int)fileStream.ReadUInt32();
		    
			if (str_Length > 0)
			{
				byte[] chars = fileStream.ReadBytes(str_Length-1);
				fileStream.ReadByte();
				_clsDataFile._CONDITION = Encoding.UTF8.GetString(chars);
			}
		    
			// Last string field of a record; after it the reader is at the next record's ID.
			str_Length = (int)fileStream.ReadUInt32();
		    
			if (str_Length > 0)
			{
				byte[] chars = fileStream.ReadBytes(str_Length-1);
				fileStream.ReadByte();
				_clsDataFile._REWARD_VALUE = Encoding.UTF8.GetString(chars);
			}

			// Records whose state fails the check are skipped, so GetByID returns null for their
			// IDs.
			if (DatabaseHelper.OnCheckAvailableState(_clsDataFile._STATE))
			{
				// Add throws ArgumentException if a kept record repeats an ID already in the
				// dictionary.
				_dicDataCompletion.Add(_clsDataFile._ID, _clsDataFile);
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Links each stored record to the record named by its OPEN_ACHIEVEMENT_ID number. Run it after
	/// Read, and again after any reload, because the links are not updated when the dictionary
	/// changes.
	/// </summary>
	public static void ResolveDependances()
	{
		
		// Only fields of the values are assigned and the dictionary itself is not modified, so
		// enumerating it while linking is allowed.
		foreach(KeyValuePair<uint, DataCompletion> _iter in _dicDataCompletion)
		{
			//Completion - OPEN_ACHIEVEMENT_ID : 
			uint tid = 0;
			DataCompletion obj = _iter.Value;
			tid = obj._propertyIDOPEN_ACHIEVEMENT_ID;
			
			// GetByID gives null for an ID that is absent or was filtered out; for example, a
			// stored 0 links to nothing unless some kept record has ID 0.
			obj._OPEN_ACHIEVEMENT_ID  = DataCompletion.GetByID(tid);
			
		}
	}
}
