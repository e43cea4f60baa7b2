/*
 * Runs the main lobby screen. On enable it refreshes the player summary, quest panel, hero event
 * button, party skill badge and friend recommend button, then subscribes to Messenger events;
 * OnDisable removes those same subscriptions, so the two lists must stay in step. Update runs its
 * main block at most once every 0.2 seconds of real time. That block re-evaluates the event shop
 * side button, the buff icon grid with its shared tooltip and gacha popup, and the dungeon event
 * button. The buff tooltip is one object that is re-parented under whichever icon is pressed, and
 * both Update and the press handler compare its parent's name to find its owner. The remaining
 * handlers open windows through UIWindowManager, call network services and fill the boss quest
 * reward list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Derives from UIManager. Its helpers (GetControlGameObject, GetControlComponent, GetLabel and the
/// rest) are called here with a child name and the parent object to search.
/// </summary>
public class UILobbyMain : UIManager
{
	/// <summary>
	/// Switched in RefreshInfo to the state named after the player's selected ENation value.
	/// </summary>
	public XSUIState portrait;
	public GameObject userInfo;
	/// <summary>
	/// Set up in RefreshInfo from the stage numbers parsed out of the last dungeon's enum ID.
	/// </summary>
	public XSUIAnimatedSlider sliderlocation;
	public UILabel labelLocation;
	public GameObject goEvent;
	public GameObject goSquare;
	public GameObject goEarth;
	public GameObject goBackground;
	public GameObject btnGuerillaShop;
	public GameObject btnPartySkill;
	public GameObject btnFriendRecommend;
	/// <summary>
	/// Receives the target ID from both craft handlers before the craft window is shown.
	/// </summary>
	public UIMaterialCraft uiMaterial;
	public UICharacterDetailInfo uiCharacterDetailInfo;
	public BoxCollider col;
	public GameObject goQuest;
	/// <summary>
	/// Panel that OnClickShowServeQuest toggles; RefreshServeQuestButton reads the UIServeQuest
	/// count on it.
	/// </summary>
	public GameObject goServrQuest;
	/// <summary>
	/// Cleared and refilled on every RefreshRewardItem call.
	/// </summary>
	public XSUIList bossQuestRewardList;
	public GameObject goTutorialArrow;
	public GameObject goTempHeroEvent;
	public GameObject btnHeroEvent;
	public GameObject btnRequestAlly;
	public GameObject goGooglePlayGameButtons;
	
	/// <summary>
	/// Real-time stamp of the last full Update pass, used for the 0.2 second throttle.
	/// </summary>
	private float updateBuffTime;
	/// <summary>
	/// Single shared tooltip found under "Popup" in Awake. It stays null if that child is missing,
	/// and every use checks for null.
	/// </summary>
	private GameObject buffToolTip;
	private GameObject buffPopup;
	/// <summary>
	/// Found under goQuest in Awake, so goQuest must be assigned before the object wakes.
	/// </summary>
	private GameObject btnDungeonEvent;

	void Awake()
	{
		// Unity invokes only this derived Awake, so the base setup is called explicitly and runs
		// before the lookups below.
		base.Awake();
		
		GameObject goPopup = GetControlGameObject("Popup", gameObject);
		if (goPopup != null)
		{
			buffToolTip = GetControlGameObject("BuffToolTip", goPopup);
			buffPopup = GetControlGameObject("GachaBuff", goPopup);
		}
		
		// Cached once; Update and the tooltip code then use it without searching again.
		btnDungeonEvent = GetControlGameObject("DungeonEvent", goQuest);
	}
	
	void OnEnable()
	{
		// Listeners are removed while the screen is disabled, so anything broadcast during that
		// time was missed; each enable therefore redraws every panel before subscribing again.
		RefreshInfo();
		RefreshPartySkillNotice();
		RefreshQuest();
		RefreshHeroEvent();

		RefreshFriendRecommend();
		
		// Each AddListener here has a matching RemoveListener in OnDisable with the same message
		// name and delegate. Adding one without the other leaves a handler bound to a disabled
		// screen or subscribes it twice on the next enable.
		Messenger<DataMaterial, UIMaterialCraft.CallbackFinishCraft>.AddListener("OnShowMaterialCraft", OnShowMaterialCraft);
		Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.AddListener("OnShowAllCraft", OnShowAllCraft);
		
		Messenger.AddListener("RefreshInfo", RefreshInfo);

		if (goBackground != null)
		{
			goBackground.SetActive(true);
		}

		Messenger.AddListener("RefreshPartySkillNotice", RefreshPartySkillNotice);
		Messenger.AddListener("OnCompleteTutorial",CompleteTutorial);
		Messenger.AddListener("RefreshGooglePlayGameButtons",RefreshGooglePlayGameButtons);

		Messenger.AddListener("RefreshFriendRecommend",RefreshFriendRecommend);

		if (btnRequestAlly != null)
		{
			// The button starts hidden, so it stays hidden outside visit mode. In visit mode it
			// appears only when the visited account is not already in the local player's ally
			// list.
			btnRequestAlly.SetActive(false);
			if (Root.IsVisitUser && btnRequestAlly != null)
			{
				Debug.LogError("key :" + Root.VisitUserKey);
				if (Root.Instance.UserInfo.GetAlly(Root.VisitUserKey) == null)
					btnRequestAlly.SetActive(true);
				else
					btnRequestAlly.SetActive(false);
			}
		}


		if (goGooglePlayGameButtons != null)
		{
			// All three conditions must hold (Google login kind, Android runtime, GooglePlay store
			// build); otherwise the buttons are hidden.
			if(GameDataManager.Instance.IsLoginKind()==(int)UIAuth.eState.Google && Application.platform == RuntimePlatform.Android && Root.Instance.buildSettings.storeType == BuildSettings.StoreType.GooglePlay)
			{
				Debug.Log("userName : " + Social.localUser.userName + "  userID" + Social.localUser.id);
				goGooglePlayGameButtons.SetActive(true);
			}
			else
			{
				goGooglePlayGameButtons.SetActive(false);
			}
		}
	}
	
	void OnDisable()
	{
		// Mirrors the subscriptions made in OnEnable.
		Messenger<DataMaterial, UIMaterialCraft.CallbackFinishCraft>.RemoveListener("OnShowMaterialCraft", OnShowMaterialCraft);
		Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.RemoveListener("OnShowAllCraft", OnShowAllCraft);
		Messenger.RemoveListener("RefreshInfo", RefreshInfo);
		Messenger.RemoveListener("RefreshPartySkillNotice", RefreshPartySkillNotice);
		Messenger.RemoveListener("OnCompleteTutorial",CompleteTutorial);
		Messenger.RemoveListener("RefreshGooglePlayGameButtons",RefreshGooglePlayGameButtons);

		Messenger.RemoveListener("RefreshFriendRecommend",RefreshFriendRecommend);

		
		// The background is hidden together with the screen; while the screen is enabled,
		// OnTopPosition and OnBottomPosition also toggle it.
		if (goBackground != null)
		{
			goBackground.SetActive(false);
		}
	}
	
	void Update()
	{
		// While visiting another user, the whole update is skipped, so the side menu, buff grid
		// and dungeon button keep whatever state they last had.
		if (Root.IsVisitUser) return;
		
		// This has no null check, so the field must be assigned. The button is only ever hidden
		// here; RefreshInfo is where it is shown.
		if (btnGuerillaShop.activeInHierarchy && !GameHelper.IsAvailableSpecialShop(ESpecialShopType.Guerrilla))
		{
			btnGuerillaShop.SetActive(false);
		}
		
		// Example: the last pass stamped 10.00, so a frame at 10.15 skips this block and a frame
		// at 10.21 runs it and stamps 10.21. updateBuffTime starts at 0, so the first frame after
		// 0.2 seconds of runtime always runs it.
		if (Time.realtimeSinceStartup - updateBuffTime > 0.2f)
		{
			// Side Menu
			{
				UIGrid grid = GetControlComponent<UIGrid>("SideMenu", gameObject);
				if (grid != null)
				{
					// Event
					GameObject goEvent = (grid.transform.FindChild("btnEventShop")).gameObject;
					// The event shop button's visibility follows the BuffEventShop hot time, and
					// the grid is asked to lay out again.
					goEvent.SetActive(HotTime.isExist(ECompletionType.BuffEventShop));
					grid.repositionNow = true;
					
					// sprite
					if (goEvent.activeSelf)
					{
						// This is the fallback sprite. The loop scans every material for the
						// current event item ID; if more than one matches, the last match wins.
						// "_Item" is then swapped for "_Icon", so the fallback becomes
						// "Event_Icon".
						string spriteName = "Event_Item";
						Dictionary<uint, DataMaterial> materials = DataMaterial.GetDicDataMaterial();
						foreach (KeyValuePair<uint, DataMaterial> item in materials)
						{
							if (item.Value.GetID() == HotTime.CurrentEventItemID)
								spriteName = item.Value.GetICON();
						}
						GetControlComponent<UISprite>("Image", goEvent).spriteName = spriteName.Replace("_Item", "_Icon");
						GetControlComponent<UILabel>("labelName", goEvent).text = DataSpecialShop.GetByID(HotTime.CurrentEventShopID).GetNAME();
					}
				}
			}
			// Buff
			{
				UIGrid grid = GetControlComponent<UIGrid>("Buff", gameObject);
				if (grid != null)
				{
					// This flag becomes true the first time a buff that was active at the start of
					// this pass is switched off, and stays true for the rest of the pass. At the
					// end it hides the whole buff grid, unless a buff is still visible.
					bool isAllDisable = false;
					bool isAnyActive = false;
					for (int i = 0, count = grid.transform.childCount; i < count; ++i)
					{
						Transform t = grid.transform.GetChild(i);
						if (t != null)
						{
							GameObject go = t.gameObject;
							// Each grid child is named after an ECompletionType member. A name
							// that does not parse falls back to None, and None is hidden below.
							ECompletionType eType = (ECompletionType)EnumHelper.EnumValue(typeof(ECompletionType), t.name, ECompletionType.None.ToString());
							if (eType == ECompletionType.BuffMonthly || eType == ECompletionType.BuffMonthlyPremium)
							{
								// Monthly
								uint shopIndex = 0;
								// Each monthly type maps to a fixed shop index, which is the key
								// for both the monthly record and the rebuy record.
								if (eType == ECompletionType.BuffMonthly)
								{
									shopIndex = 1410028;
								}
								else if (eType == ECompletionType.BuffMonthlyPremium)
								{
									shopIndex = 1490014;
								}
								
								MonthlyInfo mInfo = Root.Instance.UserInfo.GetMonthlyInfo(shopIndex);
								// With no monthly record for that index, the icon is hidden. This
								// branch neither sets the disable flag nor updates the tooltip.
								if (mInfo == null)
								{
									go.SetActive(false);
								}
								else
								{
									bool previousActive = go.activeSelf;
									
									// The icon stays visible only if the record's id equals the
									// index that was asked for.
									go.SetActive(shopIndex == mInfo.id);
									
									if (go.activeSelf)
									{
										TimeSpan timeSpan = TimeSpan.Zero;
										// If the reward expiry is missing, the span stays zero and
										// the icon is hidden. Only a positive remaining time keeps
										// it visible with a countdown.
										if (mInfo.rewardExpiredTime != null)
										{
											timeSpan = DateTime.Parse(mInfo.rewardExpiredTime) - TimeHelper.GetServerCurrentTime();
										}
										if (TimeSpan.Zero < timeSpan)
										{
											UILabel label = GetControlComponent<UILabel>("labelTime", go);
											if (label != null)
											{
												label.text = TimeHelper.GetDiffTimeToCurrentTimeAnGetString(DateTime.Parse(mInfo.rewardExpiredTime));
											}
										}
										else
										{
											go.SetActive(false);
										}
									}
									else if (isAllDisable == false)
									{
										// previousActive was read before this pass's SetActive, so
										// this captures whether the pass itself turned the icon
										// off.
										isAllDisable = previousActive;
									}
									
									// The tooltip is refreshed only while it is showing and its
									// parent has this icon's name; it is hidden together with the
									// icon.
									if (buffToolTip != null && buffToolTip.activeSelf && buffToolTip.transform.parent.name == go.name)
									{
										buffToolTip.SetActive(go.activeSelf);
										if (buffToolTip.activeSelf)
										{
											UILabel label = GetControlComponent<UILabel>("labelDesc", buffToolTip);
											if (label != null)
											{
												TimeSpan timeSpan = TimeSpan.Zero;
												RebuyInfo rebuyInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(shopIndex);
												// When the rebuy expiry is missing or already past,
												// the rebuy text becomes the "rebuy now" string. The
												// format key is built from the type name, for
												// example "UI_LABEL_BUFF_BuffMonthly", with the
												// reward time as {0} and the rebuy time as {1}.
												if (rebuyInfo.expiredTime != null)
												{
													timeSpan = DateTime.Parse(rebuyInfo.expiredTime) - TimeHelper.GetServerCurrentTime();
												}
												
												string rewardRemainTime = TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(DateTime.Parse(mInfo.rewardExpiredTime));
												string rebuyRemainTime = rebuyInfo.expiredTime != null ? TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(DateTime.Parse(rebuyInfo.expiredTime)) : string.Empty;
												if (TimeSpan.Zero >= timeSpan)
												{
													rebuyRemainTime = Localization.instance.Get("UI_LABEL_REBUY_NOW");
												}
												
												label.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_" + eType.ToString()), rewardRemainTime, rebuyRemainTime);
											}
										}
									}
								}
							}
							else if (eType == ECompletionType.None || eType == ECompletionType.BuffEventShop)
							{
								// Unparsed names and the event shop type are never shown in this
								// grid; the event shop has its own side menu button.
								go.SetActive(false);
							}
							else
							{
								bool previousActive = go.activeSelf;
								
								// Every other type is visible while HotTime reports it exists. The
								// label and sprite take HotTime's entry at index 0.
								go.SetActive(HotTime.isExist(eType));
								if (go.activeSelf)
								{
									UILabel label = GetControlComponent<UILabel>("labelTime", go);
									if (label != null)
									{
										label.text = HotTime.GetRemainTimeToString(eType, 0);
									}
									
									UISprite sprite = GetControlComponent<UISprite>("CharImg", go);
									if (sprite != null)
									{
										sprite.spriteName = HotTime.GetIcon(eType, 0);
									}
								}
								else if (isAllDisable == false)
								{
									isAllDisable = previousActive;
								}
								
								if (buffToolTip != null && buffToolTip.activeSelf && buffToolTip.transform.parent.name == go.name)
								{
									buffToolTip.SetActive(go.activeSelf);
									if (buffToolTip.activeSelf)
									{
										UILabel lableDesc = GetControlComponent<UILabel>("labelDesc", buffToolTip);
										// The bonus character gacha text uses a two-argument
										// format with no rate; every other type passes HotTime's
										// rate as the third argument.
										if (eType == ECompletionType.BuffBonusCharacterGacha)
										{
											if (lableDesc != null)
											{
												lableDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_DESC_BONUS_CHAR"), HotTime.GetRemainTimeToString(eType, 0, true), Localization.instance.Get("UI_LABEL_BUFF_" + eType.ToString()));
											}
										}
										else
										{
											if (lableDesc != null)
											{
												lableDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_DESC"), HotTime.GetRemainTimeToString(eType, 0, true), Localization.instance.Get("UI_LABEL_BUFF_" + eType.ToString()), HotTime.GetRate(eType, 0));
											}
										}
									}
								}
								// Only the ratio-up icon refreshes the gacha popup, and only while
								// the popup is open; the popup closes when that buff ends.
								if (buffPopup != null && buffPopup.activeSelf && eType == ECompletionType.BuffCharacterGachaRatioUp)
								{
									buffPopup.SetActive(go.activeSelf);
									if (buffPopup.activeSelf)
									{
										UILabel labelDesc = GetControlComponent<UILabel>("labelDesc", buffPopup);
										if (labelDesc != null)
										{
											labelDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_GACHA_DESC"), HotTime.GetRemainTimeToString(eType, 0, true));
										}
									}
								}
							}
							// Accumulates visibility after this pass's changes, including icons
							// that were already visible and left unchanged.
							isAnyActive |= go.activeSelf;
						}
					}
					
					// Example with two icons: A was visible and ends this pass, so the flag is
					// set, and B is hidden, so isAnyActive is false and the grid is hidden. If B
					// were still visible the grid would stay. If nothing changed this pass, the
					// grid is shown even with every icon hidden.
					grid.repositionNow = true;
					// The grid is active unless the flag above was set during this pass and no buff is
					// left visible.
					grid.gameObject.SetActive(!isAllDisable || isAnyActive);
				}
			}
			
			// Dungeon Event
			{
				if (btnDungeonEvent != null)
				{
					// The button follows HotTimeDungeon.isExist. A tooltip owned by this button is
					// hidden along with it, but its text is not refreshed here.
					btnDungeonEvent.SetActive(HotTimeDungeon.isExist);
					if (btnDungeonEvent.activeSelf)
					{
						UILabel labelTime = GetControlComponent<UILabel>("labelTime", btnDungeonEvent);
						if (labelTime != null)
						{
							labelTime.text = HotTimeDungeon.remainTimeString;
						}
					}
					
					if (buffToolTip != null && buffToolTip.activeSelf && buffToolTip.transform.parent.name == btnDungeonEvent.name)
					{
						buffToolTip.SetActive(btnDungeonEvent.activeSelf);
					}
				}
			}
			
			// Stamped after the pass, so the next full pass waits another 0.2 seconds from here.
			updateBuffTime = Time.realtimeSinceStartup;
		}
	}
	
	#region Buff

	/// <summary>
	/// Shows the shared tooltip for the pressed icon. It moves the tooltip under the icon, writes
	/// the text for the icon's type, sizes the background to the label, then offsets the tooltip
	/// toward the screen centre and keeps it within the camera viewport. For an inactive type that
	/// is neither DungeonEvent nor monthly, it does nothing.
	/// </summary>
	private void OnPressBuff(GameObject go)
	{
		// Buff
		{
			ECompletionType eType = (ECompletionType)EnumHelper.EnumValue(typeof(ECompletionType), go.name, ECompletionType.None.ToString());
			if (buffToolTip != null)
			{
				// DungeonEvent is matched by object name rather than by parsed type.
				if (HotTime.isExist(eType) || go.name == "DungeonEvent" || eType == ECompletionType.BuffMonthly || eType == ECompletionType.BuffMonthlyPremium)
				{
					Transform t = buffToolTip.transform;
					// After re-parenting, Update identifies the owning icon through
					// buffToolTip.transform.parent.name.
					t.parent = go.transform;
					t.localPosition = Vector3.zero;
					t.localScale = Vector3.one;
					buffToolTip.SetActive(true);
					
					UILabel labelDesc = GetControlComponent<UILabel>("labelDesc", buffToolTip);
					if (labelDesc != null)
					{
						if (eType == ECompletionType.BuffMonthly || eType == ECompletionType.BuffMonthlyPremium)
						{
							uint shopIndex = 0;
							if (eType == ECompletionType.BuffMonthly)
							{
								shopIndex = 1410028;
							}
							else if (eType == ECompletionType.BuffMonthlyPremium)
							{
								shopIndex = 1490014;
							}
							
							RebuyInfo rebuyInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(shopIndex);
							MonthlyInfo mInfo = Root.Instance.UserInfo.GetMonthlyInfo(shopIndex);
							
							TimeSpan timeSpan = TimeSpan.Zero;
							if (rebuyInfo.expiredTime != null)
							{
								timeSpan = DateTime.Parse(rebuyInfo.expiredTime) - TimeHelper.GetServerCurrentTime();
							}
							// Unlike Update, a missing monthly record is tolerated here and gives
							// an empty reward time.
							string rewardRemainTime = (mInfo != null && mInfo.rewardExpiredTime != null) ? TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(DateTime.Parse(mInfo.rewardExpiredTime)) : string.Empty;
							string rebuyRemainTime = rebuyInfo.expiredTime != null ? TimeHelper.GetDiffTimeToCurrentTimeAnGetFullString(DateTime.Parse(rebuyInfo.expiredTime)) : string.Empty;
							if (TimeSpan.Zero >= timeSpan)
							{
								rebuyRemainTime = Localization.instance.Get("UI_LABEL_REBUY_NOW");
							}
							
							labelDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_" + eType.ToString()), rewardRemainTime, rebuyRemainTime);
						}
						else if (eType == ECompletionType.BuffBonusCharacterGacha)
						{
							labelDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_DESC_BONUS_CHAR"), HotTime.GetRemainTimeToString(eType, 0, true), Localization.instance.Get("UI_LABEL_BUFF_" + eType.ToString()));
						}
						else if (go.name == "DungeonEvent")
						{
							labelDesc.text = Localization.instance.Get("UI_LABEL_DUNGEON_EVENT_DESC");
						}
						else
						{
							labelDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_DESC"), HotTime.GetRemainTimeToString(eType, 0, true), Localization.instance.Get("UI_LABEL_BUFF_" + eType.ToString()), HotTime.GetRate(eType, 0));
						}
					
						// Background
						VariableBackground background = GetControlComponent<VariableBackground>("Background", buffToolTip);
						if (background != null)
						{
							// The background is sized to the label's bounds measured relative to
							// the tooltip.
							Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(t, labelDesc.transform);
							background.Variable(bounds.size, 40f, false, false);
						}
						
						// The x and y of the background's variable vector serve as the tooltip's
						// extent in the offsets below.
						Vector3 startPosition = background.variable;
						float x = 0;
						float y = 0;
						
						// Icon
						GameObject goIcon = GetControlGameObject("imgIcon", go);
						// The offset is the extent plus half the icon size, flipped toward the
						// centre along each axis. Example: extent (200, 80), a 60x60 icon,
						// positive world x and negative world y give x = -(200+30) = -230 and y =
						// 80+30 = 110.
						if (goIcon != null)
						{
							Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(t.parent, goIcon.transform);
							x = startPosition.x + (bounds.size.x * 0.5f);
							x = t.parent.position.x > 0 ? x * -1 : x;
							
							y = startPosition.y + (bounds.size.y * 0.5f);
							y = t.parent.position.y > 0 ? y * -1 : y;
						}
						
						// Find a new world position
						if (UICamera.currentCamera != null)
						{
							Camera cam = UICamera.currentCamera;
							Vector3 pos = t.TransformPoint(x, y, 0f);
							Vector3 viewport_point = cam.WorldToViewportPoint(pos);

							// If the offset point falls outside the viewport, it is clamped to the
							// edge, the tooltip is moved there, and the resulting local position
							// replaces x and y.
							if (viewport_point.x < 0 || viewport_point.x > 1 || viewport_point.y < 0 || viewport_point.y > 1)
							{
								viewport_point.x = Mathf.Clamp(viewport_point.x, 0f, 1f);
								viewport_point.y = Mathf.Clamp(viewport_point.y, 0f, 1f);
								t.position = cam.ViewportToWorldPoint(viewport_point);
								x = t.localPosition.x;
								y = t.localPosition.y;
							}

							// Half the extent is then added back toward the icon's side.
							// Continuing the example: x = -230 + 100 = -130 and y = 110 - 40 = 70.
							if (t.parent.position.x > 0)
							{
								x += startPosition.x * 0.5f;
							}
							else
							{
								x -= startPosition.x * 0.5f;
							}

							if (t.parent.position.y > 0)
							{
								y += startPosition.y * 0.5f;
							}
							else
							{
								y -= startPosition.y * 0.5f;
							}
							t.localPosition = new Vector3(x, y);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Any release hides the tooltip, whichever icon it belongs to.
	/// </summary>
	private void OnReleaseBuff(GameObject go)
	{
		if (buffToolTip != null)
		{
			buffToolTip.SetActive(false);
		}
	}
	
	/// <summary>
	/// Rebuilds the popup on every click, with one copy of the "Character" template per icon from
	/// HotTime.GetIcons. It does nothing if the popup is missing or the buff is not active.
	/// </summary>
	private void OnClickBuffCharacterGachaRatioUp(GameObject go)
	{
		ECompletionType eType = ECompletionType.BuffCharacterGachaRatioUp;
		if (buffPopup != null && HotTime.isExist(eType))
		{
			buffPopup.SetActive(true);
			
			UIGrid grid = GetControlComponent<UIGrid>("Grid", buffPopup);
			if (grid != null)
			{
				// Old entries are cleared first so that repeated clicks do not stack copies in the
				// grid.
				GameObjectHelper.DestroyAllChild(grid.gameObject);
				
				GameObject goChar = GetControlGameObject("Character", buffPopup);
				if (goChar != null)
				{
					foreach (string icon in HotTime.GetIcons(eType, 0))
					{
						// Each copy is activated and placed under the grid at the local origin
						// with unit scale; repositionNow below lays them out.
						GameObject go_ = (GameObject)GameObject.Instantiate(goChar, Vector3.zero, Quaternion.identity);
						go_.SetActive(true);
						Transform t_ = go_.transform;
						t_.parent = grid.transform;
						t_.localPosition = Vector3.zero;
						t_.localScale = Vector3.one;
						
						UISprite spriteCharImg = GetControlComponent<UISprite>("CharImg", go_);
						if (spriteCharImg != null)
						{
							spriteCharImg.spriteName = icon;
						}
					}
				}
				
				grid.repositionNow = true;
			}
			
			UILabel labelTitle = GetControlComponent<UILabel>("labelTitle", buffPopup);
			if (labelTitle != null)
			{
				labelTitle.text = Localization.instance.Get("UI_LABEL_BUFF_" + eType.ToString());
			}
			
			UILabel labelNotice = GetControlComponent<UILabel>("labelNotice", buffPopup);
			if (labelNotice != null)
			{
				labelNotice.text = Localization.instance.Get("UI_LABEL_BUFF_GACHA_NOTICE");
			}
			
			UILabel lableDesc = GetControlComponent<UILabel>("labelDesc", buffPopup);
			if (lableDesc != null)
			{
				lableDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_GACHA_DESC"), HotTime.GetRemainTimeToString(eType, 0, true));
			}
		}
	}
	
	private void OnClickDungeonEvent(GameObject go)
	{
		UIWindowManager.Instance.OnShowUIWindow("DungeonEvent", true);
	}
    #endregion

    #region GPGS Buttons
    /// <summary>
    /// Bound to the "RefreshGooglePlayGameButtons" message; the actual check is deferred to a
    /// coroutine.
    /// </summary>
    public void RefreshGooglePlayGameButtons()
    {
        Debug.Log("RefreshGooglePlayGameButtons");

        StartCoroutine(CheckLogoutTime());
    }

    /// <summary>
    /// After half a second, an empty local user name closes the GPGS button state. The coroutine
    /// runs on this component, so it stops if the object is disabled.
    /// </summary>
    IEnumerator CheckLogoutTime()
    {
        yield return new WaitForSeconds(0.5f);


        if (Social.localUser.userName == string.Empty)
        {
            Debug.Log("userName : " + Social.localUser.userName + "  userID" + Social.localUser.id);
            XSUIState stateGPGSButton = goGooglePlayGameButtons.GetComponentInChildren<XSUIState>();
            stateGPGSButton.SetActive("Close");
        }

        yield return null;
    }
    #endregion

    /// <summary>
    /// Opens the entry window for the furthest opened battle area, chosen by area type. A missing
    /// area is logged, a closed area shows a message, and area types not listed do nothing.
    /// </summary>
    private void OnClickEnterDungeon(GameObject go)
	{
        uint battleAreaID = GameHelper.GetOpenedBattleAreaID();
		DataBattleArea area = DataBattleArea.GetByID(battleAreaID);
		if (area == null)
		{
			Debug.LogError("Not Exist BattleArea" + battleAreaID);
			return;
		}
		if (!area.GetOPEN_FLAG())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_NOTEXIST_DUNGEON", "CONFIRM", null, string.Empty);
			return;
		}

        switch ((EBattleAreaType)area.GetTYPE())
		{
			case EBattleAreaType.BattleWave:
			{
				UISelectDungeonNew ui = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>();
                // The window is activated only when SetDungeon accepts the area.
                if (ui.SetDungeon(area.GetID(), 0, true))
                {
                    ui.gameObject.SetActive(true);
                }
            }
			break;
			case EBattleAreaType.ItemDungeon:
			{
				Dictionary<uint, DataDungeon> dungeons = GameHelper.GetDungeonByBattleAreaID(area.GetID());
				// Item dungeons are checked for at least one dungeon, although the window itself
				// is set up by area ID.
				if (dungeons.Count <= 0)
				{
					Debug.LogError("Not Exist ItemDungeon" + area.GetID());
					return;
				}
				UISelectDungeonNew ui = UIWindowManager.Instance.GetUIWindowComponent<UISelectDungeonNew>();
                if (ui.SetDungeon(area.GetID(), 0, true))
                {
                    ui.gameObject.SetActive(true);
                }
            }
			break;
			case EBattleAreaType.SingleRaid:
			case EBattleAreaType.MultiRaid:
			{
				Dictionary<uint, DataDungeon> dungeons = GameHelper.GetDungeonByBattleAreaID(area.GetID());
				if (dungeons.Count <= 0)
				{
					Debug.LogError("Not Exist RaidDungeon" + area.GetID());
					return;
				}

				// The first dungeon in the dictionary's enumeration order becomes the static raid
				// ID. It is set before activation, so the window already has it when it is
				// enabled.
				UIRaid.DungeonID = (int)dungeons.Values.ToList()[0].GetID();
				UIRaid ui = UIWindowManager.Instance.GetUIWindowComponent<UIRaid>();
				
				ui.gameObject.SetActive(true);
			}
			break;
		}
	}

	/// <summary>
	/// Shows the boss quest for the last dungeon of the furthest opened area. That quest is the
	/// first Quest-category completion whose condition equals the dungeon ID as decimal text, so
	/// dungeon 12345 matches "12345". If no dungeon is found, the labels are left unchanged, but
	/// the serve quest badge is still refreshed.
	/// </summary>
	void RefreshQuest()
	{
		uint openId = GameHelper.GetOpenedBattleAreaID();
		DataDungeon dungeons = GameHelper.GetLastDungeonByBattleAreaID(openId);
		if (dungeons != null)
		{

			// 보스 퀘스트
			DataCompletion bossQuestData = null;
			DataBattleArea area = dungeons.GetBATTLEAREA_ID();
			if (area!=null && area.GetOPEN_FLAG())
			{
				Dictionary<uint, DataCompletion> datas = DataCompletion.GetDicDataCompletion();
				foreach (KeyValuePair<uint, DataCompletion> item in datas)
				{
					if (item.Value.GetCATEGORY() != (uint)ECompletionCategory.Quest) continue;

					if (item.Value.GetCONDITION()== dungeons.GetID().ToString())
					{
						bossQuestData = item.Value;
						break;
					}	
				}
			}


			UILabel labelTitleQuestInfo = GetControlComponent<UILabel>("labelTitle", goQuest);
			if(labelTitleQuestInfo != null)
			{
				labelTitleQuestInfo.text = (bossQuestData!=null)?bossQuestData.GetNAME():"-";
			}

			UILabel labelDescQuestInfo = GetControlComponent<UILabel>("labelDesc", goQuest);
			if(labelDescQuestInfo!=null)
			{
				labelDescQuestInfo.text = (bossQuestData!=null)?bossQuestData.GetDESC():Localization.instance.Get("MSG_NOTEXIST_BATTLEAREA_COMPLETION");
			}

			UILabel labelPGQuestInfo = GetControlComponent<UILabel>("labelPG", goQuest);
			if(labelPGQuestInfo!=null)
			{
				if (bossQuestData != null)
				{
					{
						// Progress comes from the player's last dungeon, not the area's last one:
						// field 4 minus one over field 5. For the ID in the comment below, "01"
						// and "12" give "0 / 12". A shorter enum ID would make the index throw.
						string enumID = DataDungeon.GetEnumIDByID((uint)Root.Instance.UserInfo.LastDungeonID);
						// ERegion_02_02_Dungeon2Stage_01_12
						string[] splitEnumID = enumID.Split('_');
						// ERegion_02_02_Dungeon2Stage_01_12
						// 지역, 지역난이도(좀 애매함), 던전, 던전 스테이지 난이도 낮이밤, 던전 스테이지 (최대스테이지)
					
						labelPGQuestInfo.text = (int.Parse(splitEnumID[4]) - 1).ToString() + " / " + splitEnumID[5];

						
					}	
				}
				else
				{
					// Shown when the area has no matching quest.
					labelPGQuestInfo.text = "/";
				}

			}

			GameObject btnShowServeQuest = GetControlGameObject("btnShowServeQuest", goQuest);
			if (btnShowServeQuest != null)
				btnShowServeQuest.SetActive(true);
		}
		
		// 서브 퀘스트
		RefreshServeQuestButton();
	}

	/// <summary>
	/// Sets the Tween/State child to "New" when the serve quest panel reports any entries and to
	/// "None" otherwise. It makes no change when that panel is unassigned, and it requires goQuest
	/// to contain Tween/State.
	/// </summary>
	void RefreshServeQuestButton()
	{
		GameObject goTween = GetControlGameObject("Tween", goQuest);
		XSUIState btnState = GetControlGameObject("State", goTween).GetComponent<XSUIState>();

		UIServeQuest uiScript= null;
		if(goServrQuest != null)
			uiScript = goServrQuest.GetComponent<UIServeQuest>();

		if(goServrQuest != null)
		{
			if (uiScript.GetServeQuestCount() > 0)
			{
				btnState.SetActive("New");
			}
			else
			{
				btnState.SetActive("None");
			}
		}
	}

	void RefreshHeroEvent()
	{
		if (btnHeroEvent == null) return;

		// Requires UserInfo and a hero event. The portrait comes from the first character reward
		// that parses as an ID and resolves to an actor; the break then stops the loop, and
		// non-numeric values are skipped.
		btnHeroEvent.SetActive(Root.Instance.UserInfo != null && Root.Instance.UserInfo.haveHeroEvent);
		if (btnHeroEvent.activeSelf)
		{
			DataHeroEvent dataHeroEvent = DataHeroEvent.GetByID((uint)Root.Instance.UserInfo.heroEventID);
			if (dataHeroEvent != null)
			{
				for (int i = 0; i < dataHeroEvent.GetREWARD_TYPECount(); ++i)
				{
					if (dataHeroEvent.GetREWARD_TYPE(i) == (uint)EGoodsType.Character)
					{
						uint index = 0;
						if (uint.TryParse(dataHeroEvent.GetREWARD_VALUE(i), out index))
						{
							DataActor actor = DataActor.GetByID(index);
							if (actor != null)
							{
								GameObject goScaleFactorImg = GetControlGameObject("ScaleFactorImg", btnHeroEvent);
								if (goScaleFactorImg != null)
								{
									string portrait = actor.GetPORTRAIT_NAME();
									if (!string.IsNullOrEmpty(portrait))
									{
										GameObject go = ResourceHelper.Load("Prefab/UI/" + portrait, true) as GameObject;
										if (go != null)
										{
											// Previous portraits are destroyed before the new one
											// is attached, so refreshes do not stack. The layer is
											// set recursively before re-parenting.
											GameObjectHelper.DestroyAllChild(goScaleFactorImg);
											GameObjectHelper.ChangeLayersRecursively(go, "LobbyUI");
											
											go.transform.parent = goScaleFactorImg.transform;
											go.transform.localPosition = Vector3.zero;
											go.transform.localScale = Vector3.one;
											go.transform.localRotation = Quaternion.Euler(Vector3.zero);
										}
									}
								}
								
								UISprite uiSpriteGrade = GetControlComponent<UISprite>("GradeImg", btnHeroEvent);
								if (uiSpriteGrade != null)
								{
									uiSpriteGrade.gameObject.SetActive(false);
								}
								
								UILabel uiLabelDday = GetControlComponent<UILabel>("labelDday", btnHeroEvent);
								if (uiLabelDday != null)
								{
									uiLabelDday.gameObject.SetActive(false);
								}
								
								break;
							}
						}
					}
				}
			}
		}
	}
   
	/// <summary>
	/// The navigation badge shows when at least one owned character is in a party skill group.
	/// </summary>
	void RefreshPartySkillNotice()
	{
		GameObject goNavi = GetControlGameObject("Navigation", btnPartySkill);
		if (goNavi != null)
		{
			List<CharInfo> charInfs = Root.Instance.UserInfo.characterListRef;
			goNavi.SetActive(charInfs.FindAll(c => {return c.isInPartySkillGroup;}).Count > 0);
		}
	}

	/// <summary>
	/// Returns early without Root.Instance. Location text only changes when LastDungeonID is
	/// positive, and a dungeon ID with no data shows the welcome text with the slider at 0.
	/// </summary>
	void RefreshInfo()
	{
		if (Root.Instance == null)
		{
			return;
		}

		portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
		if (Root.Instance.UserInfo.LastDungeonID > 0)
		{
			DataDungeon dc = DataDungeon.GetByID((uint)Root.Instance.UserInfo.LastDungeonID);
			if (dc != null)
			{
				labelLocation.text = dc.GetBATTLEAREA_ID().GetNAME();
				string enumID = DataDungeon.GetEnumIDByID(dc.GetID());
				string[] splitEnumID = enumID.Split('_');
				
				// Example: area "Forest" with enum fields "01" and "12" gives
				// "Forest(01/12)[difficulty]", and the slider gets Setup(0, 1, 12).
				labelLocation.text += "(" + splitEnumID[4] + "/" + splitEnumID[5] + ")[" + Localization.instance.Get(((ERegionDifficulty)dc.GetBATTLEAREA_ID().GetREGION_ID().GetDIFFICULTY()).ToString()) + "]";
				sliderlocation.Setup(0, int.Parse(splitEnumID[4]), int.Parse(splitEnumID[5]));
				sliderlocation.Play();
			}
			else
			{
				labelLocation.text = Localization.instance.Get("UI_LABEL_WELCOME");
				sliderlocation.slider.sliderValue = 0;
			}
		}
		
		SetUserInfo(userInfo);
		// The Guerrilla shop button is shown only when the user owns that shop and is not
		// visiting; Update can later hide it.
		if (Root.Instance.UserInfo.GetSpecialShop(ESpecialShopType.Guerrilla) != null && !Root.IsVisitUser)
		{
            btnGuerillaShop.SetActive(true);
		}
		else btnGuerillaShop.SetActive(false);
	}
	
	/// <summary>
	/// Every label lookup below reads from the userInfo field.
	/// </summary>
	public void SetUserInfo(GameObject go)
	{
		UILabel lUAT = GetLabel("ArenaTitleValue",userInfo);
		UILabel labelUserNickName = GetLabel("UserNickName",userInfo);
		UILabel labelUserLevel = GetLabel("UserLevel",userInfo);
		UILabel labelUserVIP = GetLabel("VIP",userInfo);
		UIFilledSprite spriteNation = GetSprite("Nation",userInfo) as UIFilledSprite;
		UIFilledSprite spriteUAT = GetSprite("ArenaTitle",userInfo) as UIFilledSprite;
		UISlider sliderUserExp = GetSlider("UserExp",userInfo);
		UILabel labelUserExp = GetLabel("UserExp",sliderUserExp.gameObject);
		GameObject goPartySkill  = GetButton("PartySkill",userInfo);
		
		labelUserNickName.text = Root.Instance.UserInfo.Nickname;
		labelUserLevel.text = "LV. " + Root.Instance.UserInfo.Level.ToString();
		labelUserVIP.text = "VIP " + Root.Instance.UserInfo.VipLevel.ToString();
		if (spriteNation != null)
		{
			spriteNation.spriteName = ((ENation)Root.Instance.UserInfo.SelectedNation).ToString();
			spriteNation.MakePixelPerfect();
		}
		
		// Level 0 is handled first so the previous-level lookup is never made with -1; it shows
		// "0/1".
		if (Root.Instance.UserInfo.Level == 0)
		{
			sliderUserExp.GetComponent<XSUIAnimatedSlider>().Setup(0, 1, 0);
			labelUserExp.text = "0/1";
		}
		else
		{
			// Shows experience within the current level. Example: Exp 1500, max exp for level 4 of
			// 1200, and level-up need of 600 at level 5 give "300/600".
			labelUserExp.text = (Root.Instance.UserInfo.Exp - GameHelper.GetMaxExpByUserLevel(Root.Instance.UserInfo.Level - 1)) + "/" + (GameHelper.GetUserLevelUpNeedExp(Root.Instance.UserInfo.Level));
			sliderUserExp.GetComponent<XSUIAnimatedSlider>().Setup(Root.Instance.UserInfo.Exp - GameHelper.GetMaxExpByUserLevel(Root.Instance.UserInfo.Level - 1), GameHelper.GetUserLevelUpNeedExp(Root.Instance.UserInfo.Level), Root.Instance.UserInfo.Exp - GameHelper.GetMaxExpByUserLevel(Root.Instance.UserInfo.Level - 1));
			labelUserExp.text = (Root.Instance.UserInfo.Exp - GameHelper.GetMaxExpByUserLevel(Root.Instance.UserInfo.Level - 1)) + "/" + (GameHelper.GetUserLevelUpNeedExp(Root.Instance.UserInfo.Level));
		}
		// A negative title leaves the arena sprite and label unchanged. "D2" pads the number, so
		// title 3 becomes "Rank_03".
		if (Root.Instance.UserInfo.ArenaTitle >= 0)
		{
			spriteUAT.spriteName = "Rank_" + Root.Instance.UserInfo.ArenaTitle.ToString ("D2");
			lUAT.text = Localization.Localize("ARENA_" + ((EArenaTitle)Root.Instance.UserInfo.ArenaTitle).ToString());
		}

		// The party skill state is not touched while visiting.
		if (!Root.IsVisitUser)
		{
			XSUIState state = goPartySkill.GetComponentInChildren<XSUIState>();
			state.SetActive(Root.Instance.UserInfo.GetCurrentDeckInfo().PartySkillID == 0 ? "None" : "Applied");
		}
	}
	
	/// <summary>
	/// The static callback and the target are set before activation, so the craft window has them
	/// when it enables. Null data is ignored.
	/// </summary>
	void OnShowMaterialCraft(DataMaterial data, UIMaterialCraft.CallbackFinishCraft callback)
	{
		if (data != null)
		{
			uiMaterial.targetID = data.GetID();
			UIMaterialCraft.callbackFinishCraft = callback;
			uiMaterial.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// ID 0 is ignored; other IDs open the craft window through the window manager instead of
	/// activating it directly.
	/// </summary>
	void OnShowAllCraft(uint id, UIMaterialCraft.CallbackFinishCraft callback)
	{
		if (id != 0)
		{
			uiMaterial.targetID = id;
			UIMaterialCraft.callbackFinishCraft = callback;
			UIWindowManager.Instance.OnShowUIWindow("MaterialCraft", true);
		}
	}
	
	void OnShowMaterialNavigate(DataMaterial data)
	{
	}

	/// <summary>
	/// Toggles the serve quest panel, sets the Tween state to On or Off to match, then recomputes
	/// the New/None badge.
	/// </summary>
	void OnClickShowServeQuest()
	{
		GameObject goTween = GetControlGameObject("Tween", goQuest);
		XSUIState btnState = goTween.GetComponent<XSUIState>();

		goServrQuest.SetActive(!goServrQuest.activeSelf);
		if (goServrQuest.activeSelf)
		{
			btnState.SetActive("On");
		}
		else
		{
			btnState.SetActive("Off");
		}

		RefreshServeQuestButton();
	}

    private void OnClickViewNationSkill(GameObject go)
    {
        UIWindowManager.Instance.OnShowUIWindow("NationSkillInfo", true);
    }

	void OnClickArena(GameObject go)
	{
		if (!Root.Instance.UserInfo.IsEnterContentByLastDungeon(EContentsByLastDungeon.Arena, true)) return;
		
		UIWindowManager.Instance.OnShowUIWindow("Arena", true);
	}
	
	void OnClickHeroTournament(GameObject go)
	{
		// The minimum level comes from the server's "maxes" extra infos; below it, a message names
		// the required level.
		int heroTournamentLimitUserLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "heroTournamentLimitUserLevel");
		if (Root.Instance.UserInfo.Level < heroTournamentLimitUserLevel)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", string.Format(Localization.instance.Get("ERROR_GAME_ENTER_TOURNAMENT"), heroTournamentLimitUserLevel), "CONFIRM", null, string.Empty);
			return;
		}
		
		UIWindowManager.Instance.OnShowUIWindow("HeroTournament", true);
	}
	
	void OnClickRaid(GameObject go)
	{
		UIWindowManager.Instance.OnShowUIWindow("SelectRaid", true);
	}

	void OnClickTreasureIsland(GameObject go)
	{
		if (!Root.Instance.UserInfo.IsEnterContentByLastDungeon(EContentsByLastDungeon.Treasure, true)) return;
		
		// Island data is fetched from the server only the first time. Later clicks reuse the
		// cached info and open the window directly.
		if (Root.Instance.UserInfo.TreasureIslandInfo == null)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_GetTreasureIsland, "TreasureIslandService.getTreasureIsland");
		}
		else
		{
			UIWindowManager.Instance.OnShowUIWindow("TreasureIsland", true);
		}
	}
	
	void OnClickPartySkill(GameObject go)
	{
		UIWindowManager.Instance.OnShowUIWindow("PartySkillInfo", true);
	}
	
	/// <summary>
	/// Hides the background and earth; OnTopPosition restores them.
	/// </summary>
	void OnBottomPosition()
	{
		if(goBackground != null)
		{
			goBackground.SetActive(false);	
		}

		if(goEarth != null)
		{
			goEarth.SetActive(false);
		}
	}
	
	void OnTopPosition()
	{
		if(goBackground != null)
		{
			goBackground.SetActive(true);	
		}

		if(goEarth != null)
		{
			goEarth.SetActive(true);
		}

		// 스퀘어 캐릭터들 다시 불러온다.
		Messenger.Broadcast("OnRefreshSquareCharacters", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("RefreshButtonMenuNavigation", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnClickEvent(GameObject go)
	{
	}
	
	void OnClickAttendanceCheck(GameObject go)
	{
		UIWindowManager.Instance.OnShowUIWindow("AttendanceCheck", true);
		// The comeback window is also opened when ReturnCount is between 1 and 14.
		if (Root.Instance.UserInfo.ReturnCount > 0 && Root.Instance.UserInfo.ReturnCount < 15)
		{
			UIWindowManager.Instance.OnShowUIWindow("Comeback", true);
		}
	}
	
	void OnClickEventShop(GameObject go)
	{
		// Guarded by the same hot time that makes the event shop button visible in Update.
		if (HotTime.isExist(ECompletionType.BuffEventShop))
		{
			UISpecialShop ui = UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
			ui.Set(ESpecialShopType.Event);
			UIWindowManager.Instance.OnShowUIWindow("SpecialShop", true);
		}
	}
	
	void OnClickHeroEvent(GameObject go)
	{
		if (Root.Instance.UserInfo != null && Root.Instance.UserInfo.haveHeroEvent)
		{
			UIWindowManager.Instance.OnShowUIWindow("EventPage", true);
		}
		else
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", Localization.instance.Get("MSG_ERROR_NOTEXIST_EVENT"), "CONFIRM", null, string.Empty);
		}
	}
	
	void OnClickChangeCharacter(GameObject go)
	{
	}
	
	void OnClickBackVisitUser(GameObject go)
	{
		// Leaves a visit by switching the lobby scene manager back to its LOBBY state.
		Lobby ui = Root.Instance.GetUIManager("[Scene] Lobby") as Lobby;
		ui.ChangeState(Lobby.State.LOBBY, false);
	}
	
	void OnClickGuerillaShop(GameObject go)
	{
		UISpecialShop ui = UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
		ui.Set(ESpecialShopType.Guerrilla);
		UIWindowManager.Instance.OnShowUIWindow("SpecialShop", true);
	}
	
	void OnClickInventory(GameObject go)
	{
        // Opens the first character of the current deck, so the deck must have at least one.
        // Editing is allowed only when not visiting.
        CharInfo char_info = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfos()[0];
		uiCharacterDetailInfo.SetChar(char_info, !Root.IsVisitUser, UICharacterDetailInfo.ESideInfo.Info);
		UIWindowManager.Instance.OnShowUIWindow("CharacterDetailInfo", true);
	}
	
	void OnClickNormalShop(GameObject go)
	{
		UISpecialShop ui = UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
		// If Set refuses the shop, the first Normal shop entry explains why: the level requirement
		// when it exceeds the player's level, otherwise the last dungeon requirement.
		if (ui.Set(ESpecialShopType.Normal))
		{
			UIWindowManager.Instance.OnShowUIWindow("SpecialShop", true);
		}
		else
		{
			List<DataSpecialShop> dataSpecialShop = GameHelper.GetSpecialShopListByType(ESpecialShopType.Normal);
			if (dataSpecialShop[0].GetLIMIT_USER_LEVEL() > Root.Instance.UserInfo.Level)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", string.Format(Localization.instance.Get("MSG_ERROR_ENTER_SPECIALSHOP_USERLEVEL"), dataSpecialShop[0].GetLIMIT_USER_LEVEL()), "CONFIRM", null, string.Empty);
			}
			else
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", string.Format(Localization.instance.Get("MSG_ERROR_ENTER_SPECIALSHOP_LASTDUNGEON_ID"), dataSpecialShop[0].GetLAST_DUNGEON_ID().GetNAME()), "CONFIRM", null, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// Creates the island info if it is still absent, fills it from the "treasure" entry, then
	/// opens the window.
	/// </summary>
	void OnNetworkCallback_GetTreasureIsland(Hashtable result)
	{
		if (Root.Instance.UserInfo.TreasureIslandInfo == null)
		{
			Root.Instance.UserInfo.TreasureIslandInfo = new TreasureIslandInfo();
		}
		Root.Instance.UserInfo.TreasureIslandInfo.Set((Hashtable)result["treasure"]);

		UIWindowManager.Instance.OnShowUIWindow("TreasureIsland", true);
	}
	
	/// <summary>
	/// Rebuilds the reward list. A package expands to one item per reward, keyed by index. Material
	/// values hold "id,count", so "1001,5" passes "1001" and 5. A positive userExp appends one more
	/// item.
	/// </summary>
	public void RefreshRewardItem(EGoodsType type, string value, int userExp = 0)
	{
		bossQuestRewardList.ClearItems();
		
		if (type == EGoodsType.Package)
		{
			uint packageID;
			// A package value is tried as a numeric ID first, then as an enum ID.
			if (!uint.TryParse(value, out packageID))
			{
				packageID = DataPackage.GetIDByEnumID(value);
			}
			DataPackage dataPackage;
			if (DataPackage.GetDicDataPackage().TryGetValue(packageID, out dataPackage))
			{
				for (int i=0; i<dataPackage.GetREWARD_TYPECount(); ++i)
				{
					GameObject go = bossQuestRewardList.AddItem(i.ToString(), gameObject);
					go.SetActive(true);
					if (dataPackage.GetREWARD_TYPE(i) == (uint)EGoodsType.Material)
					{
						string[] args = dataPackage.GetREWARD_VALUE(i).Split(',');
						RefreshRewardItemValue(go, (EGoodsType)dataPackage.GetREWARD_TYPE(i), args[0], int.Parse(args[1]));
					}
					else
					{
						RefreshRewardItemValue(go, (EGoodsType)dataPackage.GetREWARD_TYPE(i), dataPackage.GetREWARD_VALUE(i));
					}
				}
			}
		}
		else
		{
			GameObject go = bossQuestRewardList.AddItem(type.ToString(), gameObject);
			go.SetActive(true);
			if (type == EGoodsType.Material)
			{
				string[] args = value.Split(',');
				RefreshRewardItemValue(go, type, args[0], int.Parse(args[1]));
			}
			else
			{
				RefreshRewardItemValue(go, type, value);
			}
		}
		
		if (userExp > 0)
		{
			GameObject go = bossQuestRewardList.AddItem("UserExp", gameObject);
			go.SetActive(true);
			XSUIState[] state = go.GetComponentsInChildren<XSUIState>(true);
			if (state.Length > 0)
			{
				GameObject active = state[0].SetActive("UserExp");
				// Returning here also skips OnReposition at the end.
				if (active == null) return;
				
				UILabel[] label = active.GetComponentsInChildren<UILabel>(true);
				if (label != null && label.Length > 0)
				{
					label[0].text = userExp.ToString();
					label[0].gameObject.SetActive(true);
				}
			}
		}
		
		bossQuestRewardList.OnReposition();
	}
	
	/// <summary>
	/// Activates the child state named after the goods type. Goods types show the value as text,
	/// while character, equipment and material rewards fill their frames. A value is tried as a
	/// numeric ID first, then as an enum ID.
	/// </summary>
	void RefreshRewardItemValue(GameObject go, EGoodsType type, string value, int count = 0)
	{
		XSUIState[] stateGoods = go.GetComponentsInChildren<XSUIState>(true);
		if (stateGoods.Length > 0)
		{
			GameObject goGoods = stateGoods[0].SetActive(type.ToString());
			if (goGoods == null) return;
			
			UILabel[] labelGoodsValue = goGoods.GetComponentsInChildren<UILabel>(true);
			if (labelGoodsValue != null && labelGoodsValue.Length > 0)
			{
				if (GameHelper.IsGoods(type))
				{
					labelGoodsValue[0].text = value;
					labelGoodsValue[0].gameObject.SetActive(true);
				}
			}
			
			if (type == EGoodsType.Character)
			{
				UICharacterFrameLow[] uiCharFrame = goGoods.GetComponentsInChildren<UICharacterFrameLow>(true);
				if (uiCharFrame.Length > 0)
				{
					uint id;
					if (!uint.TryParse(value, out id))
					{
						id = GameHelper.GetIDByEnumID(value);
					}
					
					UIManagerHelper.SetCharacterFrameLowByID(uiCharFrame[0].gameObject, id, false, true);
				}
			}
			else if (type == EGoodsType.Equipment)
			{
				UIItemFrame[] uiItem = goGoods.GetComponentsInChildren<UIItemFrame>(true);
				if (uiItem.Length > 0)
				{
					uint id;
					if (!uint.TryParse(value, out id))
					{
						id = GameHelper.GetIDByEnumID(value);
					}
					
					// Equipment is always shown with a count of 1.
					UIManagerHelper.SetItemFrame(uiItem[0].gameObject, id, 1, true);
				}
			}
			else if (type == EGoodsType.Material)
			{
				UIItemFrame[] uiItem = goGoods.GetComponentsInChildren<UIItemFrame>(true);
				if (uiItem.Length > 0)
				{
					uint id;
					if (!uint.TryParse(value, out id))
					{
						id = GameHelper.GetIDByEnumID(value);
					}
					
					UIManagerHelper.SetItemFrame(uiItem[0].gameObject, id, count, true);
				}
			}
		}
	}

	public void RefreshFriendRecommend()
	{
		Debug.Log( "Friend Recommendation : " + Root.Instance.UserInfo.Recommendation );
		// This only ever hides the button: when recommendations are pending, or on the review
		// server.
		if (Root.Instance.UserInfo.Recommendation > 0 || NetworkManager.isReviewServer )
		{
			btnFriendRecommend.SetActive(false);
		}
	}

	void CompleteTutorial()
	{
		// 탭 버튼 튜토 시작
		if(goTutorialArrow != null)
		{
			goTutorialArrow.SetActive(true);
		}
	}

    void OnClickRequestAlly(GameObject go)
    {
        // Checks run in order (own ally cap, then pending request cap from the server, then
        // already allied), and the first failure shows its message and stops.
        if (Root.Instance.UserInfo.GetMyAllyList().Count >= Root.Instance.UserInfo.MaxAllyCount)
        {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_ALLY_MAX_ALLY_COUNT", "CONFIRM", null, string.Empty);
			return;
		}

		if (Root.Instance.UserInfo.GetRequestAllyList().Count >= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "allyRequestCount"))
        {
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_ALLY_MAX_APPLY_COUNT", "CONFIRM", null, string.Empty);
			return;
		}

		if (Root.Instance.UserInfo.GetAllyByAccountKey(Root.VisitUserKey) != null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_ALLY_ALREADY", "CONFIRM", null, string.Empty);
			return;
		}

		// The request targets the visited account; the result is handled in
		// OnNetworkCallback_ApplyAlly.
		NetworkManager.Instance.Call(OnNetworkCallback_ApplyAlly, "AllyService.applyAlly", Root.VisitUserKey);
    }

    #region GPGS Commands
    void OnClickGPGS(GameObject go)
    {
        // From "Close", a signed-in user opens the panel and anyone else starts the GPGS login;
        // from any other state, the panel closes.
        XSUIState stateGPGSButton = goGooglePlayGameButtons.GetComponentInChildren<XSUIState>();
        if (stateGPGSButton.GetActive().name == "Close")
        {
            if (Social.localUser.userName != string.Empty)
            {
              stateGPGSButton.SetActive("Open");
            }
            else
            {
                FenvirioSDKManager.LoginGPGS();
            }
           
        }
        else
        {
            stateGPGSButton.SetActive("Close");
        }
    }

    void OnClickAchievementGPGS(GameObject go)
    {
        // The three GPGS command handlers pass straight through to the SDK manager.
        FenvirioSDKManager.ShowAchievementGPGS();
    }

    void OnClickLeaderboardGPGS(GameObject go)
    {
        FenvirioSDKManager.ShowLeaderboardGPGS();
    }

    void OnClickQuestGPGS(GameObject go)
    {
        FenvirioSDKManager.ShowQuestGPGS();
    }

    void OnClickIncrementAchievementTest()
    {
         FenvirioSDKManager.PostingAchievement("ACHIEVEMENT_ID_PLACEHOLDER", 100.0f);
    }

    void OnClickIncrementEventTest()
    {

    }

    void OnClickPostingScoreLeaderboardTest()
    {

    }
    #endregion
    void OnNetworkCallback_ApplyAlly(Hashtable result)
    {
		// A non-zero ally key records a pending request; zero records the ally as already allied.
		// Either way, the ally is added locally and the button is hidden so the request cannot be
		// sent twice.
		uint allyKey = uint.Parse((string)result["allyKey"]);
		
		AllyInfo info = new AllyInfo();
		info.Key = Root.VisitUserKey;
		
		if (allyKey != 0)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_SEND_MAIL_SUCCEEDED", "CONFIRM", null, string.Empty);
			info.State = EAllyStateType.Request;
		}
		else
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ALLY_APPLIED", "CONFIRM", null, string.Empty);
			info.State = EAllyStateType.Allied;
		}

		Root.Instance.UserInfo.AddAlly(info);
		btnRequestAlly.SetActive(false);
    }
}
