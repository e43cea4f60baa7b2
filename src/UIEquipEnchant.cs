/*
 * Drives the equipment enchant screen, where the user fills up to four material slots from a
 * bundled inventory list and sees the cost and predicted exp before sending an enchant request.
 * selectedArray holds an index into materialList for each slot, or -1 for an empty slot. Picking
 * an item takes one unit from its bundleCount, and removing it gives the unit back. Each slot
 * change runs RefreshMaterial for the price and RefreshExp for the exp preview, then redraws the
 * list, whose lock state depends on both. OnEnable must set the target and create selectedArray
 * before anything reads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UIEquipEnchant : MonoBehaviour
{
	/// <summary>
	/// Must match the length of selectedArray and materialFrame; ClearMaterial builds the array
	/// with four entries.
	/// </summary>
	private const int MAX_MATERIAL_COUNT = 4;

	public UIItemEquip uiEquip;
	public UICharacterDetailInfo uiCharDetailInfo;

	public UIEquipEnchantResult uiEnchantResult;

	public XSUIDraggablePanelInventory invenList;										// 재료 인벤토리
	public UIItemDetailInfo targetInfo;												// 강화대상 아이템 정보
	public UIItemFrame[] materialFrame;												// 강화재료슬롯
	public UISlider sliderExp;														// 강화대상 EXP 슬라이더
	public UISlider sliderExpExpect;													// 강화대상 EXP 예상치 슬라이더
	public UILabel labelExp;															// 강화대상 EXP 수치
	public UILabel labelEnchantCount;													// 강화대상 EXP 수치
	public UILabel labelGold;															// 강화대상 강화비용
	public GameObject btnEnchant;														// 강화 버튼

	/// <summary>
	/// Holds an index into materialList or -1 for each slot; it stays null until ClearMaterial
	/// first runs.
	/// </summary>
	private int[] selectedArray = null;
	/// <summary>
	/// Holds one entry per bundle from UIItemInventory.ToBundleList; indexes into it are kept in
	/// selectedArray and in the names of the list's GameObjects.
	/// </summary>
	private List<InvenItem> materialList = new List<InvenItem>();
	/// <summary>
	/// Set by RefreshExp when the predicted exp reaches the maximum enchant; OnRefreshMaterialItem
	/// then locks every list item.
	/// </summary>
	public bool isExpectExpMax;

	private EquipItem targetEquip;

	public uint targetEquipKey { get { return targetEquip.key; } }

	[HideInInspector]
	public EquipItem originEquip;

	[HideInInspector]
	public EEnchantSuccessType successType;


//--------------------------------------------------------------
	private bool enoughMaterial
	{
		// True only when all four slots hold a material; used to block further picks.
		get
		{			
			for( int j = 0; j < MAX_MATERIAL_COUNT; ++j )
			{
				if( selectedArray[j] == -1 )
				{
					return false;
				}
			}
			
			return true;
		}
	}

	private bool isEmptyMaterial
	{
		// True when every slot is empty. While checking, it also activates each frame it reaches
		// and stops after the first filled slot.
		get
		{
			for( int i = 0; i < MAX_MATERIAL_COUNT; ++i )
			{
				materialFrame[i].gameObject.SetActive( true );
				if( selectedArray[i] != -1 )
				{
					return false;
				}
			}

			return true;
		}
	}

	void OnEnable()
	{
		// Order matters: RefreshEnchantInfo sets targetEquip, which RefreshMaterial inside
		// ClearMaterial reads, and ClearMaterial creates selectedArray, which RefreshExp and the
		// list's lock checks read.
		RefreshEnchantInfo( Root.Instance.UserInfo.GetEquipItem( uiEquip.selectedEquipKey, uiCharDetailInfo.GetCharInfo().Key ) );

		ClearMaterial();
		RefreshExp();
		BuildMaterialList( true );

		Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.EquipmentEnchant);

		// Added here and removed in OnDisable, so results are handled only while the screen is
		// shown.
		Messenger< EEnchantSuccessType >.AddListener( "OnShowEquipEnchantResult", OnShowEquipEnchantResult );
	}


	void OnDisable()
	{
		Messenger< EEnchantSuccessType >.RemoveListener( "OnShowEquipEnchantResult", OnShowEquipEnchantResult );
	}


	void Start()
	{
	}

	void Update()
	{
	}


	#region 장착 아이템 정보

	private void RefreshEnchantInfo( EquipItem equip )
	{
		targetEquip = equip;

		targetInfo.Setup( equip );

		// For an item already at the maximum enchant, the item UI is broadcast back to Normal once
		// the result effect's delay has passed.
		if( equip.IsMaxEnchantCount )
		{
			StartCoroutine( DelayChangeUI() );
		}
	}

	System.Collections.IEnumerator DelayChangeUI()
	{
		yield return new WaitForSeconds( uiEnchantResult.effectDelayTime );

		Messenger< UIItem.State >.Broadcast( "OnChangeUIItemState", UIItem.State.Normal, MessengerMode.DONT_REQUIRE_LISTENER );

		yield return null;
	}
	#endregion


	#region 재료 인벤토리;

	/// <summary>
	/// 재료 아이템 목록을 새로 구성한다.
	/// </summary>
	/// <param name="recreate">List가 여러번 구성되지 않도록 처음에만 재구성하기 위함</param>
	private void BuildMaterialList( bool recreate )
	{
		// With recreate false, the existing list and the bundle counts already taken from it are
		// kept, and only the panel is redrawn.
		if( recreate )
		{
			materialList.Clear();
			
			List<InvenItem> list = Root.Instance.UserInfo.GetMaterialItemListByType( EMaterialType.EquipmentPotion );
			if ( Root.Instance.UserInfo != null && 
			    Root.Instance.UserInfo.isCompleteTutorial == false )
			{
				// The uint difference wraps, and the int cast turns it back into a signed value,
				// e.g. r grade 2 and l grade 5 give -3, so higher grades come first. This sort
				// covers only the potions, since the other items are appended after it.
				list.Sort( ( InvenItem l, InvenItem r ) => {
					return (int)(r.GetGRADE() - l.GetGRADE());
				});
			}
			list.AddRange( Root.Instance.UserInfo.GetMaterialItemListByType( EMaterialType.Equipment ) );		// 인벤의 장착품 목록
			list.AddRange( Root.Instance.UserInfo.GetDontEquipedItemList() );									// 인벤에 있는 비장착품 목록
			
			foreach( InvenItem mat in list )
			{
				materialList.AddRange( UIItemInventory.ToBundleList( mat ) );
			}
		}

		invenList.BuildInventory( materialList.Count, OnRefreshMaterialItem, this.gameObject );
	}

	/// <summary>
	/// selectedArray 에 있는 것들을 강화재료슬롯에 나열한다.
	/// </summary>
	private void RefreshMaterial()
	{
		int priceOfEnchant = 0;
		// At the maximum enchant, the price shown is 0.
		if( !targetEquip.IsMaxEnchantCount )
		{
			priceOfEnchant = targetEquip.priceOfEnchant;
		}
		
		int materialCount = 0;
		
		for( int i = 0; i < MAX_MATERIAL_COUNT; ++i )
		{
			if( !materialFrame[i].gameObject.activeSelf )
			{
				materialFrame[i].gameObject.SetActive( true );
			}

			if( selectedArray[i] != -1 )
			{
				materialList[selectedArray[i]].SetUI( materialFrame[i] );

				++materialCount;
			}
			else
			{
				materialFrame[i].Reset( UIItemFrame.EStateCurrent.Normal );
			}
		}

		// The cost is charged per filled slot, e.g. a price of 150 with three slots filled shows
		// 450. OnClickEnchant reads this label back as the gold needed.
		int totalPriceOfEnchant = priceOfEnchant * materialCount;
		labelGold.text = totalPriceOfEnchant.ToString();
	}

	/// <summary>
	/// 인벤토리 Line 데이터를 UI 에 세팅한다.
	/// </summary>
	/// <param name="line">Line 데이터</param>
	private void OnRefreshMaterialItem( XSUIDraggablePanelInventory.Line line )
	{
		for( int i = 0; i < line.go.Length; ++i )
		{
			// Items are laid out row by row, e.g. row 2 of a five-wide line at i = 3 gives index
			// 13; positions past the list's end are hidden.
			int index = line.idx * line.go.Length + i;

			if( index < materialList.Count )
			{
				line.go[ i ].SetActive( true );

				InvenItem invenItem = materialList[ index ];
				invenItem.idx = index;
				
				// OnClickItemList parses this name back to find the item.
				line.go[ i ].name = index.ToString();
				
				BoxCollider[] comBoxCol = line.go[ i ].GetComponentsInChildren<BoxCollider>( true );
				//--------------------------------------//
				UIEquipEnchant MyThis = this;
				EquipItem Equip = Root.Instance.UserInfo.GetEquipItem( MyThis.uiEquip.selectedEquipKey, MyThis.uiCharDetailInfo.GetCharInfo().Key );
				// The first collider is disabled and the frame locked when the bundle is empty,
				// all slots are full, the equipment is at maximum enchant, or the predicted exp
				// already reaches the maximum.
				comBoxCol[0].enabled = !( invenItem.bundleCount <= 0 ||						// 재료가 없을 시
				                       enoughMaterial ||									// 강화재료 슬롯이 가득 찼을 시
				                       Equip.IsMaxEnchantCount ||
				                       isExpectExpMax );									// 강화재료를 받은 시 경험치 최대치를 예상 할 수 있을 시
				//--------------------------------------//
				UIItemFrame[] comItemFrame = line.go[ i ].GetComponentsInChildren<UIItemFrame>( true );
				invenItem.SetUI( comItemFrame[0] );
				comItemFrame[0].Lock( !comBoxCol[0].enabled );
			}
			else
			{
				line.go[ i ].SetActive( false );
			}
		}
	}


	#endregion


	#region 강화재료 슬롯

	/// <summary>
	/// 현 텍스트
	/// </summary>
	public void RefreshExp()
	{
		EquipItem equip = Root.Instance.UserInfo.GetEquipItem( uiEquip.selectedEquipKey, uiCharDetailInfo.GetCharInfo().Key );

		// The current bar shows the equipment's real ratio, and the expect bar below shows the
		// ratio after adding the selected materials.
		sliderExp.sliderValue = equip.currentExpRatio;

		System.Collections.ArrayList arr_expByLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>(
			"etc",
			"equipmentExpByLevel"
		);

		System.Collections.ArrayList arr_expByLevelForMaterial = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>(
			"etc",
			"materialExpByLevel"
		);

		System.Collections.ArrayList arr_expByEquipGrade = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>(
			"etc",
			"equipmentPotionExpByGrade"
		);

		// Each filled slot adds to the stored enchant exp. An Equipment material adds its
		// materialExpByLevel entry times its grade, a potion adds its equipmentPotionExpByGrade
		// entry, and an equip item adds its equipmentExpByLevel entry times its grade. For
		// example, a grade 2 equip material whose level entry is 50 adds 100.
		int exp = equip.EnchantExp;


		for( int i = 0; i < selectedArray.Length; ++i )
		{
			if( selectedArray[ i ] != -1 )
			{
					InvenItem invenItem = materialList[ selectedArray[i] ];
				if( invenItem is MaterialItem )
				{
					MaterialItem materialItem = invenItem as MaterialItem;
					switch( ( EMaterialType )( int )materialItem.data.GetTYPE() )
					{
						case EMaterialType.Equipment:
							exp += int.Parse( arr_expByLevelForMaterial[(int)materialItem.data.GetLEVEL()].ToString() ) * (int)materialItem.data.GetGRADE();
							break;

						case EMaterialType.EquipmentPotion:
							exp += int.Parse( arr_expByEquipGrade[ (int)materialItem.data.GetGRADE() ].ToString() ); ;
							break;
					}
				}
				else if( invenItem is EquipItem )
				{
					EquipItem equipItem = invenItem as EquipItem;


					int expByLevel = int.Parse( arr_expByLevel[(int)equipItem.data.GetLEVEL()].ToString() );
					int expByGrade = (int)equipItem.data.GetGRADE();


					exp += expByLevel * expByGrade;
				}
				else
				{
					// Items of any other kind add no exp.
					Debug.LogError( "[UIEquipEnchant] this material is equipment!!" );
				}
			}
		}

//  강화갯수에 변화가 있을시 경험치를 0으로 나타낸다.
		if( EquipItem.s_enchant( equip.data.GetLEVEL(), exp ) > equip.EnchantCount )
		{
			sliderExp.sliderValue = 0.0f;
		}
//------------------------------------//
		if( EquipItem.s_enchant( equip.data.GetLEVEL(), exp ) > equip.EnchantCount && exp % 100 == 0 )
		{
			sliderExpExpect.sliderValue = 1.0f;
			labelExp.text = "100%";
		}
		else
		{
			sliderExpExpect.sliderValue = EquipItem.s_expRatio( equip.data.GetLEVEL(), exp );
			labelExp.text = EquipItem.s_expRatioString( equip.data.GetLEVEL(), exp );
		}
		// Stored for OnRefreshMaterialItem, which locks the list once this is true.
		if( EquipItem.s_isMaxEnchant( equip.data.GetLEVEL(), exp ) )
		{
			isExpectExpMax = true;
		}
		else
		{
			isExpectExpMax = false;
		}

		labelEnchantCount.text = EquipItem.s_enchantString( equip.data.GetLEVEL(), exp );
	}

	/// <summary>
	/// Both arguments are ignored, so any button returns the item UI to Normal.
	/// </summary>
	private void OnMessageBoxCallback_MaxEnchant( int buttonIndex, string data )
	{
		Messenger< UIItem.State >.Broadcast( "OnChangeUIItemState", UIItem.State.Normal, MessengerMode.DONT_REQUIRE_LISTENER );
	}
	#endregion


	#region 강화
	public void OnCompleteEnchant()
	{
		// 완전 소모된 재료를 리스트에서 지운다.
		List< InvenItem > tempList = new List< InvenItem >();
		// The same bundle can fill several slots, so each used-up item is collected only once
		// before removal.
		for( int i = 0; i < MAX_MATERIAL_COUNT; ++i )
		{
			if( selectedArray[i] != -1 )
			{
				InvenItem invenItem = materialList[selectedArray[i]];
				if( invenItem.bundleCount <= 0 &&
					!tempList.Contains( invenItem ) )
				{
					tempList.Add( invenItem );
				}
			}
		}
		for( int i = 0; i < tempList.Count; ++i )
		{
			// Removing entries shifts later indexes in materialList, so selectedArray is cleared
			// below before anything reads it again.
			materialList.Remove( tempList[i] );
		}


		// Runs before ClearMaterial, while GetMaterialCount still counts the slots that were used.
		for( int i = 0; i < GetMaterialCount(); ++i )
		{
			materialFrame[i].gameObject.SetActive( true );
		}

		ClearMaterial();
		RefreshEnchantInfo( Root.Instance.UserInfo.GetEquipItem( uiEquip.selectedEquipKey, uiCharDetailInfo.GetCharInfo().Key ) );
		int slotNo = uiCharDetailInfo.GetCharInfo().GetEquipItemByKey( uiEquip.selectedEquipKey ).SlotNo;
		uiCharDetailInfo.RefreshSelectedItemSlot( slotNo );
		// Keeps the existing list, minus the removed entries, and only redraws it.
		BuildMaterialList( false );

		uiEquip.uiInven.BuildInventory( UIItemInventory.Tab.Etc, true );
	}


	private void OnShowEquipEnchantResult( EEnchantSuccessType type )
	{
		// Stored so the result view can read it when ResultShow runs.
		this.successType = type;
		uiEnchantResult.ResultShow();
	}

	/// <summary>
	/// 빈 강화슬롯을 위로 올림
	/// </summary>
	private void RangeMaterial()
	{
		// One pass moves each filled slot that follows an empty one up by one place. That is
		// enough because a click empties one slot, e.g. [3,-1,7,9] becomes [3,7,-1,9] and then
		// [3,7,9,-1].
		for( int i = 0; i < MAX_MATERIAL_COUNT -1; ++i )
		{
			if( selectedArray[i] == -1 &&
			   selectedArray[i + 1] != -1 )
			{
				selectedArray[i] = selectedArray[i + 1];
				selectedArray[i + 1] = -1;
			}
		}
	}

	/// <summary>
	/// 강화슬롯을 비운다.
	/// </summary>
	public void ClearMaterial()
	{
		// Bundle counts taken for the old slots are not given back here.
		selectedArray = new int[] { -1, -1, -1, -1 };
		
		RefreshMaterial();
	}


	/// <summary>
	/// 강화재료슬롯 개수
	/// </summary>
	/// <returns></returns>
	public int GetMaterialCount()
	{
		int count = 0;

		for( int i = 0; i < MAX_MATERIAL_COUNT; ++i )
		{
			if( selectedArray[i] != -1 )
			{
				++count;
			}
		}

		return count;
	}
	#endregion

	#region Callback
	private void OnClickEnchant( GameObject go )
	{
		if( isEmptyMaterial )
		{
			MessageBoxHelper.ShowMessageBox_OneButton(
			    Localization.Localize("ALERT")
				,Localization.Localize("MSG_ENCHANT_ONEMORE_MATERIAL")
				,Localization.Localize("CONFIRM")
				,null
				,string.Empty
			);
			return;
		}

		// The price checked is the value RefreshMaterial wrote into labelGold.
		if( Root.Instance.UserInfo.Gold < int.Parse( labelGold.text ) )
		{
			MessageBoxHelper.ShowMessageBox_OneButton(
			    Localization.Localize("ALERT")
				,Localization.Localize("ERROR_GAME_NOTENOUGH_GOLD")
				,Localization.Localize("CONFIRM")
				,null
				,string.Empty
			);
			return;
		}



		// Counts the slots by item id and joins them as "id,count" pairs separated by ';', e.g.
		// two of id 501 and one of 502 give "501,2;502,1". The pair order follows Hashtable
		// enumeration.
		Hashtable materials = new Hashtable();
		for( int i = 0; i < MAX_MATERIAL_COUNT; ++i )
		{
			if( selectedArray[i] == -1 )
			{
				continue;
			}
			
			InvenItem invenItem = materialList[selectedArray[i]];
			if( materials.ContainsKey( invenItem.id.ToString() ) )
			{
				materials[ invenItem.id.ToString() ] = ( int )materials[ invenItem.id.ToString() ] + 1 ;
			}
			else
			{
				materials.Add( invenItem.id.ToString(), 1 );
			}
		}
		
		
		string matStr = string.Empty;
		foreach( DictionaryEntry m in materials )
		{
			if( matStr != string.Empty )
			{
				matStr += ";";
			}
			matStr = matStr + m.Key.ToString() + "," + m.Value.ToString();
		}

		// This local shadows the targetEquip field and is read fresh from UserInfo.
		EquipItem targetEquip = Root.Instance.UserInfo.GetEquipItem( uiEquip.selectedEquipKey, uiCharDetailInfo.GetCharInfo().Key );
		
		originEquip = new EquipItem( targetEquip );		// 강화전 EquipItem 의 복제본을 하나 만들어서 저장해 둔다.
			
		targetEquip.Enchant( matStr );
	}


	private void OnClickMaterial( GameObject go )
	{
		for( int i = 0; i < MAX_MATERIAL_COUNT; ++i )
		{
			// The clicked slot is found by matching GameObject names; clicking an empty slot does
			// nothing.
			if( materialFrame[i].gameObject.name == go.name &&
				selectedArray[i] != -1 )
			{
				// The unit taken when the slot was filled is given back before the slot is emptied
				// and compacted.
				materialList[selectedArray[i]].bundleCount += 1;
				selectedArray[i] = -1;

				RangeMaterial();
				RefreshMaterial();
				RefreshExp();

				// Redraws the list so lock states follow the new slots and the new exp.
				invenList.callRegisteredFuntion();

				break;
			}
		}
	}

	private void OnClickItemList( GameObject go )
	{
		if( enoughMaterial )
		{
			return;
		}
		
		int index = 0;
		// The index comes from the parent object's name, set in OnRefreshMaterialItem; a name that
		// is not a number is ignored.
		if( !int.TryParse( go.transform.parent.name, out index ) )
		{
			return;
		}
		
		InvenItem invenItem = materialList[index];
		if( invenItem.bundleCount <= 0 )
		{
			return;
			
		}
		
		// One unit is taken from the bundle and placed in the first empty slot; the enoughMaterial
		// check above ensures such a slot exists.
		invenItem.bundleCount -= 1;
		for( int i = 0; i < MAX_MATERIAL_COUNT; ++i )
		{
			if( selectedArray[i] == -1 )
			{
				selectedArray[i] = index;
				
				RefreshMaterial();
				RefreshExp();

				invenList.callRegisteredFuntion();

				break;
			}
		}
	}
	#endregion
}
