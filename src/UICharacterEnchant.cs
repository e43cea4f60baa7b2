/*
 * Runs the character enchant screen. The player picks up to six material characters from an
 * inventory list for the target shown in uiCharDetailInfo, sees the projected enchant level gain,
 * enchant points and gold cost, and then sends the request to the server. Init runs when the
 * OnCharacterEnchantInit message arrives while the panel is enabled; it reads the target, clears
 * materialKeys and refreshes everything. Clicks on inventory entries and material frames edit
 * materialKeys, which every refresh method reads. On the server reply the target's enchant data is
 * updated, the materials are removed from the user, and ProcessExp animates the gain before the
 * preview is rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICharacterEnchant : MonoBehaviour
{
	/// <summary>
	/// Upper bound on materialKeys. RefreshMaterials fills exactly this many frames, so
	/// materialFrames must hold at least six entries.
	/// </summary>
	private const int SELECT_MATERIAL_MAX_COUNT = 6;

	public UICharacterDetailInfo uiCharDetailInfo;
	public UIInventorySelectCharacter uiSelectCharacter;

	public XSUIDraggablePanelInventory invenList;
	public UICharacterFrameLow[] materialFrames;

	public UILabel labelCost;
	public UILabel labelPlusLv;

	public UILabel labelExp;
	public UISlider sliderExp;
	public UISlider sliderExpExpect;
	public UISprite imgSuccessType;

	public XSUIState btnState;

	public GameObject enchantSeq;
	public GameObject expSliderSeq;

	/// <summary>
	/// targetCharInfo is set by Init. beforeInfo is a copy taken in the network callback before the
	/// server values are applied. isExpectExpMax is set by RefreshExp and blocks adding more
	/// materials.
	/// </summary>
	private CharInfo	targetCharInfo	= null;
	private CharInfo	beforeInfo		= null;
	private bool		isExpectExpMax	= false;

	/// <summary>
	/// Keys of the selected materials in selection order. A key is never added twice, because
	/// OnClickInvenItem removes a key that is already present instead of adding it.
	/// </summary>
	private List<uint> materialKeys = new List<uint>();
	private List<CharInfo> charList = new List<CharInfo>();
	/// <summary>
	/// Sort order applied when the list is recreated. checkBtn holds the name of the last clicked
	/// sort button, with its "btnAlign" prefix removed.
	/// </summary>
	ECharacterListAlign align = ECharacterListAlign.GradeDown;

	string checkBtn = "Level";

	void Awake()
	{

	}

	void OnEnable()
	{
		// Init is reachable only while the panel is enabled, because the listener is removed again
		// in OnDisable.
		Messenger.AddListener( "OnCharacterEnchantInit", Init );
	}

	void OnDisable()
	{
		Messenger.RemoveListener( "OnCharacterEnchantInit", Init );

		// Deactivating the object itself keeps it hidden even when it was disabled through a
		// parent and that parent is later reactivated.
		gameObject.SetActive( false );
	}

	void Start() {}
	void Update() {}

	void Init()
	{
		targetCharInfo = uiCharDetailInfo.GetCharInfo();
		ArrayList datas = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes","characterEnchantCountByGrade");
		int maxEnchantCount = int.Parse(datas[(int)targetCharInfo.CharacterData.GetGRADE()].ToString());

		// A new target always starts with no materials selected.
		materialKeys.Clear();

		RefreshCondition();
		BuildMaterialList( true );
	}

	void ResetMaterials()
	{
		for( int i = 0; i < materialFrames.Length; ++i )
		{
			materialFrames[ i ].Reset();
			materialFrames[ i ].name = "empty";
		}
	}

	/// <summary>
	/// expProcess is true only after a finished enchant. In that case ProcessExp animates the bar
	/// and calls RefreshExp itself at the end, instead of RefreshExp running at once.
	/// </summary>
	void RefreshCondition( bool expProcess = false )
	{
		RefreshMaterials();
		RefreshCost();

		if( expProcess )
			StartCoroutine( ProcessExp() );
		else
			RefreshExp();
	}

	/// <summary>
	/// Each frame's name is set to the material key or to "empty". OnClickMaterialItem parses that
	/// name back into a key, so the name is the only link between a frame and its material.
	/// </summary>
	void RefreshMaterials()
	{
		for( int i = 0; i < SELECT_MATERIAL_MAX_COUNT; ++i )
		{
			if( i < materialKeys.Count )
			{
				CharInfo material = Root.Instance.UserInfo.GetCharInfoByKey( materialKeys[ i ] );

				uint charID = material.ID;
				int level = material.Level;
				int enchant = material.LvEnchant;

				materialFrames[ i ].Setup(charID , level , enchant, material.ultimate);
				materialFrames[ i ].name = materialKeys[ i ].ToString();
			}
			else
			{
				materialFrames[ i ].Reset();
				materialFrames[ i ].name = "empty";
			}
		}
	}

	/// <summary>
	/// Projects the enchant result. It starts from the target's current EnchantPoint and adds a
	/// value for each material; every 100 points is one enchant level. For example, 40 current
	/// points plus materials worth 30 and 50 give 120, which is one level up and 20% left over.
	/// </summary>
	void RefreshExp()
	{
		float tempPoint = targetCharInfo.EnchantPoint;
		int enchantCountUp = 0;
		
		ArrayList datas = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc","enchantPointByGradeGap");

		foreach( uint key in materialKeys )
		{
			CharInfo material = Root.Instance.UserInfo.GetCharInfoByKey( key );

			if( material.CharacterData.GetCHARACTER_TYPE() != 2 )
			{
				// A same-grade material reads index 7 of the gap table, and a material two grades
				// lower reads index 5. A gap outside the table's range throws.
				int gap = (int)(material.GetGrade() - targetCharInfo.GetGrade());

				tempPoint += float.Parse(datas[gap + 7].ToString());

			}
			else
			{
				// Materials of CHARACTER_TYPE 2 ignore the grade table and add a fixed rate
				// divided by 10.
				tempPoint += material.CharacterData.GetSTATIC_ENCHANT_RATE() / 10;
			}
		}

		ArrayList datas2 = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes","characterEnchantCountByGrade");
		int maxEnchantCount = int.Parse(datas2[(int)targetCharInfo.CharacterData.GetGRADE()].ToString());

		// The cast truncates, so both 120 and 199 points give one level.
		enchantCountUp = (int)(tempPoint / 100);
		float expectExp = tempPoint % 100f;

		// The current bar is emptied when the preview crosses a level and shown full at the cap.
		// Otherwise it shows the target's current points.
		if( enchantCountUp > 0 )
		{
			sliderExp.sliderValue = 0;
		}
		else if( targetCharInfo.LvEnchant >= maxEnchantCount )
		{
			sliderExp.sliderValue = 1;
		}
		else
		{
			sliderExp.sliderValue = targetCharInfo.EnchantPoint / 100f;
		}


		// When the projected gain reaches the grade cap, the preview shows MAX and the gain is
		// clipped to the levels remaining. For example, with a cap of 5, LvEnchant 3 and a
		// projected gain of 4, the label shows +2.
		if( enchantCountUp + targetCharInfo.LvEnchant >= maxEnchantCount )
		{
			isExpectExpMax = true;

			labelExp.text = "MAX";
			sliderExpExpect.sliderValue = 1;
			labelPlusLv.text = "+" + ( maxEnchantCount - targetCharInfo.LvEnchant ).ToString();
		}
		else
		{
			isExpectExpMax = false;
			labelExp.text = expectExp.ToString() + "%";
			sliderExpExpect.sliderValue = expectExp/100f;
			labelPlusLv.text = "+" + enchantCountUp.ToString();
		}
	}

	void RefreshIncreaseExp( float currentExp )
	{
		// The modulo wraps the bar at every level, so 130 points show as 30%.
		float expValue = currentExp % 100f;
		sliderExp.sliderValue = expValue / 100f;
		labelExp.text = expValue.ToString ( "#0.##" ) + "%";
	}

	/// <summary>
	/// Waits 1.5 s and then animates the bar over 0.5 s, from beforeInfo's points up by the gain,
	/// counting each level crossed as 100 points. For example, going from level 2 with 80 points to
	/// level 3 with 30 points gives an increase of 30 + 100 - 80 = 50, so the bar runs from 80 to
	/// 130 and is shown wrapped as 30%.
	/// </summary>
	IEnumerator ProcessExp()
	{
		expSliderSeq.SetActive( true );
		yield return new WaitForSeconds( 1.5f );
		imgSuccessType.gameObject.SetActive( true );
		float tempExp = 0;
		float enchantCount = 0;
		float increaseExp = 0;
		// Without a snapshot, the start value and the increase both stay 0 and the bar sits at 0
		// during the animation.
		if( beforeInfo != null )
		{
			tempExp = beforeInfo.EnchantPoint;
			enchantCount = targetCharInfo.LvEnchant - beforeInfo.LvEnchant;
			increaseExp = targetCharInfo.EnchantPoint + (100f * enchantCount) - beforeInfo.EnchantPoint;
		}

		float timer = 0.0f;
		while( timer < 0.5f )
		{
			timer += Time.deltaTime;
			float v = Mathf.InverseLerp( 0, 0.5f, timer );
			float currentExp = tempExp + Mathf.Lerp( 0, increaseExp, v );
			RefreshIncreaseExp( currentExp );

			yield return null;
		}

		expSliderSeq.SetActive( false );

		// Restores the normal preview, updates the portrait with the new enchant count, and then
		// plays the upgrade sequence comparing the old and new state.
		RefreshExp();
		uiCharDetailInfo.characterFrame.SetPlayerCharacterKey( (int)targetCharInfo.ID, (int)targetCharInfo.Key, targetCharInfo.Level, targetCharInfo.LvEnchant, targetCharInfo.ultimate );
		uiCharDetailInfo.characterFrame.ShowUpgradeSequence( beforeInfo , targetCharInfo );
	}

	void RefreshCost()
	{
		// The cost is the per-material price multiplied by the number of selected materials.
		labelCost.text = ( GetCostForEnchant() * materialKeys.Count ).ToString();
	}

	/// <summary>
	/// Returns the grade base price times characterEnchantConstValue raised to LvEnchant + 1,
	/// rounded. For example, base 100, constant 1.5 and LvEnchant 1 give 100 × 2.25 = 225. Returns
	/// 0 when there is no target.
	/// </summary>
	int GetCostForEnchant()
	{
		if( targetCharInfo == null )
		{
			return 0;
		}

		int grade = ( int )targetCharInfo.CharacterData.GetGRADE();
		ArrayList datas = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices","enchantCharacterByGrade");
		float constValue = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>("etc","characterEnchantConstValue");
		float costPow = Mathf.Pow(constValue, targetCharInfo.LvEnchant + 1);
		float base_price = int.Parse(datas[grade].ToString());
		
		return Mathf.RoundToInt(base_price * costPow);
	}

	/// <summary>
	/// When recreate is true, the list is rebuilt from the user's characters and sorted again. When
	/// it is false, the rows are only redrawn from the current charList, so selection highlights
	/// update without reordering.
	/// </summary>
	void BuildMaterialList( bool recreate )
	{
		if( recreate )
		{
			charList.Clear();
			// characterList hands out a copy, so the Remove below leaves the user's own list as it
			// is.
			charList = Root.Instance.UserInfo.characterList;

			// The target is taken out so it cannot be chosen as its own material.
			charList.Remove( targetCharInfo );

			GameHelper.Sort( ref charList, align );
			// During the tutorial, characters whose data ID is 100289 are moved ahead of the rest
			// after the normal sort.
			if( Root.Instance.UserInfo != null &&
			   Root.Instance.UserInfo.isCompleteTutorial == false )
			{
				DeckInfo currentDeck = Root.Instance.UserInfo.GetCurrentDeckInfo();
				
				charList.Sort(
					delegate(CharInfo l, CharInfo r)
					{
						if( l.CharacterData.GetID() == r.CharacterData.GetID() )
						{
							return 0;
						}
						else if( l.CharacterData.GetID() == 100289 )
						{
							return -1;
						}
						else if( r.CharacterData.GetID() == 100289 )
						{
							return 1;
						}
						else
							return 0;
					}
				);
			}
		}

		// Passes the entry count and RefreshInventory, which the panel calls to fill each visible
		// row.
		invenList.BuildInventory( charList.Count, RefreshInventory, this.gameObject );
	}

	/// <summary>
	/// Each row holds line.go.Length slots, and the list index is the row times the row width plus
	/// the slot. For example, row 2, slot 1 with a width of 4 gives index 9. Slots past the end of
	/// the list are hidden.
	/// </summary>
	void RefreshInventory( XSUIDraggablePanelInventory.Line line )
	{
		for( int i = 0; i<line.go.Length; ++i )
		{
			int charListIndex = line.idx * line.go.Length + i;
			if( charListIndex < charList.Count )
			{
				line.go[i].SetActive( true );
				CharInfo charInfo = charList[charListIndex];
				// The key is stored as the slot's name; OnClickInvenItem parses it back from
				// go.transform.parent.parent, so the hierarchy depth between slot and button
				// matters.
				line.go[i].name = charInfo.Key.ToString();

				uint charID = charInfo.ID;
				int level = charInfo.Level;
				int enchant = charInfo.LvEnchant;

				UICharacterFrameLow charFrame = line.go[i].GetComponentInChildren<UICharacterFrameLow>();
				charFrame.Setup( charID, level, enchant, charInfo.ultimate );

				bool selected = false;
				foreach( uint key in materialKeys )
				{
					if( charInfo.Key == key )
					{
						selected = true;
					}
				}

				if(selected)
				{
					charFrame.ShowBackSelected(true);
				}
				else
				{
					charFrame.ShowBackSelected(false);
				}

				UICharacterListItem listItem = charFrame.transform.parent.parent.GetComponent<UICharacterListItem>();

				bool isChecked = false;

				// A character is locked when it is liked or belongs to a deck. SetPartyState also
				// sets the entry's deck badge.
				if( GameDataManager.Instance.IsLike( charInfo.Key ) ||
				    SetPartyState( charInfo, listItem) )
				{
					isChecked = true;
				}

				charFrame.Lock( isChecked );
			}
			else
			{
				line.go[i].SetActive( false );
			}
		}
	}

	/// <summary>
	/// Sets the badge to NoParty when the character is in no deck. Otherwise it checks every
	/// current deck, setting AnotherParty or, for the selected deck, SelectedParty, and the last
	/// matching deck decides the badge. Returns true when any current deck holds the character.
	/// </summary>
	bool SetPartyState( CharInfo info, UICharacterListItem listItem )
	{
		bool isParty = false;
		if( Root.Instance.UserInfo.GetDeckIncludeCharacter( info ) == null )
		{
			listItem.partyState.SetActive( "NoParty" );
		}
		else
		{
			for( int i = 0; i < Root.Instance.UserInfo.maxCurrentDeckCount; ++i )
			{
				DeckInfo deck = Root.Instance.UserInfo.GetCurrentDeckInfo( i );
				CharInfo[] deck_char = deck.GetCharInfos();
				
				if( deck.GetSlotNo( info ) > -1)
				{
					isParty = true;
					
					listItem.partyState.SetActive( "AnotherParty" );
					
					if( ( long )deck.Key == Root.Instance.UserInfo.SelectedDeckKey )
					{
						listItem.partyState.SetActive( "SelectedParty" );
					}
				}
			}
		}

		return isParty;
	}

	void OnClickAlign( GameObject go )
	{
		// Clicking the active sort button again toggles between up and down, while a different
		// button starts in the down state. For example, clicking btnAlignGrade twice gives
		// GradeDown and then GradeUp.
		string btnName = go.name.Replace ( "btnAlign", string.Empty );
		bool isUpDown = false;

		if(checkBtn == btnName )
		{
			if( btnState.GetActive().name == "UpState")
			{
				btnState.SetActive( "DownState" );
				isUpDown = false;
			}
			else
			{
				btnState.SetActive( "UpState" );
				isUpDown = true;
			}
		}
		else
		{
			btnState.SetActive( "DownState" );
			checkBtn = btnName;
		}


		switch( btnName )
		{
			case "Level":		if( isUpDown )	align = ECharacterListAlign.LevelUp;
								else			align = ECharacterListAlign.LevelDown;	break;
			case "Grade":		if( isUpDown )	align = ECharacterListAlign.GradeUp;
								else			align = ECharacterListAlign.GradeDown;	break;
			case "Role":		if( isUpDown )	align = ECharacterListAlign.RoleUp;
								else			align = ECharacterListAlign.RoleDown;	break;
			case "Get":			if( isUpDown )	align = ECharacterListAlign.GetUp;
								else			align = ECharacterListAlign.GetDown;	break;

		}

		// Moves the up/down indicator onto the clicked button.
		btnState.transform.position = go.transform.position;

		BuildMaterialList( true );
	}

	/// <summary>
	/// Toggles the clicked character in or out of materialKeys. Liked characters are rejected, and
	/// adding is refused at six materials or once the preview already reaches the cap. Removing is
	/// always allowed.
	/// </summary>
	void OnClickInvenItem( GameObject go )
	{
		if( uiSelectCharacter.gameObject.activeSelf )
		{
			uiSelectCharacter.gameObject.SetActive( false );
		}

		bool isRemove = false;
		// The key comes from the row slot's name, which RefreshInventory set.
		uint contentKey = uint.Parse( go.transform.parent.parent.name );

		if( GameDataManager.Instance.IsLike( contentKey ) )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( "ALERT", "MSG_CANT_ENCHANT_LIKED", "CONFIRM", null, string.Empty );
			return;
		}

		foreach( uint key in materialKeys )
		{
			if( key == contentKey )
			{
				isRemove = true;
			}
		}

		if( isRemove )
		{
			materialKeys.Remove( contentKey );
		}
		else
		{
			if( materialKeys.Count >= SELECT_MATERIAL_MAX_COUNT )
			{
				MessageBoxHelper.ShowMessageBox_OneButton( Localization.Localize( "ALERT" ), Localization.Localize( "MSG_ERROR_MAX_ENCHANT_MATERIAL" ), Localization.Localize( "CONFIRM" ), null, string.Empty );
				return;
			}

			if( uiCharDetailInfo.GetCharInfo().IsMaxEnchant ||
				isExpectExpMax )
			{
				MessageBoxHelper.ShowMessageBox_OneButton( Localization.Localize( "ALERT" ), Localization.Localize( "MSG_ERROR_MAX_ENCHANT_COUNT_SET_MATERIAL" ), Localization.Localize( "CONFIRM" ), null, string.Empty );
				return;
			}

			materialKeys.Add( contentKey );
		}

		// Redraws rows without re-sorting so the highlight follows the selection, then recomputes
		// frames, cost and preview.
		BuildMaterialList( false );
		RefreshCondition();	
	}

	void OnClickMaterialItem( GameObject go )
	{
		// Frames named "empty" hold no material.
		if( go.name == "empty" )
		{
			return;
		}

		uint contentKey = uint.Parse( go.name );

		materialKeys.Remove( contentKey );

		BuildMaterialList( false );
		RefreshCondition();
	}

	/// <summary>
	/// Checks, in order: that at least one material is selected, that there is enough gold for all
	/// materials, the six-material bound, and the grade cap. Only then does it send the request.
	/// </summary>
	void OnClickEnchantCharacter( GameObject go )
	{
		if( materialKeys.Count <= 0 )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( Localization.Localize( "ALERT" ), Localization.Localize( "MSG_ERROR_SELECT_MATERIAL" ), Localization.Localize( "CONFIRM" ), null, string.Empty );
			return;
		}

		if( Root.Instance.UserInfo.Gold < GetCostForEnchant() * materialKeys.Count )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( Localization.Localize( "ALERT" ), Localization.Localize( "ERROR_GAME_NOTENOUGH_GOLD" ), Localization.Localize( "CONFIRM" ), null, string.Empty );
			return;
		}

		if( materialKeys.Count > 6 )
		{
			Debug.LogError("material is overflow!!");
			return;
		}

		ArrayList datas = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes","characterEnchantCountByGrade");
		int maxEnchantCount = int.Parse(datas[(int)targetCharInfo.CharacterData.GetGRADE()].ToString());

		if( targetCharInfo.LvEnchant >= maxEnchantCount )
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton( Localization.Localize( "ALERT" ), Localization.Localize( "MSG_ERROR_MAX_ENCHANT_COUNT" ), Localization.Localize( "CONFIRM" ), null, string.Empty );
			return;
		}

		// Any completion payload is queued before the call so that it travels with the enchant
		// request.
		string checkComplete = CompletionHelper.checkCompletion( ECompletionType.EnchantCharacter, "1", 1 );
		if( (string) checkComplete != string.Empty )
		{
			checkComplete = CompletionHelper.Distinct( checkComplete );
			NetworkManager.Instance.AddPayload( "checkCompletions", new object[] { checkComplete } );
		}

		// Builds a comma-joined key list such as "12,34,56". Because keys are unique, only the
		// last key matches the final element and gets no trailing comma.
		string materialKeysParam = string.Empty;
		foreach( uint key in materialKeys )
		{
			materialKeysParam += key.ToString();

			if( materialKeys[ materialKeys.Count - 1 ] != key )
			{
				materialKeysParam += ",";
			}
		}

		NetworkManager.Instance.Call( OnNetworkCallback_EnchantCharacter, "CharacterService.enchantCharacter", targetCharInfo.Key, materialKeysParam );
	}

	void OnNetworkCallback_EnchantCharacter( Hashtable data )
	{
		EEnchantSuccessType enchantType = (EEnchantSuccessType)(int)(long) data["enchantBonusType"];

		Root.Instance.UserInfo.Gold = ( int )( long )data["gold"];
		Messenger.Broadcast( "OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER );

		// The copy is taken before LvEnchant and EnchantPoint are overwritten; ProcessExp and the
		// upgrade sequence compare against it.
		beforeInfo = new CharInfo( targetCharInfo );
		targetCharInfo.LvEnchant = ( int )( long )data[ "enchantCount" ];

		if( data.ContainsKey("enchantPoint") )
		{
			targetCharInfo.EnchantPoint = float.Parse( data[ "enchantPoint" ].ToString() );
		}
		// Consumed materials are removed from the user's characters.
		foreach( uint key in materialKeys )
		{
			CharInfo material = Root.Instance.UserInfo.GetCharInfoByKey( key );
			Root.Instance.UserInfo.RemoveCharInfo( material );
		}

		enchantSeq.SetActive( true );
		// The child named after the material count, for example "3", must exist under enchantSeq.
		// The count is read before materialKeys is cleared.
		enchantSeq.transform.FindChild( materialKeys.Count.ToString() ).gameObject.SetActive( true );
		materialKeys.Clear();

		// labelExp still shows the preview from before the enchant, because RefreshExp has not run
		// yet. A MAX preview forces the Good sprite.
		if( labelExp.text == "MAX" )
		{
			imgSuccessType.spriteName = EEnchantSuccessType.Good.ToString();
		}
		else
		{
			imgSuccessType.spriteName = enchantType.ToString();
		}

		// Runs with materialKeys empty, so the cost becomes 0 and the bar animates. The list is
		// recreated without the consumed characters.
		RefreshCondition( true );		
		BuildMaterialList( true );

		if(Root.Instance.UserInfo.isCompleteTutorial == false)
		{
			// During the tutorial, signals the next tutorial step after the enchant completes.
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.1f, "CompleteEnchantCharacter", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
}
