/*
 * Loads the game data file once. It XOR-decodes the whole stream into memory, logs a header, has
 * each table class read its records in a fixed order, and then resolves cross-table references.
 * Unloading clears every table and lets the loader run again. A static constructor installs the
 * default localization and state-check delegates that table readers call while loading.
 */
using UnityEngine;
using System.IO;

#region PortableXmlWriter
using System;
using System.Text;

#endregion

using System.Xml.Serialization;

using System.Security.Cryptography;

public class DatabaseHelper
{
	#region Definition
	public const int MAX_SWITCH_NUMBER = CommonDefine.DEF_SWITCH_COUNT;
	public delegate string Localization( string localizationKey );
	public delegate bool CheckAvailableState( uint state );
	#endregion

	#region Member
	/// <summary>
	/// Set only after a load completes. LoadDatabase returns early while it is true, and
	/// UnloadDatabase returns early while it is false.
	/// </summary>
	public static bool		bInitDatabaseLoader  = false;
	public static uint		UNKNOWN_ID			= uint.MaxValue;
	public static int		dataVersion         = 0;

	/// <summary>
	/// Hooks called by the table classes. They start as the static constructor's defaults and can
	/// be reassigned before loading.
	/// </summary>
	public static Localization OnLocalization;
	public static CheckAvailableState OnCheckAvailableState;

	private static Localization			m_EventLocalization;
	private static CheckAvailableState	m_EventCheckAvailableState;
	#endregion

	#region Function
	public static void LoadDatabase( StreamReader sr )
	{
		if(bInitDatabaseLoader)
			return;

		MemoryStream stream = new MemoryStream();
		string sKey         = "DATA_FILE_KEY_PLACEHOLDER";
		byte[] sData;        
		int sDataLenRead     = 4;
		// Despite its name, the buffer is 512 bytes. sData refers to the same array, so sData[i]
		// reads the bytes just filled.
		byte[] sByte_128     = new byte[512];
		int result           = 0;
		sData                = sByte_128;
		int i                = 0;

		while ((sDataLenRead = sr.BaseStream.Read(sByte_128, 0, sByte_128.Length)) > 0)
		{
			for (i = 0; i < sDataLenRead; i++)
			{
				byte bData        = sData[i];
				if (sKey.Length > 0)
				{
					// result counts bytes across all buffer fills, so the key position continues
					// from where the previous chunk ended instead of restarting at each 512-byte
					// block.
					bData      = (byte)(bData ^ sKey[result++ % sKey.Length]);
				}

				stream.WriteByte(bData);
			}
		}

		// Rewind so the reader starts at the first decoded byte.
		stream.Seek(0, SeekOrigin.Begin);
                
		BinaryReader fileStream = new BinaryReader(stream);
		Debug.Log("----------------------------------------------------------------------------");
		{
			// Header strings use the table string layout: a length that counts a trailing
			// terminator byte, which is read and dropped.
			int iStringLen;
			iStringLen = (int)fileStream.ReadUInt32();
			if (iStringLen > 0)
			{
				byte[] bStr;
				bStr = fileStream.ReadBytes(iStringLen - 1);
				fileStream.ReadByte();
				Debug.Log(string.Format("[DataFile] Data Author : {0}", Encoding.UTF8.GetString(bStr)));
			}
		}
		{
			int iStringLen;
			iStringLen = (int)fileStream.ReadUInt32();
			if (iStringLen > 0)
			{
				byte[] bStr;
				bStr = fileStream.ReadBytes(iStringLen - 1);
				fileStream.ReadByte();
				Debug.Log(string.Format("[DataFile] Data Tool Version : {0}", Encoding.UTF8.GetString(bStr)));
			}
		}
		// The version is read as an unsigned value and stored as int in the public dataVersion
		// field.
		dataVersion = (int)fileStream.ReadUInt32();
		Debug.Log(string.Format("[DataFile] Data Version : {0}", dataVersion));

		{
			int iStringLen;
			iStringLen = (int)fileStream.ReadUInt32();
			if (iStringLen > 0)
			{
				byte[] bStr;
				bStr = fileStream.ReadBytes(iStringLen - 1);
				fileStream.ReadByte();
				Debug.Log(string.Format("[DataFile] Data Create Date : {0}", Encoding.UTF8.GetString(bStr)));
			}
		}
		
		// Every Read consumes its table from the shared reader, so this order must match the order
		// in which the tables were written.
		DataNation.Read(fileStream);
		DataActor.Read(fileStream);
		DataSkill.Read(fileStream);
		DataEquipment.Read(fileStream);
		DataDropInfo.Read(fileStream);
		DataRegion.Read(fileStream);
		DataBattleArea.Read(fileStream);
		DataMonsterGroup.Read(fileStream);
		DataDungeon.Read(fileStream);
		DataBalance.Read(fileStream);
		DataShop.Read(fileStream);
		DataGacha.Read(fileStream);
		DataScript.Read(fileStream);
		DataAttendance.Read(fileStream);
		DataMaterialGroup.Read(fileStream);
		DataMaterial.Read(fileStream);
		DataSpecialShop.Read(fileStream);
		DataPartySkillGroup.Read(fileStream);
		DataLocalization.Read(fileStream);
		DataCompletion.Read(fileStream);
		DataPackage.Read(fileStream);
		DataHeroEvent.Read(fileStream);
		DataPackageShop.Read(fileStream);

		stream.Close();

		// References are resolved only after all tables are read, so a record can point at a table
		// stored anywhere in the file.
		DataNation.ResolveDependances();
		DataActor.ResolveDependances();
		DataSkill.ResolveDependances();
		DataEquipment.ResolveDependances();
		DataDropInfo.ResolveDependances();
		DataRegion.ResolveDependances();
		DataBattleArea.ResolveDependances();
		DataMonsterGroup.ResolveDependances();
		DataDungeon.ResolveDependances();
		DataBalance.ResolveDependances();
		DataShop.ResolveDependances();
		DataGacha.ResolveDependances();
		DataScript.ResolveDependances();
		DataAttendance.ResolveDependances();
		DataMaterialGroup.ResolveDependances();
		DataMaterial.ResolveDependances();
		DataSpecialShop.ResolveDependances();
		DataPartySkillGroup.ResolveDependances();
		DataLocalization.ResolveDependances();
		DataCompletion.ResolveDependances();
		DataPackage.ResolveDependances();
		DataHeroEvent.ResolveDependances();
		DataPackageShop.ResolveDependances();
		// Set last, so an exception while reading or resolving leaves the flag false.
		bInitDatabaseLoader = true;
	}
	
	public static void UnloadDatabase()
	{
		if(!bInitDatabaseLoader)
			return;
		
		DataNation.Unload();
		DataActor.Unload();
		DataSkill.Unload();
		DataEquipment.Unload();
		DataDropInfo.Unload();
		DataRegion.Unload();
		DataBattleArea.Unload();
		DataMonsterGroup.Unload();
		DataDungeon.Unload();
		DataBalance.Unload();
		DataShop.Unload();
		DataGacha.Unload();
		DataScript.Unload();
		DataAttendance.Unload();
		DataMaterialGroup.Unload();
		DataMaterial.Unload();
		DataSpecialShop.Unload();
		DataPartySkillGroup.Unload();
		DataLocalization.Unload();
		DataCompletion.Unload();
		DataPackage.Unload();
		DataHeroEvent.Unload();
		DataPackageShop.Unload();

		bInitDatabaseLoader = false;
	}

	/// <summary>
	/// Runs before DatabaseHelper is first used, so the hooks are set before any table reader calls
	/// them. The default state check returns false for every record. The default localization
	/// returns one fixed error string for any key.
	/// </summary>
	static DatabaseHelper()
	{
		if (m_EventLocalization == null)
		{
			m_EventLocalization = (string localizationKey) => { 
				return "Error localization!!";
			};
		}
		OnLocalization = m_EventLocalization;
		
		if (m_EventCheckAvailableState == null)
		{
			m_EventCheckAvailableState = (uint state) => { 
				return false;
			};
		}
		OnCheckAvailableState = m_EventCheckAvailableState;
	}

	#endregion
}
