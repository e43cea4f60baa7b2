/// <summary>
/// Resource folder prefixes, each ending with a slash so an asset name can be appended directly.
/// The effect, sound and dungeon entries nest under shared parent folders, while DUNGEON_BIN lies
/// outside the Prefab tree. The paths are relative and carry no file extension.
/// </summary>
public class PathDefine 
{
	public const string DUNGEON_BIN 				= "bin/Dungeon/";
	public const string CHARACTER 					= "Prefab/Character/";
	public const string UI 							= "Prefab/UI/";
	public const string EFFECT 						= "Prefab/Effect/";
	public const string PLAY_EFFECT 				= "Prefab/Effect/Play/";
	public const string PLAYUI_EFFECT				= "Prefab/Effect/UI/";
	public const string PLAYSOUND_EFFECT			= "Prefab/Sound/";
	public const string PLAYSOUND_VOICE_EFFECT		= "Prefab/Sound/Voice/";
	public const string PROJ_EFFECT 				= "Prefab/Effect/Projectile/";
	public const string DUNGEON						= "Prefab/Dungeon/";
	public const string DUNGEON_BLOCK				= "Prefab/Dungeon/Block/";
	public const string DUNGEON_PROP				= "Prefab/Dungeon/Prop/";
	public const string DUNGEON_SKYBOX				= "Prefab/Dungeon/DungeonSky/";
	public const string BATTLE 						= "Prefab/Battle/";
	public const string BATTLE_GROUND				= "Prefab/Battle/BattleGround/";
	public const string TEXTURE_DUNGEON_BLOCK		= "Texture/Dungeon/Blocks/";
	
	public const string SOUND						= "Sound/";
}
