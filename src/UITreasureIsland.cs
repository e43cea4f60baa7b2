/*
 * Runs a treasure-island screen: 30 map items named "0" to "29" are shown up to the player's
 * current step, and the draggable map springs between two districts. The screen opens popups for
 * an enemy deck, for building the player's own deck and for rewards. Clicking an odd battle item
 * maps item index i to enemy index i / 2. Clicking the item whose number equals the current step
 * claims that step's reward. Deck edits change Root.Instance.UserInfo.TreasureIslandInfo locally
 * and go to the server only in OnClickBack. Server replies come back through the
 * OnNetworkCallback_* methods, which store the new TreasureIslandInfo and redraw through
 * OnRefreshArea, while Update tracks the map scroll every frame and refreshes buff icons every 0.2
 * s.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UITreasureIsland : UIManager
{
	/// <summary>
	/// Filled by RefreshResetCount with the number of resets still allowed at the player's VIP
	/// level, never below zero.
	/// </summary>
	public UILabel labelInitCount;
    /// <summary>
    /// Filled by RefreshResetCount with two numbers derived from Step, beforeStep and the server's
    /// "treasureIslandInstant" maximum.
    /// </summary>
    public UILabel labelTodaySkipStep;
    /// <summary>
    /// Items are looked up by the decimal string of their index, so their names must be "0" to "29"
    /// to match OnRefreshArea and the reward callback.
    /// </summary>
    public XSUIList listBattleArea;
	/// <summary>
	/// Set by OnShowPopup after the matching popup state has been activated.
	/// </summary>
	public ETreasurePopup currentPopup;
	/// <summary>
	/// Its child states must carry the exact names of the ETreasurePopup values, because
	/// OnShowPopup activates them with state.ToString().
	/// </summary>
	public XSUIState popupState;
	public GameObject RewardPopup;
    public GameObject TargetDeckInfo;
	public GameObject SelectEnterDeck;
    /// <summary>
    /// Reparented under the map item of the current step by OnRefreshArea, and hidden once Step
    /// reaches 30.
    /// </summary>
    public GameObject currentPositionPoint;
	/// <summary>
	/// Activated once by TreasureTutorial for the treasure opening script.
	/// </summary>
	public UIScriptPortrait scriptPortrait;

    private UIDraggablePanel dragPanel;
    private UICenterOnChild recenter;
    private UIGrid grid;
    /// <summary>
    /// Child states are named with two digits ("00", "01") from selectedDistrict.
    /// </summary>
    private XSUIState triggerDistrict;
    /// <summary>
    /// Set by the next and previous buttons and cleared in OnFinishRecenter, so a second click is
    /// ignored while the spring animation is still running.
    /// </summary>
    private bool isDragging = false;
    /// <summary>
    /// Buttons keep this between 0 and 1, but Update and OnFinishRecenter overwrite it with the
    /// panel's real start index.
    /// </summary>
    private int selectedDistrict = 0;
    /// <summary>
    /// Real time of the last buff refresh in Update, used to run that refresh at most every 0.2 s.
    /// </summary>
    private float updateBuffTime = 0.0f;
    /// <summary>
    /// Found only when a "Popup" child exists; if it stays null, all tooltip code is skipped.
    /// </summary>
    private GameObject buffToolTip = null;

	/// <summary>
	/// Map item index of the last clicked battle area, kept so OnNetworkCallback_GetTreasureIsland
	/// can open the same enemy after the server reply.
	/// </summary>
	protected int selectedBattleAreaIndex;

	/// <summary>
	/// Each value name doubles as a child state name under popupState.
	/// </summary>
	public enum ETreasurePopup
	{
		None,
		SelectEnterDeck,
		TargetDeckInfo,
		RewardPopup
	}
	
	/// <summary>
	/// Steps 0 to 13 keep the map on district 0 and step 14 or later moves it to district 1; for
	/// example step 13 gives MoveMap(0) and step 14 gives MoveMap(1).
	/// </summary>
	void OnRefreshMapPosition()
	{
        if (Root.Instance.UserInfo.TreasureIslandInfo.Step < 14)
        {
            MoveMap(0);
        }
        else
        {
            MoveMap(1);
        }
	}

	void MoveMap(int index)
	{
        // Only y changes: the target is the panel's origin y plus index cell heights, so with a
        // cellHeight of 500, index 1 lands 500 units above the origin.
        Vector3 loc = dragPanel.panel.cachedTransform.localPosition;
        Vector3 targetPos = new Vector3(loc.x, dragPanel.originLocalPosition.y + grid.cellHeight * index, dragPanel.panel.cachedTransform.localPosition.z);
        // The spring animates the panel at strength 8; when it finishes, OnFinishRecenter clears
        // isDragging and resyncs the district from where the panel really stopped.
        SpringPanel spring = SpringPanel.Begin(dragPanel.gameObject, targetPos, 8f);
        spring.onFinished = OnFinishRecenter;
	}

    void OnClickNext(GameObject go)
    {
		// Index 1 is the last district, so further clicks are dropped, as are clicks made during
		// an animation.
		if ( isDragging || selectedDistrict >= 1) // 마지막지역
		{
            return;
		}
        isDragging = true;

        ++selectedDistrict;
        MoveMap(selectedDistrict);
    }

    void OnClickPrevious(GameObject go)
    {
        // Index 0 is the first district, so further clicks are dropped, as are clicks made during
        // an animation.
        if (isDragging || selectedDistrict <= 0) // 첫번째지역
        {
            return;
        }
        isDragging = true;
        
        --selectedDistrict;
        MoveMap(selectedDistrict);
    }
		
		void OnClickChat(GameObject go)
    {
				// Opens chat through the messenger; no listener is required, so nothing fails when
				// no chat window is listening.
				Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
		}

    /// <summary>
    /// Shared by the spring animation and UICenterOnChild; it reads the panel's actual start index
    /// instead of trusting the requested one, so the trigger state always matches what is on
    /// screen.
    /// </summary>
    void OnFinishRecenter()
    {
        isDragging = false;
        selectedDistrict = dragPanel.GetStartIndex(true);
        triggerDistrict.SetActive(string.Format("{0:00}", selectedDistrict));
    }

	void Awake()
	{
        // Caches controls after the base setup; MoveMap and Update rely on dragPanel, grid and
        // triggerDistrict being found here.
        base.Awake();

        dragPanel = GetControlComponent<UIDraggablePanel>("AreaList", gameObject);
        dragPanel.Init();

        recenter = GetControlComponent<UICenterOnChild>("listArea", gameObject);
        recenter.onFinished = OnFinishRecenter;

        // This grid's cellHeight sets the distance MoveMap scrolls per district.
        grid = dragPanel.GetComponentInChildren<UIGrid>();
        triggerDistrict = GetControlComponent<XSUIState>("Trigger", gameObject);

        GameObject popup = GetControlGameObject("Popup", gameObject);
        if (popup != null)
        {
            buffToolTip = GetControlGameObject("BuffToolTip", popup);
        }
    }

	void OnEnable()
	{
		// Each time the window is shown, the map is rebuilt from the current TreasureIslandInfo
		// before the one-time tutorial check and the treasure music start; OnDisable stops the
		// music.
		OnRefreshArea();
		TreasureTutorial();

		Messenger<string>.Broadcast("PlaySound", "Treasure", MessengerMode.DONT_REQUIRE_LISTENER);
    }

	void OnDisable()
	{
		Messenger<string>.Broadcast("StopSound", "Treasure", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	// Use this for initialization
	void Start ()
	{

	}
	// Update is called once per frame
	void Update ()
	{
        // While the user drags, a button animation is pending, or a SpringPanel is still enabled,
        // the trigger state follows the panel's start index every frame.
        if (dragPanel != null)
        {
            SpringPanel spring = dragPanel.GetComponent<SpringPanel>();
            if (dragPanel.isDragging || isDragging || (spring != null && spring.enabled))
            {
                selectedDistrict = dragPanel.GetStartIndex(true);
                triggerDistrict.SetActive(string.Format("{0:00}", selectedDistrict));
            }
        }
		// realtimeSinceStartup ignores Time.timeScale, so buff timers keep updating even when game
		// time is paused or scaled.
		if (Time.realtimeSinceStartup - updateBuffTime > 0.2f)
		{
			// This local grid is the "Buff" container and hides the map grid field inside this
			// block.
			UIGrid grid = GetControlComponent<UIGrid>("Buff", gameObject);
			if (grid != null)
			{
				bool bAllOff = false;
				for (int i = 0, count = grid.transform.childCount; i < count; ++i)
				{
					Transform child = grid.transform.GetChild(i);
					if (child != null)
					{
						GameObject buff = child.gameObject;
						// Each buff icon is identified by its GameObject name parsed as
						// ECompletionType, with None's name passed as the fallback.
						ECompletionType type = (ECompletionType)EnumHelper.EnumValue(typeof(ECompletionType), child.name, ECompletionType.None.ToString());
						switch ( type )
						{
                            // None and BuffEventShop icons are always hidden and skip the rest of
                            // the loop, so they never affect bAllOff or the tooltip.
                            case ECompletionType.None:
                            case ECompletionType.BuffEventShop:
                                buff.SetActive(false);
                                continue;
						}
						// The previous active state is kept so the code can tell a buff that has
						// just expired from one that was already off.
						bool prevActiveSelf = buff.activeSelf;
						buff.SetActive(HotTime.isExist(type));
						if (buff.activeSelf)
						{
							UILabel labelTime = GetControlComponent<UILabel>("labelTime", buff);
							if (labelTime != null)
							{
								labelTime.text = HotTime.GetRemainTimeToString(type);
							}
						}
						else
						{
							if (bAllOff == false)
							{
								// bAllOff turns true once any buff that was visible before this
								// pass is hidden by it. For example, if buff A ends, the whole
								// grid is hidden for this 0.2 s tick; on the next tick A was
								// already off, so the grid shows again unless another buff has
								// just ended.
								bAllOff = prevActiveSelf;
							}
						}
						// The tooltip is matched to a buff by its parent's name, because
						// OnPressBuff reparents it under the pressed icon; it closes when that
						// buff expires and otherwise has its remaining-time text refreshed.
						if (buffToolTip != null && buffToolTip.activeSelf && (buffToolTip.transform.parent).name == buff.name)
						{
							buffToolTip.SetActive(buff.activeSelf);
							if (buffToolTip.activeSelf)
							{
								UILabel labelDesc = GetControlComponent<UILabel>("labelDesc", buffToolTip);
								if (labelDesc != null)
								{
									labelDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_DESC"), HotTime.GetRemainTimeToString(type, 0, true), Localization.instance.Get("UI_LABEL_BUFF_" + type.ToString()), HotTime.GetRate(type));
								}
							}
						}
					}
				}
				// Repositioning lets the remaining visible icons close the gaps left by hidden
				// ones.
				grid.repositionNow = true;
				grid.gameObject.SetActive(!bAllOff);
			}
			updateBuffTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Shows the tooltip only for a buff that HotTime reports as existing. It reparents the tooltip
	/// under the pressed icon and sizes its background to the text. It then pushes the tooltip
	/// beside the icon toward the side facing the world origin and clamps it into the camera
	/// viewport.
	/// </summary>
	void OnPressBuff(GameObject go)
	{
		ECompletionType type = (ECompletionType)EnumHelper.EnumValue(typeof(ECompletionType), go.name, ECompletionType.None.ToString());
		if (buffToolTip != null && HotTime.isExist(type))
		{
			Transform tr = buffToolTip.transform;
			// Reparenting is also what lets Update and OnReleaseBuff find the tooltip's current
			// buff through its parent name.
			tr.parent = go.transform;
			tr.localPosition = Vector3.zero;
			tr.localScale = Vector3.one;
			buffToolTip.SetActive(true);
			UILabel labelDesc = GetControlComponent<UILabel>("labelDesc", buffToolTip);
			if (labelDesc != null)
			{
				labelDesc.text = string.Format(Localization.instance.Get("UI_LABEL_BUFF_DESC"), HotTime.GetRemainTimeToString(type, 0, true), Localization.instance.Get("UI_LABEL_BUFF_" + type.ToString()), HotTime.GetRate(type));
				VariableBackground background = GetControlComponent<VariableBackground>("Background", buffToolTip);
				if (background != null)
				{
					// The label bounds are measured relative to the tooltip root, so the
					// background gets the text's size in tooltip-local units.
					Bounds textBounds = NGUIMath.CalculateRelativeWidgetBounds(tr, labelDesc.transform);
					background.Variable(textBounds.size);
				}
				Vector3 varBackground = background.variable;
				float x = 0.0f;
				float y = 0.0f;
				GameObject icon = GetControlGameObject("imgIcon", go);
				if (icon != null)
				{
					Bounds iconBounds = NGUIMath.CalculateRelativeWidgetBounds(tr.parent, icon.transform);
					// The offset is the background width plus half the icon width, negated when
					// the icon sits right of the world origin. For example, a 200 wide background
					// and a 40 wide icon give 220, or -220 for an icon on the right.
					x = varBackground.x + iconBounds.size.x * 0.5f;
					if (tr.parent.position.x > 0.0f)
					{
						x *= -1.0f;
					}
					// The y offset is built the same way from the background height and icon
					// height, flipped for icons above the origin.
					y = varBackground.y + iconBounds.size.y * 0.5f;
					if (tr.parent.position.y > 0.0f)
					{
						y *= -1.0f;
					}
				}
				// Without a current UI camera, the tooltip stays at the icon centre set above.
				if (UICamera.currentCamera != null)
				{
					Camera camera = UICamera.currentCamera;
					Vector3 pos = tr.TransformPoint(x, y, 0.0f);
					Vector3 viewport = camera.WorldToViewportPoint(pos);
					// If the offset point falls outside the 0..1 viewport on either axis, it is
					// clamped to the screen edge, the tooltip is placed there, and x and y are
					// reread as local coordinates under the icon.
					if (viewport.x < 0.0f || viewport.x > 1.0f || viewport.y < 0.0f || viewport.y > 1.0f)
					{
						viewport.x = Mathf.Clamp(viewport.x, 0.0f, 1.0f);
						viewport.y = Mathf.Clamp(viewport.y, 0.0f, 1.0f);
						tr.position = camera.ViewportToWorldPoint(viewport);
						x = tr.localPosition.x;
						y = tr.localPosition.y;
					}
					// A half-background shift follows the same sides. Unclamped, with the numbers
					// above, a left icon gives 220 - 100 = 120 and a right icon gives -220 + 100 =
					// -120.
					if (tr.parent.position.x > 0.0f)
					{
						x += varBackground.x * 0.5f;
					}
					else
					{
						x -= varBackground.x * 0.5f;
					}
					if (tr.parent.position.y > 0.0f)
					{
						y += varBackground.y * 0.5f;
					}
					else
					{
						y -= varBackground.y * 0.5f;
					}
					tr.localPosition = new Vector3(x, y, 0.0f);
				}
			}
		}
	}

	void OnReleaseBuff(GameObject go)
	{
		if (buffToolTip != null)
		{
			// The tooltip is only hidden, not reparented, so it stays under the last pressed icon
			// until the next press.
			buffToolTip.SetActive(false);
		}
	}

	void RefreshResetCount()
	{
		DataBalance dbResetCount = DataBalance.GetByEnumID("USER_VIP_TREASURE_OPPORTUNITIES");
		// Remaining resets are the VIP-level allowance minus resets already used.
		int resetCount = dbResetCount.GetLEVEL(Root.Instance.UserInfo.VipLevel) - Root.Instance.UserInfo.TreasureIslandInfo.ResetCount;
		// With the upper bound equal to the value, this clamp only raises negatives to 0; for
		// example, an allowance of 2 with 3 used gives -1, which is shown as 0.
		resetCount = Mathf.Clamp(resetCount, 0, resetCount);
		labelInitCount.text = string.Format(Localization.instance.Get("UI_LABEL_TREASUREISLAND_INITCOUNT"), resetCount);

        int instantMax = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "treasureIslandInstant");
        // For example, with Step 4, beforeStep 20 and instantMax 3, the first number is 4 / 2 + 1
        // = 3 and the second is 20 / 2 - 3 = 7. With Step 16 the first would be 9, so it is capped
        // to 7.
        int todaySkipCount = Root.Instance.UserInfo.TreasureIslandInfo.Step / 2 + 1;
        int leftSkipCount = Root.Instance.UserInfo.TreasureIslandInfo.beforeStep / 2 - instantMax;
        if (leftSkipCount < 0)
        {
            leftSkipCount = 0;
        }
        if (todaySkipCount > leftSkipCount)
        {
            todaySkipCount = leftSkipCount;
        }
        labelTodaySkipStep.text = string.Format(Localization.instance.Get("UI_LABEL_TREASUREISLAND_SKIP_STEP"), todaySkipCount.ToString(), leftSkipCount.ToString());
	}

	void OnRefreshArea()
	{
		// Items at or below Step are shown and later ones hidden. Only odd items get a state,
		// "Normal" for the current step and "Clear" otherwise. For example, Step 5 shows items 0
		// to 5 with 1 and 3 cleared and 5 normal.
		for (int i = 0; i < 30; ++i)
		{
			GameObject area = listBattleArea.GetItemByName(i.ToString());
			
			if (i > Root.Instance.UserInfo.TreasureIslandInfo.Step)
			{
				area.SetActive(false);
			}
			else
			{
				area.SetActive(true);
				if ( i % 2 != 0 )
				{
					XSUIState state = GetControlComponent<XSUIState>("State", area);
					if ( i == Root.Instance.UserInfo.TreasureIslandInfo.Step )
					{
						state.SetActive("Normal");
					}
					else
					{
						state.SetActive("Clear");
					}
				}
			}
		}
        RefreshResetCount();
        // Step 30 or more is past the last item, so the position marker is hidden; otherwise it is
        // centred on the current step's item.
        if (Root.Instance.UserInfo.TreasureIslandInfo.Step < 30)
		{
			currentPositionPoint.SetActive(true);
			currentPositionPoint.transform.parent = listBattleArea.GetItemByName(Root.Instance.UserInfo.TreasureIslandInfo.Step.ToString()).transform;
            currentPositionPoint.transform.localPosition = Vector3.zero;
		}
		else
		{
			currentPositionPoint.SetActive(false);
		}

        // The map is scrolled to the district for the new step only after the items are redrawn.
        OnRefreshMapPosition();
	}

	void TreasureTutorial()
	{
		// The open flag is cleared and saved right after the script is shown, so the tutorial
		// plays only once.
		if (GameDataManager.Instance.IsOpenContents((int)EContentsByLastDungeon.Treasure) == true)
		{
			scriptPortrait.gameObject.SetActive(true);
			scriptPortrait.Set("TUTORIAL_OPEN_TREASURE_01", true);
			GameDataManager.Instance.SetOpenContents((int)EContentsByLastDungeon.Treasure, false);
			GameDataManager.Instance.Save();
		}
	}

    /// <summary>
    /// Refreshes the top menu and reset counts and fills labelDesc with the VIP reward multiplier
    /// only when it is above 1; for example, level 2 reads "(title : reward X 2)". A missing
    /// balance row or a multiplier of 1 clears the text.
    /// </summary>
    void OnTopPosition()
    {
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
        RefreshResetCount();
        UILabel labelDesc = GetControlComponent<UILabel>("labelDesc", gameObject);
        if (labelDesc != null)
        {
            DataBalance dbBenefit = DataBalance.GetByEnumID("USER_VIP_TREASURE_BENEFIT");
            if (dbBenefit != null)
            {
                int level = dbBenefit.GetLEVEL(Root.Instance.UserInfo.VipLevel);
                if (level > 1)
                {
                    string desc = string.Format(Localization.instance.Get("UI_LABEL_VIPBENEFIT_TITLE"), Root.Instance.UserInfo.VipLevel);
                    desc += string.Format(" : {0} X {1}", Localization.instance.Get("UI_LABEL_REWARD"), level);
                    labelDesc.text = string.Format("({0})", desc);
                }
                else
                {
                    labelDesc.text = string.Empty;
                }
            }
            else
            {
                labelDesc.text = string.Empty;
            }
        }
    }

	/// <summary>
	/// Redraws the deck slot items "0", "1" and so on from the deck's slot numbers. When bInit is
	/// true the HP bars animate from 0; otherwise they jump straight to the current fraction, as
	/// after a deck edit.
	/// </summary>
	void OnRefreshEnterDeck(bool bInit)
	{
		XSUIList deckList = GetControlComponent<XSUIList>("SelectedDeck", SelectEnterDeck);
		for (int i = 0; i < deckList.GetItemCount(); ++i)
		{
			TreasureIslandInfo.MyCharacterInfo myInfo = Root.Instance.UserInfo.TreasureIslandInfo.GetMyCharacterInfoInDeckBySlotNo(i);
			UICharacterFrameLow character = deckList.GetItemByName(i.ToString()).GetComponentInChildren<UICharacterFrameLow>();
			GameObject cooltime = GetControlGameObject("CooltimeSlider", character.gameObject);
			XSUIAnimatedSlider hp = GetControlComponent<XSUIAnimatedSlider>("sliderHP", character.gameObject);
			if ( myInfo == null )
			{
				// An empty slot resets its frame and hides both sliders.
				character.Reset();
				cooltime.SetActive(false);
				hp.gameObject.SetActive(false);
			}
			else
			{
				cooltime.SetActive(true);
				hp.gameObject.SetActive(true);
				CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(myInfo.key);
				UIManagerHelper.SetCharacterFrameLow(character.gameObject, charInfo);
				UILabel labelHP = GetControlComponent<UILabel>("labelHP", hp.gameObject);
                // Hp is lowered to FinalMaxHP on the shared CharInfo itself, so the shown
                // percentage never exceeds 100%.
                if (charInfo.Hp > charInfo.FinalMaxHP)
                {
                    charInfo.Hp = charInfo.FinalMaxHP;
                }
				labelHP.text = MathHelper.GetPercentageString((float)charInfo.Hp / charInfo.FinalMaxHP);
				if (bInit == true)
				{
					hp.Setup(0, charInfo.FinalMaxHP, charInfo.Hp, null);
					hp.Play();
				}
				else
				{
					hp.slider.sliderValue = ((float)charInfo.Hp / charInfo.FinalMaxHP);
 				}

				UISlider sliderCooltime = GetControlComponent<UISlider>("Front", cooltime);
				// Both the skill count and a positive occurrence cooltime are checked before
				// dividing, so a skill-less character or a zero cooltime gives an empty bar
				// instead of a division by zero.
				if (charInfo.CharacterData.GetSKILL_IDCount() > 0 && charInfo.CharacterData.GetSKILL_ID(0).GetOCCUR_COOLTIME() > 0)
				{
					sliderCooltime.sliderValue = Mathf.Clamp01(myInfo.cooltime / charInfo.CharacterData.GetSKILL_ID(0).GetOCCUR_COOLTIME());
				}
				else
				{
					sliderCooltime.sliderValue = 0.0f;
				}
			}
		}
	}

    /// <summary>
    /// Rebuilds the selectable character list from scratch, keeping only characters of level 21 or
    /// more. Each item is named by the character key, which OnClickSelectDeck and OnClickRemoveDeck
    /// rely on. It also writes each character's Hp and cooldown from the saved treasure state,
    /// which the dead check in OnClickSelectDeck reads.
    /// </summary>
    void OnRefreshSelectEnterDeck(bool bInit = true)
    {
        XSUIList characterList = GetControlComponent<XSUIList>("listInventory", SelectEnterDeck);
        characterList.ClearItems();
        List<CharInfo> charInfoList = Root.Instance.UserInfo.characterListRef;
        for (int i = 0, count = charInfoList.Count; i < count; ++i)
        {
            CharInfo charInfo = charInfoList[i];
            if (charInfo.Level < 21) // 레벨 21부터 가능!
            {
                continue;
            }

            // The item name is the character key, not a list position.
            GameObject item = characterList.AddItem(charInfo.Key.ToString(), null);
            item.SetActive(true);
            UICharacterFrameLow character = item.GetComponentInChildren<UICharacterFrameLow>();
            character.Setup(charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);
            XSUIState state = GetControlComponent<XSUIState>("State", character.gameObject);
            XSUIState selectState = GetControlComponent<XSUIState>("Position", character.gameObject);

            TreasureIslandInfo.MyCharacterInfo myInfo = Root.Instance.UserInfo.TreasureIslandInfo.GetUsedMyCharacterInfo(charInfo.Key);
            // DECK중이냐 아니냐
            if (Root.Instance.UserInfo.TreasureIslandInfo.GetMyCharacterInfoInDeck(charInfo.Key) != null)
            {
                selectState.SetActive("InDeck");
            }
            else
            {
                selectState.SetActive("Normal");
            }
            // DECK의 상태를 가지고와라
            if (myInfo == null)
            {
                // 새로운 경우
                state.SetActive("Normal");
                // A character with no saved treasure state starts at full HP.
                charInfo.Hp = charInfo.FinalMaxHP;
            }
            else
            {
                // Hp is rebuilt from the stored rate and truncated by the cast; for example,
                // FinalMaxHP 1000 and hpRate 0.35 give 350. Dead takes priority over Ready, and
                // Normal means a cooldown is still running.
                charInfo.Hp = (int)(charInfo.FinalMaxHP * myInfo.hpRate);
                charInfo.SetCooldownTimer(0, myInfo.cooltime);
                if (myInfo.hpRate <= 0.0f)
                {
                    state.SetActive("Dead");
                }
                else if (myInfo.cooltime <= 0.0f)
                {
                    state.SetActive("Ready");
                }
                else
                {
                    state.SetActive("Normal");
                }
            }

            // 상태표시에 올리기
            XSUIAnimatedSlider hp = GetControlComponent<XSUIAnimatedSlider>("sliderHP", character.gameObject);
            UILabel labelHP = GetControlComponent<UILabel>("labelHP", hp.gameObject);
            if (charInfo.Hp > charInfo.FinalMaxHP)
            {
                charInfo.Hp = charInfo.FinalMaxHP;
            }
            labelHP.text = MathHelper.GetPercentageString((float)charInfo.Hp / charInfo.FinalMaxHP);
            if (bInit == true)
            {
                hp.Setup(0, charInfo.FinalMaxHP, charInfo.Hp, null);
                hp.Play();
            }
            else
            {
                hp.slider.sliderValue = ((float)charInfo.Hp / charInfo.FinalMaxHP);
            }

            GameObject cooltime = GetControlGameObject("CooltimeSlider", character.gameObject);
            UISlider sliderCooltime = GetControlComponent<UISlider>("Front", cooltime);
            // The cooldown bar is the fraction of skill 0's occurrence cooltime still on the
            // timer, clamped to 0..1, and it stays empty when there is no skill or no cooltime.
            if (charInfo.CharacterData.GetSKILL_IDCount() > 0)
            {
                if (charInfo.CharacterData.GetSKILL_ID(0).GetOCCUR_COOLTIME() > 0)
                {
                    sliderCooltime.sliderValue = Mathf.Clamp01((float)charInfo.CooldownTimer(0) / (float)charInfo.CharacterData.GetSKILL_ID(0).GetOCCUR_COOLTIME());
                }
                else
                {
                    sliderCooltime.sliderValue = 0.0f;
                }
            }
            else
            {
                sliderCooltime.sliderValue = 0.0f;
            }
        }

        // The list is repositioned only after all items are added, then the deck slots are redrawn
        // with the same bInit.
        characterList.OnReposition();

        OnRefreshEnterDeck(bInit);
    }

    /// <summary>
    /// value is the enemy index, which is the map item index divided by 2; the battle level label
    /// shows it 1-based, so enemy 0 reads as level 1.
    /// </summary>
    void OnRefreshTargetDeckInfo(int value)
    {
        TreasureIslandInfo.EnemyUserInfo enemyUser = Root.Instance.UserInfo.TreasureIslandInfo.GetEnemyUserInfoByIndex(value);
		GameObject dummyLeader = GetControlGameObject("LeaderCharacter", TargetDeckInfo);
		UICharacterFrameLow leader = dummyLeader.GetComponentInChildren<UICharacterFrameLow>();
        leader.Setup(enemyUser.leaderCharacterID, enemyUser.leaderCharacterLevel, enemyUser.leaderCharacterEnchatCount, enemyUser.leaderCharacterUltimate);
        UILabel labelName = GetLabel("Name", TargetDeckInfo);
        labelName.text = enemyUser.nickName;
		UILabel labelLevel = GetLabel("Level", TargetDeckInfo);
		labelLevel.text = "Lv." + enemyUser.userLevel.ToString();
		UILabel labelArenaTitle = GetLabel("ArenaTitle", TargetDeckInfo);
		UIFilledSprite iconArenaTitle = GetControlComponent<UIFilledSprite>("IconArenaTitle", TargetDeckInfo);
        // An arena title of 0 or less shows "-" and hides the icon. Otherwise the sprite name uses
        // two digits, so title 3 becomes "Rank_03".
        if (enemyUser.arenaTitle <= 0)
        {
            labelArenaTitle.text = "-";
            iconArenaTitle.gameObject.SetActive(false);
        }
        else
        {
			iconArenaTitle.gameObject.SetActive(true);
			iconArenaTitle.spriteName = "Rank_" + enemyUser.arenaTitle.ToString("D2");
			labelArenaTitle.text = Localization.instance.Get("ARENA_" + (EArenaTitle)enemyUser.arenaTitle);
            iconArenaTitle.MakePixelPerfect();
		}
		UILabel labelBattleLevel = GetLabel("BattleLevel", TargetDeckInfo);
		labelBattleLevel.text = string.Format(Localization.instance.Get("UI_LABEL_TREASUREISLAND_BATTLELEVEL"), value + 1);
        UISprite imgNation = GetControlComponent<UISprite>("imgNation", TargetDeckInfo);
        if (imgNation != null)
        {
            // The country code is upper-cased before the emblem lookup, with "XX" passed as the
            // fallback argument.
            imgNation.spriteName = GuildDef.Helper.EmblemValue(imgNation.atlas, enemyUser.countryCode.ToUpper(), "XX");
        }
        XSUIList deckInfo = GetControlComponent<XSUIList>("listDeckInfo", TargetDeckInfo);
        for (int i = 0; i < deckInfo.GetItemCount(); ++i)
        {
            GameObject sub = deckInfo.GetItemByName(i.ToString());
            // Empty enemy slots are hidden; filled ones use the same Dead, Ready and Normal order
            // as the player's own characters.
            if ( enemyUser.enemyCharacterInfo[i] == null)
            {
                sub.SetActive(false);
            }
            else
            {
                sub.SetActive(true);
                XSUIState state = GetControlComponent<XSUIState>("State", sub);
                // DECK의 상태처리
                if (enemyUser.enemyCharacterInfo[i].hp <= 0)
                {
                    state.SetActive("Dead");
                }
                else if (enemyUser.enemyCharacterInfo[i].cooltime <= 0.0f)
                {
                    state.SetActive("Ready");
                }
                else
                {
                    state.SetActive("Normal");
                }

                UICharacterFrameLow character = sub.GetComponentInChildren<UICharacterFrameLow>();
                character.Setup(enemyUser.enemyCharacterInfo[i].id, enemyUser.enemyCharacterInfo[i].level, enemyUser.enemyCharacterInfo[i].enchantCount, enemyUser.enemyCharacterInfo[i].ultimate);
                GameObject cooltime = GetControlGameObject("CooltimeSlider", sub);
                XSUIAnimatedSlider hp = GetControlComponent<XSUIAnimatedSlider>("sliderHP", sub);
                UILabel labelHP = GetControlComponent<UILabel>("labelHP", hp.gameObject);
                // The enemy's stored hp is lowered to its FinalMaxHP before drawing, and its bar
                // always animates from 0.
                if (enemyUser.enemyCharacterInfo[i].hp > enemyUser.enemyCharacterInfo[i].GetCharInfo().FinalMaxHP)
                {
                    enemyUser.enemyCharacterInfo[i].hp = enemyUser.enemyCharacterInfo[i].GetCharInfo().FinalMaxHP;
                }
                labelHP.text = MathHelper.GetPercentageString((float)enemyUser.enemyCharacterInfo[i].hp / (float)enemyUser.enemyCharacterInfo[i].GetCharInfo().FinalMaxHP);
                hp.Setup(0, enemyUser.enemyCharacterInfo[i].GetCharInfo().FinalMaxHP, enemyUser.enemyCharacterInfo[i].hp, null);
                hp.Play();

                UISlider sliderCooltime = GetControlComponent<UISlider>("Front", cooltime);
                // The bar divides the enemy's remaining cooltime by the cooldown timer of its
                // CharInfo, and stays empty when that timer is not positive.
                if (enemyUser.enemyCharacterInfo[i].GetCharInfo().CooldownTimer(0) > 0)
                {
                    sliderCooltime.sliderValue = Mathf.Clamp01(enemyUser.enemyCharacterInfo[i].cooltime / enemyUser.enemyCharacterInfo[i].GetCharInfo().CooldownTimer(0));
                }
                else
                {
                    sliderCooltime.sliderValue = 0.0f;
                }
            }
        }

        GameObject btnReadyBattle = GetControlGameObject("btnReadyBattle", TargetDeckInfo);
        // The battle button is hidden once this enemy is cleared.
        btnReadyBattle.SetActive(!Root.Instance.UserInfo.TreasureIslandInfo.IsClearedEnemyUser(enemyUser) ? true : false);

        int instantMax = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "treasureIslandInstant");
        int instantPrice = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "treasureIslandDungeonTicket");
        GameObject instantState = GetControlGameObject("InstantState", TargetDeckInfo);
        XSUIState instantXSUIState = instantState.GetComponent<XSUIState>();
        // Instant finish is off for a cleared enemy or once Step / 2 reaches beforeStep / 2 -
        // instantMax. For example, with beforeStep 20 and instantMax 3 the limit is 7, so Step 14
        // turns it off and Step 12 shows the ticket count and price.
        if (Root.Instance.UserInfo.TreasureIslandInfo.Step / 2 >= Root.Instance.UserInfo.TreasureIslandInfo.beforeStep / 2 - instantMax || Root.Instance.UserInfo.TreasureIslandInfo.IsClearedEnemyUser(enemyUser) == true)
        {
            instantXSUIState.SetActive("Off");
        }
        else
        {
            GameObject instantOn = instantXSUIState.SetActive("On");
            UILabel labelTicketValue = GetLabel("TicketValue", instantOn);
            labelTicketValue.text = Root.Instance.UserInfo.GetDungeonTicketCount().ToString();
            UILabel labelNeedTicketValue = GetLabel("NeedTicketValue", instantOn);
            labelNeedTicketValue.text = instantPrice.ToString();
        }
    }

	void OnShowPopup(ETreasurePopup state, int value = 0)
	{
		// Activating the state named after the enum switches popups; only TargetDeckInfo and
		// SelectEnterDeck need their contents filled here.
		GameObject popup = popupState.SetActive(state.ToString());
		
		switch(state)
		{
		case ETreasurePopup.TargetDeckInfo:
            OnRefreshTargetDeckInfo(value);
			break;
		case ETreasurePopup.SelectEnterDeck:
			OnRefreshSelectEnterDeck();
			break;
		}

		currentPopup = state;
	}

    void OnClickTreasureShop(GameObject go)
    {
        UISpecialShop window = UIWindowManager.Instance.GetUIWindowComponent<UISpecialShop>("SpecialShop");
        // When the shop cannot be opened, the first treasure shop entry decides the message: the
        // user level requirement if the player is below it, otherwise the last dungeon
        // requirement.
        if (window.Set(ESpecialShopType.Treasure) == true)
        {
            UIWindowManager.Instance.OnShowUIWindow("SpecialShop");
        }
        else
        {
            List<DataSpecialShop> infoList = GameHelper.GetSpecialShopListByType(ESpecialShopType.Treasure);
			if (infoList[0].GetLIMIT_USER_LEVEL() > Root.Instance.UserInfo.Level)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", string.Format(Localization.instance.Get("MSG_ERROR_ENTER_SPECIALSHOP_USERLEVEL"), infoList[0].GetLIMIT_USER_LEVEL()), "CONFIRM");
            }
            else
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", string.Format(Localization.instance.Get("MSG_ERROR_ENTER_SPECIALSHOP_LASTDUNGEON_ID"), infoList[0].GetLAST_DUNGEON_ID().GetNAME()), "CONFIRM");
            }
        }

    }
    void OnMessageBoxCallback_ShowVip(int buttonIndex, string data)
    {
        // Button index 1 is the second button ("SHOW_VIP"), and data carries the DataBalance enum
        // id passed when the box was opened.
        if (buttonIndex == 1)
        {
            DataBalance db = DataBalance.GetByEnumID(data);
            GameHelper.ShowVipBenefit(GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, db));
        }
    }

    void OnClickInitialize(GameObject go)
    {
        DataBalance dbReset = DataBalance.GetByEnumID("USER_VIP_TREASURE_OPPORTUNITIES");
        // When the allowance is used up, the player is offered the next VIP level that raises it,
        // or told no reset is possible when GetNextVIPBenefitLevel returns a negative level.
        if (dbReset.GetLEVEL(Root.Instance.UserInfo.VipLevel) <= Root.Instance.UserInfo.TreasureIslandInfo.ResetCount)
        {
            int needLevel = GameHelper.GetNextVIPBenefitLevel(Root.Instance.UserInfo.VipLevel, dbReset);
            if (needLevel >= 0)
            {
                MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", string.Format(Localization.instance.Get("ERROR_GAME_NOTENOUGH_VIPLEVEL"), needLevel.ToString()), "NO", "SHOW_VIP", OnMessageBoxCallback_ShowVip, "USER_VIP_TREASURE_OPPORTUNITIES");
            }
            else
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CANNOT_TREASUREINIT", "CONFIRM");
            }
        }
        else
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "MSG_TREASURE_QUESTION_RESET", "CANCEL", "YES", OnMessageBoxCallback_Reset);
        }
    }
    void OnMessageBoxCallback_Reset(int buttonIndex, string data)
    {
        if (buttonIndex == 1)
        {
            // Index 1 is "YES"; the reply is stored and redrawn by
            // OnNetworkCallback_ResetTreasureIsland.
            NetworkManager.Instance.Call(OnNetworkCallback_ResetTreasureIsland, "TreasureIslandService.resetTreasureIsland");
        }

    }


	void OnClickReadyBattle(GameObject go)
	{
		OnShowPopup(ETreasurePopup.SelectEnterDeck);
	}

	void OnClickEnterBattle(GameObject go)
	{
		// Entering needs at least one character in the deck; otherwise a message is shown and the
		// scene does not change.
		if (Root.Instance.UserInfo.TreasureIslandInfo.GetMyCharInfoInDeck().Count <= 0)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", Localization.instance.Get("UI_LABEL_SELECT_BATTLECHARACTER_DESC"), "CONFIRM");
			return;
		}
        SceneManager.Instance.ChangeScene("10.PlayTreasure", true);
    }

	void OnClickSelectDeck(GameObject go)
	{
		// The grandparent is the inventory item named by character key (see
		// OnRefreshSelectEnterDeck), so slotNo holds a character key.
		uint slotNo = UInt32.Parse(go.transform.parent.parent.name);
		XSUIState state = GetControlComponent<XSUIState>("Position", go);
        CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(slotNo);
        // 제거
        if (Root.Instance.UserInfo.TreasureIslandInfo.GetMyCharacterInfoInDeck(charInfo.Key) != null)
        {
            Root.Instance.UserInfo.TreasureIslandInfo.RemoveInDeck(charInfo.Key);
            state.SetActive("Normal");
        }
        else
        {
            if (charInfo.Hp <= 0)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_TREASUREDECK_DEADCHARACTER", "CONFIRM");
                return;
            }
            if (Root.Instance.UserInfo.TreasureIslandInfo.IsExistEqualCharacterInDeck(charInfo) == true)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_EQUALCHARACTER_INDECK", "CONFIRM");
                return;
            }
            // 추가
            if (Root.Instance.UserInfo.TreasureIslandInfo.SetIntoDeck(charInfo) == false)
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_TREASUREDECK_FULL", "CONFIRM");
                return;
            }
            state.SetActive("InDeck");
        }
        // Slots are redrawn without animation so the bars do not replay on every edit.
        OnRefreshEnterDeck(false);
	}

	void OnClickRemoveDeck(GameObject go)
	{
		// The parent here is the deck slot item named by slot number, unlike the inventory items
		// used in OnClickSelectDeck.
		int slotNo = Int32.Parse(go.transform.parent.name);
        TreasureIslandInfo.MyCharacterInfo myInfo = Root.Instance.UserInfo.TreasureIslandInfo.GetMyCharacterInfoInDeckBySlotNo(slotNo);
		XSUIState state = GetControlComponent<XSUIState>("Position", go);
        if (myInfo != null && myInfo.slotNo >= 0)
        {
            Root.Instance.UserInfo.TreasureIslandInfo.RemoveInDeck(myInfo.key);
            state.SetActive("Normal");
            OnRefreshEnterDeck(false);
            // 아래쪽에 써져 있은 선택리스트에서 찾아서 제거해줍니다.
			XSUIList listInventory = GetControlComponent<XSUIList>("listInventory", SelectEnterDeck);
			// The same character's inventory item, found by key, also has its Position state reset
			// so both lists agree.
			GameObject itemByName = listInventory.GetItemByName(myInfo.key.ToString());
            if (itemByName != null)
            {
                state = GetControlComponent<XSUIState>("Position", itemByName);
                state.SetActive("Normal");
            }
        }
	}

    void OnClickBack()
    {
        // The deck is sent to the server here; the window hides only when
        // OnNetworkCallback_UpdateMyCharacterInfos runs.
        string myDeckSet_PostParam = Root.Instance.UserInfo.TreasureIslandInfo.GetJsonUsedMyCharacterInfo();
        NetworkManager.Instance.Call(OnNetworkCallback_UpdateMyCharacterInfos, "TreasureIslandService.updateMyCharacterInfos", myDeckSet_PostParam);
    }

	void OnClickClosePopup(GameObject go)
	{
		popupState.SetActive("None");
	}
 
	void OnClickBattleArea(GameObject go)
	{
        // The enemy index is the item index divided by 2, so items 0 and 1 map to enemy 0 and item
        // 3 maps to enemy 1.
        selectedBattleAreaIndex = int.Parse(go.name);
		TreasureIslandInfo.EnemyUserInfo info = Root.Instance.UserInfo.TreasureIslandInfo.GetEnemyUserInfoByIndex(selectedBattleAreaIndex / 2);
		
		if ( info != null )
		{
			// 팝업이 오픈됩니다.
            OnShowPopup(ETreasurePopup.TargetDeckInfo, selectedBattleAreaIndex / 2);
		}
		else
		{
			// info가 없다는 것은 아직 클리어 안한 전투구역이라는 얘기인데
			// 버튼 눌린 전투구역이 현재 도전할 전투구역이면 한번 요청해서 서버 데이터가 있는지 확인해 봅니다.
            if (selectedBattleAreaIndex >= Root.Instance.UserInfo.TreasureIslandInfo.Step)
            {
                NetworkManager.Instance.Call(OnNetworkCallback_GetTreasureIsland, "TreasureIslandService.getTreasureIsland");
            }
            else
            {
                Debug.LogError("Not Exist Battle Enemy  : " + selectedBattleAreaIndex.ToString());
            }
		}
	}

	void OnClickTreasureArea(GameObject go)
	{
		int stepNo = Int32.Parse(go.name);
		// Only the item matching the current step can be claimed.
		if ( stepNo != Root.Instance.UserInfo.TreasureIslandInfo.Step )
		{
			return;
		}

		string checkCompletion = CompletionHelper.checkCompletion(ECompletionType.BuffTreasureIsland, "0", 1);
		// Completion data is attached as a payload only when the check returns a non-empty string,
		// and it must be added before the Call that sends it.
		if (checkCompletion != string.Empty)
		{
			checkCompletion = CompletionHelper.Distinct(checkCompletion);
			NetworkManager.Instance.AddPayload("checkCompletions", checkCompletion);
		}

		NetworkManager.Instance.Call(OnNetworkCallback_GetTreasureIslandReward, "TreasureIslandService.getTreasureIslandReward");
    }

    void OnClickRewardConfirm(GameObject go)
    {
        RewardPopup.SetActive(false);
    }

    void OnClickInstant(GameObject go)
    {
        int instantPrice = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "treasureIslandDungeonTicket");
        // Too few tickets leads to a box that offers the shop's item tab instead of sending the
        // request.
        if (Root.Instance.UserInfo.GetDungeonTicketCount() < instantPrice)
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_DUNGEONTICKET", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge, ((int)UIShop.Tab.Item).ToString());
        }
        else
        {
			string checkCompletion = CompletionHelper.checkCompletion(ECompletionType.EnterTreasureIsland, "0", 1);
			string checkCompletion2 = CompletionHelper.checkCompletion(ECompletionType.VictoryTreasureIsland, "0", 1);
			// The two completion strings are joined with ";" only when both are non-empty, then
			// de-duplicated before being attached.
			if (checkCompletion2 != string.Empty)
			{
				if (checkCompletion != string.Empty)
				{
					checkCompletion += ";";
				}
				checkCompletion += checkCompletion2;
			}
			if (checkCompletion != string.Empty)
			{
				checkCompletion = CompletionHelper.Distinct(checkCompletion);
				NetworkManager.Instance.AddPayload("checkCompletions", checkCompletion);
			}

			NetworkManager.Instance.Call(OnNetworkCallback_InstantFinishTreasureIsland, "TreasureIslandService.instantFinishTreasureIsland");
        }
    }

    void OnNetworkCallback_ResetTreasureIsland(Hashtable result)
    {
        Root.Instance.UserInfo.TreasureIslandInfo.Set((Hashtable)result["treasure"]);
        // The reset reply replaces the whole treasure state, so the map is rebuilt from it.
        OnRefreshArea();
    }

    void OnNetworkCallback_UpdateMyCharacterInfos(Hashtable result)
    {
        // Hiding the window also triggers OnDisable, which stops the treasure music.
        gameObject.SetActive(false);
    }

    void OnNetworkCallback_GetTreasureIsland(Hashtable result)
    {
        Root.Instance.UserInfo.TreasureIslandInfo.Set((Hashtable)result["treasure"]);
        // The freshly stored enemy list is searched with the index saved when the battle area was
        // clicked.
        TreasureIslandInfo.EnemyUserInfo info = Root.Instance.UserInfo.TreasureIslandInfo.GetEnemyUserInfoByIndex(selectedBattleAreaIndex / 2);

		if (info != null)
		{
			OnShowPopup(ETreasurePopup.TargetDeckInfo, selectedBattleAreaIndex / 2);
		}
		else
		{
			Debug.LogError("OnNetworkCallback_GetTreasureIsland Not Exist Battle Enemy  : " + selectedBattleAreaIndex.ToString());
		}
	}

    void OnNetworkCallback_GetTreasureIslandReward(Hashtable result)
    {
		// Deltas are taken before the new totals are stored, so the popup shows the amount gained;
		// for example, gold going from 1000 to 1250 shows 250.
		int deltaGold = (int)(long)result["gold"] - Root.Instance.UserInfo.Gold;
        Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);
		int deltaSkullRing = (int)(long)result["skullRing"] - Root.Instance.UserInfo.SkullRing;
        Root.Instance.UserInfo.SetSkullRing((int)(long)result["skullRing"]);

        UILabel labelGoldValue = GetControlComponent<UILabel>("labelGoldValue", RewardPopup);
        UILabel labelSkullRingValue = GetControlComponent<UILabel>("labelSkullRingValue", RewardPopup);
        UILabel labelSkullRingName = GetControlComponent<UILabel>("labelSkullRingName", RewardPopup);
		labelGoldValue.text = deltaGold.ToString();

		labelSkullRingValue.gameObject.SetActive(true);
		labelSkullRingName.gameObject.SetActive(true);
		labelSkullRingValue.text = deltaSkullRing.ToString();
        XSUIList rewardList = GetControlComponent<XSUIList>("Items", RewardPopup);
        if (rewardList != null)
        {
            rewardList.ClearItems();
            if (result["characterInfo"] != null)
            {
                ArrayList ListCharInfo = (ArrayList)result["characterInfo"];
                for (int i = 0, size = ListCharInfo.Count; i < size; ++i)
                {
                    // Each character entry is a comma-separated string whose first two fields are
                    // passed to AddNewCharInfo; a null result adds no reward item.
                    string[] charInfoString = ListCharInfo[i].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    CharInfo charInfo = Root.Instance.UserInfo.AddNewCharInfo(uint.Parse(charInfoString[0]), uint.Parse(charInfoString[1]));
                    if (charInfo != null)
                    {
                        GameObject character = rewardList.AddItem(charInfo.ID.ToString(), null);
                        character.SetActive(true);
                        // The state component is looked up under the reward item's own name.
                        XSUIState state = GetControlComponent<XSUIState>(character.name, character);
                        if (state != null)
                        {
                            GameObject gameObj = state.SetActive("Character");
                            UICharacterFrameLow frameLow = GetControlComponent<UICharacterFrameLow>("Character", gameObj);
                            if (frameLow != null)
                            {
                                frameLow.Setup(charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);
                            }
                        }
                    }
                }
            }

            if (result["itemInfo"] != null)
            {
                ArrayList ListItemInfo = (ArrayList)result["itemInfo"];
                for (int i = 0, size = ListItemInfo.Count; i < size; ++i)
                {
                    // Item entries hold key, data id and count; only Equipment and Material types
                    // are added to the inventory and shown, and other types are skipped.
                    string[] itemInfoString = ListItemInfo[i].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    uint key = uint.Parse(itemInfoString[0]);
                    uint dataID = uint.Parse(itemInfoString[1]);
                    int count = int.Parse(itemInfoString[2]);
                    InvenItem item = null;
                    EBattleRewardType type = GameHelper.GetBattleRewardTypeByID(dataID);
                    if (type == EBattleRewardType.Equipment)
                    {
                        Root.Instance.UserInfo.AddNewEquipItem(key, dataID, count);
                        item = new EquipItem(key, dataID, count);
                    }
                    else if (type == EBattleRewardType.Material)
                    {
                        Root.Instance.UserInfo.AddNewMaterialItem(key, dataID, count);
                        item = new MaterialItem(key, dataID, count);
                    }

                    if (item != null)
                    {
                        GameObject equipItem = rewardList.AddItem(item.id.ToString(), null);
                        equipItem.SetActive(true);
                        XSUIState state = GetControlComponent<XSUIState>(equipItem.name, equipItem);
                        if (state != null)
                        {
                            GameObject gameObj = state.SetActive("Item");
                            UIItemFrame frame = GetControlComponent<UIItemFrame>("Item", gameObj);
                            if (frame != null)
                            {
                                item.SetUI(frame);
                            }
                        }
                    }
                }
            }

            // The reward grid is repositioned so the newly added items are laid out.
            UIGrid grid = GetControlComponent<UIGrid>(rewardList.name, rewardList.gameObject);
            if (grid != null)
            {
                grid.repositionNow = true;
            }
        }

        // The claimed item is captured before Step is overwritten, so the coroutine opens the item
        // just claimed, not the new step's item.
        GameObject goTreasure = listBattleArea.GetItemByName(Root.Instance.UserInfo.TreasureIslandInfo.Step.ToString());

        Root.Instance.UserInfo.TreasureIslandInfo.Step = (int)(long)result["step"];
		// Stopping earlier coroutines keeps only one reveal sequence running at a time.
		StopAllCoroutines();
        StartCoroutine(OnSelectTreasureIslandReward(goTreasure));
        // Posts the new gold total to the gold leaderboard.
        FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
    }

    void OnNetworkCallback_InstantFinishTreasureIsland(Hashtable result)
    {
        Root.Instance.UserInfo.TreasureIslandInfo.Set((Hashtable)result["treasure"]);
        Root.Instance.UserInfo.SetDungeonTicketCount((int)(long)result["dungeonTicketCount"]);
        OnRefreshArea();
        // The deck popup object is deactivated directly; popupState is not changed here.
        TargetDeckInfo.SetActive(false);
    }

	IEnumerator OnSelectTreasureIslandReward(GameObject goTreasure)
	{
		XSUIState state = GetControlComponent<XSUIState>("State", goTreasure);
		// The item shows its "Open" state for one second of scaled game time before the reward
		// popup appears.
		state.SetActive("Open");
		yield return new WaitForSeconds(1.0f);
		RewardPopup.SetActive(true);
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
        // This redraw runs after the new Step was stored, so the marker and map move to the next
        // step only after the reveal.
        OnRefreshArea();
	}
}
