/// <summary>
/// Shared string constants naming prefabs, effects, child objects and event handler methods. The
/// values are exact text, so any asset, child object or method they refer to must keep the same
/// name as its value here.
/// </summary>
public class StringDefine
{
	public const string PREFAB_DUNGEONACTOR			= "DungeonActor";
	public const string PREFAB_DUNGEONMONSTER		= "DungeonMonster";
	public const string PREFAB_BATTLEACTOR			= "BattleActor";
	public const string EFF_LOADER_NAME 			= "EffectLoader";
	public const string EFF_MOVEPOINT 				= "Eff_MovePoint";
	public const string EFF_CHARSHADOW 				= "Eff_Shadow";
	
	public const string CHAR_RESIZE_NAME 			= "Resize";
	public const string CHAR_EFFPOS_NAME 			= "EffPosition";

	public const string BLOCK_TRIGGER_NAME 			= "Trigger";
	public const string BLOCK_COLLISION_NAME 		= "Collision";

	public const string EVENT_CLICK_DUNGEONBLOCK	= "OnClickDungeonBlock";
	public const string EVENT_CLICK_DUNGEONPROP		= "OnClickDungeonProp";
	public const string EVENT_DISABLE_TRIGGER		= "OnDisableTrigger";
	public const string EVENT_DISABLE_ACTIVETRIGGER	= "OnDisableActiveTrigger";
}
