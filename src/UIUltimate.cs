/*
 * Raises a selected character's ultimate count by consuming a second character as material. On
 * enable it gets the unit window, starts a two-state machine and listens for inventory selections
 * to use as material. The Initialize state fills both character frames, the description and the
 * price label, then moves to Idle. Clicking the button checks the target, the max and the
 * material, then asks for confirmation before calling the server. The reply updates gold, removes
 * the material character and stores the new count, then a sequence re-runs Initialize and flashes
 * an effect at the newest star.
 */
using UnityEngine;
using System.Collections;

public class UIUltimate : FSM<UIUltimate.State>
{
	private UIUnit unit = null;
	
	public CharInfo target = null;
	public CharInfo material = null;
	
	/// <summary>
	/// The cap comes from a server table indexed by the target's grade, and the price list is
	/// indexed by the current ultimate count, so a target at ultimate 2 below its cap costs
	/// prices[2]. Returns 0 when there is no target or the cap is reached.
	/// </summary>
	public int Price
	{
		get
		{
			if (target != null)
			{
				ArrayList maxes = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "characterUltimateEnchantCountByGrade");
				int maxUltimate = int.Parse(maxes[(int)target.CharacterData.GetGRADE()].ToString());
				
				if (target.ultimate < maxUltimate)
				{
					ArrayList prices = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices", "characterUltimateEnchant");
					return int.Parse(prices[target.ultimate].ToString());
				}
			}
			return 0;
		}
	}
	
	public enum State
	{
		Initialize,
		Idle,
	}
	
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// The selection listener is added here and removed in OnDisable, so material picks are taken
	/// only while the screen is enabled. The inventory list is refreshed on both enable and
	/// disable.
	/// </summary>
	void OnEnable()
	{
		unit = UIWindowManager.Instance.GetUIWindowComponent<UIUnit>("Unit");
		Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign, MessengerMode.DONT_REQUIRE_LISTENER);
		StartFSM();

		Messenger<CharInfo>.AddListener("OnSelectedInventoryCharacter", OnSelectMaterial);
	}

	void OnDisable()
	{
		EndFSM();
		Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign, MessengerMode.DONT_REQUIRE_LISTENER);
		if (unit != null)
		{
			unit.ResetPosition();
		}
		Messenger<CharInfo>.RemoveListener("OnSelectedInventoryCharacter", OnSelectMaterial);
	}
	
	IEnumerator OnState_Initialize()
	{
		// unit is assigned in OnEnable before StartFSM. The target is re-read each time Initialize
		// runs, so it follows the unit window's current selection.
		target = unit.SelectedCharacterInfo;
		
		UICharacterFrameLow frame = GetControlComponent<UICharacterFrameLow>("CharacterFrame0", gameObject);
		if (frame != null)
		{
			if (target != null)
			{
				frame.Setup(target.ID, target.Level, target.LvEnchant, target.ultimate);
			}
			else
			{
				frame.Reset();
			}
		}
		
		frame = GetControlComponent<UICharacterFrameLow>("CharacterFrame1", gameObject);
		if (frame != null)
		{
			if (material != null)
			{
				frame.Setup(material.ID, material.Level, material.LvEnchant, material.ultimate);
				// Marks the material in the unit window's list.
				unit.TurnOnSelectionOfTarget(material);
			}
			else
			{
				frame.Reset();
			}
		}
		
		UILabel label = GetControlComponent<UILabel>("labelDesc2Value", gameObject);
		if (label != null && target != null)
		{
			// The description is only filled in when the unit screen has a selected character.
			if (target.isMaxUltimate)
			{
				label.text = Localization.instance.Get("UI_LABEL_ULTIMATE_IS_MAX_DESC");
			}
			else
			{
				// The bonus shown is the per-step ability increase times the next count. With a
				// step of 5 and ultimate 1, the value is 5 × 2 = 10.
				label.text = string.Format(Localization.instance.Get("UI_LABEL_ULTIMATE_DESC"), 
				                           NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "characterUltimateEnchantAbilityUp") * (target.ultimate + 1));
			}
		}

		GameObject btn = GetControlGameObject("btnUltimate", gameObject);
		if (btn != null)
		{
			label = GetControlComponent<UILabel>("labelGoldValue", btn);
			if (label != null)
			{
				label.text = Price.ToString();
			}
		}
		
		// Initialize does its setup once and then hands over to Idle, which only waits for the
		// next state change.
		ChangeState(State.Idle, false);
		while (IsNotChangedState)
		{
			yield return null;
		}
	}
	
	IEnumerator OnState_Idle()
	{
		while (IsNotChangedState)
		{
			yield return null;
		}		
	}
	
	void OnSelectMaterial(CharInfo info)
	{
		material = info;
		
		UICharacterFrameLow frame = GetControlComponent<UICharacterFrameLow>("CharacterFrame1", gameObject);
		if (frame != null)
		{
			if (material != null)
			{
				frame.Setup(material.ID, material.Level, material.LvEnchant, material.ultimate);
				unit.TurnOnSelectionOfTarget(material);
			}
			else
			{
				frame.Reset();
			}
		}
	}
	
	void OnClickUltimate(GameObject go)
	{
		if (target == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM", null, string.Empty);
			return;
		}
		
		if (target.isMaxUltimate)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_ULTIMATE_IS_MAX_DESC", "CONFIRM", null, string.Empty);
			return;
		}
		
		if (material == null)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_MATERIAL", "CONFIRM", null, string.Empty);
			return;
		}
		
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_LABEL_ULTIMATE_COMFIRM_DESC", "NO", "YES", 
				MessageBoxCallback_Ultimate, string.Empty);
	}
	
	void MessageBoxCallback_Ultimate(int buttonIndex, string data)
	{
		// Index 1 is the second button, "YES", because the buttons are passed as "NO" then "YES".
		if (buttonIndex == 1)
		{
			NetworkManager.Instance.Call(NetworkCallback_Ultimate, "CharacterService.ultimateEnchant", 
				new object[]
				{
					target.Key,
					material.Key,
				});
		}
	}
	
	void NetworkCallback_Ultimate(Hashtable data)
	{
		// Numbers in the reply are unboxed as long before being narrowed to int or uint.
		Root.Instance.UserInfo.Gold = (int)(long)data["gold"];
		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		
		Root.Instance.UserInfo.RemoveCharInfoByKey((uint)(long)data["materialKey"]);
		
		target.ultimate = (int)(long)data["ultimateCount"];				
		
		// Started by name, so it can also be stopped by name.
		StartCoroutine("Sequence");
	}
	
	IEnumerator Sequence()
	{
		GameObject sequence = GetControlGameObject("Sequence", gameObject);
		if (sequence != null)
		{
			sequence.SetActive(true);
			// Waits until the sequence object deactivates itself, then clears material and
			// re-enters Initialize to redraw the screen.
			while (sequence.activeSelf)
			{
				yield return null;
			}
			
			Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", SettingPrefs.Instance.CharacterListAlign, MessengerMode.DONT_REQUIRE_LISTENER);
			material = null;
			
			ChangeState(State.Initialize, false);
			
			// Frame 0 is set up again with the new count, and one frame is yielded so its star
			// children exist before the search.
			UICharacterFrameLow frame = GetControlComponent<UICharacterFrameLow>("CharacterFrame0", gameObject);
			if (frame != null)
			{
				if (target != null)
				{
					frame.Setup(target.ID, target.Level, target.LvEnchant, target.ultimate);
					
					yield return null;
					
					// 얻어온 별 슬롯 위치에 이펙트 출력
					if (frame.listEnchant != null && frame.listEnchant.GetChildCount() > 0)
					{
						// The name is "Star0" plus the child count, so with 3 stars it looks for
						// "Star03". The flash effect is moved there and awaited until it
						// deactivates.
						Transform childStar = frame.listEnchant.transform.FindChild("Star0"+frame.listEnchant.GetChildCount());
						if (childStar != null)
						{
							GameObject effFlashBeam = GetControlGameObject("EffFlashBeam", gameObject);
							if (effFlashBeam != null)
							{
								effFlashBeam.transform.position = childStar.position;
								effFlashBeam.SetActive(true);
								while (effFlashBeam.activeSelf)
								{
									yield return null;
								}
							}
						}
					}
				}
				else
				{
					frame.Reset();
				}
			}
		}
		yield return null;
	}
}
