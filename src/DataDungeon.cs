/*
 * Loads the dungeon table from a binary stream into a static dictionary keyed by dungeon ID, and
 * looks records up either by numeric ID or by an eDungeonID name. Read parses each record field by
 * field in a fixed order. It keeps only records whose STATE passes
 * DatabaseHelper.OnCheckAvailableState, and stores each cross-table link as a raw numeric key.
 * ResolveDependances must run after Read, and after the battle area, drop info and actor tables
 * are available, to turn those keys into object references. Instances are created only inside Read
 * and are then exposed through getters, with NAME and DESC localized on every call.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;



public class DataDungeon
{
	/// <summary>
	/// Each member's value is the numeric dungeon ID used in the data table. The values fall into
	/// separate ranges: 888888, 850001–850004, 800001–800543, 810001–810018, 830001–830021,
	/// 840001–840120, 820001–820009 and 831001–831022. GetEnumIDByID maps a number back to its name
	/// through ToString, so each value here must stay unique for that reverse lookup to give one
	/// name.
	/// </summary>
	public enum eDungeonID
	{
		PROLOGUE_DUNGEON = 888888,//	튜토리얼 던전
		
		//프롤로그 던전들
		E_PD_00_01_1_5	= 850001,
		E_PD_00_01_2_5	= 850002,
		E_PD_00_01_3_5	= 850003,
		E_PD_00_01_4_5	= 850004,
		
		//	eDungeonID는 Enchants 테이블에서 가져오려면 
		//	이 던전 ID가 반드시 ".._5"로 끝나야 한다. 기초데이타에 넣을때
		//	설마 있을까 하는 실수를 할 수 있기 때문에 궁색하지만
		//	주석을 남긴다
		E_PD_01_01_1_5	= 800001,
		E_PD_01_01_2_5	= 800002,
		E_PD_01_01_3_5	= 800003,
		E_PD_01_01_4_5	= 800004,
		E_PD_01_01_5_5	= 800005,
		E_PD_01_02_1_3	= 800006,
		E_PD_01_02_2_3	= 800007,
		E_PD_01_02_3_3	= 800008,
		E_PD_01_03_1_3	= 800009,
		E_PD_01_03_2_3	= 800010,
		E_PD_01_03_3_3	= 800011,
		E_PD_01_04_1_3	= 800012,
		E_PD_01_04_2_3	= 800013,
		E_PD_01_04_3_3	= 800014,
		E_PD_02_05_1_3	= 800015,
		E_PD_02_05_2_3	= 800016,
		E_PD_02_05_3_3	= 800017,
		E_PD_02_06_1_3	= 800018,
		E_PD_02_06_2_3	= 800019,
		E_PD_02_06_3_3	= 800020,
		E_PD_02_07_1_3	= 800021,
		E_PD_02_07_2_3	= 800022,
		E_PD_02_07_3_3	= 800023,
		E_PD_02_08_1_3	= 800024,
		E_PD_02_08_2_3	= 800025,
		E_PD_02_08_3_3	= 800026,
		E_PD_03_09_1_3	= 800027,
		E_PD_03_09_2_3	= 800028,
		E_PD_03_09_3_3	= 800029,
		E_PD_03_10_1_3	= 800030,
		E_PD_03_10_2_3	= 800031,
		E_PD_03_10_3_3	= 800032,
		E_PD_03_11_1_3	= 800033,
		E_PD_03_11_2_3	= 800034,
		E_PD_03_11_3_3	= 800035,
		E_PD_03_12_1_3	= 800036,
		E_PD_03_12_2_3	= 800037,
		E_PD_03_12_3_3	= 800038,
		E_PD_04_13_1_3	= 800039,
		E_PD_04_13_2_3	= 800040,
		E_PD_04_13_3_3	= 800041,
		E_PD_04_14_1_3	= 800042,
		E_PD_04_14_2_3	= 800043,
		E_PD_04_14_3_3	= 800044,
		E_PD_04_15_1_3	= 800045,
		E_PD_04_15_2_3	= 800046,
		E_PD_04_15_3_3	= 800047,
		E_PD_04_16_1_3	= 800048,
		E_PD_04_16_2_3	= 800049,
		E_PD_04_16_3_3	= 800050,
		E_PD_05_17_1_3	= 800051,
		E_PD_05_17_2_3	= 800052,
		E_PD_05_17_3_3	= 800053,
		E_PD_05_18_1_3	= 800054,
		E_PD_05_18_2_3	= 800055,
		E_PD_05_18_3_3	= 800056,
		E_PD_05_19_1_3	= 800057,
		E_PD_05_19_2_3	= 800058,
		E_PD_05_19_3_3	= 800059,
		E_PD_05_20_1_3	= 800060,
		E_PD_05_20_2_3	= 800061,
		E_PD_05_20_3_3	= 800062,
		E_SW_01_21_1_3	= 800063,
		E_SW_01_21_2_3	= 800064,
		E_SW_01_21_3_3	= 800065,
		E_SW_01_22_1_3	= 800066,
		E_SW_01_22_2_3	= 800067,
		E_SW_01_22_3_3	= 800068,
		E_SW_01_23_1_3	= 800069,
		E_SW_01_23_2_3	= 800070,
		E_SW_01_23_3_3	= 800071,
		E_SW_01_24_1_3	= 800072,
		E_SW_01_24_2_3	= 800073,
		E_SW_01_24_3_3	= 800074,
		E_SW_02_25_1_3	= 800075,
		E_SW_02_25_2_3	= 800076,
		E_SW_02_25_3_3	= 800077,
		E_SW_02_26_1_3	= 800078,
		E_SW_02_26_2_3	= 800079,
		E_SW_02_26_3_3	= 800080,
		E_SW_02_27_1_3	= 800081,
		E_SW_02_27_2_3	= 800082,
		E_SW_02_27_3_3	= 800083,
		E_SW_02_28_1_3	= 800084,
		E_SW_02_28_2_3	= 800085,
		E_SW_02_28_3_3	= 800086,
		E_SW_03_29_1_3	= 800087,
		E_SW_03_29_2_3	= 800088,
		E_SW_03_29_3_3	= 800089,
		E_SW_03_30_1_3	= 800090,
		E_SW_03_30_2_3	= 800091,
		E_SW_03_30_3_3	= 800092,
		E_SW_03_31_1_3	= 800093,
		E_SW_03_31_2_3	= 800094,
		E_SW_03_31_3_3	= 800095,
		E_SW_03_32_1_3	= 800096,
		E_SW_03_32_2_3	= 800097,
		E_SW_03_32_3_3	= 800098,
		E_SW_04_33_1_3	= 800099,
		E_SW_04_33_2_3	= 800100,
		E_SW_04_33_3_3	= 800101,
		E_SW_04_34_1_3	= 800102,
		E_SW_04_34_2_3	= 800103,
		E_SW_04_34_3_3	= 800104,
		E_SW_04_35_1_3	= 800105,
		E_SW_04_35_2_3	= 800106,
		E_SW_04_35_3_3	= 800107,
		E_SW_04_36_1_3	= 800108,
		E_SW_04_36_2_3	= 800109,
		E_SW_04_36_3_3	= 800110,
		E_SW_05_37_1_3	= 800111,
		E_SW_05_37_2_3	= 800112,
		E_SW_05_37_3_3	= 800113,
		E_SW_05_38_1_3	= 800114,
		E_SW_05_38_2_3	= 800115,
		E_SW_05_38_3_3	= 800116,
		E_SW_05_39_1_3	= 800117,
		E_SW_05_39_2_3	= 800118,
		E_SW_05_39_3_3	= 800119,
		E_SW_05_40_1_3	= 800120,
		E_SW_05_40_2_3	= 800121,
		E_SW_05_40_3_3	= 800122,
		N_PD_01_01_1_3	= 800123,
		N_PD_01_01_2_3	= 800124,
		N_PD_01_01_3_3	= 800125,
		N_PD_01_02_1_3	= 800126,
		N_PD_01_02_2_3	= 800127,
		N_PD_01_02_3_3	= 800128,
		N_PD_01_03_1_3	= 800129,
		N_PD_01_03_2_3	= 800130,
		N_PD_01_03_3_3	= 800131,
		N_PD_01_04_1_3	= 800132,
		N_PD_01_04_2_3	= 800133,
		N_PD_01_04_3_3	= 800134,
		N_PD_02_05_1_3	= 800135,
		N_PD_02_05_2_3	= 800136,
		N_PD_02_05_3_3	= 800137,
		N_PD_02_06_1_3	= 800138,
		N_PD_02_06_2_3	= 800139,
		N_PD_02_06_3_3	= 800140,
		N_PD_02_07_1_3	= 800141,
		N_PD_02_07_2_3	= 800142,
		N_PD_02_07_3_3	= 800143,
		N_PD_02_08_1_3	= 800144,
		N_PD_02_08_2_3	= 800145,
		N_PD_02_08_3_3	= 800146,
		N_PD_03_09_1_3	= 800147,
		N_PD_03_09_2_3	= 800148,
		N_PD_03_09_3_3	= 800149,
		N_PD_03_10_1_3	= 800150,
		N_PD_03_10_2_3	= 800151,
		N_PD_03_10_3_3	= 800152,
		N_PD_03_11_1_3	= 800153,
		N_PD_03_11_2_3	= 800154,
		N_PD_03_11_3_3	= 800155,
		N_PD_03_12_1_3	= 800156,
		N_PD_03_12_2_3	= 800157,
		N_PD_03_12_3_3	= 800158,
		N_PD_04_13_1_3	= 800159,
		N_PD_04_13_2_3	= 800160,
		N_PD_04_13_3_3	= 800161,
		N_PD_04_14_1_3	= 800162,
		N_PD_04_14_2_3	= 800163,
		N_PD_04_14_3_3	= 800164,
		N_PD_04_15_1_3	= 800165,
		N_PD_04_15_2_3	= 800166,
		N_PD_04_15_3_3	= 800167,
		N_PD_04_16_1_3	= 800168,
		N_PD_04_16_2_3	= 800169,
		N_PD_04_16_3_3	= 800170,
		N_PD_05_17_1_3	= 800171,
		N_PD_05_17_2_3	= 800172,
		N_PD_05_17_3_3	= 800173,
		N_PD_05_18_1_3	= 800174,
		N_PD_05_18_2_3	= 800175,
		N_PD_05_18_3_3	= 800176,
		N_PD_05_19_1_3	= 800177,
		N_PD_05_19_2_3	= 800178,
		N_PD_05_19_3_3	= 800179,
		N_PD_05_20_1_3	= 800180,
		N_PD_05_20_2_3	= 800181,
		N_PD_05_20_3_3	= 800182,
		N_SW_01_21_1_3	= 800183,
		N_SW_01_21_2_3	= 800184,
		N_SW_01_21_3_3	= 800185,
		N_SW_01_22_1_3	= 800186,
		N_SW_01_22_2_3	= 800187,
		N_SW_01_22_3_3	= 800188,
		N_SW_01_23_1_3	= 800189,
		N_SW_01_23_2_3	= 800190,
		N_SW_01_23_3_3	= 800191,
		N_SW_01_24_1_3	= 800192,
		N_SW_01_24_2_3	= 800193,
		N_SW_01_24_3_3	= 800194,
		N_SW_02_25_1_3	= 800195,
		N_SW_02_25_2_3	= 800196,
		N_SW_02_25_3_3	= 800197,
		N_SW_02_26_1_3	= 800198,
		N_SW_02_26_2_3	= 800199,
		N_SW_02_26_3_3	= 800200,
		N_SW_02_27_1_3	= 800201,
		N_SW_02_27_2_3	= 800202,
		N_SW_02_27_3_3	= 800203,
		N_SW_02_28_1_3	= 800204,
		N_SW_02_28_2_3	= 800205,
		N_SW_02_28_3_3	= 800206,
		N_SW_03_29_1_3	= 800207,
		N_SW_03_29_2_3	= 800208,
		N_SW_03_29_3_3	= 800209,
		N_SW_03_30_1_3	= 800210,
		N_SW_03_30_2_3	= 800211,
		N_SW_03_30_3_3	= 800212,
		N_SW_03_31_1_3	= 800213,
		N_SW_03_31_2_3	= 800214,
		N_SW_03_31_3_3	= 800215,
		N_SW_03_32_1_3	= 800216,
		N_SW_03_32_2_3	= 800217,
		N_SW_03_32_3_3	= 800218,
		N_SW_04_33_1_3	= 800219,
		N_SW_04_33_2_3	= 800220,
		N_SW_04_33_3_3	= 800221,
		N_SW_04_34_1_3	= 800222,
		N_SW_04_34_2_3	= 800223,
		N_SW_04_34_3_3	= 800224,
		N_SW_04_35_1_3	= 800225,
		N_SW_04_35_2_3	= 800226,
		N_SW_04_35_3_3	= 800227,
		N_SW_04_36_1_3	= 800228,
		N_SW_04_36_2_3	= 800229,
		N_SW_04_36_3_3	= 800230,
		N_SW_05_37_1_3	= 800231,
		N_SW_05_37_2_3	= 800232,
		N_SW_05_37_3_3	= 800233,
		N_SW_05_38_1_3	= 800234,
		N_SW_05_38_2_3	= 800235,
		N_SW_05_38_3_3	= 800236,
		N_SW_05_39_1_3	= 800237,
		N_SW_05_39_2_3	= 800238,
		N_SW_05_39_3_3	= 800239,
		N_SW_05_40_1_3	= 800240,
		N_SW_05_40_2_3	= 800241,
		N_SW_05_40_3_3	= 800242,
		H_PD_01_01_1_3	= 800243,
		H_PD_01_01_2_3	= 800244,
		H_PD_01_01_3_3	= 800245,
		H_PD_01_02_1_3	= 800246,
		H_PD_01_02_2_3	= 800247,
		H_PD_01_02_3_3	= 800248,
		H_PD_01_03_1_3	= 800249,
		H_PD_01_03_2_3	= 800250,
		H_PD_01_03_3_3	= 800251,
		H_PD_01_04_1_3	= 800252,
		H_PD_01_04_2_3	= 800253,
		H_PD_01_04_3_3	= 800254,
		H_PD_02_05_1_3	= 800255,
		H_PD_02_05_2_3	= 800256,
		H_PD_02_05_3_3	= 800257,
		H_PD_02_06_1_3	= 800258,
		H_PD_02_06_2_3	= 800259,
		H_PD_02_06_3_3	= 800260,
		H_PD_02_07_1_3	= 800261,
		H_PD_02_07_2_3	= 800262,
		H_PD_02_07_3_3	= 800263,
		H_PD_02_08_1_3	= 800264,
		H_PD_02_08_2_3	= 800265,
		H_PD_02_08_3_3	= 800266,
		H_PD_03_09_1_3	= 800267,
		H_PD_03_09_2_3	= 800268,
		H_PD_03_09_3_3	= 800269,
		H_PD_03_10_1_3	= 800270,
		H_PD_03_10_2_3	= 800271,
		H_PD_03_10_3_3	= 800272,
		H_PD_03_11_1_3	= 800273,
		H_PD_03_11_2_3	= 800274,
		H_PD_03_11_3_3	= 800275,
		H_PD_03_12_1_3	= 800276,
		H_PD_03_12_2_3	= 800277,
		H_PD_03_12_3_3	= 800278,
		H_PD_04_13_1_3	= 800279,
		H_PD_04_13_2_3	= 800280,
		H_PD_04_13_3_3	= 800281,
		H_PD_04_14_1_3	= 800282,
		H_PD_04_14_2_3	= 800283,
		H_PD_04_14_3_3	= 800284,
		H_PD_04_15_1_3	= 800285,
		H_PD_04_15_2_3	= 800286,
		H_PD_04_15_3_3	= 800287,
		H_PD_04_16_1_3	= 800288,
		H_PD_04_16_2_3	= 800289,
		H_PD_04_16_3_3	= 800290,
		H_PD_05_17_1_3	= 800291,
		H_PD_05_17_2_3	= 800292,
		H_PD_05_17_3_3	= 800293,
		H_PD_05_18_1_3	= 800294,
		H_PD_05_18_2_3	= 800295,
		H_PD_05_18_3_3	= 800296,
		H_PD_05_19_1_3	= 800297,
		H_PD_05_19_2_3	= 800298,
		H_PD_05_19_3_3	= 800299,
		H_PD_05_20_1_3	= 800300,
		H_PD_05_20_2_3	= 800301,
		H_PD_05_20_3_3	= 800302,
		H_SW_01_21_1_3	= 800303,
		H_SW_01_21_2_3	= 800304,
		H_SW_01_21_3_3	= 800305,
		H_SW_01_22_1_3	= 800306,
		H_SW_01_22_2_3	= 800307,
		H_SW_01_22_3_3	= 800308,
		H_SW_01_23_1_3	= 800309,
		H_SW_01_23_2_3	= 800310,
		H_SW_01_23_3_3	= 800311,
		H_SW_01_24_1_3	= 800312,
		H_SW_01_24_2_3	= 800313,
		H_SW_01_24_3_3	= 800314,
		H_SW_02_25_1_3	= 800315,
		H_SW_02_25_2_3	= 800316,
		H_SW_02_25_3_3	= 800317,
		H_SW_02_26_1_3	= 800318,
		H_SW_02_26_2_3	= 800319,
		H_SW_02_26_3_3	= 800320,
		H_SW_02_27_1_3	= 800321,
		H_SW_02_27_2_3	= 800322,
		H_SW_02_27_3_3	= 800323,
		H_SW_02_28_1_3	= 800324,
		H_SW_02_28_2_3	= 800325,
		H_SW_02_28_3_3	= 800326,
		H_SW_03_29_1_3	= 800327,
		H_SW_03_29_2_3	= 800328,
		H_SW_03_29_3_3	= 800329,
		H_SW_03_30_1_3	= 800330,
		H_SW_03_30_2_3	= 800331,
		H_SW_03_30_3_3	= 800332,
		H_SW_03_31_1_3	= 800333,
		H_SW_03_31_2_3	= 800334,
		H_SW_03_31_3_3	= 800335,
		H_SW_03_32_1_3	= 800336,
		H_SW_03_32_2_3	= 800337,
		H_SW_03_32_3_3	= 800338,
		H_SW_04_33_1_3	= 800339,
		H_SW_04_33_2_3	= 800340,
		H_SW_04_33_3_3	= 800341,
		H_SW_04_34_1_3	= 800342,
		H_SW_04_34_2_3	= 800343,
		H_SW_04_34_3_3	= 800344,
		H_SW_04_35_1_3	= 800345,
		H_SW_04_35_2_3	= 800346,
		H_SW_04_35_3_3	= 800347,
		H_SW_04_36_1_3	= 800348,
		H_SW_04_36_2_3	= 800349,
		H_SW_04_36_3_3	= 800350,
		H_SW_05_37_1_3	= 800351,
		H_SW_05_37_2_3	= 800352,
		H_SW_05_37_3_3	= 800353,
		H_SW_05_38_1_3	= 800354,
		H_SW_05_38_2_3	= 800355,
		H_SW_05_38_3_3	= 800356,
		H_SW_05_39_1_3	= 800357,
		H_SW_05_39_2_3	= 800358,
		H_SW_05_39_3_3	= 800359,
		H_SW_05_40_1_3	= 800360,
		H_SW_05_40_2_3	= 800361,
		H_SW_05_40_3_3	= 800362,
		E_SWN_01_01_1_3	= 800363,
		E_SWN_01_01_2_3	= 800364,
		E_SWN_01_01_3_3	= 800365,
		E_SWN_01_02_1_3	= 800366,
		E_SWN_01_02_2_3	= 800367,
		E_SWN_01_02_3_3	= 800368,
		E_SWN_01_03_1_3	= 800369,
		E_SWN_01_03_2_3	= 800370,
		E_SWN_01_03_3_3	= 800371,
		E_SWN_01_04_1_3	= 800372,
		E_SWN_01_04_2_3	= 800373,
		E_SWN_01_04_3_3	= 800374,
		E_SWN_02_05_1_3	= 800375,
		E_SWN_02_05_2_3	= 800376,
		E_SWN_02_05_3_3	= 800377,
		E_SWN_02_06_1_3	= 800378,
		E_SWN_02_06_2_3	= 800379,
		E_SWN_02_06_3_3	= 800380,
		E_SWN_02_07_1_3	= 800381,
		E_SWN_02_07_2_3	= 800382,
		E_SWN_02_07_3_3	= 800383,
		E_SWN_02_08_1_3	= 800384,
		E_SWN_02_08_2_3	= 800385,
		E_SWN_02_08_3_3	= 800386,
		E_SWN_03_09_1_3	= 800387,
		E_SWN_03_09_2_3	= 800388,
		E_SWN_03_09_3_3	= 800389,
		E_SWN_03_10_1_3	= 800390,
		E_SWN_03_10_2_3	= 800391,
		E_SWN_03_10_3_3	= 800392,
		E_SWN_03_11_1_3	= 800393,
		E_SWN_03_11_2_3	= 800394,
		E_SWN_03_11_3_3	= 800395,
		E_SWN_03_12_1_3	= 800396,
		E_SWN_03_12_2_3	= 800397,
		E_SWN_03_12_3_3	= 800398,
		E_SWN_04_13_1_3	= 800399,
		E_SWN_04_13_2_3	= 800400,
		E_SWN_04_13_3_3	= 800401,
		E_SWN_04_14_1_3	= 800402,
		E_SWN_04_14_2_3	= 800403,
		E_SWN_04_14_3_3	= 800404,
		E_SWN_04_15_1_3	= 800405,
		E_SWN_04_15_2_3	= 800406,
		E_SWN_04_15_3_3	= 800407,
		E_SWN_04_16_1_3	= 800408,
		E_SWN_04_16_2_3	= 800409,
		E_SWN_04_16_3_3	= 800410,
		E_SWN_05_17_1_3	= 800411,
		E_SWN_05_17_2_3	= 800412,
		E_SWN_05_17_3_3	= 800413,
		E_SWN_05_18_1_3	= 800414,
		E_SWN_05_18_2_3	= 800415,
		E_SWN_05_18_3_3	= 800416,
		E_SWN_05_19_1_3	= 800417,
		E_SWN_05_19_2_3	= 800418,
		E_SWN_05_19_3_3	= 800419,
		E_SWN_05_20_1_3	= 800420,
		E_SWN_05_20_2_3	= 800421,
		E_SWN_05_20_3_3	= 800422,
		N_SWN_01_01_1_3	= 800423,
		N_SWN_01_01_2_3	= 800424,
		N_SWN_01_01_3_3	= 800425,
		N_SWN_01_02_1_3	= 800426,
		N_SWN_01_02_2_3	= 800427,
		N_SWN_01_02_3_3	= 800428,
		N_SWN_01_03_1_3	= 800429,
		N_SWN_01_03_2_3	= 800430,
		N_SWN_01_03_3_3	= 800431,
		N_SWN_01_04_1_3	= 800432,
		N_SWN_01_04_2_3	= 800433,
		N_SWN_01_04_3_3	= 800434,
		N_SWN_02_05_1_3	= 800435,
		N_SWN_02_05_2_3	= 800436,
		N_SWN_02_05_3_3	= 800437,
		N_SWN_02_06_1_3	= 800438,
		N_SWN_02_06_2_3	= 800439,
		N_SWN_02_06_3_3	= 800440,
		N_SWN_02_07_1_3	= 800441,
		N_SWN_02_07_2_3	= 800442,
		N_SWN_02_07_3_3	= 800443,
		N_SWN_02_08_1_3	= 800444,
		N_SWN_02_08_2_3	= 800445,
		N_SWN_02_08_3_3	= 800446,
		N_SWN_03_09_1_3	= 800447,
		N_SWN_03_09_2_3	= 800448,
		N_SWN_03_09_3_3	= 800449,
		N_SWN_03_10_1_3	= 800450,
		N_SWN_03_10_2_3	= 800451,
		N_SWN_03_10_3_3	= 800452,
		N_SWN_03_11_1_3	= 800453,
		N_SWN_03_11_2_3	= 800454,
		N_SWN_03_11_3_3	= 800455,
		N_SWN_03_12_1_3	= 800456,
		N_SWN_03_12_2_3	= 800457,
		N_SWN_03_12_3_3	= 800458,
		N_SWN_04_13_1_3	= 800459,
		N_SWN_04_13_2_3	= 800460,
		N_SWN_04_13_3_3	= 800461,
		N_SWN_04_14_1_3	= 800462,
		N_SWN_04_14_2_3	= 800463,
		N_SWN_04_14_3_3	= 800464,
		N_SWN_04_15_1_3	= 800465,
		N_SWN_04_15_2_3	= 800466,
		N_SWN_04_15_3_3	= 800467,
		N_SWN_04_16_1_3	= 800468,
		N_SWN_04_16_2_3	= 800469,
		N_SWN_04_16_3_3	= 800470,
		N_SWN_05_17_1_3	= 800471,
		N_SWN_05_17_2_3	= 800472,
		N_SWN_05_17_3_3	= 800473,
		N_SWN_05_18_1_3	= 800474,
		N_SWN_05_18_2_3	= 800475,
		N_SWN_05_18_3_3	= 800476,
		N_SWN_05_19_1_3	= 800477,
		N_SWN_05_19_2_3	= 800478,
		N_SWN_05_19_3_3	= 800479,
		N_SWN_05_20_1_3	= 800480,
		N_SWN_05_20_2_3	= 800481,
		N_SWN_05_20_3_3	= 800482,
		H_SWN_01_01_1_3	= 800483,
		H_SWN_01_01_2_3	= 800484,
		H_SWN_01_01_3_3	= 800485,
		H_SWN_01_02_1_3	= 800486,
		H_SWN_01_02_2_3	= 800487,
		H_SWN_01_02_3_3	= 800488,
		H_SWN_01_03_1_3	= 800489,
		H_SWN_01_03_2_3	= 800490,
		H_SWN_01_03_3_3	= 800491,
		H_SWN_01_04_1_3	= 800492,
		H_SWN_01_04_2_3	= 800493,
		H_SWN_01_04_3_3	= 800494,
		H_SWN_02_05_1_3	= 800495,
		H_SWN_02_05_2_3	= 800496,
		H_SWN_02_05_3_3	= 800497,
		H_SWN_02_06_1_3	= 800498,
		H_SWN_02_06_2_3	= 800499,
		H_SWN_02_06_3_3	= 800500,
		H_SWN_02_07_1_3	= 800501,
		H_SWN_02_07_2_3	= 800502,
		H_SWN_02_07_3_3	= 800503,
		H_SWN_02_08_1_3	= 800504,
		H_SWN_02_08_2_3	= 800505,
		H_SWN_02_08_3_3	= 800506,
		H_SWN_03_09_1_3	= 800507,
		H_SWN_03_09_2_3	= 800508,
		H_SWN_03_09_3_3	= 800509,
		H_SWN_03_10_1_3	= 800510,
		H_SWN_03_10_2_3	= 800511,
		H_SWN_03_10_3_3	= 800512,
		H_SWN_03_11_1_3	= 800513,
		H_SWN_03_11_2_3	= 800514,
		H_SWN_03_11_3_3	= 800515,
		H_SWN_03_12_1_3	= 800516,
		H_SWN_03_12_2_3	= 800517,
		H_SWN_03_12_3_3	= 800518,
		H_SWN_04_13_1_3	= 800519,
		H_SWN_04_13_2_3	= 800520,
		H_SWN_04_13_3_3	= 800521,
		H_SWN_04_14_1_3	= 800522,
		H_SWN_04_14_2_3	= 800523,
		H_SWN_04_14_3_3	= 800524,
		H_SWN_04_15_1_3	= 800525,
		H_SWN_04_15_2_3	= 800526,
		H_SWN_04_15_3_3	= 800527,
		H_SWN_04_16_1_3	= 800528,
		H_SWN_04_16_2_3	= 800529,
		H_SWN_04_16_3_3	= 800530,
		H_SWN_05_17_1_3	= 800531,
		H_SWN_05_17_2_3	= 800532,
		H_SWN_05_17_3_3	= 800533,
		H_SWN_05_18_1_3	= 800534,
		H_SWN_05_18_2_3	= 800535,
		H_SWN_05_18_3_3	= 800536,
		H_SWN_05_19_1_3	= 800537,
		H_SWN_05_19_2_3	= 800538,
		H_SWN_05_19_3_3	= 800539,
		H_SWN_05_20_1_3	= 800540,
		H_SWN_05_20_2_3	= 800541,
		H_SWN_05_20_3_3	= 800542,
		H_SWN_05_21_1_1 = 800543,


		//일일 튜토리얼
		I_E_PD_01_1_1	= 810001,
		I_E_PD_02_1_1	= 810002,
		I_E_SW_04_1_1	= 810003,
		I_E_SW_05_1_1	= 810004,
		
		I_N_PD_01_1_1	= 810005,
		I_N_PD_02_1_1	= 810006,
		I_N_SW_04_1_1	= 810007,
		I_N_SW_05_1_1	= 810008,
		
		I_H_PD_01_1_1	= 810009,
		I_H_PD_02_1_1	= 810010,
		I_H_SW_04_1_1	= 810011,
		I_H_SW_05_1_1	= 810012,

		I_E_PD_03_1_1	= 810013,
		I_E_SW_06_1_1	= 810014,
		
		I_N_PD_03_1_1	= 810015,
		I_N_SW_06_1_1	= 810016,

		I_H_PD_03_1_1	= 810017,
		I_H_SW_06_1_1	= 810018,

		DAILY_MONDAY01_1_3	=	830001,
		DAILY_MONDAY01_2_3	=	830002,
		DAILY_MONDAY01_3_3	=	830003,
		DAILY_TUESDAY01_1_3	=	830004,
		DAILY_TUESDAY01_2_3	=	830005,
		DAILY_TUESDAY01_3_3	=	830006,
		DAILY_WEDNESDAY01_1_3	=	830007,
		DAILY_WEDNESDAY01_2_3	=	830008,
		DAILY_WEDNESDAY01_3_3	=	830009,
		DAILY_THURSDAY01_1_3	=	830010,
		DAILY_THURSDAY01_2_3	=	830011,
		DAILY_THURSDAY01_3_3	=	830012,
		DAILY_FRIDAY01_1_3	=	830013,
		DAILY_FRIDAY01_2_3	=	830014,
		DAILY_FRIDAY01_3_3	=	830015,
		DAILY_SATURDAY01_1_3	=	830016,
		DAILY_SATURDAY01_2_3	=	830017,
		DAILY_SATURDAY01_3_3	=	830018,
		DAILY_SUNDAY01_1_3	=	830019,
		DAILY_SUNDAY01_2_3	=	830020,
		DAILY_SUNDAY01_3_3	=	830021,
		
		SPECIAL_01_DG_1	=	840001,
		GUERRILLA_01_DG_1	=	840002,
		EVENT_01_DG_1	=	840003,
		//강화석	던전	정보
		GR_ENCHANT01_E_01	=	840004,
		GR_ENCHANT01_N_01	=	840005,
		GR_ENCHANT01_H_01	=	840006,

		//이벤트	던전	정보
		EV_KINGS01_01 =840007,
		EV_KINGS01_02 =840008,
		EV_KINGS01_03 =840009,
		EV_KINGS01_04 =840010,
		EV_KINGS01_05 =840011,

		GR_SPOOKY_E_01	=	840012,
		GR_SPOOKY_N_01	=	840013,
		GR_SPOOKY_H_01	=	840014,
		GR_GARFF_E_01	=	840015,
		GR_GARFF_N_01	=	840016,
		GR_GARFF_H_01	=	840017,
		GR_BAILEYSH_E_01	=	840018,
		GR_BAILEYSH_N_01	=	840019,
		GR_BAILEYSH_H_01	=	840020,
		GR_DUNCAN_E_01	=	840021,
		GR_DUNCAN_N_01	=	840022,
		GR_DUNCAN_H_01	=	840023,
		GR_SABRINA_E_01	=	840024,
		GR_SABRINA_N_01	=	840025,
		GR_SABRINA_H_01	=	840026,
		GR_BALLARD_E_01	=	840027,
		GR_BALLARD_N_01	=	840028,
		GR_BALLARD_H_01	=	840029,
		GR_DAVIDJOHNSON_E_01	=	840030,
		GR_DAVIDJOHNSON_N_01	=	840031,
		GR_DAVIDJOHNSON_H_01	=	840032,
		GR_EMMA_E_01	=	840033,
		GR_EMMA_N_01	=	840034,
		GR_EMMA_H_01	=	840035,
		GR_MAHAR_E_01	=	840036,
		GR_MAHAR_N_01	=	840037,
		GR_MAHAR_H_01	=	840038,
		GR_BROKKR_E_01	=	840039,
		GR_BROKKR_N_01	=	840040,
		GR_BROKKR_H_01	=	840041,
		GR_VERBANUS_E_01	=	840042,
		GR_VERBANUS_N_01	=	840043,
		GR_VERBANUS_H_01	=	840044,
		GR_BONGKOOS_E_01	=	840045,
		GR_BONGKOOS_N_01	=	840046,
		GR_BONGKOOS_H_01	=	840047,
		GR_BENTEN_E_01	=	840048,
		GR_BENTEN_N_01	=	840049,
		GR_BENTEN_H_01	=	840050,
		GR_LIECHTENSTEIN_E_01	=	840051,
		GR_LIECHTENSTEIN_N_01	=	840052,
		GR_LIECHTENSTEIN_H_01	=	840053,
		GR_YAO_E_01	=	840054,
		GR_YAO_N_01	=	840055,
		GR_YAO_H_01	=	840056,
		GR_TANTALO_E_01	=	840057,
		GR_TANTALO_N_01	=	840058,
		GR_TANTALO_H_01	=	840059,
		GR_RISIS_E_01	=	840060,
		GR_RISIS_N_01	=	840061,
		GR_RISIS_H_01	=	840062,
		GR_BOLK_E_01	=	840063,
		GR_BOLK_N_01	=	840064,
		GR_BOLK_H_01	=	840065,
		GR_LEGER_E_01	=	840066,
		GR_LEGER_N_01	=	840067,
		GR_LEGER_H_01	=	840068,
		GR_LEPIN_E_01	=	840069,
		GR_LEPIN_N_01	=	840070,
		GR_LEPIN_H_01	=	840071,
		GR_DEGAS_E_01	=	840072,
		GR_DEGAS_N_01	=	840073,
		GR_DEGAS_H_01	=	840074,
		GR_ALICE_E_01	=	840075,
		GR_ALICE_N_01	=	840076,
		GR_ALICE_H_01	=	840077,
		GR_OBELIA_E_01	=	840078,
		GR_OBELIA_N_01	=	840079,
		GR_OBELIA_H_01	=	840080,
		GR_PATRA_E_01	=	840081,
		GR_PATRA_N_01	=	840082,
		GR_PATRA_H_01	=	840083,
		GR_LUCIFER_E_01	=	840084,
		GR_LUCIFER_N_01	=	840085,
		GR_LUCIFER_H_01	=	840086,
		GR_RAID_H_01	=	840087,
		GR_DRACULA_E_01	=	840088,
		GR_DRACULA_N_01	=	840089,
		GR_DRACULA_H_01	=	840090,
		GR_ASTEA_E_01	=	840091,
		GR_ASTEA_N_01	=	840092,
		GR_ASTEA_H_01	=	840093,

		E_SINGLE_RAID	=	820001,
		N_SINGLE_RAID	=	820002,
		H_SINGLE_RAID	=	820003,
		E_MULTI_RAID	=	820004,
		N_MULTI_RAID	=	820005,
		H_MULTI_RAID	=	820006,
		HERO_TOURNAMENT	=	820007,
		E_SWN_RAID_SINGLE	=	820008,
		E_SWN_RAID_MULTI = 820009,

		GUILD_MONDAY_01	=	831001,
		GUILD_TUESDAY_01	=	831002,
		GUILD_WEDNESDAY_01	=	831003,
		GUILD_THURSDAY_01	=	831004,
		GUILD_FRIDAY_01	=	831005,
		GUILD_SATURDAY_01	=	831006,
		GUILD_SUNDAY_01	=	831007,

		G_RAID_MONDAY_01	=	831008,
		G_RAID_TUESDAY_01	=	831009,
		G_RAID_WEDNESDAY_01	=	831010,
		G_RAID_THURSDAY_01	=	831011,
		G_RAID_FRIDAY_01	=	831012,
		G_RAID_SATURDAY_01	=	831013,
		G_RAID_SUNDAY_01	=	831014,

		EV_ENCHANT04_E_01	=	831015,
		EV_ENCHANT04_N_01	=	831016,
		EV_ENCHANT04_H_01	=	831017,
		EV_ENCHANT07_E_01	=	831018,
		EV_ENCHANT07_N_01	=	831019,
		EV_ENCHANT07_H_01	=	831020,
		N_SWN_RAID_SINGLE	=	831021,
		N_SWN_RAID_MULTI	=	831022,

		//	특성돌 구슬 던전은 208 이후에 나온다. 
		GR_TANTALO_M_01	=	840094,
		GR_BOLK_M_01	=	840095,
		GR_YAO_M_01	=	840096,
		GR_DUNCAN_M_01	=	840097,
		GR_RISIS_M_01	=	840098,
		GR_SPOOKY_M_01	=	840099,
		GR_SABRINA_M_01	=	840100,
		GR_MAHAR_M_01	=	840101,
		GR_BROKKR_M_01	=	840102,
		GR_BONGKOOS_M_01	=	840103,
		GR_BENTEN_M_01	=	840104,
		GR_LIECHTENSTEIN_M_01	=	840105,
		GR_LEGER_M_01	=	840106,
		GR_DEGAS_M_01	=	840107,
		GR_ALICE_M_01	=	840108,
		GR_OBELIA_M_01	=	840109,
		GR_PATRA_M_01	=	840110,
		GR_LUCIFER_M_01	=	840111,
		GR_DRACULA_M_01	=	840112,
		GR_ASTEA_M_01	=	840113,

		//	가상의 몬스터 구슬 던전은 209 이후로 가능하다
		GR_GARFF_M_01	=	840114,
		GR_BAILEYSH_M_01	=	840115,
		GR_BALLARD_M_01	=	840116,
		GR_DAVIDJOHNSON_M_01	=	840117,
		GR_EMMA_M_01	=	840118,
		GR_VERBANUS_M_01	=	840119,
		GR_LEPIN_M_01	=	840120,

		//	fallback value when an enum name is not found
		DUNGEON_MAX=-1
	}
	/// <summary>
	/// Primary key of the record and the key it is stored under in _dicDataDungeon. The file reads
	/// it as an unsigned 32-bit value, so it matches eDungeonID values only when they are
	/// non-negative.
	/// </summary>
	private uint	_ID;
	private int	_CLEAR_EXP;
	private int	_COST_STAMINA;
	private int	_MONSTER_BLOCK_COUNT;
	private int	_HEAL_BLOCK_COUNT;
	private int	_TRAP_BLOCK_COUNT;
	private int	_COIN_BLOCK_COUNT;
	private int	_MIN_COIN_VALUE;
	private int	_MAX_COIN_VALUE;
	private int	_ENTER_COUNT;
	private float	_MIN_HEAL_RATE;
	private float	_MAX_HEAL_RATE;
	private float	_MIN_TRAP_RATE;
	private float	_MAX_TRAP_RATE;
	private uint	_STATE;
	private uint	_TYPE;		// DUNGEON_TYPE
	private string	_KOR_NAME;
	private string	_IMPORT_FILE_NAME;		// 01_Stage_01
	private string	_SKYBOX_PREFAB_NAME;		// SkyBox_01
	private string	_BATTLEGROUND_PREFAB_NAME;		// BattleGround01
	private string	_NAME;
	private string	_DESC;

	/// <summary>
	/// Each reference field is paired with a _propertyID field. Read fills only the raw key, and
	/// ResolveDependances later looks that key up in the matching table and stores the result here.
	/// Until then, and whenever the key finds no record, the reference stays null.
	/// </summary>
	private DataBattleArea _BATTLEAREA_ID;
	private uint			_propertyIDBATTLEAREA_ID;
	private DataDungeon _NEXT_DUNGEON_ID;
	private uint			_propertyIDNEXT_DUNGEON_ID;
	private DataDropInfo _DROP_MONSTER_GROUP_ID;
	private uint			_propertyIDDROP_MONSTER_GROUP_ID;
	private DataActor _DUNGEON_BOSS_MONSTER_ID;
	private uint			_propertyIDDUNGEON_BOSS_MONSTER_ID;		// 보스 몬스터
	private DataDungeon _OPEN_TRIGGER_DUNGEON_ID;
	private uint			_propertyIDOPEN_TRIGGER_DUNGEON_ID;		//	이 던전을 클리어해야 현재 던전을 열수 있다.

	
	/// <summary>
	/// Private, so records can only be built by Read, which fills the fields straight from the
	/// stream.
	/// </summary>
	private DataDungeon(){}

	~DataDungeon(){}
	
	/// <summary>
	/// Shared table of every record that passed the state check in Read. Read adds to it without
	/// clearing it first, so Unload has to run before a second Read, because Dictionary.Add throws
	/// on an ID already present.
	/// </summary>
	static private Dictionary< uint, DataDungeon > _dicDataDungeon = new Dictionary< uint, DataDungeon >();
	/// <summary>
	/// Holds the record count from the file header, not the dictionary size. Records dropped by the
	/// state check are still counted here, and Unload does not reset it.
	/// </summary>
	static private uint _dataDungeonCount;

	//	eDungeonID의 이름 문자열로 던전 ID를 가져온다.
	// 던전은 eDungeonID를 사용함. 테이블에 eDungeonID 외의 숫자가 존재하면 안됨.
	public static uint GetIDByEnumID(string enumID)
	{
		// Resolves a member name to its number through EnumHelper, passing "DUNGEON_MAX" as the
		// fallback name. When that fallback value -1 is returned, the cast to uint in the default
		// unchecked context gives 4294967295, which a later GetByID will not find unless a record
		// carries that exact ID.
		eDungeonID id = (eDungeonID)EnumHelper.EnumValue(typeof(eDungeonID), enumID, "DUNGEON_MAX");
		return (uint)id;
	}

	public static DataDungeon GetByEnumID(string enumID)
	{
		// Name-to-record lookup that chains GetIDByEnumID and GetByID. It returns null when the
		// name is unknown, or when the dungeon was filtered out or never loaded.
		return GetByID(GetIDByEnumID(enumID));
	}

	public static string GetEnumIDByID(uint id)
	{
		// Enum.ToString on a number with no matching member returns the number's decimal text. For
		// example, 123 gives "123", so callers can't use a non-empty result to tell that the ID is
		// a known dungeon.
		return ((eDungeonID)id).ToString();
	}

	public static DataDungeon	GetByID( uint id )
	{
		// Returns null for any key not in the table. ResolveDependances relies on this, so a
		// foreign key of 0 or a link to a filtered-out dungeon becomes a null reference instead of
		// an exception.
		if(DataDungeon._dicDataDungeon.ContainsKey(id))return DataDungeon._dicDataDungeon[id];

		return null;
	}

	public static Dictionary< uint, DataDungeon > GetDicDataDungeon()
	{
		// Hands out the live shared dictionary, not a copy. Adding or removing entries through it
		// changes what every other lookup in this class sees.
		return _dicDataDungeon;
	}
	
	public static int GetDataCount()
	{
		// The cast from uint to int turns header counts above int.MaxValue into negative numbers.
		return (int)DataDungeon._dataDungeonCount;
	}

	public static void	Unload()
	{
		// Empties the lookup table, so every later GetByID returns null until Read runs again.
		// Records already handed out keep their own field values and references.
		DataDungeon._dicDataDungeon.Clear();
	}
	
	#region getter
	/// <summary>
	/// The getters below return values exactly as Read stored them. A string field whose length
	/// prefix was 0 stays null rather than empty.
	/// </summary>
	public uint	GetID()
	{
		return this._ID;
	}
	public int	GetCLEAR_EXP()
	{
		return this._CLEAR_EXP;
	}
	public int	GetCOST_STAMINA()
	{
		return this._COST_STAMINA;
	}
	public int	GetMONSTER_BLOCK_COUNT()
	{
		return this._MONSTER_BLOCK_COUNT;
	}
	public int	GetHEAL_BLOCK_COUNT()
	{
		return this._HEAL_BLOCK_COUNT;
	}
	public int	GetTRAP_BLOCK_COUNT()
	{
		return this._TRAP_BLOCK_COUNT;
	}
	public int	GetCOIN_BLOCK_COUNT()
	{
		return this._COIN_BLOCK_COUNT;
	}
	public int	GetMIN_COIN_VALUE()
	{
		return this._MIN_COIN_VALUE;
	}
	public int	GetMAX_COIN_VALUE()
	{
		return this._MAX_COIN_VALUE;
	}
	public int	GetENTER_COUNT()
	{
		return this._ENTER_COUNT;
	}
	public float	GetMIN_HEAL_RATE()
	{
		return this._MIN_HEAL_RATE;
	}
	public float	GetMAX_HEAL_RATE()
	{
		return this._MAX_HEAL_RATE;
	}
	public float	GetMIN_TRAP_RATE()
	{
		return this._MIN_TRAP_RATE;
	}
	public float	GetMAX_TRAP_RATE()
	{
		return this._MAX_TRAP_RATE;
	}
	public uint	GetSTATE()
	{
		return this._STATE;
	}
	public uint	GetTYPE()
	{
		return this._TYPE;
	}
	public string	GetKOR_NAME()
	{
		return this._KOR_NAME;
	}
	public string	GetIMPORT_FILE_NAME()
	{
		return this._IMPORT_FILE_NAME;
	}
	public string	GetSKYBOX_PREFAB_NAME()
	{
		return this._SKYBOX_PREFAB_NAME;
	}
	public string	GetBATTLEGROUND_PREFAB_NAME()
	{
		return this._BATTLEGROUND_PREFAB_NAME;
	}

	/// <summary>
	/// These five reference getters return null if called before ResolveDependances, or if the
	/// stored key matched no record at resolve time.
	/// </summary>
	public DataBattleArea GetBATTLEAREA_ID()
	{
		return _BATTLEAREA_ID;
	}
	public DataDungeon GetNEXT_DUNGEON_ID()
	{
		return _NEXT_DUNGEON_ID;
	}
	public DataDropInfo GetDROP_MONSTER_GROUP_ID()
	{
		return _DROP_MONSTER_GROUP_ID;
	}
	public DataActor GetDUNGEON_BOSS_MONSTER_ID()
	{
		return _DUNGEON_BOSS_MONSTER_ID;
	}
	public DataDungeon GetOPEN_TRIGGER_DUNGEON_ID()
	{
		return _OPEN_TRIGGER_DUNGEON_ID;
	}

	/// <summary>
	/// Passes the stored text key through DatabaseHelper.OnLocalization on every call. KOR_NAME and
	/// the prefab and file names are returned raw, without this step.
	/// </summary>
	public string	GetNAME()
	{
		return DatabaseHelper.OnLocalization(this._NAME);
	}
	
	public string	GetDESC()
	{
		return DatabaseHelper.OnLocalization(this._DESC);
	}
	#endregion 
	
	/// <summary>
	/// Record layout, read in little-endian order by BinaryReader, is as follows. It starts with a
	/// uint ID, nine int32 values, four floats, STATE and TYPE, and six uint32 values that are read
	/// and discarded, which makes 88 bytes. Then come four length-prefixed strings, five uint32
	/// foreign keys and two more length-prefixed strings. Every field must be consumed in this
	/// order even for records that are later discarded, or all following records would be
	/// misaligned.
	/// </summary>
	public static bool	Read( BinaryReader fileStream  )
	{
		// The first uint32 of the stream is the number of records that follow. A truncated stream
		// makes the BinaryReader calls throw EndOfStreamException, and that exception propagates
		// to the caller.
		DataDungeon._dataDungeonCount = fileStream.ReadUInt32();
		Debug.Log( "[DataFile]DungeonCount : "+DataDungeon._dataDungeonCount );

		for( int i=0; i<(int)DataDungeon._dataDungeonCount;++i )
		{
			// Each record is built in full before the state check decides whether to keep it.
			DataDungeon get = new DataDungeon();
			
			// Read order must match the exporter's field order exactly. Swapping two reads of the
			// same width would silently put values into the wrong fields instead of failing.
			get._ID=fileStream.ReadUInt32();
			get._CLEAR_EXP=fileStream.ReadInt32();

			get._COST_STAMINA=fileStream.ReadInt32();
			get._MONSTER_BLOCK_COUNT=fileStream.ReadInt32();

			get._HEAL_BLOCK_COUNT=fileStream.ReadInt32();
			get._TRAP_BLOCK_COUNT=fileStream.ReadInt32();

			get._COIN_BLOCK_COUNT=fileStream.ReadInt32();
			get._MIN_COIN_VALUE=fileStream.ReadInt32();

			get._MAX_COIN_VALUE=fileStream.ReadInt32();
			get._ENTER_COUNT=fileStream.ReadInt32();

			// The min/max heal and trap rates are raw floats, and nothing here checks that min is
			// not above max.
			get._MIN_HEAL_RATE=fileStream.ReadSingle();
			get._MAX_HEAL_RATE=fileStream.ReadSingle();

			get._MIN_TRAP_RATE=fileStream.ReadSingle();
			get._MAX_TRAP_RATE=fileStream.ReadSingle();

			// STATE is later passed to DatabaseHelper.OnCheckAvailableState to decide whether the
			// record is kept. TYPE is stored as an unchecked uint.
			get._STATE=fileStream.ReadUInt32();
			get._TYPE=fileStream.ReadUInt32();
			// Six uint32 columns are read only to advance the stream, 24 bytes in total. Removing
			// these reads would shift every field after them.
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();
			fileStream.ReadUInt32();

			// String fields carry a uint32 prefix that counts the text bytes plus one trailing
			// byte. For example, a prefix of 7 reads 6 bytes of UTF-8, such as two Korean
			// syllables at 3 bytes each, and then skips the seventh. A prefix of 0 reads nothing
			// and leaves the field null.
			int jumpToSkip=(int)fileStream.ReadUInt32();
			if( jumpToSkip > 0 )
			{
				// The length is a count of UTF-8 bytes, not characters, so the text is decoded
				// only after the whole slice has been read.
				byte[] stringBuf = fileStream.ReadBytes( jumpToSkip-1 );
				// This consumes the trailing byte counted in the prefix so that the next field
				// starts on the right byte. It is discarded without being checked.
				fileStream.ReadByte();
				get._KOR_NAME = Encoding.UTF8.GetString(stringBuf);
			}

			// Same prefixed-string format as KOR_NAME, used for the import file name and then the
			// two prefab names.
			jumpToSkip=(int)fileStream.ReadUInt32();
			if( jumpToSkip > 0 )
			{
				byte[] stringBuf = fileStream.ReadBytes( jumpToSkip-1 );
				fileStream.ReadByte();
				get._IMPORT_FILE_NAME = Encoding.UTF8.GetString(stringBuf);
			}

			jumpToSkip=(int)fileStream.ReadUInt32();
			if( jumpToSkip > 0 )
			{
				byte[] stringBuf = fileStream.ReadBytes( jumpToSkip-1 );
				fileStream.ReadByte();
				get._SKYBOX_PREFAB_NAME = Encoding.UTF8.GetString(stringBuf);
			}

			jumpToSkip=(int)fileStream.ReadUInt32();
			if( jumpToSkip > 0 )
			{
				byte[] stringBuf = fileStream.ReadBytes( jumpToSkip-1 );
				fileStream.ReadByte();
				get._BATTLEGROUND_PREFAB_NAME = Encoding.UTF8.GetString(stringBuf);
			}



			// The five foreign keys are stored raw, because the tables they point into may not be
			// loaded yet and later dungeons in this same loop are not in the dictionary yet.
			// ResolveDependances resolves them afterwards.
			uint propertyID=fileStream.ReadUInt32();
			get._propertyIDBATTLEAREA_ID = propertyID;

			propertyID=fileStream.ReadUInt32();
			get._propertyIDNEXT_DUNGEON_ID = propertyID;

			propertyID=fileStream.ReadUInt32();
			get._propertyIDDROP_MONSTER_GROUP_ID = propertyID;

			propertyID=fileStream.ReadUInt32();
			get._propertyIDDUNGEON_BOSS_MONSTER_ID = propertyID;

			propertyID=fileStream.ReadUInt32();
			get._propertyIDOPEN_TRIGGER_DUNGEON_ID = propertyID;



			// 문자열을 읽습니다.
			jumpToSkip=(int)fileStream.ReadUInt32();
			// NAME and DESC use the same prefixed format as the earlier strings. What they hold
			// are keys that GetNAME and GetDESC pass to the localization helper.
			if( jumpToSkip > 0 )
			{
				byte[] stringBuf = fileStream.ReadBytes( jumpToSkip-1 );
				fileStream.ReadByte();
				get._NAME = Encoding.UTF8.GetString(stringBuf);
			}
			jumpToSkip=(int)fileStream.ReadUInt32();
			if( jumpToSkip > 0 )
			{
				byte[] stringBuf = fileStream.ReadBytes( jumpToSkip-1 );
				fileStream.ReadByte();
				get._DESC = Encoding.UTF8.GetString(stringBuf);
			}


			// Only records whose state is accepted are added, and an ID already present makes Add
			// throw ArgumentException. Rejected records still took up their bytes in the stream,
			// which keeps the next record aligned.
			if( DatabaseHelper.OnCheckAvailableState(get._STATE) )
				DataDungeon._dicDataDungeon.Add(get._ID, get);
		}

		// The result is true whenever the loop finishes. Any read failure surfaces as an exception
		// rather than a false return.
		return true;
	}

	/// <summary>
	/// This must run after Read, and after DataBattleArea, DataDropInfo and DataActor are loaded,
	/// because it resolves only against records those tables hold at that moment. Running it again
	/// redoes every lookup from the stored raw keys, so it can follow a reload of those tables.
	/// </summary>
	public static void	ResolveDependances()
	{
		// Only field values of each entry are assigned, and no key is added or removed. That is
		// why iterating the dictionary while writing to its values does not invalidate the
		// enumerator.
		foreach( KeyValuePair< uint, DataDungeon > iterator in DataDungeon._dicDataDungeon )
		{
			// The raw keys stay in the _propertyID fields after resolution, so the lookups can be
			// repeated without reading the file again.
			uint foreignKey = 0;

			DataDungeon get = iterator.Value;

			foreignKey=get._propertyIDBATTLEAREA_ID;
			// A key with no matching battle area leaves this reference as whatever
			// DataBattleArea.GetByID returns for an unknown ID.
			get._BATTLEAREA_ID = DataBattleArea.GetByID( foreignKey );

			foreignKey=get._propertyIDNEXT_DUNGEON_ID;
			// The link resolves within this same table, so every dungeon has to be read before
			// this runs. A next dungeon that was filtered out by state, or a key of 0, gives null.
			get._NEXT_DUNGEON_ID = DataDungeon.GetByID( foreignKey );

			foreignKey=get._propertyIDDROP_MONSTER_GROUP_ID;
			// The drop group is looked up by the raw key read with the record, and the result
			// depends on what DataDropInfo holds when this runs.
			get._DROP_MONSTER_GROUP_ID = DataDropInfo.GetByID( foreignKey );

			foreignKey=get._propertyIDDUNGEON_BOSS_MONSTER_ID;
			// The boss is looked up among the actor records by the stored key, so the actor table
			// must be loaded before this call.
			get._DUNGEON_BOSS_MONSTER_ID = DataActor.GetByID( foreignKey );

			foreignKey=get._propertyIDOPEN_TRIGGER_DUNGEON_ID;
			// The prerequisite dungeon resolves against this same dictionary, just like
			// NEXT_DUNGEON_ID, so a prerequisite missing from the table leaves this reference
			// null.
			get._OPEN_TRIGGER_DUNGEON_ID = DataDungeon.GetByID( foreignKey );

		}

	}

}
