/*
 * Shows the hero attendance event: a row of daily reward slots for the current event, marked past,
 * today or upcoming, plus portraits of the characters rewarded by the current and next events.
 * OnEnable copies the event IDs and day count from the user info and rebuilds the whole view
 * through Refresh, so the panel reflects the data as it stood when last enabled. On close, it
 * opens the attendance check window when that check is still pending. The static ShowDescription
 * runs from outside the panel and shows a lobby notice once per user key while heroEventCount is
 * below 2.
 */
using System;
using UnityEngine;

public class UIHeroEvent : UIManager
{
	/// <summary>
	/// Event IDs and the zero-based index of today's slot, filled from user info in OnEnable; the
	/// initial -1 matches no slot, so every slot would read NextDay.
	/// </summary>
	private uint eventID = 0;
	private uint nextEventID = 0;
	private int todayIndex = -1;
	/// <summary>
	/// Highlight effect, moved onto today's slot in Refresh.
	/// </summary>
	private GameObject eff_selection = null;

	void Awake()
	{
		base.Awake();
		eff_selection = GetControlGameObject("Eff_Selection", gameObject);
	}

	void Start ()
	{
	}

	private void OnEnable()
	{
		eventID = (uint)Root.Instance.UserInfo.heroEventID;
		nextEventID = (uint)Root.Instance.UserInfo.nextHeroEventID;
		// heroEventCount is treated as 1-based, so a count of 3 makes slot index 2 today.
		todayIndex = Root.Instance.UserInfo.heroEventCount - 1;
		Refresh();
		RefreshLabels();
	}

	void OnDisable()
	{
		// Opens the attendance check window after this panel closes when that check is still
		// flagged.
		if (Root.Instance.UserInfo.IsAttendanceCheck)
		{
			UIWindowManager.Instance.OnShowUIWindow("AttendanceCheck", true);
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Rebuilds the reward slots and both portraits from eventID, nextEventID and todayIndex. Old
	/// portrait children are destroyed first, so running it on every enable does not stack prefabs.
	/// </summary>
	private void Refresh()
	{
		DataHeroEvent event_data = DataHeroEvent.GetByID(eventID);

		GameObject reward_list = GetControlGameObject("list", gameObject);
		if (reward_list != null)
		{
			// There is one child of list per day. Children beyond the event's reward count are
			// hidden, and all of them are hidden when the event is missing.
			for (int i = 0; i < reward_list.transform.childCount; ++i)
			{
				Transform child = reward_list.transform.GetChild(i);
				if (event_data != null && i < event_data.GetREWARD_TYPECount())
				{
					child.gameObject.SetActive(true);

					UILabel labelToday = GetControlComponent<UILabel>("labelToday", child.gameObject);
					if (labelToday != null)
					{
						labelToday.text = (i + 1).ToString() + "day";
					}

					XSUIState state = GetControlComponent<XSUIState>("State", child.gameObject); // 지난날, 오늘, 다음날
					if (state != null)
					{
						// With todayIndex 2, slots 0 and 1 show PastDay, slot 2 shows ToDay and
						// slots 3 onward show NextDay.
						state.SetActive((i == todayIndex) ? "ToDay" : ((i <= todayIndex) ? "PastDay" : "NextDay"));
					}

					if (i == todayIndex)
					{
						// The effect takes the slot's world position, then its local z is set to
						// -30 while x and y stay those of the slot.
						eff_selection.transform.position = child.position;
						Vector3 pos = eff_selection.transform.localPosition;
						pos.z = -30.0f;
						eff_selection.transform.localPosition = pos;
					}

					XSUIState reward_type = GetControlComponent<XSUIState>("RewardType", child.gameObject);
					// Character and equipment reward values hold a single numeric ID; a value that
					// does not parse leaves the frame untouched.
					if (event_data.GetREWARD_TYPE(i) == (uint)EGoodsType.Character)
					{
						if (reward_type != null)
						{
							reward_type.SetActive("CharacterFrameLow");
						}
						UICharacterFrameLow frame = reward_type.GetActive().GetComponent<UICharacterFrameLow>();
						uint actor_id = 0;
						if (uint.TryParse(event_data.GetREWARD_VALUE(i), out actor_id))
						{
							DataActor actor = DataActor.GetByID(actor_id);
							if (actor != null && frame != null)
							{
								UIManagerHelper.SetCharacterFrameLowByID(frame.gameObject, actor.GetID(), false, false);
							}
						}
					}
					else if (event_data.GetREWARD_TYPE(i) == (uint)EGoodsType.Equipment)
					{
						if (reward_type != null)
						{
							reward_type.SetActive("ItemFrame");
						}
						UIItemFrame frame = reward_type.GetActive().GetComponent<UIItemFrame>();
						uint equip_id = 0;
						if (uint.TryParse(event_data.GetREWARD_VALUE(i), out equip_id))
						{
							DataEquipment equip = DataEquipment.GetByID(equip_id);
							if (equip != null && frame != null)
							{
								// Equipment rewards always show a count of 1.
								UIManagerHelper.SetItemFrame(frame.gameObject, equip.GetID(), 1, false);
							}
						}
					}
					else if (event_data.GetREWARD_TYPE(i) == (uint)EGoodsType.Material)
					{
						if (reward_type != null)
						{
							reward_type.SetActive("ItemFrame");
						}
						UIItemFrame frame = reward_type.GetActive().GetComponent<UIItemFrame>();
						uint material_id = 0;
						// Material values hold "id,count": for example "5001,3" shows material
						// 5001 with count 3. The count is read with int.Parse, so it must be
						// present and numeric.
						string[] ss = event_data.GetREWARD_VALUE(i).Split(new char[]{','});
						if (uint.TryParse(ss[0], out material_id))
						{
							DataMaterial material = DataMaterial.GetByID(material_id);
							if (material != null && frame != null)
							{
								UIManagerHelper.SetItemFrame(frame.gameObject, material.GetID(), int.Parse(ss[1]), false);
							}
						}
					}
					else if (event_data.GetREWARD_TYPE(i) == (uint)EGoodsType.None)
					{
						if (reward_type != null)
						{
							reward_type.SetActive("None");
						}
					}
				}
				else
				{
					child.gameObject.SetActive(false);
				}
			}
		}

		GameObject portrait = GetControlGameObject("Portrait", gameObject);
		if (portrait != null)
		{
			// Index 0 is the current event with sprites in white, and index 1 is the next event
			// with all sprites tinted black. The three arrays must stay the same length.
			string[] go_names = new string[]{"imgCurrent", "imgNext"};
			uint[] ids = new uint[]{eventID, nextEventID};
			Color[] colors = new Color[]{Color.white, Color.black};
			for (int i = 0; i < go_names.Length; ++i)
			{
				GameObject image = GetControlGameObject(go_names[i], portrait);
				if (image != null)
				{
					GameObjectHelper.DestroyAllChild(image);
					// An empty name hides the image's parent, so an event without a character
					// reward shows no portrait slot.
					string actor_name = GetLastActorEnumIDOfEvent(ids[i]);
					if (image.transform.parent != null)
					{
						image.transform.parent.gameObject.SetActive(string.IsNullOrEmpty(actor_name) == false);
					}
					if (string.IsNullOrEmpty(actor_name) == false)
					{
						DataActor actor = DataActor.GetByEnumID(actor_name);
						if (actor != null)
						{
							if (i == 0)
							{
								// Only the current event's portrait gets a name label.
								UILabel label = GetControlComponent<UILabel>("labelCurrent", portrait);
								if (label != null)
								{
									label.text = actor.GetNAME();
								}
							}

							string prefabname = actor.GetPORTRAIT_NAME();
							if (string.IsNullOrEmpty(prefabname) == false)
							{
								// The prefab's layers are set to LobbyUI, then it is parented
								// under the image at the local origin with unit scale.
								GameObject ga = ResourceHelper.Load("Prefab/UI/" + prefabname) as GameObject;
								if (ga != null)
								{
									GameObjectHelper.ChangeLayersRecursively(ga, "LobbyUI");
									ga.transform.parent = image.transform;
									ga.transform.localPosition = Vector3.zero;
									ga.transform.localScale = Vector3.one;
									UISprite[] spriteArray = ga.GetComponentsInChildren<UISprite>(true);
									foreach (UISprite s in spriteArray)
									{
										s.color = colors[i];
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Scans every reward and returns the enum ID of the last Character reward whose value parses
	/// as an ID. It returns an empty string when there is no such reward or the event is missing.
	/// </summary>
	public static string GetLastActorEnumIDOfEvent(uint event_id)
	{
		string actor_enum_id = string.Empty;
		DataHeroEvent event_data = DataHeroEvent.GetByID(event_id);
		if (event_data != null)
		{
			for (int i = 0; i < event_data.GetREWARD_TYPECount(); ++i)
			{
				if (event_data.GetREWARD_TYPE(i) == (uint)EGoodsType.Character)
				{
					uint actor_id = 0;
					if (uint.TryParse(event_data.GetREWARD_VALUE(i), out actor_id))
					{
						actor_enum_id = DataActor.GetEnumIDByID(actor_id);
					}
				}
			}
		}

		return actor_enum_id;
	}

	/// <summary>
	/// Maps an actor enum ID prefix to a portrait name, and the first matching prefix wins. Unknown
	/// or empty IDs give an empty string.
	/// </summary>
	private string DataActor2PortraitName(string enumID)
	{
		if (!string.IsNullOrEmpty(enumID))
		{
			if (enumID.StartsWith("HUMAN_XIAKHAN"))
			{
				return "SiakanTop";
			}
			else if (enumID.StartsWith("ELF_BATHORY"))
			{
				return "BasoriTop";
			}
			else if (enumID.StartsWith("HUMAN_RACHEL"))
			{
				return "RachelTop";
			}
			else if (enumID.StartsWith("HUMAN_RERA"))
			{
				return "ReraTop";
			}
			else if (enumID.StartsWith("HUMAN_BARAKA"))
			{
				return "BarakaTop";
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Shows the lobby hero event notice once per user key on this device, and only while
	/// heroEventCount is below 2.
	/// </summary>
	public static void ShowDescription()
	{
		int index = Root.Instance.UserInfo.heroEventCount - 1;
		if (index < 1)
		{
			string tempString = PlayerPrefs.GetString("TempHeroEvent", string.Empty);
			// TempHeroEvent holds the keys already shown, joined with ';'. For example, an empty
			// value becomes "12" for key 12, and a later key 34 makes it "12;34".
			if (Array.IndexOf(tempString.Split(';'), Root.Instance.UserInfo.Key.ToString()) < 0)
			{
				if (tempString.Length > 0)
					tempString += ";";
				tempString += Root.Instance.UserInfo.Key.ToString();
				// The key is saved before the notice is filled, so it counts as shown even if the
				// event data below is missing.
				PlayerPrefs.SetString("TempHeroEvent", tempString);

				UILobbyMain _lobby_main = Root.Instance.GetUIManager("LobbyMain").GetComponent<UILobbyMain>();
				if (_lobby_main != null)
				{
					GameObject ui = _lobby_main.goTempHeroEvent;
					ui.SetActive(true);

					DataHeroEvent event_data = DataHeroEvent.GetByID((uint)Root.Instance.UserInfo.heroEventID);
					// The notice gets a character frame and description only when the second
					// reward (index 1) is a Character.
					if (event_data != null && event_data.GetREWARD_TYPECount() > 1 && event_data.GetREWARD_TYPE(1) == (uint) EGoodsType.Character)
					{
						uint actor_id = 0;
						if (uint.TryParse(event_data.GetREWARD_VALUE(1), out actor_id))
						{
							DataActor actor = DataActor.GetByID(actor_id);
							if (actor != null)
							{
								UICharacterFrameMid frame = _lobby_main.GetControlComponent<UICharacterFrameMid>("Frame", ui);
								if (frame != null)
								{
									frame.SetCharacterID((int) actor_id);
								}
								UILabel label_desc = _lobby_main.GetControlComponent<UILabel>("labelDesc", ui);
								if (label_desc != null)
								{
									// The localized format string receives the grade enum name
									// first and the actor name second.
									label_desc.text = string.Format(Localization.instance.Get("UI_HERO_EVENT_SUB_DESC"), ((EGrade)actor.GetGRADE()).ToString(), actor.GetNAME());
								}
							}
						}
					}
				}
			}
		}
	}
}
