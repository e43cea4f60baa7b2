/*
 * Drives a skill-upgrade panel. Picking a skill calls RefreshDetailSkill, which fills the detail
 * labels and then RefreshMaterials; that either shows a max-level or grade-locked state, or lists
 * the required materials, the owned counts and the gold cost. The upgrade and reset clicks check
 * gold, level and materials locally before calling the server, and their callbacks write back
 * gold, material counts and skill levels before redrawing, sometimes through a coroutine that
 * waits on an animation. currentCharInfo, currentSkillID, skillSlotNo and costSkillLevelup are
 * shared state set by the refresh methods and read by the click handlers, so a skill must be
 * refreshed before those clicks work.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UISkillUpgradeInfo : UIManager
{
	protected CharInfo currentCharInfo;
	/// <summary>
	/// Slot index of the shown skill on the current character, set by RefreshMaterials; -1 means
	/// the skill is not among the character's slots or nothing is chosen yet.
	/// </summary>
	protected int skillSlotNo = -1;

	public UISkillFrame[] skillFrames;
	/// <summary>
	/// Fixed pool of material slots filled in order by RefreshMaterials; a group listing more
	/// materials than there are slots logs an error and stops filling.
	/// </summary>
	public Material[] materialItems;
	public GameObject detailInfo;
	public GameObject upgradeInfo;
	public GameObject btnUpgradeSkill;
	public GameObject sequence;
	public GameObject skipBox;

	[Serializable]
	public class Material
	{
		public UIItemFrame frame;
		public XSUIState state;
		public GameObject effect;
	}

	public XSUIState selectState;
	
	/// <summary>
	/// Gold price for the next level, computed in RefreshMaterials and checked by
	/// OnClickUpgradeSkill; the max-level branch leaves the previous value in place.
	/// </summary>
	protected int costSkillLevelup;
	
	/// <summary>
	/// Payload written by OnSaveWindow and cast back in OnRestoreWindow; a skill ID of 0 means no
	/// skill was selected.
	/// </summary>
	class saveData
	{
		public uint selectedCharacterKey;
		public uint selectedSkillID;
	}
	
	uint currentSkillID;
	
	public override void Awake()
	{
		base.Awake();
	}

	void OnEnable()
	{
		// Every enable starts unselected until a skill is refreshed.
		selectState.SetActive("SelectOff");
	}

	void OnDisable()
	{
	}

	void Start()
	{
	}

	void Update()
	{

	}

	void ResetCheckBox()
	{
		for( int i = 0; i < materialItems.Length; i++ )
		{
			UICheckbox checkBox = materialItems[i].frame.gameObject.GetComponent<UICheckbox>();
			if( checkBox.isChecked )
			{
				checkBox.optionCanBeNone = true;
				checkBox.isChecked = false;
				checkBox.optionCanBeNone = false;
			}
		}
	}
	
	void OnSaveWindow( UIWindowManager.saveUIWindow w )
	{
		saveData data = new saveData();
		// Needs RefreshDetailSkill to have run first so that currentCharInfo is set.
		data.selectedCharacterKey = currentCharInfo.Key;
		data.selectedSkillID = currentSkillID;
		w.data = data;
	}
	
	void OnRestoreWindow( UIWindowManager.saveUIWindow w )
	{
		saveData data = ( saveData ) w.data;
		
		CharInfo targetCharacter = Root.Instance.UserInfo.GetCharInfoByKey( data.selectedCharacterKey );
		// A missing character or a saved skill ID of 0 skips reselection and the redraw entirely.
		if( targetCharacter != null && data.selectedSkillID != 0 )
		{
			int skillIndex = targetCharacter.GetSkillIndex( data.selectedSkillID );
			if( skillIndex >= 0 && skillIndex < skillFrames.Length )
			{
				UICheckbox skillFrame = skillFrames[skillIndex].GetComponent<UICheckbox>();
				if( skillFrame != null )
				{
					// Same temporary optionCanBeNone trick as ResetCheckBox, but here the earlier
					// value is put back.
					bool optionNone = skillFrame.optionCanBeNone;
					skillFrame.optionCanBeNone = true;
					skillFrame.isChecked = true;
					skillFrame.optionCanBeNone = optionNone;
				}
			}
			
			RefreshDetailSkill( targetCharacter, data.selectedSkillID );
		}

		// After material navigation, a craft-finished callback is registered so material counts
		// redraw for the current slot once crafting ends.
		if( UIMaterialNavigate.navigatedDungeonID != 0 )
		{
			UIMaterialCraft.callbackFinishCraft = delegate{ RefreshMaterials( currentCharInfo.GetSkillDataByIndex( skillSlotNo ).GetID() ); };
		}
	}
	
	void RefreshMaterials( uint skillID )
	{
		// A skill the character does not have in a slot gives -1 here, and that -1 is passed on to
		// GetSkillLevel.
		skillSlotNo = currentCharInfo.GetSkillIndex( skillID );
		
		int level = currentCharInfo.GetSkillLevel( skillSlotNo );
		upgradeInfo.SetActive(true);
		
		XSUIState UIState = GetControlComponent<XSUIState>( "State", upgradeInfo );
		
		// Two cases share the "MaxLevel" state: the skill is not in this character's slots, or its
		// level has reached the cap for the character's grade.
		if( skillSlotNo < 0 || level >= NavigateHelper.GetMaxSkillLevel( currentCharInfo.GetGrade() ) )
		{
			GameObject noneState = UIState.SetActive( "MaxLevel" );
			if( skillSlotNo < 0 )
			{
				// Walks the upgrade chain from the root form for at most 9 steps while the grade
				// is below 6, looking for the first form whose skill list holds skillID. Setting
				// count to 9 ends the loop after that form, and the label names its grade. For
				// example, if the grade-3 root lacks the skill and its grade-4 successor has it,
				// grade 4 is shown. If the chain ends first, the label is left as it was.
				int count = 0;
				DataActor tempData = currentCharInfo.CharacterData.GetROOT_CHARACTER();
				while( count++ < 9 && tempData.GetGRADE() < 6 )
				{
					DataActor nextData = tempData.GetUPGRADE_CHAR_ID();
					
					if( nextData != null )
					{
						tempData = nextData;
						
						for( int i = 0; i < tempData.GetSKILL_IDCount(); ++i )
						{
							if( tempData.GetSKILL_ID( i ).GetID() == skillID )
							{
								count = 9;
								GetLabel( "Desc", noneState ).text = string.Format( Localization.Localize("UI_LABEL_SKILL_LIMIT_GRADE_DESC")
												, ((EGrade)tempData.GetGRADE() ).ToString() );
							}
						}
					}
					else
					{
						break;
					}
				}
			}
			else
			{
				GetLabel( "Desc", noneState ).text = Localization.Localize("UI_LABEL_SKILLMAXLEVEL");
			}
			
			GameObject resetSkill = GetControlGameObject("btnResetSkill", noneState );
			if( resetSkill != null )
			{
				// The reset button appears only for a skill the character owns.
				resetSkill.SetActive( skillSlotNo >= 0 );
			}
		}
		else
		{
			UIState.SetActive( "None" );
			
			// All slots are hidden first so slots left over from a larger group for a previous
			// skill do not stay visible.
			for( int i = 0; i < materialItems.Length; i++ )
			{
				materialItems[i].frame.gameObject.SetActive( false );
			}
			
			DataMaterialGroup data = GameHelper.GetSkillUPMaterialGroup( skillID, level );
			
			if( data != null && data.GetMATERIAL_IDCount() > 0 )
			{
				for( int i = 0; i < data.GetMATERIAL_IDCount(); i++ )
				{
					if( materialItems.Length <= i )
					{
						Debug.LogError( "Wrong Material Group Setting : Count :" + data.GetMATERIAL_IDCount() + ", id : " + data.GetID() );
						break;
					}
					
					DataMaterial item;
					// Group entries are enum IDs that are converted to material IDs for the
					// lookup; the slot object is renamed to that ID so OnClickMaterial can parse
					// it back.
					DataMaterial.GetDicDataMaterial().TryGetValue( GameHelper.GetIDByEnumID( data.GetMATERIAL_ID( i ) ), out item );
					
					materialItems[i].frame.gameObject.name = item.GetID().ToString();
					materialItems[i].frame.gameObject.SetActive( true );
					
					MaterialItem count = Root.Instance.UserInfo.GetMaterialItemByID( item.GetID() );
					
					UILabel label = GetLabel( "MaterialCount", materialItems[i].frame.gameObject );
					// For example, owning 3 of 5 shows "3 / 5" in red; a missing inventory entry
					// counts as 0.
					label.text = ( count == null ? 0 : count.bundleCount ).ToString() + " / " + data.GetMATERIAL_COUNT( i ).ToString();
					
					UIManager.SetColor( label, ( count == null || count.bundleCount < data.GetMATERIAL_COUNT( i ) ) ? Color.red : Color.white );
					
					// With enough owned, the slot is Normal. Otherwise it is Upgradable only when
					// the GameAlarm setting is off and a one-step upgrade is possible, and Normal
					// if not.
					if( count != null && count.bundleCount >= data.GetMATERIAL_COUNT( i ) )
					{
						materialItems[i].frame.Setup( item, 0, UIItemFrame.EStateCurrent.Normal, false );
					}
					else if( !SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleOneDepth( item.GetID(), 0 ) )
					{
						materialItems[i].frame.Setup( item, 0, UIItemFrame.EStateCurrent.Upgradable, false );
					}
					else
					{
						materialItems[i].frame.Setup( item, 0, UIItemFrame.EStateCurrent.Normal, false );
					}
				}
				
				// Repacks the visible slots, using the first slot's parent as the grid.
				materialItems[0].frame.transform.parent.GetComponent<UIGrid>().Reposition();
			}

			GetLabel( "Level", upgradeInfo ).text = "LV " + level + " > " + ( level + 1 ).ToString();
			
			// cost = round(c1 * (level+1)^c2) using two server constants; with c1 = 100, c2 = 1.5
			// and level 3, this is 100 * 4^1.5 = 800.
			costSkillLevelup = ( int )Mathf.Round( NetworkManager.Instance.ServerProperty.GameExtraInfos<int>( "etc", "skillLevelUpConstValue1" )
												* Mathf.Pow( (level+1), NetworkManager.Instance.ServerProperty.GameExtraInfos<float>( "etc", "skillLevelUpConstValue2") ) );
			
			GetLabel( "GoldValue", btnUpgradeSkill ).text = costSkillLevelup.ToString();
		}
	}

	// 스킬에 대한 디테일 정보, 강화 가능 재료 셋팅
	public void RefreshDetailSkill( CharInfo character, uint id )
	{
		// Stores the character and skill as shared state for later clicks and callbacks; an id of
		// 0 only switches selectState off and leaves the panels as they are.
		currentCharInfo = character;
		currentSkillID = id;
		if( currentSkillID > 0 )
		{
			selectState.SetActive("SelectOn");
			
			detailInfo.SetActive(true);

			DataSkill skillData = DataSkill.GetByID( id );
			
			GetLabel( "Name", detailInfo ).text = skillData.GetNAME();
			
			int skillIndex = currentCharInfo.GetSkillIndex( id );
			int level = skillIndex >= 0 ? currentCharInfo.GetSkillLevel( skillIndex ) : 0;
			int maxLevel = NavigateHelper.GetMaxSkillLevel( currentCharInfo.GetGrade() );
			// An unowned skill (level 0) is described at level 1. bNextLevel is true only for an
			// owned skill below the cap: level 2 of 5 includes next-level info, level 5 of 5 does
			// not.
			int levelUpTest = level <= 0 ? 1 : level;
			bool bNextLevel = level > 0 && level < maxLevel;
			
			GetLabel( "Desc", detailInfo ).text = GameHelper.GetSkillDesc( id, levelUpTest, bNextLevel );
			GetLabel( "Cooltime", detailInfo ).text = GameHelper.GetSkillCoolTimeDesc( id, levelUpTest, bNextLevel );
			// Slot 0 is labelled the main skill; any other index, including -1, is labelled a sub
			// skill.
			GetLabel( "Type", detailInfo ).text = skillIndex == 0 ? Localization.instance.Get("MAIN_SKILL") : Localization.instance.Get("SUB_SKILL");
			GetLabel( "Level", detailInfo ).text = "LV " + level.ToString() + "/" + maxLevel.ToString();

			detailInfo.GetComponentInChildren<UISkillFrame>().Set( id, skillIndex >= 0 ? currentCharInfo : null, UISkillFrame.ECurrentState.Normal, false );
			
			RefreshMaterials( id );
			// Material checkboxes are cleared after the redraw, and listeners are told to refresh
			// their navigation.
			ResetCheckBox();
			Messenger.Broadcast( "RefreshCharSelectButtonNavigation", MessengerMode.DONT_REQUIRE_LISTENER );
		}
		else
		{
			selectState.SetActive( "SelectOff" );
		}
	}

	void effectOff()
	{
		for( int i = 0; i < materialItems.Length; i++ )
		{
			materialItems[i].effect.SetActive( false );
		}
	}

	IEnumerator SkillLevelUpSequence( uint id, int count )
	{
		// skipBox stays shown for the whole sequence. The animation object is picked by material
		// count, so 3 materials looks for "Seq_Skillup3"; if none exists, the coroutine goes
		// straight to the refresh.
		skipBox.SetActive( true );

		Transform trans = GameObjectHelper.Search( sequence.transform, "Seq_Skillup" + count.ToString() );
		
		if( trans != null )
		{
			trans.gameObject.SetActive( true );

			// Waits until the animation object deactivates itself.
			while( trans.gameObject.activeSelf )
			{
				yield return null;
			}
			
			if( skillSlotNo < skillFrames.Length )
			{
				// Shows the LevelUp mark on the upgraded slot's frame.
				GameObject temp = GetControlGameObject("LevelUp", skillFrames[skillSlotNo].gameObject );
				
				if( temp != null )
				{
					temp.SetActive( true );
				}
			}
			
			GameObject go = GetControlGameObject("OnHit", detailInfo );
			if( go != null )
			{
				while( go.activeSelf ) 
				{
					yield return null;
				}
			}
		}
		
		// The redraw and broadcast happen only after the animations finish; the material effects
		// are then hidden and input is released.
		RefreshDetailSkill( currentCharInfo, id );
		Messenger.Broadcast( "OnRefreshSkill", MessengerMode.DONT_REQUIRE_LISTENER );

		effectOff();

		skipBox.SetActive( false );
	}

	void OnClickMaterial( GameObject go )
	{
		uint id = 0;
		// Material slots carry their material ID as the object name (see RefreshMaterials); a name
		// that does not parse is ignored.
		if( uint.TryParse( go.name, out id ) )
		{
			DataSkill skillData = currentCharInfo.GetSkillDataByIndex( skillSlotNo );
			DataMaterialGroup dataGroup = GameHelper.GetSkillUPMaterialGroup( skillData.GetID(), currentCharInfo.GetSkillLevel( skillSlotNo ) );
			
			for( int i = 0; i < dataGroup.GetMATERIAL_IDCount(); i++ )
			{
				// Only a material in the current level's group opens the craft view, passing a
				// callback that redraws materials when crafting finishes.
				if( id == DataMaterial.GetIDByEnumID( dataGroup.GetMATERIAL_ID( i ) ) )
				{
					Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.Broadcast( "OnShowAllCraft", id, delegate{ RefreshMaterials( currentCharInfo.GetSkillDataByIndex( skillSlotNo ).GetID() ); }, MessengerMode.DONT_REQUIRE_LISTENER );
					break;
				}
			}
		}
	}
	
	void OnClickUpgradeSkill( GameObject go )
	{
		// Checks run in this order: gold, level cap, then each material. The first failure shows a
		// message and returns without calling the server.
		if( Root.Instance.UserInfo.Gold < costSkillLevelup )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM", null, string.Empty );
			return;
		}
		
		if( currentCharInfo.GetSkillLevel( skillSlotNo ) >= NavigateHelper.GetMaxSkillLevel( currentCharInfo.GetGrade() ) )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "MSG_ERROR_SKILL_UPGRADE_MAX_LEVEL", "CONFIRM", null, string.Empty );
			return;
		}
		
		string usedMaterials = string.Empty;
		DataMaterialGroup data = GameHelper.GetSkillUPMaterialGroup( currentCharInfo.GetSkillDataByIndex( skillSlotNo ).GetID(), currentCharInfo.GetSkillLevel( skillSlotNo ) );
		if( data != null )
		{
			for( int i = 0; i < data.GetMATERIAL_IDCount(); i++ )
			{
				MaterialItem item = Root.Instance.UserInfo.GetMaterialItemByID( DataMaterial.GetIDByEnumID( data.GetMATERIAL_ID( i ) ) );
				
				if( item == null )
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "MSG_ERROR_UPGRADE_MATERIAL", "CONFIRM", null, string.Empty );
					return;
				}
				else if( item.bundleCount < data.GetMATERIAL_COUNT( i ) )
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "MSG_ERROR_UPGRADE_MATERIAL", "CONFIRM", null, string.Empty );
					return;
				}
				else
				{
					if( usedMaterials.Length > 0 )
					{
						usedMaterials += ",";
					}
					usedMaterials += item.key;
				}
			}
		}
		
		// The server reply is handled by OnNetworkCallback_UpgradeCharacterSkillLevel.
		NetworkManager.Instance.Call( OnNetworkCallback_UpgradeCharacterSkillLevel, "CharacterService.upgradeCharacterSkillLevel", currentCharInfo.Key, skillSlotNo );
	}
	
	void NetworkCallback_ResetSkill( Hashtable data )
	{
		if( currentCharInfo != null && data["skillLevel"] != null )
		{
			// The server's skill level string replaces the character's before the redraw; gold
			// arrives as a long and is cast to int.
			currentCharInfo.SkillLevel = data["skillLevel"].ToString();
			RefreshDetailSkill( currentCharInfo, currentSkillID );
			
			Messenger.Broadcast( "OnRefreshSkill", MessengerMode.DONT_REQUIRE_LISTENER );
			Root.Instance.UserInfo.Gold = (int)(long)data["gold"];
			Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
	
	void MessageBoxCallback_ResetSkill( int buttonIndex, string data )
	{
		// Index 1 is the second button, which OnClickResetSkill labels YES.
		if( buttonIndex == 1 && currentCharInfo != null && currentSkillID > 0 )
		{
			NetworkManager.Instance.Call( NetworkCallback_ResetSkill, "CharacterService.resetCharacterSkillLevel", currentCharInfo.Key, currentCharInfo.GetSkillIndex( currentSkillID ) );
		}
	}
	
	void OnClickResetSkill( GameObject go )
	{
		if( currentCharInfo != null && currentSkillID > 0 )
		{
			DataSkill skillData = DataSkill.GetByID( currentSkillID );
			int currentSkillLevel = currentCharInfo.GetSkillLevelByID( currentSkillID );
			int currentSkillIndex = currentCharInfo.GetSkillIndex( currentSkillID );
			
			// Reset needs the level above a floor: a main skill (slot 0) must be above 1, others
			// above 0. For example, a main skill at level 1 gets the error message.
			if( skillData != null && currentSkillLevel > ( currentSkillIndex == 0 ? 1 : 0 ) )
			{
				int moneyForResetSkill = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>( "prices", "resetCharacterSkill" );
				// The price is first put into coloured gold text, then into the description
				// together with "Lv.N Name".
				string message = string.Format( Localization.instance.Get( "MSG_GOLD_COLOR" ), moneyForResetSkill.ToString() + " " + Localization.instance.Get( "MSG_GOLD" ) );
				message = string.Format( Localization.instance.Get( "UI_LABEL_SKILL_RESET_DESC" ) , message, string.Format( "Lv.{0} {1}", currentSkillLevel, skillData.GetNAME() ) );
				
				MessageBoxHelper.ShowMessageBox_TwoButton( Localization.instance.Get( "ALERT" ), message,
					Localization.instance.Get( "NO" ), Localization.instance.Get( "YES" ), MessageBoxCallback_ResetSkill, string.Empty );
			}
			else
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "ERROR_GAME_SKILL_RESET_LEVEL", "ALERT", null, string.Empty );
			}
		}
	}
	
	void OnClickBack( GameObject go )
	{
		// Only deactivates the panel; the next OnEnable resets the selection state.
		gameObject.SetActive( false );
	}

	void OnNetworkCallback_UpgradeCharacterSkillLevel( Hashtable result )
	{
		// resultMaterials holds ';'-separated "id,count" pairs whose counts replace the owned
		// amounts. For example, "101,4;102,0" sets material 101 to 4 and material 102 to 0. An
		// empty string splits into one empty element, which the check below skips. A pair without
		// a comma logs and returns before gold and skill level are applied.
		string[] materialIDCountList = ( ( string )result[ "resultMaterials" ] ).Split( ';' );
		
		if( materialIDCountList.Length > 0 && materialIDCountList[ 0 ] != string.Empty )
		{
			foreach( string materialIDCountString in materialIDCountList )
			{
				string[] idAndCount = materialIDCountString.Split( ',' );
				
				if( idAndCount.Length < 2 )
				{
					Debug.LogError( "OnNetworkCallback_UpgradeCharacter  idAndCount is wrong " + materialIDCountList );
					return;
				}
				
				MaterialItem material = Root.Instance.UserInfo.GetMaterialItemByID( uint.Parse( idAndCount[ 0 ] ) );
				
				if( material == null )
				{
					Debug.LogError( "Not Exist MaterialItem id " + uint.Parse( idAndCount[ 0 ] ) );
				}
				else
				{
					material.bundleCount = int.Parse( idAndCount[ 1 ] );
				}
			}
		}
		
		Root.Instance.UserInfo.Gold = (int)( long )result[ "gold" ];
		Messenger.Broadcast( "OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER );
		currentCharInfo.SkillLevel = ( string )result[ "skillLevel" ];
		
		DataSkill skillData = currentCharInfo.GetSkillDataByIndex( skillSlotNo );
		
		if( skillData != null )
		{
			int materialCount = 0;
			
			// The level is already the new one, so level - 1 picks the group that was just spent;
			// its material count chooses the animation.
			DataMaterialGroup dataGroup = GameHelper.GetSkillUPMaterialGroup( skillData.GetID(), currentCharInfo.GetSkillLevel( skillSlotNo ) - 1 );
			
			if( dataGroup != null )
			{
				materialCount = dataGroup.GetMATERIAL_IDCount();
			}
			
			// With no materials, the OnHit effect is spawned from the GUI pool at the skill frame
			// and the panel refreshes at once, without the coroutine.
			if( materialCount > 0 )
			{
				StartCoroutine( SkillLevelUpSequence( skillData.GetID(), materialCount ) );
			}
			else
			{
				if( skillSlotNo < skillFrames.Length )
				{
					GameObject obj = GetControlGameObject("SkillFrame", detailInfo );
					
					if( obj != null )
					{
						Transform eff = GameObjectHelper.Search( detailInfo.transform, "OnHit" );
						
						if( eff != null )
						{
							// The position is set again after spawning, the scale is reset to one,
							// and the effect is moved recursively to the LobbyUI layer.
							Transform spawned = PathologicalGames.PoolManager.Pools[ "GUI" ].Spawn( eff, obj.transform.position, Quaternion.identity );
							spawned.transform.position = obj.transform.position;
							spawned.transform.localScale = Vector3.one;
							
							GameObjectHelper.ChangeLayersRecursively( spawned.gameObject, "LobbyUI" );
							spawned.gameObject.SetActive( true );
						}
					}
				}

				RefreshDetailSkill( currentCharInfo, skillData.GetID() );
				Messenger.Broadcast( "OnRefreshSkill", MessengerMode.DONT_REQUIRE_LISTENER );
			}
		}
	}
}
