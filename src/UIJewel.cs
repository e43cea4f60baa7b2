/*
 * Drives the jewel socketing window with a small state machine. Once Start has run, it picks the
 * character and equipment slot, either from the open character detail window or from saved data
 * after a window restore, and then draws the Lobby view. The Lobby refresh takes a bit-flag word
 * that chooses which parts to redraw: the equipment board, the sockets and selected jewel, or the
 * jewel inventory list. Click handlers change the selected slot or socket and re-run the refresh
 * with narrower flags, or open confirmation boxes that hand data to JewelDef callbacks. The
 * selected equipment and jewel are never stored; they are recomputed from the character and two
 * indices.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIJewel : FSM<UIJewel.State>
{
	public enum State { Branch, Navi, Idle, Max }

	/// <summary>
	/// Snapshot held by the window manager so the same character, slot and socket can be selected
	/// again after the window is restored.
	/// </summary>
	private class saveData
	{
		public uint characterKey;
		public int equipmentSlotIndex;
		public int jewelSocketIndex;
	}

	public XSUIState uiViewState;
	XSUIDraggablePanelInventory inventory_Jewels;
	List<InvenItem> jewels;
	/// <summary>
	/// Max means no restore is pending; Navi tells the Branch state to keep the restored selection.
	/// </summary>
	State RestoreState = State.Max;

	public CharInfo character { get; private set; }
	public int equipmentSlotIndex { get; private set; }
	/// <summary>
	/// Recomputed on each read from the character and slot index, so it follows any change to
	/// either.
	/// </summary>
	public EquipItem currentEquipment
	{
		get
		{
			if (character != null)
			{
				return character.GetEquipItemBySlotNo(equipmentSlotIndex);
			}
			return null;
		}
	}
	public int jewelSocketIndex { get; private set; }
	/// <summary>
	/// Null when there is no equipment or when the selected socket is empty.
	/// </summary>
	public JewelItem currentJewel
	{
		get
		{
			EquipItem equip = currentEquipment;
			if (equip != null)
			{
				return equip.GetJewel(jewelSocketIndex);
			}
			return null;
		}
	}

	private void OnSaveWindow(UIWindowManager.saveUIWindow w)
	{
		saveData data = new saveData();
		// A missing character is saved as key 0.
		data.characterKey = character == null ? 0 : character.Key;
		data.equipmentSlotIndex = equipmentSlotIndex;
		data.jewelSocketIndex = jewelSocketIndex;

		w.data = data;
	}

	private void OnRestoreWindow(UIWindowManager.saveUIWindow w)
	{
		saveData data = (saveData)w.data;
		character = Root.Instance.UserInfo.GetCharInfoByKey(data.characterKey);
		equipmentSlotIndex = data.equipmentSlotIndex;
		jewelSocketIndex = data.jewelSocketIndex;
		// Makes OnState_Branch skip reading the character detail window, so these restored values
		// are kept.
		RestoreState = State.Navi;
	}

	void Awake()
	{
		base.Awake();

		// Every view starts with an empty handler, so refresh calls never reach a null delegate.
		// The Lobby handler is then added to that delegate chain.
		for (int i = 0; i < (int)JewelDef.View.Max; ++i)
		{
			refresh_View[i] = Earlier_Refresh_View;
		}
		refresh_View[(int)JewelDef.View.Lobby] += Refresh_View_Lobby;
	}

	bool mStart;
	void Start()
	{
		// Registers this instance as the shared UI used by the JewelDef callbacks.
		JewelDef.CallBackBase.ui = this;

		// OnState_Branch waits for this flag, so the first refresh runs only after Start.
		mStart = true;
	}

	void Update()
	{
	}

	void OnEnable()
	{
		StartFSM();
	}

	void OnDisable()
	{
		// Clearing the cached jewel list forces a reload on the next inventory refresh.
		jewels = null;
		character = null;
		equipmentSlotIndex = 0;
		jewelSocketIndex = 0;

		RestoreState = State.Max;

		EndFSM();
	}

	void OnClickBack(GameObject go)
	{
		gameObject.SetActive(false);
	}

	IEnumerator OnState_Branch()
	{
		while (!mStart) yield return null;

		// Unless a restore is pending, the character and slot come from the character detail
		// window, and the socket resets to 0.
		if (RestoreState != State.Navi)
		{
			UICharacterDetailInfo ui = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>("CharacterDetailInfo");
			if (ui != null)
			{
				character = ui.GetCharInfo();
				if (ui.uiItemEquip != null)
				{
					equipmentSlotIndex = ui.uiItemEquip.equipSlotIndex;
				}
				else
				{
					equipmentSlotIndex = 0;
				}
			}

			jewelSocketIndex = 0;
		}

		// With all bits set, the first Lobby draw refreshes every section and reloads the jewel
		// list.
		data_View[(int)JewelDef.View.Lobby] = uint.MaxValue;
		SetView(JewelDef.View.Lobby, true);

		ChangeState(State.Idle);
		while (IsNotChangedState) yield return null;
	}

	IEnumerator OnState_Idle()
	{
		while (IsNotChangedState) yield return null;
	}

	JewelDef.View currentView = JewelDef.View.Max;
	private delegate void _Refresh(GameObject go, object data);
	_Refresh[] refresh_View = new _Refresh[(int)JewelDef.View.Max];
	object[] data_View = new object[(int)JewelDef.View.Max];
	DateTime[] receiveTime_view = new DateTime[(int)JewelDef.View.Max];
	/// <summary>
	/// Activates the matching child of uiViewState and runs that view's refresh with the data last
	/// stored for it. Force redraws even the current view, and a forced Max is mapped to Lobby.
	/// </summary>
	void SetView(JewelDef.View view, bool force = false)
	{
		if (currentView != view || force)
		{
			JewelDef.View prevView = currentView;

			if (force && view == JewelDef.View.Max)
			{
				view = JewelDef.View.Lobby;
			}

			currentView = view;

			GameObject goView = uiViewState.SetActive(view.ToString());

			if (TimeHelper.GetDiffTimeFromCurrentTime(receiveTime_view[(int)view]).TotalSeconds > 1 || force)
			{
				refresh_View[(int)view](goView, data_View[(int)view]);
			}
			else
			{
				refresh_View[(int)view](goView, data_View[(int)view]);
			}
		}
	}
	public void Validate()
	{
		if ((int)currentView >= 0 && (int)currentView < (int)JewelDef.View.Max)
			refresh_View[(int)currentView](uiViewState.GetActive(), data_View[(int)currentView]);
	}
	/// <summary>
	/// Stores the data as the view's latest and refreshes the child of uiViewState named after the
	/// view, whether or not that view is active.
	/// </summary>
	public void Validate(int view, object data)
	{
		if (view >= 0 && view < (int)JewelDef.View.Max)
		{
			data_View[view] = data;

			if (refresh_View[view] != null)
			{
				refresh_View[view](uiViewState.transform.FindChild(((JewelDef.View)view).ToString()).gameObject, data);
			}
		}
	}
	void Earlier_Refresh_View(GameObject go, object data)
	{

	}
	/// <summary>
	/// Flag bits: 1 redraws the character header and equipment board; 2 redraws the socket frames,
	/// jewel name, stats and unsocket button; 4 rebuilds the inventory list; 8 also reloads and
	/// resorts it; 16 also scrolls it back to the top. For example, 6 redraws the sockets and the
	/// inventory from the cached list.
	/// </summary>
	void Refresh_View_Lobby(GameObject go, object data)
	{
		uint flag = (uint)data;

		// 장비 정보
		if ((flag & 1) > 0)
		{
			GameObject goEquipment = GetControlGameObject("Equipment", go);
			if (goEquipment != null)
			{
				GameObject goChar = GetControlGameObject("Character", go);
				if (goChar != null)
				{
					UILabel label = this.GetControlComponent<UILabel>("labelTitle", goEquipment);
					if (label != null)
					{
						label.text = character == null ? string.Empty : character.Name;
					}

					UICharacterFrameLow _low = this.GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", goEquipment);
					if (_low != null)
					{
						if (character != null)
						{
							_low.Setup(character.ID, character.Level, character.LvEnchant, character.ultimate, null, false);
						}
						else
						{
							_low.Reset();
						}
					}
				}

				// Without a character no grade is met, so every slot stays hidden.
				EGrade grade = character == null ? EGrade.None : character.GetGrade();
				// Minimum character grade for each board slot, indexed by slot number. Slots past
				// the end of the table stay hidden.
				EGrade[] reqGrade = {
										   EGrade.D, 
										   EGrade.D,
										   EGrade.D,
										   EGrade.S,
										   EGrade.SS,
										   EGrade.SSS,
									   };
				// 보드
				string[] strType = { "Basic", "Extension" };
				for (int i = 0, iMax = strType.Length; i < iMax; ++i)
				{
					goChar = GetControlGameObject(strType[i], goEquipment);
					if (goChar != null)
					{
						Transform trans = goChar.transform;
						for (int j = 0, jMax = trans.childCount; j < jMax; ++j)
						{
							Transform child = trans.GetChild(j);
							// The slot number is the group index times the group's child count
							// plus the child index. With three children per group, Extension child
							// 1 is slot 4 and needs grade SS.
							int reqIdx = (i * jMax) + (j);
							child.gameObject.SetActive(reqIdx < reqGrade.Length && grade >= reqGrade[reqIdx]);
							if (child.gameObject.activeSelf)
							{
								UIItemFrame _frame = child.GetComponent<UIItemFrame>();
								if (_frame != null)
								{
									EquipItem item = null;
									if (character != null)
									{
										item = character.GetEquipItemBySlotNo(reqIdx);
									}

									if (item != null)
									{
										_frame.Setup(item);
									}
									else
									{
										// Empty Extension slots show as Locked until the character
										// has opened them; empty Basic slots show as Normal.
										_frame.Reset((strType[i] == "Extension" ? (character.IsOpenEquipmentSlot(reqIdx) == false ? UIItemFrame.EStateCurrent.Locked : UIItemFrame.EStateCurrent.Normal) : UIItemFrame.EStateCurrent.Normal));
									}

									// 선택여부
									if (equipmentSlotIndex == reqIdx)
									{
										UICheckbox _check = _frame.GetComponent<UICheckbox>();
										if (_check != null)
										{
											// optionCanBeNone is raised only while the selected
											// frame is checked, then set back to its prior value.
											bool oldVal = _check.optionCanBeNone;
											_check.optionCanBeNone = true;
											_check.isChecked = true;
											_check.optionCanBeNone = oldVal;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		if ((flag & 2) > 0)
		{
			EquipItem equip = currentEquipment;

			GameObject goJewel = GetControlGameObject("Jewel", go);
			if (goJewel != null)
			{
				GameObject goWork = GetControlGameObject("Socket", goJewel);
				if (goWork != null)
				{
					Transform trans = goWork.transform;
					for (int i = 0, iMax = trans.childCount; i < iMax; ++i)
					{
						Transform child = trans.GetChild(i);
						UIItemFrame _frame = child.GetComponent<UIItemFrame>();
						if (_frame != null)
						{
							JewelItem jewel = null;
							if (equip != null)
							{
								// Socket frames are matched to socket indices by child order.
								jewel = equip.GetJewel(i);
							}

							if (jewel != null)
							{
								_frame.Setup(jewel);
							}
							else
							{
								_frame.Reset(UIItemFrame.EStateCurrent.Normal);
							}

							// 선택여부
							if (jewelSocketIndex == i)
							{
								UICheckbox _check = _frame.GetComponent<UICheckbox>();
								if (_check != null)
								{
									bool oldVal = _check.optionCanBeNone;
									_check.optionCanBeNone = true;
									_check.isChecked = true;
									_check.optionCanBeNone = oldVal;
								}
							}
						}
					}
				}

				// The jewel in the selected socket drives the name label, the stat rows and
				// whether the unsocket button shows.
				JewelItem jewel_ = null;
				if (equip != null)
				{
					jewel_ = equip.GetJewel(jewelSocketIndex);
				}

				UILabel label = this.GetControlComponent<UILabel>("labelName", goJewel);
				if (label != null)
				{
					label.text = (jewel_ == null ? string.Empty : jewel_.ColorName);
				}

				UIItemStat _stat = this.GetControlComponent<UIItemStat>("Stat", goJewel);
				if (_stat != null)
				{
					if (jewel_ != null)
					{
						_stat.Setup(jewel_);
					}
					else
					{
						_stat.Reset();
					}

					goWork = GetControlGameObject("Func", go);
					if (goWork != null)
					{
						GameObject go_ = GetControlGameObject("btnUnSocket", goWork);
						if (go_ != null)
						{
							go_.SetActive(jewel_ == null ? false : true);
						}
					}
				}
			}
		}

		if ((flag & (4 | 8 | 16)) > 0)
		{
			GameObject goInventory = GetControlGameObject("Inventory", go);
			// The list component is looked up once and then cached.
			if (inventory_Jewels == null)
			{
				inventory_Jewels = this.GetControlComponent<XSUIDraggablePanelInventory>("List", goInventory);
			}

			if (inventory_Jewels != null)
			{
				if (jewels == null || (flag & 8) > 0)
				{
					jewels = Root.Instance.UserInfo.GetJewelItemList();

					// Sorted by type ascending, then by grade descending within a type.
					jewels.Sort((x, y) =>
					{
						if (x.GetTYPE() != y.GetTYPE()) return (int)(x.GetTYPE() - y.GetTYPE());
						return (int)(y.GetGRADE() - x.GetGRADE());
					});
				}

				JewelItem jewel = currentJewel;

				inventory_Jewels.BuildInventory(jewels.Count, (XSUIDraggablePanelInventory.Line line) =>
				{
					List<InvenItem> list = (List<InvenItem>)line.data;
					for (int i = 0; i < line.go.Length; ++i)
					{
						int itemIdx = line.idx * line.go.Length + i;
						if (itemIdx < list.Count)
						{
							line.go[i].SetActive(true);
							line.go[i].name = itemIdx.ToString();

							JewelItem item = list[itemIdx] as JewelItem;
							DataEquipment itemData = item.data;

							UILabel label = this.GetControlComponent<UILabel>("labelTitle", line.go[i]);
							if (label != null)
							{
								label.text = item.ColorName;
							}

							label = this.GetControlComponent<UILabel>("labelDesc", line.go[i]);
							if (label != null)
							{
								EquipItem equip = currentEquipment;
								// A gain shows only when the jewel's first stat type matches the
								// equipment's first stat type. If a jewel of the same type is
								// already socketed, its value is subtracted, so 50 against a
								// socketed 30 shows 20.
								if (equip != null && equip.StatTypes[0] == item.StatTypes[0])
								{
									float fValue = item.StatValues[0];
									if (jewel != null && item.GetTYPE() == jewel.GetTYPE())
									{
										fValue -= jewel.StatValues[0];
									}
									label.text = StatHelper.statToString(fValue, (EAppliableStat)itemData.GetAPPLY_STAT(0), true);
									UIManager.BeginLabelAlpha(label.gameObject, label.color);
								}
								else
								{
									label.text = string.Empty;
								}
							}

							UIItemFrame _frame = this.GetControlComponent<UIItemFrame>("Jewel", line.go[i]);
							if (_frame != null)
							{
								item.SetUI(_frame);
							}

							UIItemStat _stat = this.GetControlComponent<UIItemStat>("Stat", line.go[i]);
							if (_stat != null)
							{
								_stat.Setup(item);
							}

							UIGrid _grid = this.GetControlComponent<UIGrid>("Func", line.go[i]);
							if (_grid != null)
							{
								GameObject go_ = GetControlGameObject("btnUpgrade", line.go[i]);
								if (go_ != null)
								{
									// The upgrade button is grayed out when the jewel definition
									// has no upgrade item.
									UIManager.Lock(go_, itemData.GetUPGRADE_ITEM_ID() == null, UIManager.LockStyle.Gray);
								}
							}
						}
						else
						{
							line.go[i].SetActive(false);
						}
					}
				}
				, gameObject, () =>
				{
					// Runs after the build; only flag 16 resets the scroll position.
					if ((flag & 16) > 0)
					{
						inventory_Jewels.ResetPosition_V2(0);
					}
				}
				, jewels);
			}
		}
	}

	void OnClickEquipment(GameObject go)
	{
		int iSelect = -1;
		if (int.TryParse(go.name, out iSelect))
		{
			Transform parent = go.transform.parent;
			if (parent != null && parent.name == "Extension")
			{
				// Extension frames are numbered from 0, so adding 3 places them after the three
				// Basic slots, matching the board's slot numbering.
				iSelect += 3;
			}

			if (equipmentSlotIndex != iSelect)
			{
				equipmentSlotIndex = iSelect;
				// Choosing a new slot resets the socket to 0. Flags 2|4 redraw the sockets and the
				// inventory without reloading the list.
				jewelSocketIndex = 0;

				uint flag = 2 | 4;
				Validate((int)JewelDef.View.Lobby, flag);
			}
		}
	}

	void OnClickJewel(GameObject go)
	{
		int iSelect = -1;
		if (int.TryParse(go.name, out iSelect))
		{
			if (jewelSocketIndex != iSelect)
			{
				jewelSocketIndex = iSelect;

				uint flag = 2 | 4;
				Validate((int)JewelDef.View.Lobby, flag);
			}
		}
	}

	void OnClickSocket(GameObject go)
	{
		int idx = 0;
		// The item index is read from the name given to the inventory cell three parents up, then
		// bounded by the cached list.
		if (int.TryParse(go.transform.parent.parent.parent.name, out idx) && idx < jewels.Count)
		{
			EquipItem equip = currentEquipment;
			if (equip != null)
			{
				JewelItem jewel = jewels[idx] as JewelItem;
				DataEquipment data = jewel.data;
				// Grade 1 jewels use the plain name; other grades use the colored name.
				string name = (data.GetGRADE() == 1 ? data.GetNAME() : jewel.ColorName);
				// A jewel may only go into equipment whose type equals its socketPair; otherwise
				// an error box is shown.
				if ((uint)jewel.socketPair == equip.GetTYPE())
				{
					JewelItem equipJewel = currentJewel;
					string message = string.Empty;

					if (equipJewel != null)
					{
						string nameEquipJewel = (equipJewel.GetGRADE() == 1 ? equipJewel.GetNAME() : equipJewel.ColorName);

						// 보석 아이템은 이미 %s 이(가) 장착되어 있습니다. 바꾸시겠습니까?
						message = string.Format(Localization.instance.Get("UI_LABEL_JEWEL_SOCKET_EXIST_DESC"), nameEquipJewel, name);
					}
					else
					{
						// %s 장착하시겠습니까?
						message = string.Format(Localization.instance.Get("UI_LABEL_JEWEL_SOCKET_DESC"), name);
					}

					// The jewel id string is passed as data to the SocketWarning callback.
					MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("CONFIRM")
															, message
															, Localization.instance.Get("NO")
															, Localization.instance.Get("YES")
															, JewelDef.MessageBoxCallback.SocketWarning
															, jewel.id.ToString()
															);
				}
				else
				{
					// 착용할 수 없는 장비입니다.
					MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_JEWEL_SOCKET_MATCH", "ALERT");
				}
			}
			else
			{
				// 보석 아이템 장착 불가.\n 선택된 장비 아이템이 없습니다.
				MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "UI_LABEL_JEWEL_SOCKET_NOTEXIST_EQUIPMENT_ERROR", "ALERT");
			}
		}
	}

	void OnClickUpgrade(GameObject go)
	{
		int idx = 0;
		if (int.TryParse(go.transform.parent.parent.parent.name, out idx)  && idx < jewels.Count)
		{
			JewelItem jewel = jewels[idx] as JewelItem;
			DataEquipment data = jewel.data;
			if (data.GetUPGRADE_ITEM_ID() != null)
			{
				// Opens crafting for the upgrade item. When crafting finishes, the inventory is
				// reloaded and scrolled to the top (8|16), and the consumable tab is rebuilt.
				Messenger<uint, UIMaterialCraft.CallbackFinishCraft>.Broadcast("OnShowAllCraft", data.GetUPGRADE_ITEM_ID().GetID(), delegate()
				{
					uint flag = 8 | 16;
					Validate((int)JewelDef.View.Lobby, flag);

					//소모아이템 UI갱신
					Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", UIItemInventory.Tab.Consume, true, MessengerMode.DONT_REQUIRE_LISTENER);
				}, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}
	}

	void OnClickUnSocket(GameObject go)
	{
		EquipItem equip = currentEquipment;
		if (equip != null)
		{
			JewelItem jewel = currentJewel;
			if (jewel != null)
			{
				// %s 를 장착해제 하시겠습니까?
				ArrayList arrUnEquipSocketPrice = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("prices", "unEquipSocket");
				// The unsocket cost is the entry of the server price list indexed by the jewel's
				// grade.
				int unEquipSocketPrice = int.Parse(arrUnEquipSocketPrice[(int)jewel.GetGRADE()].ToString());

				// The cost is wrapped in the gold-colored format before it goes into the
				// confirmation text, and the plain number is passed as data to the UnSocketWarning
				// callback.
				string message = string.Format(Localization.instance.Get("MSG_GOLD_COLOR"), unEquipSocketPrice + " " + Localization.instance.Get("MSG_GOLD"));
				message = string.Format(Localization.instance.Get("UI_LABEL_JEWEL_UNSOCKET_DESC"), message);
				MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("CONFIRM")
											  , message
											  , Localization.instance.Get("NO")
											  , Localization.instance.Get("YES")
											  , JewelDef.MessageBoxCallback.UnSocketWarning
											  , unEquipSocketPrice.ToString()
											  );
			}
		}
	}
}
