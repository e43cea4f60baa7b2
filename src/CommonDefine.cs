/*
 * Holds shared game constants: slot, deck and party limits, ID ranges, durations, scales and
 * thresholds used across dungeon, battle and UI code. Only DEF_HITSTOP_TIME and
 * DAMAGED_BOUNCE_TIME are read by the battle events here.
 */
using UnityEngine;

public class CommonDefine
{
	public const string DUNGEON_FILE_VERSION = "1.0";
	public const int START_CHARACTER_ID = 100001;
	public const int DEF_STAMINA = 10;
	public const int DEF_COST = 10;
	public const int MAX_DECKSLOT_COUNT = 5;
	public const int MAX_RAID_DECKSLOT_COUNT = 4;
	public const int MAX_MULTI_RAID_DECKSLOT_COUNT = 5;
	public const int MAX_DECK_COUNT = 1;
	public const int MAX_RAID_USER_COUNT = 2;
	public const int MAX_DUNGEONSLOT_COUNT = 6;
	public const int ALLY_SLOTNO = 5;
	public const int MAX_MONSTERSLOT_COUNT = 5;
	public const int MAX_EQUIPITEMSLOT_COUNT = 3;
	public const int MAX_ALLEQUIPITEMSLOT_COUNT = 6;
	public const int MAX_EQUIPMENT_SOCKET_COUNT = 2;
	public const int MAX_TOURNAMENT_MATCHCOUNT = 3;
	public const int MAX_RAIDPARTY_COUNT = 3;
	public const int MAX_TOURNAMENTPARTY_COUNT = 3;
	public const int MAX_TOURNAMENTPARTY_CHARACTER_COUNT = 12;
	public const int MAX_ITEM_STAT_COUNT = 5;
	public const int MAX_LEVEL = 99;
	public const int MAX_ENCHANT = 5;
	public const int ITEM_BUNDLE_COUNT = 99;
	public const int DEF_CHARACTERSLOT_COUNT = 25;
	public const int DEF_FIRST_CHARCODE = 1;
	public const int DEF_SECOND_CHARCODE = 2;
	
	public const float DUNGEON_ACTOR_MOVESPEED = 0.25f;
	public const float DUNGEON_FACIAL_TIME = 1.5f;
	public const float COMMONTARGET_ATTACK_RANGE = 2.0f;
	/// <summary>
	/// These are static readonly rather than const because C# cannot declare a Vector3 const; the
	/// zero z scale of BATTLE_ACTOR_SCALE flattens actors on that axis.
	/// </summary>
	public static readonly Vector3 BATTLE_ACTOR_SCALE = new Vector3(0.4f, 0.4f, 0.0f);
	public static readonly Vector3 BATTLE_RAIDMONSTER_SCALE = new Vector3(0.005f, 0.005f, 1.0f);
	public const float DUNGEON_ACTOR_SCALE = 0.2f;
	public const int TREASURE_LIMIT_LEVEL = 21;
	public const int HEROTOURNAMENT_LIMIT_LEVEL = 40;
	public const float PLUS_GOLD_COUNT = 5.0f;
	public const float PLUS_GOLD_SPEED = 0.1f;
	public const float SHOW_BLOCK_TRIGGERTIME = 3.5f;
	public const float PORTAL_MOVE_TIME = 1.5f;
	public const float SHOW_BLOCK_DELAY = 0.1f;
	public const float HIDE_BLOCK_DELAY = 0.1f;
	
	public const float FRAME_PER_SECOND = 30.0f;
	public const float BLANK_RECOVERY_COOLTIME = 0.1f;
	/// <summary>
	/// DEF_HITSTOP_TIME is the default pause passed to OnPauseAnimationBySec by AttackEvent and
	/// ForceDamageEvent; DAMAGED_BOUNCE_TIME is the bounce duration ForceDamageEvent always uses.
	/// </summary>
	public const float DEF_HITSTOP_TIME = 0.2f;
	public const float DAMAGED_BOUNCE_TIME = 0.3f;
	public const float DEF_HIT_RATE = 100.0f;
	public const float DEF_HIT_DAMAGE = 100.0f;
	public const float DEF_HIT_CHANCE = 5.0f;
	public const int DEF_MAX_HP = 10;
	public const int DEF_MAX_CHARACTER = 5;
	public const int DEF_MAX_MONSTER = 5;
	public const float BOSS_MONSTER_SCALE = 1.4f;
	public const float LIMIT_BATTLE_TIME = 300.999f;
	public const float LIMIT_TOURNAMENT_BATTLE_TIME = 300.999f;
	public const float RETURN_DUNGEON_DELAY = 2.0f;
	public const float DEF_BLOCK_OFFSET = 1.0f;
	public const float DEF_BLOCK_RADIUS = 0.25f;
	public const float DEF_CHARACTER_RADIUS = 1.5f;
	public const int MINIMAP_BLOCK_COUNT = 40;
	public const float MINIMAP_BLOCK_OFFSET = 20f;
	public const int MINIMAP_BRIDGE_COUNT = 60;
	public const float DEF_MOVE_SPEED = 1.5f;
	public const int DEF_SWITCH_COUNT = 20;
	public const float DEF_FADE_TIME = 1f;
	public const float CAMERA_SHAKE_TIME = 1.5f;
	public const float CAMERA_SHAKE_STRENGTH = 0.03f;
	public const float CAMERA_FOCUS_SHAKE_TIME = 1.8f;
	public const float CAMERA_FOCUS_SHAKE_STRENGTH = 0.1f;
	public const float VISIBLE_TITLE_TIME = 2.0f;
	public const float DEF_HEALHP_RATE = 1.0f;
	public const float ADD_TWIRL_ANGLE = 60.0f;
	public const float LIMIT_TWIRL_ANGLE = 100.0f;
	public const int MAX_SKILL_COUNT = 4;
	public const int MAX_SKILL_LVUPMATERIALGROUP_COUNT = 3;
	public const float SKILL_TICK_SECOND = 1f;
	public const float AVATAR_SCALE_VALUE = 0.07f;
	public const float DEF_BLOW_TIME = 2f;
	
	public const float MAX_MOVESPEED_VALUE = 10.0f;
	public const int MAX_ENCHANT_MATERIAL = 4;
	public const int MAX_UPGRADE_MATERIAL = 4;
	public const int MAX_SELL_CHARACTER = 10;
	/// <summary>
	/// Coin values step by a factor of ten, so one gold equals ten silver and one silver equals ten
	/// bronze.
	/// </summary>
	public const int GOLD_COIN_VALUE = 1000;
	public const int SILVER_COIN_VALUE = 100;
	public const int BRONZE_COIN_VALUE = 10;
	
	public const float SHOW_BATTLESCENE_DELAYTIME = 2.0f;
	public const float ENCOUNTER_EFFECT_SHOWTIME = 1.5f;
	public const float PLAYER_DAMAGED_TIME = 0.8f;
	
	/// <summary>
	/// Some ID constants are uint and others int, so comparisons against them must use a matching
	/// numeric type.
	/// </summary>
	public const uint ATTENDANCE_START_ID 			= 1600000;
	public const uint START_COMPLETION_ID 			= 1100000;
	/// <summary>
	/// START and END pairs bound ID ranges; the normal dungeon range, 800001 to 809999, lies wholly
	/// below the tutorial range, 850001 to 850004.
	/// </summary>
	public const int START_NORMALDUNGEON_ID 		= 800001;
	public const int END_NORMALDUNGEON_ID 			= 809999;
	public const int START_TUTORIAL_DUNGEON_ID 		= 850001;
	public const int END_TUTORIAL_DUNGEON_ID 		= 850004;
	public const uint START_TUTORIAL_SHOP_ID 		= 1420001;
	public const uint END_TUTORIAL_SHOP_ID 			= 1420002;
	public const string FULL_BANNER_CODE			= "F";
	public const int PUBLISH_ID						= 60;
	public const int MAX_VIP_LEVEL					= 15;
	public const int MAX_MEMORIZE_COMBINE_COUNT			= 3;
}
