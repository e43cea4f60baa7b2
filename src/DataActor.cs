/*
 * Loads a binary table of actor records into a static dictionary keyed by ID, then links each
 * record to other records and tables. Read walks the stream field by field in one fixed order and
 * keeps only records whose state passes DatabaseHelper.OnCheckAvailableState. Cross-references are
 * first stored as raw uint IDs. ResolveDependances must then be called to turn those IDs into
 * object references. Until it runs, the skill list holds nulls and the single reference fields are
 * null. After loading, lookups go through GetByID, GetByEnumID and the per-field getters.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public partial class DataActor
{
	/// <summary>
	/// Dictionary key for the record and the first value read from each record.
	/// </summary>
	private uint				_ID;
	private int				_LEVEL;
	private int				_MAX_LEVEL;
	private int				_MAX_ATK_COUNT;
	private int				_ADD_TARGET_COUNT;
	private int				_HIT_VALUE;
	private int				_MIN_DAMAGE;
	private int				_MAX_DAMAGE;
	private int				_FINAL_MIN_DAMAGE;
	private int				_FINAL_MAX_DAMAGE;
	private int				_DEFENCE;
	private int				_MAX_HP;
	private int				_FINAL_DEFENCE;
	private int				_FINAL_MAX_HP;
	private int				_DODGE_VALUE;
	private int				_STATIC_ENCHANT_RATE;
	private float				_MOVE_SPEED;
	private float				_ATK_COOLTIME;
	private float				_ATK_SPEED;
	private float				_ATK_RANGE;
	private float				_SPLASH_ATK_AREA;
	private float				_C_HIT_CHANCE;
	private float				_C_HIT_DAMAGE;
	private float				_KNOCKBACKATTACK_CHANCE;
	private float				_COMBOATTACK_CHANCE;
	private float				_STUNATTACK_CHANCE;
	private float				_BLOCK_CHANCE;
	private float				_BLOCK_DEFENCE_RATE;
	private float				_DAMAGE_REDUCE_RATE;
	private float				_PROJECTILE_ACCELERATION;
	private float				_PROJECTILE_SPEED;
	private float				_STRONG_CHANCE;
	private uint				_STATE;
	private uint				_NATION;
	private uint				_ELEMENT;
	private uint				_ROLE;
	private uint				_RACE;
	private uint				_GRADE;
	private uint				_ATK_TYPE;
	private uint				_PROJECTILE_SOCKET;
	private uint				_PROJECTILE_TARGET_SOCKET;
	private uint				_UPGRADE_STAT_GRAPH;
	private uint				_ACQUIRE_TYPE;
	private uint				_CHARACTER_TYPE;
	private uint				_GACHA_GRADE;
	private uint				_SCENARIO;
	private uint				_ECLASSTYPE;
	private string				_PREFAB_NAME;
	private string				_ICON_NAME;
	private string				_PROJECTILE_DAMAGE_EFFECT;
	private string				_BLAST_DAMAGE_EFFECT;
	private string				_PROJECTILE;
	private string				_PROJECTILE_DESPAWN_EFFECT;
	/// <summary>
	/// Entry count as stored in the file; Read appends exactly this many entries to
	/// _ANIMATION_SOUND.
	/// </summary>
	private uint				_ANIMATION_SOUNDCount;
	private List<string>				_ANIMATION_SOUND = new List<string>();
	private string				_FEVER_EFFECT;
	private string				_PORTRAIT_NAME;
	private string				_IMM_TYPE;
	private string				_DESC;
	private string				_NAME;
	/// <summary>
	/// Slot count as stored in the file; Read gives both _SKILL_ID and _propertyIDSKILL_ID this
	/// many entries, so indexes match between them.
	/// </summary>
	private uint				_SKILL_IDCount;
	private List<DataSkill>				_SKILL_ID = new List<DataSkill>();
	/// <summary>
	/// These references stay null until ResolveDependances fills them from the matching _propertyID
	/// fields.
	/// </summary>
	private DataActor				_ROOT_CHARACTER;
	private DataBalance				_EXP_TABLE;
	private DataActor				_UPGRADE_CHAR_ID;
	private DataActor				_DROP_CHAR_ID;
	private DataMaterialGroup				_UPGRADE_MATERIAL_GROUP;

	/// <summary>
	/// Raw IDs kept from Read so ResolveDependances can look up the referenced records later.
	/// </summary>
	private uint					_propertyIDROOT_CHARACTER;
	private uint					_propertyIDEXP_TABLE;
	private uint					_propertyIDUPGRADE_CHAR_ID;
	private uint					_propertyIDDROP_CHAR_ID;
	private uint					_propertyIDUPGRADE_MATERIAL_GROUP;

	/// <summary>
	/// _propertyIDANIMATION_SOUND is never filled by Read; animation sounds are stored directly as
	/// strings.
	/// </summary>
	private List<uint>					_propertyIDANIMATION_SOUND = new List<uint>();
	private List<uint>					_propertyIDSKILL_ID = new List<uint>();

	/// <summary>
	/// Record count from the file header, which includes records later dropped by the state check.
	/// </summary>
	static private uint							_dataActorCount = 0;

	/// <summary>
	/// Private, so instances are created only by Read.
	/// </summary>
	private DataActor()
	{
	}

	~DataActor()
	{
	}

	/// <summary>
	/// The parsed eActorID is cast straight to uint, so an actor's ID equals the numeric value of
	/// its enum member.
	/// </summary>
	public static uint GetIDByEnumID(string enumID)
	{
		eActorID e = (eActorID)EnumHelper.EnumValue(typeof(eActorID), enumID, "ACTOR_MAX");
		return (uint)e;
	}

	/// <summary>
	/// Returns null when the enum name maps to an ID that has no loaded record.
	/// </summary>
	public static DataActor GetByEnumID(string enumID)
	{
		return GetByID(GetIDByEnumID(enumID));
	}

	/// <summary>
	/// A plain enum cast, so an ID with no named member produces its number as text rather than a
	/// name.
	/// </summary>
	public static string GetEnumIDByID(uint id)
	{
		return ((eActorID)id).ToString();
	}

	/// <summary>
	/// One dictionary is shared by all callers; Read is the only code that adds to it.
	/// </summary>
	static Dictionary<uint, DataActor> _dicDataActor = new Dictionary<uint, DataActor>();
	/// <summary>
	/// Missing IDs return null instead of throwing, and ResolveDependances relies on this for
	/// unresolved links.
	/// </summary>
	public static DataActor GetByID(uint id)
	{
		if (_dicDataActor.ContainsKey(id)) {
			return _dicDataActor[id];
		}
		return null;
	}

	/// <summary>
	/// Returns the live dictionary, not a copy, so changes made by callers affect every later
	/// lookup.
	/// </summary>
	public static Dictionary<uint, DataActor> GetDicDataActor()
	{
		return _dicDataActor;
	}

	/// <summary>
	/// Can be larger than the dictionary's count when records were filtered out by state.
	/// </summary>
	public static int GetDataCount() {
		return (int)_dataActorCount;
	}

	/// <summary>
	/// Clears records only; _dataActorCount keeps its value, so GetDataCount still reports the last
	/// file's header.
	/// </summary>
	public static void Unload()
	{
		_dicDataActor.Clear();
	}


	/************************************************************************************/
	//	Get Fuctions
	/************************************************************************************/

	public uint						GetID()
	{
		return _ID;
	}

	public int						GetLEVEL()
	{
		return _LEVEL;
	}

	public int						GetMAX_LEVEL()
	{
		return _MAX_LEVEL;
	}

	public int						GetMAX_ATK_COUNT()
	{
		return _MAX_ATK_COUNT;
	}

	public int						GetADD_TARGET_COUNT()
	{
		return _ADD_TARGET_COUNT;
	}

	public int						GetHIT_VALUE()
	{
		return _HIT_VALUE;
	}

	public int						GetMIN_DAMAGE()
	{
		return _MIN_DAMAGE;
	}

	public int						GetMAX_DAMAGE()
	{
		return _MAX_DAMAGE;
	}

	public int						GetFINAL_MIN_DAMAGE()
	{
		return _FINAL_MIN_DAMAGE;
	}

	public int						GetFINAL_MAX_DAMAGE()
	{
		return _FINAL_MAX_DAMAGE;
	}

	public int						GetDEFENCE()
	{
		return _DEFENCE;
	}

	public int						GetMAX_HP()
	{
		return _MAX_HP;
	}

	public int						GetFINAL_DEFENCE()
	{
		return _FINAL_DEFENCE;
	}

	public int						GetFINAL_MAX_HP()
	{
		return _FINAL_MAX_HP;
	}

	public int						GetDODGE_VALUE()
	{
		return _DODGE_VALUE;
	}

	public int						GetSTATIC_ENCHANT_RATE()
	{
		return _STATIC_ENCHANT_RATE;
	}

	public float					GetMOVE_SPEED()
	{
		return _MOVE_SPEED;
	}

	public float					GetATK_COOLTIME()
	{
		return _ATK_COOLTIME;
	}

	public float					GetATK_SPEED()
	{
		return _ATK_SPEED;
	}

	public float					GetATK_RANGE()
	{
		return _ATK_RANGE;
	}

	public float					GetSPLASH_ATK_AREA()
	{
		return _SPLASH_ATK_AREA;
	}

	public float					GetC_HIT_CHANCE()
	{
		return _C_HIT_CHANCE;
	}

	public float					GetC_HIT_DAMAGE()
	{
		return _C_HIT_DAMAGE;
	}

	public float					GetKNOCKBACKATTACK_CHANCE()
	{
		return _KNOCKBACKATTACK_CHANCE;
	}

	public float					GetCOMBOATTACK_CHANCE()
	{
		return _COMBOATTACK_CHANCE;
	}

	public float					GetSTUNATTACK_CHANCE()
	{
		return _STUNATTACK_CHANCE;
	}

	public float					GetBLOCK_CHANCE()
	{
		return _BLOCK_CHANCE;
	}

	public float					GetBLOCK_DEFENCE_RATE()
	{
		return _BLOCK_DEFENCE_RATE;
	}

	public float					GetDAMAGE_REDUCE_RATE()
	{
		return _DAMAGE_REDUCE_RATE;
	}

	public float					GetPROJECTILE_ACCELERATION()
	{
		return _PROJECTILE_ACCELERATION;
	}

	public float					GetPROJECTILE_SPEED()
	{
		return _PROJECTILE_SPEED;
	}

	public float					GetSTRONG_CHANCE()
	{
		return _STRONG_CHANCE;
	}

	public uint						GetSTATE()
	{
		return _STATE;
	}

	public uint						GetNATION()
	{
		return _NATION;
	}

	public uint						GetELEMENT()
	{
		return _ELEMENT;
	}

	public uint						GetROLE()
	{
		return _ROLE;
	}

	public uint						GetRACE()
	{
		return _RACE;
	}

	public uint						GetGRADE()
	{
		return _GRADE;
	}

	public uint						GetATK_TYPE()
	{
		return _ATK_TYPE;
	}

	public uint						GetPROJECTILE_SOCKET()
	{
		return _PROJECTILE_SOCKET;
	}

	public uint						GetPROJECTILE_TARGET_SOCKET()
	{
		return _PROJECTILE_TARGET_SOCKET;
	}

	public uint						GetUPGRADE_STAT_GRAPH()
	{
		return _UPGRADE_STAT_GRAPH;
	}

	public uint						GetACQUIRE_TYPE()
	{
		return _ACQUIRE_TYPE;
	}

	public uint						GetCHARACTER_TYPE()
	{
		return _CHARACTER_TYPE;
	}

	public uint						GetGACHA_GRADE()
	{
		return _GACHA_GRADE;
	}

	public uint						GetSCENARIO()
	{
		return _SCENARIO;
	}

	public uint						GetECLASSTYPE()
	{
		return _ECLASSTYPE;
	}

	public string					GetPREFAB_NAME()
	{
		return _PREFAB_NAME;
	}

	public string					GetICON_NAME()
	{
		return _ICON_NAME;
	}

	public string					GetPROJECTILE_DAMAGE_EFFECT()
	{
		return _PROJECTILE_DAMAGE_EFFECT;
	}

	public string					GetBLAST_DAMAGE_EFFECT()
	{
		return _BLAST_DAMAGE_EFFECT;
	}

	public string					GetPROJECTILE()
	{
		return _PROJECTILE;
	}

	public string					GetPROJECTILE_DESPAWN_EFFECT()
	{
		return _PROJECTILE_DESPAWN_EFFECT;
	}

	/// <summary>
	/// Can return null for an entry stored with length 0; an index at or past the count throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public string					GetANIMATION_SOUND(int index)
	{
		return _ANIMATION_SOUND[index];
	}
	
	public int						GetANIMATION_SOUNDCount()
	{
		return (int)_ANIMATION_SOUNDCount;
	}

	public string					GetFEVER_EFFECT()
	{
		return _FEVER_EFFECT;
	}

	public string					GetPORTRAIT_NAME()
	{
		return _PORTRAIT_NAME;
	}

	public string					GetIMM_TYPE()
	{
		return _IMM_TYPE;
	}

	/// <summary>
	/// Returns null for every index until ResolveDependances has run, because Read fills the list
	/// with placeholders.
	/// </summary>
	public DataSkill					GetSKILL_ID(int index)
	{
		return _SKILL_ID[index];
	}
	
	public int						GetSKILL_IDCount()
	{
		return (int)_SKILL_IDCount;
	}
	
	/// <summary>
	/// Null until ResolveDependances has run, and also when the stored ID has no kept record.
	/// </summary>
	public DataActor					GetROOT_CHARACTER()
	{
		return _ROOT_CHARACTER;
	}

	public DataBalance					GetEXP_TABLE()
	{
		return _EXP_TABLE;
	}

	public DataActor					GetUPGRADE_CHAR_ID()
	{
		return _UPGRADE_CHAR_ID;
	}

	public DataActor					GetDROP_CHAR_ID()
	{
		return _DROP_CHAR_ID;
	}

	public DataMaterialGroup					GetUPGRADE_MATERIAL_GROUP()
	{
		return _UPGRADE_MATERIAL_GROUP;
	}

	/// <summary>
	/// The stored value is used as a localization key and is translated on every call, so the raw
	/// text is never returned.
	/// </summary>
	public string					GetDESC()
	{
		return DatabaseHelper.OnLocalization(_DESC);
	}

	public string					GetNAME()
	{
		return DatabaseHelper.OnLocalization(_NAME);
	}


	/************************************************************************************/
	//	Binary Read Fuctions
	/************************************************************************************/

	public static bool Read(BinaryReader fileStream)
	{
		// The header count drives the loop. Each record's fields must appear in exactly the order
		// read below, because nothing in the stream marks where a field starts.
		_dataActorCount = fileStream.ReadUInt32();
		Debug.Log("[DataFile]ActorCount : " + _dataActorCount.ToString());

		for (int i = 0; i < _dataActorCount; ++i)
		{
			// Each record is built in full before the state check decides whether to keep it.
			DataActor	data = new DataActor();
			// Fixed-width block: 16 Int32 values, then 16 Single values, then 15 UInt32 values,
			// all read in declaration order.
			data._ID = (uint)(fileStream.ReadUInt32());
			data._LEVEL = (int)(fileStream.ReadInt32());
			data._MAX_LEVEL = (int)(fileStream.ReadInt32());
			data._MAX_ATK_COUNT = (int)(fileStream.ReadInt32());
			data._ADD_TARGET_COUNT = (int)(fileStream.ReadInt32());
			data._HIT_VALUE = (int)(fileStream.ReadInt32());
			data._MIN_DAMAGE = (int)(fileStream.ReadInt32());
			data._MAX_DAMAGE = (int)(fileStream.ReadInt32());
			data._FINAL_MIN_DAMAGE = (int)(fileStream.ReadInt32());
			data._FINAL_MAX_DAMAGE = (int)(fileStream.ReadInt32());
			data._DEFENCE = (int)(fileStream.ReadInt32());
			data._MAX_HP = (int)(fileStream.ReadInt32());
			data._FINAL_DEFENCE = (int)(fileStream.ReadInt32());
			data._FINAL_MAX_HP = (int)(fileStream.ReadInt32());
			data._DODGE_VALUE = (int)(fileStream.ReadInt32());
			data._STATIC_ENCHANT_RATE = (int)(fileStream.ReadInt32());
			data._MOVE_SPEED = (float)(fileStream.ReadSingle());
			data._ATK_COOLTIME = (float)(fileStream.ReadSingle());
			data._ATK_SPEED = (float)(fileStream.ReadSingle());
			data._ATK_RANGE = (float)(fileStream.ReadSingle());
			data._SPLASH_ATK_AREA = (float)(fileStream.ReadSingle());
			data._C_HIT_CHANCE = (float)(fileStream.ReadSingle());
			data._C_HIT_DAMAGE = (float)(fileStream.ReadSingle());
			data._KNOCKBACKATTACK_CHANCE = (float)(fileStream.ReadSingle());
			data._COMBOATTACK_CHANCE = (float)(fileStream.ReadSingle());
			data._STUNATTACK_CHANCE = (float)(fileStream.ReadSingle());
			data._BLOCK_CHANCE = (float)(fileStream.ReadSingle());
			data._BLOCK_DEFENCE_RATE = (float)(fileStream.ReadSingle());
			data._DAMAGE_REDUCE_RATE = (float)(fileStream.ReadSingle());
			data._PROJECTILE_ACCELERATION = (float)(fileStream.ReadSingle());
			data._PROJECTILE_SPEED = (float)(fileStream.ReadSingle());
			data._STRONG_CHANCE = (float)(fileStream.ReadSingle());
			data._STATE = (uint)(fileStream.ReadUInt32());
			data._NATION = (uint)(fileStream.ReadUInt32());
			data._ELEMENT = (uint)(fileStream.ReadUInt32());
			data._ROLE = (uint)(fileStream.ReadUInt32());
			data._RACE = (uint)(fileStream.ReadUInt32());
			data._GRADE = (uint)(fileStream.ReadUInt32());
			data._ATK_TYPE = (uint)(fileStream.ReadUInt32());
			data._PROJECTILE_SOCKET = (uint)(fileStream.ReadUInt32());
			data._PROJECTILE_TARGET_SOCKET = (uint)(fileStream.ReadUInt32());
			data._UPGRADE_STAT_GRAPH = (uint)(fileStream.ReadUInt32());
			data._ACQUIRE_TYPE = (uint)(fileStream.ReadUInt32());
			data._CHARACTER_TYPE = (uint)(fileStream.ReadUInt32());
			data._GACHA_GRADE = (uint)(fileStream.ReadUInt32());
			data._SCENARIO = (uint)(fileStream.ReadUInt32());
			data._ECLASSTYPE = (uint)(fileStream.ReadUInt32());
			// unused columns
			for (int k = 0; k < 11; ++k)
			{
				// These 11 UInt32 values (44 bytes) must still be consumed, or every string read
				// after them would start at the wrong offset.
				fileStream.ReadUInt32();
			}
			// Each string is a UInt32 length that counts one trailing byte. For example, length 7
			// reads 6 UTF-8 bytes and skips 1. Length 1 gives an empty string. Length 0 means no
			// bytes follow, and the field stays null.
			uint PREFAB_NAMELenth = fileStream.ReadUInt32();
			if (PREFAB_NAMELenth > 0) {
				byte[] str = fileStream.ReadBytes((int)PREFAB_NAMELenth-1);
				fileStream.ReadByte();
				data._PREFAB_NAME = Encoding.UTF8.GetString(str);}
			uint ICON_NAMELenth = fileStream.ReadUInt32();
			if (ICON_NAMELenth > 0) {
				byte[] str = fileStream.ReadBytes((int)ICON_NAMELenth-1);
				fileStream.ReadByte();
				data._ICON_NAME = Encoding.UTF8.GetString(str);}
			uint PROJECTILE_DAMAGE_EFFECTLenth = fileStream.ReadUInt32();
			if (PROJECTILE_DAMAGE_EFFECTLenth > 0) {
				byte[] str = fileStream.ReadBytes((int)PROJECTILE_DAMAGE_EFFECTLenth-1);
				fileStream.ReadByte();
				data._PROJECTILE_DAMAGE_EFFECT = Encoding.UTF8.GetString(str);}
			uint BLAST_DAMAGE_EFFECTLenth = fileStream.ReadUInt32();
			if (BLAST_DAMAGE_EFFECTLenth > 0) {
				byte[] str = fileStream.ReadBytes((int)BLAST_DAMAGE_EFFECTLenth-1);
				fileStream.ReadByte();
				data._BLAST_DAMAGE_EFFECT = Encoding.UTF8.GetString(str);}
			uint PROJECTILELenth = fileStream.ReadUInt32();
			if (PROJECTILELenth > 0) {
				byte[] str = fileStream.ReadBytes((int)PROJECTILELenth-1);
				fileStream.ReadByte();
				data._PROJECTILE = Encoding.UTF8.GetString(str);}
			uint PROJECTILE_DESPAWN_EFFECTLenth = fileStream.ReadUInt32();
			if (PROJECTILE_DESPAWN_EFFECTLenth > 0) {
				byte[] str = fileStream.ReadBytes((int)PROJECTILE_DESPAWN_EFFECTLenth-1);
				fileStream.ReadByte();
				data._PROJECTILE_DESPAWN_EFFECT = Encoding.UTF8.GetString(str);}

			// The count comes first, followed by that many length-prefixed strings in the same
			// format as the single string fields.
			data._ANIMATION_SOUNDCount = (uint)fileStream.ReadUInt32();
			// A sound entry with length 0 adds a null entry to the list, so the list always
			// matches the stored count and GetANIMATION_SOUND can be indexed up to
			// GetANIMATION_SOUNDCount.
			if (data._ANIMATION_SOUNDCount != 0)
			{
				for (int j = 0; j < data._ANIMATION_SOUNDCount; ++j)
				{
				uint ANIMATION_SOUNDLenth = fileStream.ReadUInt32();
				if (ANIMATION_SOUNDLenth > 0) {
					byte[] str = fileStream.ReadBytes((int)ANIMATION_SOUNDLenth - 1);
					fileStream.ReadByte();
					data._ANIMATION_SOUND.Add(Encoding.UTF8.GetString(str));
				} else {
					data._ANIMATION_SOUND.Add(null);
				}}
			}
			uint FEVER_EFFECTLenth = fileStream.ReadUInt32();
			if (FEVER_EFFECTLenth > 0) {
				byte[] str = fileStream.ReadBytes((int)FEVER_EFFECTLenth-1);
				fileStream.ReadByte();
				data._FEVER_EFFECT = Encoding.UTF8.GetString(str);}
			uint PORTRAIT_NAMELenth = fileStream.ReadUInt32();
			if (PORTRAIT_NAMELenth > 0) {
				byte[] str = fileStream.ReadBytes((int)PORTRAIT_NAMELenth-1);
				fileStream.ReadByte();
				data._PORTRAIT_NAME = Encoding.UTF8.GetString(str);}
			uint IMM_TYPELenth = fileStream.ReadUInt32();
			if (IMM_TYPELenth > 0) {
				byte[] str = fileStream.ReadBytes((int)IMM_TYPELenth-1);
				fileStream.ReadByte();
				data._IMM_TYPE = Encoding.UTF8.GetString(str);}
			// Skill IDs are kept raw, and a null placeholder is added for each one so
			// ResolveDependances can assign by index instead of appending.
			data._SKILL_IDCount = (uint)fileStream.ReadUInt32();
			if (data._SKILL_IDCount != 0)
			{
				uint temp_SKILL_ID;
				for (int j = 0; j < data._SKILL_IDCount; ++j)
				{
					// Duplicate or zero IDs are stored as they are; nothing here checks them.
					temp_SKILL_ID = (uint)(fileStream.ReadUInt32());
					data._propertyIDSKILL_ID.Add(temp_SKILL_ID);
					data._SKILL_ID.Add(null);	// temp setting
				}
			}
			// Five single references follow in this order, each one a bare UInt32 ID that is
			// resolved later.
			uint temp_ROOT_CHARACTER = (uint)(fileStream.ReadUInt32());
			data._propertyIDROOT_CHARACTER = temp_ROOT_CHARACTER;
			uint temp_EXP_TABLE = (uint)(fileStream.ReadUInt32());
			data._propertyIDEXP_TABLE = temp_EXP_TABLE;
			uint temp_UPGRADE_CHAR_ID = (uint)(fileStream.ReadUInt32());
			data._propertyIDUPGRADE_CHAR_ID = temp_UPGRADE_CHAR_ID;
			uint temp_DROP_CHAR_ID = (uint)(fileStream.ReadUInt32());
			data._propertyIDDROP_CHAR_ID = temp_DROP_CHAR_ID;
			uint temp_UPGRADE_MATERIAL_GROUP = (uint)(fileStream.ReadUInt32());
			data._propertyIDUPGRADE_MATERIAL_GROUP = temp_UPGRADE_MATERIAL_GROUP;
			// DESC and NAME come last and are stored untranslated; GetDESC and GetNAME localize
			// them on read.
			uint DESCLenth = fileStream.ReadUInt32();
			if (DESCLenth > 0) {
				byte[] str = fileStream.ReadBytes((int)DESCLenth-1);
				fileStream.ReadByte();
				data._DESC = Encoding.UTF8.GetString(str);}
			uint NAMELenth = fileStream.ReadUInt32();
			if (NAMELenth > 0) {
				byte[] str = fileStream.ReadBytes((int)NAMELenth-1);
				fileStream.ReadByte();
				data._NAME = Encoding.UTF8.GetString(str);}
			// A rejected record has already been read in full, so the stream stays aligned for the
			// next one. A duplicate ID among kept records makes Dictionary.Add throw, which leaves
			// earlier records in the dictionary.
			if (DatabaseHelper.OnCheckAvailableState(data._STATE)) {
				_dicDataActor.Add(data._ID, data);
			}
		}

		// Always returns true; a truncated stream surfaces as an exception from BinaryReader
		// rather than false.
		return true;
	}

	/// <summary>
	/// Call this only after Read. It stores whatever DataSkill, DataBalance and DataMaterialGroup
	/// return at that moment, and nothing retries later. Calling it again overwrites the links with
	/// fresh lookups.
	/// </summary>
	public static void ResolveDependances()
	{
		foreach (KeyValuePair<uint, DataActor> iter in _dicDataActor)
		{
			uint		id = 0;
			DataActor data = iter.Value;
			// Bounded by _SKILL_IDCount, which equals the length of both lists built in Read, so
			// indexing stays in range.
			for (int j = 0; j < data._SKILL_IDCount; ++j)
			{
				id = data._propertyIDSKILL_ID[j];
				data._SKILL_ID[j] = DataSkill.GetByID(id);
			}					
			id = data._propertyIDROOT_CHARACTER;
			// Actor-to-actor links resolve only against kept records. An ID filtered out by the
			// state check, or one not present at all, becomes null.
			data._ROOT_CHARACTER = GetByID(id);
			id = data._propertyIDEXP_TABLE;
			data._EXP_TABLE = DataBalance.GetByID(id);
			id = data._propertyIDUPGRADE_CHAR_ID;
			data._UPGRADE_CHAR_ID = GetByID(id);
			id = data._propertyIDDROP_CHAR_ID;
			data._DROP_CHAR_ID = GetByID(id);
			id = data._propertyIDUPGRADE_MATERIAL_GROUP;
			data._UPGRADE_MATERIAL_GROUP = DataMaterialGroup.GetByID(id);
		}
	}
}
