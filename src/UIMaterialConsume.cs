/*
 * Runs a panel that consumes the selected inventory item on the character shown in a character
 * detail view, previews the experience gain and then animates it. OnEnable clears the selection
 * display, refreshes the item and the target, and subscribes to messenger events; OnDisable
 * unsubscribes them. A click consumes once, and a press starts a loop that consumes again each
 * time OnCompleteConsume sets the consecutively flag. Before each consume, originChara is built
 * from the current character, and ProcessExp animates its Exp up to the new value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMaterialConsume : MonoBehaviour {

	public UIItemNormal uiNormal;
	public UIItemInventory uiInven;
	public UICharacterDetailInfo uiCharDetailInfo;
	public UICharacterFrameLow charaFrame;
	public UIItemDetailInfo itemDetail;
	public UIItemDetailInfo equipDetail;
	public UILabel labelLevel;
	public UILabel labelExp;
	public UISlider sliderExp;
	public UISlider sliderExpectExp;
	public GameObject btnConsume;
	public GameObject btnSell;
	public GameObject sequence;
	public XSUIState selectState;

	[HideInInspector]
	public CharInfo originChara;

	private bool bSkip = false;
	private bool consecutively = false;
	private bool pressed = false;
	private IEnumerator expRoutine = null;

	void OnEnable()
	{
		equipDetail.selectState.SetActive("SelectOff");
		selectState.SetActive("SelectOff");

		OnRefreshInvenItem(uiInven.selectedItem);
		RefreshConsumeTarget(uiCharDetailInfo.GetCharInfo());
		
		Messenger<MaterialItem>.AddListener("OnCompleteConsume", OnCompleteConsume);
		
		Messenger<CharInfo>.AddListener("OnRefreshConsumeTarget", RefreshConsumeTarget);
		Messenger<InvenItem>.AddListener ("OnRefreshInvenItem", OnRefreshInvenItem);
		Messenger.AddListener("OnResetMaterialDetailInfo", OnResetMaterialDetailInfo);
	}
	void OnDisable()
	{
		Messenger<MaterialItem>.RemoveListener("OnCompleteConsume", OnCompleteConsume);
		Messenger<CharInfo>.RemoveListener ("OnRefreshConsumeTarget", RefreshConsumeTarget);
		Messenger<InvenItem>.RemoveListener ("OnRefreshInvenItem", OnRefreshInvenItem);
		Messenger.RemoveListener("OnResetMaterialDetailInfo", OnResetMaterialDetailInfo);

		StopCoroutine(ProcessExp());
		
		ResetExpectExp();

	}
	void Start () {

	}

    void Update()
    {
		
    }

	void OnRefreshInvenItem(InvenItem item)
	{
		if ( item != null )
		{
			selectState.SetActive("SelectOn");

			item.SetUI(itemDetail);

			// The Consume button is locked for items that are not consumable, while Sell is
			// unlocked for any selected item.
			UIManager.Lock(btnConsume, !item.isConsumable, UIManager.LockStyle.Alpha);
			UIManager.Lock(btnSell, false, UIManager.LockStyle.Alpha);
		}
		else
		{
			selectState.SetActive("SelectOff");
			itemDetail.Reset();

			UIManager.Lock(btnConsume, true, UIManager.LockStyle.Alpha);
			UIManager.Lock(btnSell, true, UIManager.LockStyle.Alpha);
		}

		// The target is redrawn after every item change because the experience preview depends on
		// which item is selected.
		CharInfo info = uiCharDetailInfo.GetCharInfo();
		RefreshConsumeTarget(info);
	}

	void OnResetMaterialDetailInfo()
	{
		selectState.SetActive("SelectOff");
		itemDetail.Reset();
		UIManager.Lock(btnConsume, true, UIManager.LockStyle.Alpha);
		UIManager.Lock(btnSell, true, UIManager.LockStyle.Alpha);
	}

	void RefreshConsumeTarget(CharInfo info)
	{
		RefreshCharaExp(info);

		if (info != null)
		{
			labelLevel.text = "Lv." + (info.IsMaxLevel == false ? info.Level.ToString() : "Max");

			// Only material items whose data type is 4 get a preview, and the gain comes from a
			// server array indexed by the item's grade.
			if (uiInven.selectedItem != null && uiInven.selectedItem is MaterialItem && (uiInven.selectedItem as MaterialItem).data.GetTYPE() == 4 )
			{
				// The gain is added to a new CharInfo built from info, so the level and bar shown
				// for info are computed separately from the preview.
				CharInfo expectInfo = new CharInfo(info);
				System.Collections.ArrayList grade_array = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>(new object[]{"etc", "characterPotionExpByGrade"});
				// For example, a grade 3 item reads element 3 of characterPotionExpByGrade, parses
				// it as an int and adds it to Exp.
				expectInfo.Exp += int.Parse(grade_array[(int)(uiInven.selectedItem as MaterialItem).data.GetGRADE()].ToString());
				labelExp.text = expectInfo.IsMaxLevel == false ? ((int)(expectInfo.ExpRatio * 100)).ToString() + "%" : "100%"; 
				// If the preview stays on the current level, the current bar is kept; if it
				// crosses a level, the current bar is emptied so only the expected bar shows
				// progress.
				sliderExp.sliderValue = info.Level >= expectInfo.Level ? sliderExp.sliderValue : 0f;
				sliderExpectExp.sliderValue = expectInfo.IsMaxLevel == false ? expectInfo.ExpRatio : 1f;				
				labelLevel.text = string.Format(Localization.instance.Get("UI_LABEL_ITEM_CONSUME_EXP_LEVEL"), info.IsMaxLevel == false ? info.Level.ToString() : "Max", expectInfo.IsMaxLevel == false ? expectInfo.Level.ToString() : "Max");
			}
			else
			{
				sliderExpectExp.sliderValue = 0f;
			}
		}
		else
		{
			labelLevel.text = "Lv.";
			sliderExpectExp.sliderValue = 0f;
		}
	}

	void ResetExpectExp()
	{
		RefreshCharaExp(uiCharDetailInfo.GetCharInfo());
		sliderExpectExp.sliderValue = 0f;
	}

	void RefreshCharaExp(CharInfo info)
	{
		if (info != null)
		{
			charaFrame.Setup(
				info.ID, info.Level, info.LvEnchant, 
				info.ultimate, null, false );

			labelExp.text = info.IsMaxLevel == false ? ((int)(info.ExpRatio * 100)).ToString() + "%" : "100%";
			sliderExp.sliderValue = info.IsMaxLevel == false ? info.ExpRatio : 1f;
			
			UILabel valueLabel = GameObjectHelper.Search(sliderExp.transform, "labelExpValue").GetComponent<UILabel>();
			// Shows the integer percent of the bar, then deltaExp over GetExpPeriod for the
			// current level.
			valueLabel.text = string.Format( "{0}% {1}/{2}", (int)(sliderExp.sliderValue*100f), info.deltaExp, info.GetExpPeriod( info.Level ) );
		}
		else
		{
			charaFrame.Reset();
			labelExp.text = "0%";
			sliderExp.sliderValue = 0f;
		}
	}
	
	/// <summary>
	/// Broadcasts an empty selection when nothing is selected, or when the user no longer has a
	/// material item with the selected id, such as after its last unit was consumed.
	/// </summary>
	void Clear()
	{
		if ( uiInven.selectedItem == null )
		{
			Messenger<InvenItem>.Broadcast("OnSelectInvenItem", null , MessengerMode.DONT_REQUIRE_LISTENER);
			return;
		}

		MaterialItem materialItem = Root.Instance.UserInfo.GetMaterialItemByID(uiInven.selectedItem.id);
		if (materialItem == null)
		{
			Messenger<InvenItem>.Broadcast("OnSelectInvenItem", null, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	/// <summary>
	/// Over 0.7 seconds it raises originChara.Exp toward the value now held by the detail view and
	/// redraws each frame. For example, with 100 before and 160 after, at 0.35 seconds v is 0.5 and
	/// Exp is 130.
	/// </summary>
	IEnumerator ProcessExp()
	{
		uiCharDetailInfo.characterFrame.ShowUpgradeSequence(originChara, uiCharDetailInfo.GetCharInfo());
		
		bSkip = false;
		sequence.SetActive(true);

		CharInfo result = uiCharDetailInfo.GetCharInfo();
		float increaseExp = result.Exp - originChara.Exp;
		float timer = 0f;
		int tempExp = originChara.Exp;
		while (timer < 0.7f)
		{
			if (bSkip)
			{
				Clear();
				yield break;
			}

			timer += Time.deltaTime;
			
			float v = Mathf.InverseLerp(0f, 0.7f, timer);
			originChara.Exp = tempExp + (int)Mathf.Lerp(0f, increaseExp, v);
			RefreshCharaExp(originChara);
			
			yield return null;
		} 

		UIManagerHelper.SetCharacterFrameMid(uiCharDetailInfo.characterFrame.gameObject, uiCharDetailInfo.GetCharInfo(), true, false );
		yield return null;


		// originChara has been animated up to the new Exp by this point, so the final refresh uses
		// it as the target.
		RefreshConsumeTarget(originChara);

		Messenger.Broadcast("OnRefreshSkill", MessengerMode.DONT_REQUIRE_LISTENER);

		Clear();
	}

	/// <summary>
	/// Unlocks Consume, restarts the animation from scratch, and sets consecutively so a held press
	/// can fire the next consume.
	/// </summary>
	void OnCompleteConsume(MaterialItem item)
	{
		UIManager.Lock(btnConsume, false, UIManager.LockStyle.Alpha);
		
		if (expRoutine != null)
			StopCoroutine(expRoutine);
		expRoutine = ProcessExp();
		StartCoroutine(expRoutine);
		consecutively = true;
	}

	/// <summary>
	/// Waits 0.7 seconds, then polls every 0.3 seconds while the button is held. It consumes only
	/// when consecutively is set, so after the first consume each further one waits for
	/// OnCompleteConsume. The loop ends on release, on a missing character, or at max level.
	/// </summary>
	IEnumerator ConsecutivelyUseConsume()
	{
		yield return new WaitForSeconds(0.7f);

		while (pressed)
		{
			if (consecutively)
			{
				consecutively = false;

				CharInfo info = uiCharDetailInfo.GetCharInfo();
				if (info == null)
					yield break;
				if (info.IsMaxLevel == true)
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_ITEM_CONSUME_MAXLEVEL_ERROR", "CONFIRM", null, string.Empty);
					pressed = false;
					yield break;
				}

				// This is taken before consuming so ProcessExp can animate from the old experience
				// value.
				originChara = new CharInfo(info);
				if (uiInven.selectedItem != null)
					uiInven.selectedItem.Consume(uiCharDetailInfo.GetCharInfo().Key);
			}

			yield return new WaitForSeconds(0.3f);
		}

        yield return null;
	}

	void OnClickConsume(GameObject go)
	{
		if (uiInven.selectedItem == null)
			return;

		CharInfo info = uiCharDetailInfo.GetCharInfo();
		if (info == null)
			return;
		if (info.IsMaxLevel == true)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_ITEM_CONSUME_MAXLEVEL_ERROR", "CONFIRM", null, string.Empty);
			return;
		}

		// Stays locked until OnCompleteConsume unlocks it.
		UIManager.Lock(btnConsume, true, UIManager.LockStyle.Alpha);

		originChara = new CharInfo(info);
		uiInven.selectedItem.Consume(uiCharDetailInfo.GetCharInfo().Key);
	}
	void OnPressConsume(GameObject go)
	{
		if (uiInven.selectedItem == null)
			return;

		// Set here so the first poll after the initial delay consumes without waiting for a
		// completion event.
		consecutively = true;
		pressed = true;
		StartCoroutine(ConsecutivelyUseConsume());
	}
	void OnReleaseConsume(GameObject go)
	{
		// The held loop sees this at its next poll and ends.
		pressed = false;
	}
}
