/*
 * Defines the binary save format of a dungeon: a DungeonData header (version string, dungeon ID,
 * start block, floor names) followed by a count-prefixed list of BlockData records, each holding
 * position, switch, block-kind, random-color, drop and portal settings. Load and Save walk the
 * fields in the same fixed order through BinaryReader and BinaryWriter, so a field added, removed
 * or reordered must change both methods together, and files written in the old layout no longer
 * line up. Strings are stored as an Int32 UTF-8 byte count followed by the bytes, and lists as an
 * Int32 element count followed by the elements. Dungeon and drop-info IDs are held in memory as
 * enum-ID strings and converted to numeric IDs only at the file boundary. The small serializer
 * structs and ColorPreset carry Unity vectors and colors through .NET serialization.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Plain float copy of a Vector3 that .NET serialization can handle; Fill copies the three
/// components from a vector.
/// </summary>
[Serializable]
public struct Vector3Serializer {
    public float x;
    public float y;
    public float z;

    public void Fill( Vector3 v3 ) {
        this.x = v3.x;
        this.y = v3.y;
        this.z = v3.z;
    }
}

/// <summary>
/// Four-float counterpart used for propRot; Fill copies x, y, z and w.
/// </summary>
[Serializable]
public struct Vector4Serializer {
    public float x;
    public float y;
    public float z;
    public float w;

    public void Fill( Vector4 v3 ) {
        this.x = v3.x;
        this.y = v3.y;
        this.z = v3.z;
        this.w = v3.w;
    }
}

/// <summary>
/// Wraps one Color and serializes it through ISerializable as four separate floats under the
/// clrStageBG_R/G/B/A keys; the deserializing constructor and GetObjectData must use the same key
/// names, or GetValue throws on the missing entry.
/// </summary>
[Serializable]
public class ColorPreset : System.Runtime.Serialization.ISerializable {
    /// <summary>
    /// Defaults to opaque black, alpha 1.
    /// </summary>
    public Color clrStageBG = new Color( 0.0f, 0.0f, 0.0f, 1.0f);

    public ColorPreset() {}

    /// <summary>
    /// Called by the formatter during deserialization; it writes the four channels into the default
    /// color one at a time.
    /// </summary>
    public ColorPreset(System.Runtime.Serialization.SerializationInfo info, 
        System.Runtime.Serialization.StreamingContext ctxt) {
        clrStageBG.r = (float)info.GetValue("clrStageBG_R", typeof(float));
        clrStageBG.g = (float)info.GetValue("clrStageBG_G", typeof(float));
        clrStageBG.b = (float)info.GetValue("clrStageBG_B", typeof(float));
        clrStageBG.a = (float)info.GetValue("clrStageBG_A", typeof(float));
    }

    public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext ctxt) {
        info.AddValue("clrStageBG_R", this.clrStageBG.r);
        info.AddValue("clrStageBG_G", this.clrStageBG.g);
        info.AddValue("clrStageBG_B", this.clrStageBG.b);
        info.AddValue("clrStageBG_A", this.clrStageBG.a);
    }
}

/// <summary>
/// One placed block in a dungeon, whose binary record is defined by Load and Save. The arrays sized
/// by DatabaseHelper.MAX_SWITCH_NUMBER and the fixed four-slot arrays set how many entries each
/// record holds, so changing those sizes changes the record length.
/// </summary>
[Serializable]
public class BlockData : IRenvanixSaveData {
    // 블럭 ID, 기획에서 설정한 ID와 일치한다.
    public int ID;

    // 블럭 좌표, 이건 설정과 상관없이 던젼데이터에서 가져오는것이다
    public int x;
    public int y;

    // 블럭이 차지하는 층 정보 ( 설정에 따라 참조한다. )
    public int floorNo;

    // 이름
    public string name = string.Empty;

    // 드랍정보 ID
    public string dropInfoID = string.Empty;

    // 위치, 스케일, 회전정보
    public Vector3Serializer pos;
    public Vector3Serializer rot;
    public Vector3Serializer scale;
    public Vector4Serializer propRot;

    // 스위치 관련 정보
    // 1. 이 블럭이 스위치 블럭인가?
    public ESwitchType switchType;
    // 2. 1일 경우 처음에 보이는 블럭인가 히든블럭인가?
    public bool isHiddenType = false;
    // 3. 이 블럭들에 의해서 보여지는 블럭들 정보
    public bool[] visibleSwitch = new bool[DatabaseHelper.MAX_SWITCH_NUMBER];
    // 4. 블럭이 가지는 스위치 좌표
    public int[] linkedBlockID = new int[4];
    public int switchIndex = -1; // 해당 스위치블럭이 몇번째 스위치 블럭인지 확인

    // 블럭 관련 정보
    // 1. 블럭의 타입
    public EBlockType blockType;
    // 2. 블럭의 형태
    public EBlockShape blockShape;
    // 3. 블럭의 속성
    public EBlockProp blockProp;

    // 블럭의 랜덤 색상 관련 정보
    // 1. 블럭에 랜덤 색상을 적용시킬 것인가
    public bool isRandomColor;
    // 2. 랜덤 색상을 적용시킨다면 앰비언트 라이트 색상은?
    public ColorPreset ambientColor = new ColorPreset();
    // 3. 랜덤 색상에 적용시킬 min값
    public ColorPreset minRandomColor = new ColorPreset();
    // 4. 랜덤 색상에 적용시킬 max값
    public ColorPreset maxRandomColor = new ColorPreset();

    // 랜덤 블럭 정보
    // 1. 랜덤 블럭의 타입 : NORMAL(랜덤 색상 적용) , PORTAL(랜덤 포탈 적용)
    public ERandomBlockType randomBlockType;
    // 2. 랜덤 블럭을 적용시킬 스위치
    public bool[] settingSwitch = new bool[DatabaseHelper.MAX_SWITCH_NUMBER];

    public bool isSwitchOn = false; // 스위치 on/off
    public bool[] keySwitch = new bool[DatabaseHelper.MAX_SWITCH_NUMBER]; // 사용할 키스위치 번호

    // 열수없음(false)에서 열림(true) 처리되었는가?
    public bool isOpened = false;

    /// 스테이지 클리어 시 drop 데이터
    [SerializeField]
    public DropGold[] dropGold;
    [SerializeField]
    public DropItem[] dropEquipItem;
    public DropMonsterGroup[] dropMonsterGroup;
    public int minValue;
    public int maxValue;
    public DropCharacter[] dropCharacter;
    public DropItem[] skillItem;

    // 스위치 보물상자 추가정보
    public BlockData() { }

    public int clearTriggerBlockID; // 이 블럭을 클리어했을 때 오픈될 블럭
    public bool[] isSelectBlock = new bool[4] { false, false, false, false };

    public bool isHiddenKeyBlock = false; // 히든키 블럭인지
    public bool[] keyHiddenSwitch = new bool[DatabaseHelper.MAX_SWITCH_NUMBER]; // 사용할 키 - default 최대 20개
    public float findHiddenRate = 0.0f; // 히든키 찾을 확률 
    public int openRootBlockID; // 열리는 블럭

    // 포탈 블럭 추가 정보
    public int linkedPortalBlockID; // 연동되는 포탈 ID 값 
    public int portalGroup;
    public bool randomPortal = false;

    // 강제로 닫기
    public int forceCloseBlockID;

    public bool randomSwitch = false;
    public bool[] switchArea = new bool[DatabaseHelper.MAX_SWITCH_NUMBER]; // default 최대 20개

    /// <summary>
    /// Reads a record in exactly the field order Save writes it and returns this instance, so
    /// callers cast the result back to BlockData. The reader must be positioned at the start of a
    /// block record.
    /// </summary>
    public IRenvanixSaveData Load( BinaryReader br ) {
        this.ID = br.ReadInt32();
        x = br.ReadInt32();
        y = br.ReadInt32();
        // The name is stored as a byte count, not a character count: a three-letter ASCII name
        // reads 3 and then 3 bytes. A count of 0 leaves name at its current value, which is empty
        // on a new instance.
        int count = br.ReadInt32();
        if( count > 0) {
            byte[] temp = br.ReadBytes(count);
            this.name = UTF8Encoding.UTF8.GetString(temp);
        }

        // The file holds the numeric drop-info ID; it is kept in memory as the enum-ID string that
        // DataDropInfo maps it to.
        this.dropInfoID = DataDropInfo.GetEnumIDByID( (uint)br.ReadInt32() );

        this.pos.x = br.ReadSingle();
        this.pos.y = br.ReadSingle();
        this.pos.z = br.ReadSingle();
        this.rot.x = br.ReadSingle();
        this.rot.y = br.ReadSingle();
        this.rot.z = br.ReadSingle();
        this.scale.x = br.ReadSingle();
        this.scale.y = br.ReadSingle();
        this.scale.z = br.ReadSingle();
        this.propRot.x = br.ReadSingle();
        this.propRot.y = br.ReadSingle();
        this.propRot.z = br.ReadSingle();
        this.propRot.w = br.ReadSingle();

        this.floorNo = br.ReadInt32();
        this.switchType = (ESwitchType)br.ReadInt32();
        // Fixed-length flag block of exactly MAX_SWITCH_NUMBER one-byte booleans, with no length
        // prefix.
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) {
            this.visibleSwitch[i] = br.ReadBoolean();
        }
        for (int i = 0; i < 4; i++) {
            this.linkedBlockID[i] = br.ReadInt32();
        }
        this.isHiddenType = br.ReadBoolean();
        this.switchIndex = br.ReadInt32();

        this.blockType = ( EBlockType )br.ReadInt32();
        this.blockShape = ( EBlockShape )br.ReadInt32();
        this.blockProp = ( EBlockProp )br.ReadInt32();

        this.isRandomColor = br.ReadBoolean();
        // C# evaluates arguments left to right, so the four reads fill r, g, b and a in the order
        // Save wrote them.
        this.ambientColor.clrStageBG = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        this.minRandomColor.clrStageBG = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        this.maxRandomColor.clrStageBG = new Color( br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle() );

        this.randomBlockType = ( ERandomBlockType ) br.ReadInt32();
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++ ) {
            this.settingSwitch[i] = br.ReadBoolean();
        }

        this.isSwitchOn = br.ReadBoolean();
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) {
            this.keySwitch[i] = br.ReadBoolean();
        }

        this.isOpened = br.ReadBoolean();

        
        // Count-prefixed list. A count of 0 skips allocation and leaves the array null on a fresh
        // instance, which Save turns back into a count of 0.
        count = br.ReadInt32();
        if( count > 0 )
        {
            this.dropGold = new DropGold[count];
        }
        for (int i = 0; i < count; i++)
        {
            // Each element reads its own bytes from the shared reader, so the stream advances by
            // however long that element's record is.
            this.dropGold[i] = (DropGold)(new DropGold().Load(br));
        }

        count = br.ReadInt32();
        if (count > 0)
        {
            this.dropEquipItem = new DropItem[count];
        }
        for (int i = 0; i < count; i++)
        {
            this.dropEquipItem[i] = (DropItem)( new DropItem().Load(br) );
        }

        count = br.ReadInt32();
        if (count > 0)
        {
            this.dropMonsterGroup = new DropMonsterGroup[count];
        }
        for (int i = 0; i < count; i++)
        {
            this.dropMonsterGroup[i] = (DropMonsterGroup)(new DropMonsterGroup().Load(br));
        }

        // minValue and maxValue sit between the monster-group list and the character list in the
        // layout.
        this.minValue = br.ReadInt32();
        this.maxValue = br.ReadInt32();
        count = br.ReadInt32();
        if (count > 0)
        {
            this.dropCharacter = new DropCharacter[count];
        }
        for (int i = 0; i < count; i++)
        {
            this.dropCharacter[i] = (DropCharacter)(new DropCharacter().Load(br));
        }

        count = br.ReadInt32();
        if (count > 0)
        {
            this.skillItem = new DropItem[count];
        }
        for (int i = 0; i < count; i++)
        {
            this.skillItem[i] = (DropItem)(new DropItem().Load(br));
        }

        this.clearTriggerBlockID = br.ReadInt32();
        for (int i = 0; i < 4; i++) 
        {
            this.isSelectBlock[i] = br.ReadBoolean();
        }

        this.isHiddenKeyBlock = br.ReadBoolean();

        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) 
        {
            this.keyHiddenSwitch[i] = br.ReadBoolean();
        }

        this.findHiddenRate = br.ReadSingle();
        this.openRootBlockID = br.ReadInt32();

        this.linkedPortalBlockID = br.ReadInt32();
        this.portalGroup = br.ReadInt32();
        this.randomPortal = br.ReadBoolean();
        this.forceCloseBlockID = br.ReadInt32();

        this.randomSwitch = br.ReadBoolean();
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) 
        {
            this.switchArea[i] = br.ReadBoolean();
        }

        // Reserved tail of MAX_SWITCH_NUMBER four-byte values that are read and discarded; Save
        // writes the same number of zero Int32s, so the record length stays fixed.
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++)
        {
            // Unused space
            br.ReadUInt32();
        }

        return this;
    }

    /// <summary>
    /// Writes the record Load reads, field for field. name must not be null, because UTF8 GetBytes
    /// throws on null. Every flag array needs at least MAX_SWITCH_NUMBER entries, and linkedBlockID
    /// and isSelectBlock need at least 4, or indexing throws partway through the record.
    /// </summary>
    public void Save( BinaryWriter bw ) {
        bw.Write(this.ID);
        bw.Write(x);
        bw.Write(y);
        // Worked example: a two-character Hangul name encodes to 6 UTF-8 bytes, so 6 is written
        // before the bytes.
        byte[] temp = UTF8Encoding.UTF8.GetBytes(this.name);
        int count = temp.Length;
        bw.Write(count);
        if( count > 0) {
            bw.Write(temp);
        }
        bw.Write(DataDropInfo.GetIDByEnumID(this.dropInfoID));
        bw.Write(this.pos.x);
        bw.Write(this.pos.y);
        bw.Write(this.pos.z);
        bw.Write(this.rot.x);
        bw.Write(this.rot.y);
        bw.Write(this.rot.z);
        bw.Write(this.scale.x);
        bw.Write(this.scale.y);
        bw.Write(this.scale.z);
        bw.Write(this.propRot.x);
        bw.Write(this.propRot.y);
        bw.Write(this.propRot.z);
        bw.Write(this.propRot.w);

        bw.Write(this.floorNo);
        bw.Write((int)this.switchType);
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) {
            bw.Write(this.visibleSwitch[i]);
        }
        for (int i = 0; i < 4; i++) {
            bw.Write(this.linkedBlockID[i]);
        }
        bw.Write(this.isHiddenType);
        bw.Write(this.switchIndex);

        bw.Write((int)this.blockType);
        bw.Write((int)this.blockShape);
        bw.Write((int)this.blockProp);

        bw.Write(this.isRandomColor);
        bw.Write(this.ambientColor.clrStageBG.r);
        bw.Write(this.ambientColor.clrStageBG.g);
        bw.Write(this.ambientColor.clrStageBG.b);
        bw.Write(this.ambientColor.clrStageBG.a);
        bw.Write(this.minRandomColor.clrStageBG.r);
        bw.Write(this.minRandomColor.clrStageBG.g);
        bw.Write(this.minRandomColor.clrStageBG.b);
        bw.Write(this.minRandomColor.clrStageBG.a);
        bw.Write(this.maxRandomColor.clrStageBG.r);
        bw.Write(this.maxRandomColor.clrStageBG.g);
        bw.Write(this.maxRandomColor.clrStageBG.b);
        bw.Write(this.maxRandomColor.clrStageBG.a);

        bw.Write((int)this.randomBlockType);
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) {
            bw.Write(this.settingSwitch[i]);
        }

        bw.Write(this.isSwitchOn);
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) {
            bw.Write(this.keySwitch[i]);
        }

        bw.Write(this.isOpened);

        // A null list is written as count 0, which matches how Load reads it.
        count = (dropGold != null) ? dropGold.Length : 0;
        bw.Write(count);
        for (int i = 0; i < count; ++i)
        {
            dropGold[i].Save(bw);
        }

        count = (dropEquipItem != null) ? dropEquipItem.Length : 0;
        bw.Write(count);
        for (int i = 0; i < count; ++i)
        {
            dropEquipItem[i].Save(bw);
        }

        count = (dropMonsterGroup != null) ? dropMonsterGroup.Length : 0;
        bw.Write(count);
        for (int i = 0; i < count; ++i)
        {
            dropMonsterGroup[i].Save(bw);
        }

        bw.Write(minValue);
        bw.Write(maxValue);
        count = (dropCharacter != null) ? dropCharacter.Length : 0;
        bw.Write(count);
        for (int i = 0; i < count; ++i)
        {
            dropCharacter[i].Save(bw);
        }

        count = (skillItem != null) ? skillItem.Length : 0;
        bw.Write(count);
        for (int i = 0; i < count; ++i)
        {
            skillItem[i].Save(bw);
        }

        bw.Write(this.clearTriggerBlockID);
        for( int i = 0; i < 4; i++ ) {
            bw.Write(this.isSelectBlock[i]);
        }

        bw.Write(this.isHiddenKeyBlock);
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) {
            bw.Write(this.keyHiddenSwitch[i]);
        }

        bw.Write(this.findHiddenRate);
        bw.Write(this.openRootBlockID);

        bw.Write(this.linkedPortalBlockID);
        bw.Write(this.portalGroup);
        bw.Write(this.randomPortal);
        bw.Write(this.forceCloseBlockID);

        bw.Write(this.randomSwitch);
        for (int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++) {
            bw.Write(this.switchArea[i]);
        }

        // The int literal 0 selects the Int32 overload, so each slot takes 4 bytes and matches
        // Load's ReadUInt32.
        for( int i = 0; i < DatabaseHelper.MAX_SWITCH_NUMBER; i++ ) {
            // Unused space
            bw.Write(0);
        }
    }
}

/// <summary>
/// Root of a dungeon file: the header fields, then the block list.
/// </summary>
[Serializable]
public class DungeonData : IRenvanixSaveData {
    /// <summary>
    /// Used only to name the file in the version-mismatch log.
    /// </summary>
    public static String FileName;

    /// <summary>
    /// CurrentVersion is the version the code expects. LoadedFileVersion is static, and each Load
    /// overwrites it, so it reflects the last file read rather than this instance.
    /// </summary>
    public static string CurrentVersion = "1.0";
    public static string LoadedFileVersion = "1.0";

    // 던젼 ID
    public string version = string.Empty;
    public string dungeonID = string.Empty;

    // 시작 블럭의 ID( Enum Type으로 처리, 에디터 상에서만 사용한다 )
    public int startBlockID = 0; 

    // floorName
    public string[] floorName;

    // 블럭 데이터들..
    public List<BlockData> listBlockData = new List<BlockData>();

    public DungeonData() {}

    /// <summary>
    /// Reads the header and then every block, and returns this instance.
    /// </summary>
    public IRenvanixSaveData Load( BinaryReader br ) {
        // 1. 버전 정보를 가져온다.
        int count = br.ReadInt32();
        if( count > 0) {
            byte[] temp = br.ReadBytes(count);
            this.version = UTF8Encoding.UTF8.GetString(temp);
        }
        DungeonData.LoadedFileVersion = this.version;
        // A mismatch is only logged; loading continues with the current layout whatever the file's
        // version.
        if( DungeonData.CurrentVersion != DungeonData.LoadedFileVersion) {
            Debug.LogError(string.Format("Dungeon File({2}) version({0}) mismatches current version({1}).", DungeonData.LoadedFileVersion, DungeonData.CurrentVersion, FileName));
        }
        
        Debug.Log(string.Format("Start to load the dungeon file(version:{0}).", this.version));
        this.dungeonID = DataDungeon.GetEnumIDByID((uint)br.ReadInt32());
        this.startBlockID = br.ReadInt32();
        count = br.ReadInt32();
        // With count 0, floorName stays as it was, which is null on a new instance. An entry of
        // length 0 stays null in the array; Save writes null as an empty string, so it
        // round-trips.
        if( count > 0 ) {
            floorName = new string[count];
        }
        for( int i = 0; i < count; i++) {
            int len = br.ReadInt32();
            if( len > 0) {
                byte[] temp = br.ReadBytes(len);
                floorName[i] = UTF8Encoding.UTF8.GetString(temp);
            }
        }
        // Blocks are appended without clearing listBlockData, so loading twice into one instance
        // doubles the list.
        count = br.ReadInt32();
        for (int i = 0; i < count; i++) {
            // Each BlockData consumes its own record from the stream in sequence.
            this.listBlockData.Add((BlockData)((BlockData)new BlockData()).Load(br));
        }
        return this;
    }

    public void Save( BinaryWriter bw ) {
        // version must be non-null. Save writes whatever this instance holds, not CurrentVersion.
        byte[] temp = UTF8Encoding.UTF8.GetBytes(this.version);
        int count = temp.Length;
        bw.Write(count); // 버전 정보 바이트 수 저장
        if( count > 0) {
            bw.Write(temp); // 버전 정보 저장
        }
        bw.Write(DataDungeon.GetIDByEnumID(this.dungeonID));
        bw.Write(this.startBlockID);
        // A null floorName is written as count 0.
        count = (this.floorName != null) ? this.floorName.Length : 0;
        bw.Write(count);
        for( int i = 0; i < count; i++) {
            temp = UTF8Encoding.UTF8.GetBytes(this.floorName[i] ?? string.Empty);
            int len = temp.Length;
            bw.Write(len);
            if( len > 0) {
                bw.Write(temp);
            }
        }
        count = this.listBlockData.Count;
        bw.Write(count);
        for( int i = 0; i < count; i++ ) {
            this.listBlockData[i].Save(bw);
        }
    }
}
