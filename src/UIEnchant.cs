/*
 * Runs the unit enchant screen as a three-state machine: SELECT_MATERIAL, RESULT_ENCHANT and
 * CLOSE. OnEnable registers for inventory selections and enters SELECT_MATERIAL, which snapshots
 * the unit screen's selected unit as the target and copies it as the preview result. Each
 * inventory pick toggles a material key, recomputes the experience rate and previewed enchant
 * level, and refreshes the frames, labels and gold cost. Pressing enchant validates and calls the
 * server. The callback applies the returned values, drops the spent materials and plays the result
 * popup before RESULT_ENCHANT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIEnchant : FSM<UIEnchant.State>
{
	public UIUnit uiUnit;

	public UILabel labelDoEnchant;

	public UILabel labelDesc1Value;

	public UILabel labelDesc2Value;

	public UICharacterFrameLow uiTargetCharacterFrame;

	public UICharacterFrameLow uiMaterialCharacterFrame;

	public UIResultPopup popupResult;

	private CharInfo targetCharacterInfo;

	private CharInfo resultCharacterInfo;

	private bool bEnchantResult;

	public GameObject sequence;

	private float expRate;

	/// <summary>
	/// Keys of the units currently chosen as materials; each selection event toggles a key in or
	/// out.
	/// </summary>
	private HashSet<uint> keys = new HashSet<uint>();

	public enum State
	{
		SELECT_MATERIAL,
		RESULT_ENCHANT,
		CLOSE
	}

	/// <summary>
	/// Returns the live set itself, so callers see later toggles and can change it.
	/// </summary>
	public HashSet<uint> keyGroup
	{
		get
		{
			return this.keys;
		}
	}

	public override void Awake()
	{
		Debug.Log("UIEnchant::Awake() : " + ((!(base.Listener == null)) ? base.Listener.name : "null"));
		base.Awake();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		Debug.Log("UIEnchant::OnEnable()");
		Messenger<CharInfo>.AddListener("OnSelectedInventoryCharacter", new Callback<CharInfo>(this.OnSelectedInventoryCharacter));
		base.ChangeState(UIEnchant.State.SELECT_MATERIAL, false);
		base.StartFSM();
	}

	private void OnDisable()
	{
		Debug.Log("UIEnchant::OnDisable()");
		Messenger<CharInfo>.RemoveListener("OnSelectedInventoryCharacter", new Callback<CharInfo>(this.OnSelectedInventoryCharacter));
		this.ResetCharacterInfo();
	}

	private void OnSelectedInventoryCharacter(CharInfo charInfo)
	{
		Debug.Log("UIEnchant::OnSelectedInventoryCharacter()");
		// The target unit cannot be picked as its own material.
		if (this.targetCharacterInfo.Key == charInfo.Key)
		{
			return;
		}
		// HashSet.Add returns false when the key is already present, so picking a selected unit
		// again deselects it.
		bool flag = this.keys.Add(charInfo.Key);
		if (!flag)
		{
			this.keys.Remove(charInfo.Key);
		}
		this.expRate = 0f;
		if (this.targetCharacterInfo != null && this.resultCharacterInfo != null)
		{
			// Units of character type 2 take a fixed rate from their data. Other units add one
			// table entry per material, chosen by grade gap plus 7. For example, with a grade 5
			// target, a grade 5 material adds entry 7 (100), a grade 4 one adds entry 8 (50) and a
			// grade 6 one adds entry 6 (125).
			if (this.resultCharacterInfo.CharacterData.GetCHARACTER_TYPE() != 2u)
			{
				int grade = (int)this.targetCharacterInfo.CharacterData.GetGRADE();
				List<float> list = new List<float>
				{
					300f,
					250f,
					225f,
					200f,
					175f,
					150f,
					125f,
					100f,
					50f,
					25f,
					10f,
					3f,
					1f,
					0.3f,
					0.1f
				};
				foreach (uint current in this.keys)
				{
					CharInfo charInfoByKey = Root.Instance.UserInfo.GetCharInfoByKey(current);
					int num = (int)charInfoByKey.GetGrade();
					int num2 = grade - num;
					if (num2 + 7 < list.Count)
					{
						this.expRate += list[num2 + 7];
					}
				}
			}
			else
			{
				// The division is on uint, so a static rate of 255 gives 25, not 25.5.
				this.expRate += (float)(this.resultCharacterInfo.CharacterData.GetSTATIC_ENCHANT_RATE() / 10u);
			}
		}
		// Every full 100 of rate is one previewed level, so 100 plus 50 gives 150 and adds one
		// level.
		this.resultCharacterInfo.LvEnchant = this.targetCharacterInfo.LvEnchant + (int)(this.expRate / 100f);
		this.RefreshAll();
	}

	public bool CanBeMaterial(CharInfo charInfo)
	{
		if (Root.Instance.UserInfo.IsSettingDeck(charInfo))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_MATERIAL_INDECK", "CONFIRM", null, string.Empty);
			return false;
		}
		if (this.targetCharacterInfo != null)
		{
			ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]
			{
				"etc",
				"ratesByGradeGap"
			});
			// A gap as large as the server's ratesByGradeGap count is rejected, so the largest
			// allowed gap is Count minus 1, the number shown in the message.
			int num = (int)(this.targetCharacterInfo.CharacterData.GetGRADE() - charInfo.CharacterData.GetGRADE());
			if (num >= arrayList.Count)
			{
				MessageBoxHelper.ShowMessageBox_OneButton(Localization.Localize("ALERT"), string.Format(Localization.Localize("MSG_ERROR_ENCHANT_GRADE_GAP"), arrayList.Count - 1), Localization.Localize("CONFIRM"), null, string.Empty);
				return false;
			}
		}
		return true;
	}

	private void ResetCharacterInfo()
	{
		this.targetCharacterInfo = null;
		this.resultCharacterInfo = null;
	}

	private int GetCostForEnchant()
	{
		if (this.targetCharacterInfo == null)
		{
			return 0;
		}
		// With no material selected the cost shows as 0 rather than a price.
		if (this.keys.Count <= 0)
		{
			return 0;
		}
		int grade = (int)this.targetCharacterInfo.CharacterData.GetGRADE();
		ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]
		{
			"prices",
			"enchantCharacterByGrade"
		});
		float f = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[]
		{
			"etc",
			"characterEnchantConstValue"
		});
		// The grade's base price grows geometrically with the previewed level: a price of 1000, a
		// constant of 1.5 and level 2 give 1000 × 2.25 = 2250.
		float num = Mathf.Pow(f, (float)this.resultCharacterInfo.LvEnchant);
		float num2 = (float)int.Parse(arrayList[grade].ToString());
		return Mathf.RoundToInt(num2 * num);
	}

	private IEnumerator OnState_SELECT_MATERIAL()
	{
		this.targetCharacterInfo = this.uiUnit.SelectedCharacterInfo;
		// The preview is a separate CharInfo, so raising its LvEnchant leaves the target's own
		// level unchanged.
		this.resultCharacterInfo = new CharInfo(this.uiUnit.SelectedCharacterInfo);
		this.keys.Clear();
		this.expRate = 0f;
		this.RefreshAll();
		while (base.IsNotChangedState)
		{
			yield return null;
		}
	}

	private IEnumerator OnState_RESULT_ENCHANT()
	{
		// The updated unit becomes the unit screen's selection before that screen is told to
		// show the result.
		this.resultCharacterInfo = new CharInfo(this.targetCharacterInfo);
		// Leaving the state through SELECT_MATERIAL makes that state re-read this selection, so
		// the updated unit becomes the new target.
		this.uiUnit.SelectedCharacterInfo = this.targetCharacterInfo;
		Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.ENCHANT_RESULT);
		// At the maximum level the screen stays here with an empty material set instead of
		// starting a new selection.
		if (this.resultCharacterInfo.IsMaxEnchant)
		{
			this.keys.Clear();
			this.RefreshAll();
		}
		else
		{
			base.ChangeState(UIEnchant.State.SELECT_MATERIAL, false);
		}
		while (base.IsNotChangedState)
		{
			yield return null;
		}
	}

	private IEnumerator OnState_CLOSE()
	{
		Debug.Log("OnState_CLOSE ");
		// Stopping by name works because the callback starts ProcessEnchant by its string name.
		base.StopCoroutine("ProcessEnchant");
		// Deactivating triggers OnDisable, which unregisters the listener and clears both CharInfo
		// fields.
		base.gameObject.SetActive(false);
		yield return null;
		base.EndFSM();
	}

	private void RefreshAll()
	{
		this.RefreshCharacterFrames();
		this.RefreshLabels();
	}

	private void RefreshCharacterFrames()
	{
		if (this.targetCharacterInfo != null)
		{
			UIManagerHelper.SetCharacterFrameLow(this.uiTargetCharacterFrame.gameObject, this.targetCharacterInfo, true, false, false);
		}
		if (this.resultCharacterInfo != null)
		{
			UIManagerHelper.SetCharacterFrameLow(this.uiMaterialCharacterFrame.gameObject, this.resultCharacterInfo, true, false, false);
		}
		else
		{
			this.uiMaterialCharacterFrame.Reset();
		}
	}

	private void RefreshLabels()
	{
		int costForEnchant = this.GetCostForEnchant();
		int num = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
		{
			"etc",
			"characterEnchantAbilityUp"
		});
		this.labelDesc1Value.text = string.Format(Localization.Localize("UI_LABEL_ENCHANT_DESC1"), 0, this.expRate);
		// The ability gain is the server's per-level value times the levels gained, so 10 per
		// level and two levels gain 20.
		this.labelDesc2Value.text = string.Format(Localization.Localize("UI_LABEL_ENCHANT_DESC2"), this.targetCharacterInfo.LvEnchant, this.resultCharacterInfo.LvEnchant, num * (this.resultCharacterInfo.LvEnchant - this.targetCharacterInfo.LvEnchant));
		this.labelDoEnchant.text = costForEnchant.ToString();
	}

	private void OnClickEnchant(GameObject obj)
	{
		// The checks run in order: materials chosen, enough gold, then the target below its
		// grade's enchant cap from the server table.
		if (this.keys.Count <= 0)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_MATERIAL", "CONFIRM", null, string.Empty);
			return;
		}
		if (Root.Instance.UserInfo.Gold < this.GetCostForEnchant())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_NOTENOUGH_GOLD", "CONFIRM", null, string.Empty);
			return;
		}
		ArrayList arrayList = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[]
		{
			"maxes",
			"characterEnchantCountByGrade"
		});
		int num = int.Parse(arrayList[(int)this.targetCharacterInfo.CharacterData.GetGRADE()].ToString());
		if (this.targetCharacterInfo.LvEnchant >= num)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_MAX_ENCHANT_COUNT", "CONFIRM", null, string.Empty);
			return;
		}
		// Any pending enchant completion check is de-duplicated and added to the network manager
		// as a checkCompletions payload ahead of the enchant call.
		string text = CompletionHelper.checkCompletion(ECompletionType.EnchantCharacter, "1", 1);
		if (text != string.Empty)
		{
			text = CompletionHelper.Distinct(text);
			NetworkManager.Instance.AddPayload("checkCompletions", new object[]
			{
				text
			});
		}
		// Materials go to the server as one comma-joined string of keys, such as "12,34".
		NetworkManager.Instance.Call(new Action<Hashtable>(this.OnNetworkCallback_EnchantCharacter), "CharacterService.enchantCharacter", new object[]
		{
			this.targetCharacterInfo.Key,
			string.Join(",", new List<uint>(this.keys).ConvertAll<string>((uint key) => key.ToString()).ToArray())
		});
	}

	private void OnClickBack()
	{
		base.ChangeState(UIEnchant.State.CLOSE, false);
	}

	private IEnumerator ProcessEnchant()
	{
		this.sequence.SetActive(true);
		// The result sequence stays visible while the popup coroutine runs for 3.5 seconds, and
		// only then does the state move on.
		yield return base.StartCoroutine(this.popupResult.SetResultPopup(3.5f, this.targetCharacterInfo.Key, UIResultPopup.EType.Enchant, this.bEnchantResult, 0));
		this.sequence.SetActive(false);
		base.ChangeState(UIEnchant.State.RESULT_ENCHANT, false);
	}

	private void OnNetworkCallback_EnchantCharacter(Hashtable data)
	{
		// The Hashtable holds boxed long values, and a boxed long can only be unboxed as a long,
		// so each field is read as long before narrowing to int.
		this.bEnchantResult = ((int)((long)data["success"]) == 1);
		Root.Instance.UserInfo.Gold = (int)((long)data["gold"]);
		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		this.targetCharacterInfo.LvEnchant = (int)((long)data["enchantCount"]);
		this.targetCharacterInfo.EnchantPoint = (int)((long)data["enchantBonusPoint"]);
		// Spent materials are removed from the local inventory by key.
		foreach (uint current in this.keys)
		{
			Root.Instance.UserInfo.RemoveCharInfo(Root.Instance.UserInfo.GetCharInfoByKey(current));
		}
		this.resultCharacterInfo = null;
		base.StartCoroutine("ProcessEnchant");
		if (!Root.Instance.UserInfo.isCompleteTutorial)
		{
			// Before the tutorial is complete, the tutorial is told to advance one step after a
			// 0.1 second delay.
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.1f, "CompleteEnchantCharacter", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
}
