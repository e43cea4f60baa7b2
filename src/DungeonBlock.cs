/*
 * Places one block of a dungeon grid and drives how it looks and reacts. The block loads a tile
 * prefab chosen by its shape and an optional prop prefab, and indexes their "Trigger" children by
 * name so they can be played as animations for showing, hiding, touchability and one-shot prop
 * actions. Init must run before any other call: it creates the five-state machine and the trigger
 * and collision arrays that RefreshShape and InitBlockTriggers fill. Events arrive through
 * HandleMessage and go to the current state. ActiveState hands them to the enter, leave, click and
 * near-block handlers, which call back into DungeonSystem and broadcast Messenger events. Two
 * static counters, shared by every block, pair each batch of show or hide animations with one
 * start and one end broadcast.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;


[System.Serializable]
[AddComponentMenu("Renvanix/Game/DungeonBlock")]
/// <summary>
/// Dungeon block.
/// </summary>
public class DungeonBlock : BaseObject {
	#region 내부전용 데이터
	public Vector3Serializer pos;
	public Vector3Serializer rot;
	public Vector3Serializer scale;
	public Vector3Serializer propRot;
	// common data
	public int ID;
	public int FloorNo;
	public int X;
	public int Y;
	public EBlockType BlockType;
	public EBlockShape BlockShape;
	public EBlockProp BlockProp;
	public ESwitchType SwitchType;
	/// <summary>
	/// One flag per switch slot. GetIsHiddenBlock reports true as soon as any slot is set.
	/// </summary>
	public bool[] VisibleSwitch = new bool[mDefine.DUNGEON_MAX_SWITCH];

	public Color ambientColor = Color.white;

	// randomColor
	public bool isRandomColor;
	public Color minRandomColor = Color.white;
	public Color maxRandomColor = Color.white;

	/// <summary>
	/// Neighbour links, with one slot per possible link. Empty slots hold null, and every loop over
	/// this array skips them.
	/// </summary>
	public DungeonBlock[] linkedBlock = new DungeonBlock[mDefine.DUNGEON_MAX_LINK_BLOCK];

	// random block
	public ERandomBlockType randomBlockType;

	// switch
	public bool[] settingSwitch = new bool[mDefine.DUNGEON_MAX_SWITCH];
	/// <summary>
	/// Current lever side of a Switching block. OnActiveDungeonProp flips it only when the lever
	/// animation actually started. ActiveState and RefreshSaveBlockInfo replay the matching side
	/// from it.
	/// </summary>
	public bool isSwitchOn;

	/// <summary>
	/// Not read in this class. The switch index is derived from settingSwitch or keyHiddenSwitch by
	/// GetSwitchIndex and GetSettingOnSwitchIndex.
	/// </summary>
	public int SwitchIndex;

	// door, switch, cross
	public bool[] switchArea = new bool[mDefine.DUNGEON_MAX_SWITCH];

	/// <summary>
	/// Key switches a Gate depends on. When randomSwitch is set, InitAllocBlockState may clear
	/// individual entries; GetIsKeySwitchGateBlock is true while any entry remains set.
	/// </summary>
	public bool[] keySwitch = new bool[mDefine.DUNGEON_MAX_SWITCH];
	/// <summary>
	/// Meaning depends on the block type: door open for a Gate, choice made for a Cross, prop
	/// consumed for item blocks, and "already rolled" for a hidden key block. IsMovable falls back
	/// to this value for types it does not list.
	/// </summary>
	public bool isOpened;

	// cross
	public DungeonBlock selectedBlock;

	// reward
	public string dropInfoID;

	// drop equipment
	[UnityEngine.SerializeField] public DropItem[] dropEquipItem;
	[UnityEngine.SerializeField] public DropMonsterGroup[] dropMonsterGroup;
	public int minValue;
	public int maxValue;

	// drop gold
	public DropGold[] dropGold;

	// portal
	public DungeonBlock LinkedPortalBlock;
	public int portalGroup;
	public bool randomPortal;

	// dispose
	public DungeonBlock OpenRootBlock;

	// open
	public DungeonBlock forceCloseBlock;

	public bool randomSwitch;

	// companion
	public DropCharacter[] dropCharacter;

	// skill item
	public DropItem[] skillItem;

	// disarm
	public DungeonBlock clearTriggerBlock;

	// cross
	public bool[] isSelectBlock = new bool[mDefine.DUNGEON_MAX_LINK_BLOCK];
	#endregion

	/// <summary>
	/// Block chosen at a Cross. OnOpenCrossBlockState sets it, and OnLeaveNearBlockEvent treats a
	/// value of zero or less as "nothing chosen yet".
	/// </summary>
	public int selectedBlockID;

	/// <summary>
	/// Marks a Blank block that may reveal a key switch on first entry. keyHiddenSwitch picks the
	/// slot, and findHiddenRate is the chance handed to MathHelper.IsPercentChanceByFloat.
	/// </summary>
	public bool isHiddenKeyBlock;
	public bool[] keyHiddenSwitch = new bool[mDefine.DUNGEON_MAX_SWITCH];
	public float findHiddenRate;

	#region Block Visual Set
	/// <summary>
	/// Slot 0 comes from the tile prefab and slot 1 from the prop prefab. The same tile-then-prop
	/// split holds for triggerEnable, collision and the tile/prop dictionaries below.
	/// </summary>
	protected GameObject[] trigger;
	protected GameObject[] triggerEnable;
	protected GameObject triggerActive;

	/// <summary>
	/// Each dictionary maps a child object's name to the object. Lookups use an enum member's
	/// ToString, so the child names must spell the enum members exactly.
	/// </summary>
	Dictionary<string, GameObject> dicTileTrigger = new Dictionary<string, GameObject>();
	Dictionary<string, GameObject> dicEnableTileTrigger = new Dictionary<string, GameObject>();

	Dictionary<string, GameObject> dicPropTrigger = new Dictionary<string, GameObject>();
	Dictionary<string, GameObject> dicEnablePropTrigger = new Dictionary<string, GameObject>();
	Dictionary<string, GameObject> dicActivePropTrigger = new Dictionary<string, GameObject>();

	/// <summary>
	/// Filled by RefreshShape with the tile "Collision" child first and the prop one second.
	/// SetCollisionActive indexes this array by the EBlockTriggerType value.
	/// </summary>
	protected GameObject[] collision;
	/// <summary>
	/// Stored by the most recent PlayActiveTrigger call. OnDisableActiveTrigger reads it to decide
	/// whether a finished prop animation sends events, so replays started with false stay silent.
	/// </summary>
	protected bool applyDisableTriggerEvent;

	/// <summary>
	/// The show trigger block count. 카운터가 0일때, Show Trigger Event를 보낸다.
	/// </summary>
	public static int showTriggerBlockCount;
	/// <summary>
	/// The hide trigger block count. 카운터가 0일때, Show Trigger Event를 보낸다.
	/// </summary>
	public static int hideTriggerBlockCount;
	#endregion Block Visual Set

	public string effectPoolName = "Dungeon";
	protected DungeonSystem dungeonSystem;
	public Transform myTrans;
	protected GameObject prefabTile;
	protected GameObject showBlockEffect;
	protected GameObject prefabProp;
	public Quaternion propRotation;
	protected GameObject shapeMesh;
	protected GameObject effClickHere;
	protected DungeonMonster dungeonMonster;
	protected Material mat;
	protected PathNode node = new PathNode();
	protected State<DungeonBlock>[] States;

	/// <summary>
	/// Becomes true on the first entry in ProcessEnterBlock and gates every one-time effect there.
	/// RefreshSaveBlockInfo restores it from a save, and the Cross prop action resets it.
	/// </summary>
	private bool isEntered;

	/// <summary>
	/// PlayEnableTrigger updates both values on every call, even when no child matches, so
	/// CurrEnableTrigger holds the last requested look rather than the last one shown.
	/// </summary>
	public EBlockEnableTrigger CurrEnableTrigger { get; set; }
	public EBlockEnableTrigger PrevEnableTrigger { get; set; }
	
	#region Block Trigger
	/// <summary>
	/// Rebuilds the name lookups after RefreshShape has loaded the prefabs. Both trigger slots are
	/// cleared first, so a missing prop leaves slot 1 null and the prop dictionaries empty.
	/// </summary>
	protected void InitBlockTriggers() {
		for (int i = 0; i < 2; ++i) {
			trigger[i] = null;
			triggerEnable[i] = null;
		}

		// find tile trigger
		Transform triggerTransform = prefabTile.transform.FindChild("Trigger");
		if (triggerTransform != null) {
			trigger[0] = triggerTransform.gameObject;
			triggerEnable[0] = trigger[0].transform.FindChild(EBlockTrigger.Enable.ToString()).gameObject;

			// Completion callbacks are wired only once a DungeonSystem is attached. A
			// Script_ObjectActiveSet that deactivates itself when finished reports to
			// OnDisableTrigger, which advances the state and the shared counters.
			if (dungeonSystem != null) {
				Script_ObjectActiveSet[] activeScripts = trigger[0].GetComponentsInChildren<Script_ObjectActiveSet>(true);
				foreach (Script_ObjectActiveSet activeScript in activeScripts) {
					if (activeScript.DisableAtFinish == false) {
						continue;
					}

					activeScript.listenerFinished = this.gameObject;
					activeScript.finishedFuncName = "OnDisableTrigger";
				}
				
				// A button-message child reports here only if it has no Script_ObjectActiveSet
				// already routing a finish listener. This keeps one animation from lowering the
				// counter twice.
				UIButtonActivateMessage[] buttonMessages = trigger[0].GetComponentsInChildren<UIButtonActivateMessage>(true);
				foreach (UIButtonActivateMessage buttonMessage in buttonMessages) {
					var script = buttonMessage.gameObject.GetComponent<Script_ObjectActiveSet>();
					if (script == null || script.listenerFinished == null) {
						buttonMessage.target = this.gameObject;
						buttonMessage.functionName = "OnDisableTrigger";
					}
				}
			}
		}

		// find prop trigger
		if (prefabProp != null) {
			triggerTransform = prefabProp.transform.FindChild("Trigger");
			if (triggerTransform != null) {
				trigger[1] = triggerTransform.gameObject;
				triggerEnable[1] = trigger[1].transform.FindChild(EBlockTrigger.Enable.ToString()).gameObject;

				// Only the prop can hold an "Active" group of one-shot animations. Its button
				// messages all report to OnDisableActiveTrigger, which applies the gameplay
				// result.
				var activeTrigger = trigger[1].transform.FindChild(EBlockTrigger.Active.ToString());
				if (activeTrigger != null) {
					triggerActive = activeTrigger.gameObject;
					UIButtonActivateMessage[] buttonMessages = triggerActive.GetComponentsInChildren<UIButtonActivateMessage>(true);
					foreach (UIButtonActivateMessage buttonMessage in buttonMessages) {
						buttonMessage.target = this.gameObject;
						buttonMessage.functionName = "OnDisableActiveTrigger";
					}
				}
			}
		}

		dicTileTrigger.Clear();
		dicPropTrigger.Clear();
		dicEnableTileTrigger.Clear();
		dicEnablePropTrigger.Clear();

		// Every direct child is indexed, including the Enable container itself. Duplicate child
		// names under one parent make Dictionary.Add throw.
		for (int i = 0; i < 2; ++i) {
			if (trigger[i] != null) {
				for (int j = 0; j < trigger[i].transform.childCount; ++j) {
					if (i == 0) {
						dicTileTrigger.Add(trigger[i].transform.GetChild(j).gameObject.name, trigger[i].transform.GetChild(j).gameObject);
					}
					else {
						dicPropTrigger.Add(trigger[i].transform.GetChild(j).gameObject.name, trigger[i].transform.GetChild(j).gameObject);
					}
				}
			}

			if (triggerEnable[i] != null) {
				for (int j = 0; j < triggerEnable[i].transform.childCount; ++j) {
					if (i == 0) {
						dicEnableTileTrigger.Add(triggerEnable[i].transform.GetChild(j).gameObject.name, triggerEnable[i].transform.GetChild(j).gameObject);
					}
					else {
						dicEnablePropTrigger.Add(triggerEnable[i].transform.GetChild(j).gameObject.name, triggerEnable[i].transform.GetChild(j).gameObject);
					}
				}
			}
		}

		dicActivePropTrigger.Clear();
		if (triggerActive != null) {
			for (int i = 0; i < triggerActive.transform.childCount; ++i) {
				dicActivePropTrigger.Add(triggerActive.transform.GetChild(i).gameObject.name, triggerActive.transform.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Does nothing when that slot has no Collision object, for example slot 1 on a block without a
	/// prop.
	/// </summary>
	public void SetCollisionActive(EBlockTriggerType type, bool isActive) {
		if (collision[(int)type] == null) {
			return;
		}

		collision[(int)type].SetActive(isActive);
	}

	/// <summary>
	/// Starts the Show or Hide animation on the tile, then on the prop. An animation already
	/// running is left alone, so a repeated call neither restarts it nor counts it twice.
	/// </summary>
	public void PlayStateTrigger(EBlockTrigger triggerState) {
		bool isPlayed = false;

		GameObject trigger = null;
		if (dicTileTrigger.TryGetValue(triggerState.ToString(), out trigger) == true) {
			if (trigger.activeSelf == false) {	// 이미 실행중인것은 제외

				// 타일의 모든 트리거 Off
				foreach (var objTrigger in dicTileTrigger) {
					objTrigger.Value.SetActive(false);
				}

				// 트리거 활성화
				trigger.SetActive(true);

				if (isPlayed == false) {
					if (triggerState == EBlockTrigger.Show) {
						Debug.Log("[PlayEnableTrigger] showTriggerBlockCount : " + showTriggerBlockCount + ", Name : " + name);
						// 딱 한번만 실행되는 트리거에는 걸리지 않지만, 미리 적용(사유 : ClearTrigger가 내부 트리거가 완료된 이후 종료되는데, 외부 타일의 트리거가
						// 중지된 이후의 이벤트에는 반응을 못 하기 때문.
						if (showTriggerBlockCount == 0) {
							Messenger<string>.Broadcast("OnStartBlockTrigger", name + " - " + triggerState.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
						}
						showTriggerBlockCount++;
					}
					else if (triggerState == EBlockTrigger.Hide) {
						Debug.Log("[PlayEnableTrigger] hideTriggerBlockCount : " + hideTriggerBlockCount + ", Name : " + name);
						if (hideTriggerBlockCount == 0) {
							Messenger<string>.Broadcast("OnStartBlockTrigger", name + " - " + triggerState.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
						}
						hideTriggerBlockCount++;
					}
				}
				isPlayed = true;
			}
		}

		// The prop pass has its own isPlayed reset, but it adds to the shared counter only when
		// the tile pass did not. Each OnDisableTrigger callback takes one
		// away, and OnEndBlockTrigger is broadcast only when the count falls back to zero.
		bool isTilePlayed = isPlayed;
		isPlayed = false;
		if (dicPropTrigger.TryGetValue(triggerState.ToString(), out trigger) == true) {
			if (trigger.activeSelf == false) {
				trigger.SetActive(true);

				if (isPlayed == false) {
					if (triggerState == EBlockTrigger.Show) {
						// A prop being shown stops any Hide animation still running on it, so the
						// two never play at once.
						GameObject hideTrigger = null;
						if (dicPropTrigger.TryGetValue(EBlockTrigger.Hide.ToString(), out hideTrigger) == true) {
							if (hideTrigger.activeInHierarchy == true) {
								hideTrigger.SetActive(false);
							}
						}
						Debug.Log("[PlayEnableTrigger] showTriggerBlockCount : " + showTriggerBlockCount + ", Name : " + name);
						// 딱 한번만 실행되는 트리거에는 걸리지 않지만, 미리 적용(사유 : ClearTrigger가 내부 트리거가 완료된 이후 종료되는데, 외부 타일의 트리거가
						// 중지된 이후의 이벤트에는 반응을 못 하기 때문.
						if (showTriggerBlockCount == 0) {
							Messenger<string>.Broadcast("OnStartBlockTrigger", name + " - " + triggerState.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
						}
						if (isTilePlayed == false) {
							showTriggerBlockCount++;
						}
					}
					else if (triggerState == EBlockTrigger.Hide) {
						Debug.Log("[PlayEnableTrigger] hideTriggerBlockCount : " + hideTriggerBlockCount + ", Name : " + name);
						if (hideTriggerBlockCount == 0) {
							Messenger<string>.Broadcast("OnStartBlockTrigger", name + " - " + triggerState.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
						}
						if (isTilePlayed == false) {
							hideTriggerBlockCount++;
						}
					}
				}
				isPlayed = true;
			}
		}
	}

	/// <summary>
	/// Reports whether the named Show/Hide tile animation is currently active in the hierarchy.
	/// Only the tile is checked, not the prop.
	/// </summary>
	public bool IsEnableStateTrigger(EBlockTrigger stateTrigger) {
		GameObject trigger = null;
		if (dicTileTrigger.TryGetValue(stateTrigger.ToString(), out trigger) == true) {
			if (trigger.activeInHierarchy == true) {
				return true;
			}
		}

		return false;
	}

	public bool IsEnableStateEnableTrigger(EBlockEnableTrigger enableTrigger) {
		GameObject trigger = null;
		if (dicEnableTileTrigger.TryGetValue(enableTrigger.ToString(), out trigger) == true) {
			if (trigger.activeInHierarchy == true) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Turns off just the named child on tile and prop and leaves the Enable container itself
	/// active.
	/// </summary>
	public void DisableEnableTrigger(EBlockEnableTrigger enableTrigger) {
		GameObject trigger = null;
		if (dicEnableTileTrigger.TryGetValue(enableTrigger.ToString(), out trigger)) {
			trigger.SetActive(false);
		}
		if (dicEnablePropTrigger.TryGetValue(enableTrigger.ToString(), out trigger)) {
			trigger.SetActive(false);
		}
	}

	/// <summary>
	/// Switches the tile and prop to a touchability look such as Normal, Movable or Disable. The
	/// matching child is activated under an active Enable container.
	/// </summary>
	public void PlayEnableTrigger(EBlockEnableTrigger enableTrigger, bool isNeedReset = true) {
		PrevEnableTrigger = CurrEnableTrigger;
		CurrEnableTrigger = enableTrigger;

		GameObject trigger = null;
		if (dicEnableTileTrigger.TryGetValue(enableTrigger.ToString(), out trigger)) {
			// Trigger 활성화
			if (triggerEnable[0].activeSelf == false) {
				triggerEnable[0].SetActive(true);
			}
			if (trigger.activeSelf == false) {
				trigger.SetActive(true);
			}
			
			// When a reset is requested, every UITweener under the child starts again from its
			// beginning and plays forward, even if the child was already showing.
			if (isNeedReset == true) {
				var childTweenArray = trigger.transform.GetComponentsInChildren<UITweener>(true);
				foreach (UITweener tween in childTweenArray) {
					tween.Reset();
					tween.Play(true);
				}
			}
		}
		if (dicEnablePropTrigger.TryGetValue(enableTrigger.ToString(), out trigger)) {
			// Trigger 활성화
			if (triggerEnable[1].activeSelf == false) {
				triggerEnable[1].SetActive(true);
			}
			if (trigger.activeSelf == false) {
				trigger.SetActive(true);
			}
			
			if (isNeedReset == true) {
				var childTweenArray = trigger.transform.GetComponentsInChildren<UITweener>(true);
				foreach (UITweener tween in childTweenArray) {
					tween.Reset();
					tween.Play(true);
				}
			}
		}
	}

	/// <summary>
	/// Completion callback of a Show or Hide animation; the object's name must parse as an
	/// EBlockTrigger, or Enum.Parse throws. A finished Show moves the block to Active, and a
	/// finished Hide moves it to Inactive.
	/// </summary>
	public void OnDisableTrigger(GameObject go) {
		EBlockTrigger eTrigger = (EBlockTrigger)Enum.Parse(typeof(EBlockTrigger), go.name);

		switch (eTrigger) {
			case EBlockTrigger.Show:
				ChangeState(EBlockState.Active);

				showTriggerBlockCount--;
				Debug.Log("[OnDisableTrigger] showTriggerBlockCount : " + showTriggerBlockCount);
				if (showTriggerBlockCount == 0) {
					Messenger<string>.Broadcast("OnEndBlockTrigger", name + " : EBlockTrigger.Show", MessengerMode.DONT_REQUIRE_LISTENER);
				}
				break;

			case EBlockTrigger.Hide:
				ChangeState(EBlockState.Inactive);

				hideTriggerBlockCount--;
				Debug.Log("[OnDisableTrigger] hideTriggerBlockCount : " + hideTriggerBlockCount);
				if (hideTriggerBlockCount == 0) {
					Messenger<string>.Broadcast("OnEndBlockTrigger", name + " : EBlockTrigger.Hide", MessengerMode.DONT_REQUIRE_LISTENER);
				}
				break;
		}
	}

	/// <summary>
	/// Returns true only if the named prop animation exists and was not already running. Callers
	/// such as OnActiveDungeonProp change isOpened or isSwitchOn only on true.
	/// </summary>
	public bool PlayActiveTrigger(EBlockActiveTrigger activeTrigger, bool applyDisableTriggerEvent = true) {
		Debug.Log("PlayActiveTrigger : " + activeTrigger.ToString());

		GameObject trigger = null;
		if (dicActivePropTrigger.TryGetValue(activeTrigger.ToString(), out trigger)) {
			if (trigger.activeSelf == false) {	// 이미 실행중인 것은 제외
				trigger.SetActive(true);

				this.applyDisableTriggerEvent = applyDisableTriggerEvent;

				return true;
			}
		}

		return false;
	}

	public bool IsEnableActiveTrigger(EBlockActiveTrigger activeTrigger) {
		GameObject activeObject = null;
		if (dicActivePropTrigger.TryGetValue(activeTrigger.ToString(), out activeObject)) {
			if (activeObject.activeSelf == true) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Completion callback of a one-shot prop animation. It does nothing for Idle or when the
	/// animation was started with event application turned off.
	/// </summary>
	public void OnDisableActiveTrigger(GameObject go) {
		EBlockActiveTrigger eTrigger = (EBlockActiveTrigger)Enum.Parse(typeof(EBlockActiveTrigger), go.name);

		if (applyDisableTriggerEvent == false) {
			return;
		}
		if (eTrigger == EBlockActiveTrigger.Idle) {
			return;
		}

		Messenger<string>.Broadcast("OnEndBlockTrigger", eTrigger.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);

		// The drop info is looked up before the switch. Only the coin and heal cases read it, and
		// only the heal case checks it for null.
		var dropInfo = GameDataManager.Instance.GetDungeonInfo().GetBlockDropInfo(ID);

		switch (eTrigger) {
			case EBlockActiveTrigger.ClearDungeon:
				SetCollisionActive(EBlockTriggerType.Tile, true);
				break;

			case EBlockActiveTrigger.OpenDoor:
			case EBlockActiveTrigger.CloseDoor:
				// A finished open reveals the blocks linked through this door. A finished close
				// hides OpenRootBlock, or, when forceCloseBlock is set, the first linked block
				// that is not OpenRootBlock.
				if (isOpened == true) {
					StartCoroutine(dungeonSystem.SendVisibleLinkedBlockEvent(this, this, isOpened));
				} else {
					if (forceCloseBlock == null) {
						dungeonSystem.OnVisibleBlock(this, OpenRootBlock, this, false, true);
					} else {
						DungeonBlock toHideBlock = null;
						foreach (DungeonBlock linkedBlocks in linkedBlock) {
							if (linkedBlocks == null)	continue;
							if (linkedBlocks == OpenRootBlock)	continue;

							toHideBlock = linkedBlocks;
							break;
						}
						if (toHideBlock != null) {
							dungeonSystem.OnVisibleBlock(this, toHideBlock, this, false, true);
						}
					}
				}
				break;

			// Shows the blocks the player may pick from this Cross, and returns the Cross tile to
			// its normal look and colour.
			case EBlockActiveTrigger.SelectCross:
				isOpened = true;
				PlayEnableTrigger(EBlockEnableTrigger.Normal, false);
				SetDefaultMaterialColor();

				OnVisibleSelectCrossBlockList(true);
				break;

			case EBlockActiveTrigger.LeftToRight:
			case EBlockActiveTrigger.RightToLeft:
				// Reports the first set settingSwitch slot (or -1) together with the new lever
				// side, so DungeonSystem can update the blocks keyed to that switch.
				int switchIndex = GetSettingOnSwitchIndex();

				dungeonSystem.OnSwitchedKeyBlock(this, switchIndex, isSwitchOn);
				break;

			case EBlockActiveTrigger.GetCoin:
			case EBlockActiveTrigger.GetCoinHigh:
				Messenger<DungeonBlock, DungeonSystem.EDungeonEffect, object, object>.Broadcast("OnApplyDungeonEffect", this, DungeonSystem.EDungeonEffect.GetGold, dropInfo.dropGold, null, MessengerMode.DONT_REQUIRE_LISTENER);
				SetCollisionActive(EBlockTriggerType.Tile, true);
				break;

			case EBlockActiveTrigger.OpenBox:
				SetCollisionActive(EBlockTriggerType.Tile, true);
				break;

			case EBlockActiveTrigger.GetCompanionLow:
				SetCollisionActive(EBlockTriggerType.Tile, true);
				break;

			case EBlockActiveTrigger.GetCompanionMid:
				SetCollisionActive(EBlockTriggerType.Tile, true);
				break;

			case EBlockActiveTrigger.GetCompanionHigh:
				SetCollisionActive(EBlockTriggerType.Tile, true);
				break;

			case EBlockActiveTrigger.ApplyHeal:
				if (dropInfo != null) {
					Messenger<DungeonBlock, DungeonSystem.EDungeonEffect, object, object>.Broadcast("OnApplyDungeonEffect", this, DungeonSystem.EDungeonEffect.ApplyHeal, dropInfo.applyHealRate, null, MessengerMode.DONT_REQUIRE_LISTENER);
				}
				SetCollisionActive(EBlockTriggerType.Tile, true);
				break;

			case EBlockActiveTrigger.BattleClear:
				SetCollisionActive(EBlockTriggerType.Tile, true);
				SetCollisionActive(EBlockTriggerType.Prop, false);

				// Hides the prop's monster model by child name once the battle-clear animation
				// ends.
				GameObjectHelper.Search(transform, "Prop_Monster01").gameObject.SetActive(false);
				break;

			case EBlockActiveTrigger.ApplySkill:
				SetCollisionActive(EBlockTriggerType.Tile, true);
				SetCollisionActive(EBlockTriggerType.Prop, false);
				break;
		}

		// isEntered is true here only if the block has been entered, so unvisited blocks keep
		// their Disable tint after an animation.
		if (isEntered == true) {
			SetDefaultMaterialColor();
		}
	}
	#endregion Block Trigger

	#region Proprietys
	/// <summary>
	/// Gets the dungeon system.
	/// </summary>
	public DungeonSystem DungeonSystem {
		get {
			return dungeonSystem;
		}
	}

	/// <summary>
	/// 타일(바닥)을 가져온다.
	/// </summary>
	public GameObject PrefabTile {
		get {
			return prefabTile;
		}
	}

	/// <summary>
	/// 블럭 Spawn시 효과
	/// </summary>
	public GameObject ShowBlockEffect {
		get {
			return showBlockEffect;
		}
	}

	/// <summary>
	/// 프롭(물체)을 가져온다.
	/// </summary>
	public GameObject PrefabProp {
		get {
			return prefabProp;
		}
	}

	/// <summary>
	/// Gets the node.
	/// </summary>
	public PathNode PathNode {
		get {
			return node;
		}
	}
	#endregion Proprietys

	#region State Machine DungeonBlock
	protected StateMachine<DungeonBlock> StateMachine {
		get;
		set;
	}

	/// <summary>
	/// State of a visible, playable block. Only this state forwards events. Entering it rebuilds
	/// the collisions and the touch look, and replays the resting animation for stateful props.
	/// </summary>
	public class ActiveState : State<DungeonBlock> {
		public DungeonBlock owner;

		public ActiveState(DungeonBlock owner) {
			this.owner = owner;
		}

		public override void Enter() {
			if (owner.PrefabTile != null) {
				owner.PrefabTile.SetActive(true);
			}
			if (owner.PrefabProp != null) {
				owner.PrefabProp.SetActive(true);
			}

			owner.SetCollisionActive(EBlockTriggerType.Prop, true);
			owner.SetCollisionActive(EBlockTriggerType.Tile, true);
			// Puts unvisited blocks into the Disable look before the type-specific steps below may
			// switch to Movable or Normal.
			owner.SetDisableTrigger();

			if (owner.isOpened) {
				// Props already used up (opened chests, cleared monsters, taken coins and the
				// like) stay hidden while the tile remains walkable.
				switch (owner.BlockType) {
					case EBlockType.Treasure:
					case EBlockType.Heal:
					case EBlockType.Monster:
					case EBlockType.Coin:
					case EBlockType.Companion:
						if (owner.PrefabProp != null) {
							owner.PrefabProp.SetActive(false);
						}
						owner.SetCollisionActive(EBlockTriggerType.Tile, true);
						break;
				}
			}
			else {
				if (global::DungeonSystem.Instance.IsSelectCrossBlock(owner) == true) {
					owner.PlayEnableTrigger(EBlockEnableTrigger.Movable);
				}
			}

			switch (owner.BlockType) {
				case EBlockType.Gate:
					if (owner.isOpened) {
						// 나가기 위해 Open상태로 대기
						// 한번 열린 이후의 상태이기 때문에 이리로 바로 연결되지만, 열리는 애니매이션을 실행시켜줘야 함.
						if (!owner.IsEnableActiveTrigger(EBlockActiveTrigger.OpenDoor)) {
							owner.PlayActiveTrigger(EBlockActiveTrigger.OpenDoor, false);
						}
					} else {
						if (!owner.IsEnableActiveTrigger(EBlockActiveTrigger.CloseDoor)) {
							owner.PlayActiveTrigger(EBlockActiveTrigger.CloseDoor, false);
						}
					}

					// A gate without OpenRootBlock adopts the first linked Blank block that is
					// still Inactive. That is the block hidden again when the door closes.
					if (owner.OpenRootBlock == null) {
						List<DungeonBlock> arryBlock = owner.GetLinkedBlockListByType(EBlockType.Blank);
						foreach (DungeonBlock block in arryBlock) {
							if (block.CurrState == EBlockState.Inactive) {
								owner.OpenRootBlock = block;
								break;
							}
						}
					}
					break;

				case EBlockType.Switching:
					if (owner.isSwitchOn) {
						if (!owner.IsEnableActiveTrigger(EBlockActiveTrigger.RightToLeft)) {
							owner.PlayActiveTrigger(EBlockActiveTrigger.RightToLeft, false);
						}
					}
					else {
						if (!owner.IsEnableActiveTrigger(EBlockActiveTrigger.LeftToRight)) {
							owner.PlayActiveTrigger(EBlockActiveTrigger.LeftToRight, false);
						}
					}
					break;

				case EBlockType.Clear:
					if (owner.isOpened) {
						if (!owner.IsEnableActiveTrigger(EBlockActiveTrigger.ClearDungeon)) {
							owner.PlayActiveTrigger(EBlockActiveTrigger.ClearDungeon);
						}
					}
					break;
			}

			// Shows the touch hint at once if the player already stands on a neighbouring block.
			if (global::DungeonSystem.Instance.IsExistPlayerOnLinkedBlock(owner) == true) {
				owner.OnEnterNearBlockEvent();
			}
		}

		public override void Exit() {
		}

		public override void Update() {

		}

		/// <summary>
		/// Each event type is tested separately and the method always returns false. Every matching
		/// handler runs on the owner.
		/// </summary>
		public override bool OnMessage(DungeonBlock sender, BaseEvent evt) {
			if (evt is ClickBlockEvent) {
				// Touching a walkable block plays TouchEnable without restarting its tweens. A
				// non-walkable block plays TouchDisable with a restart.
				if (owner.IsMovable == true) {
					owner.PlayEnableTrigger(EBlockEnableTrigger.TouchEnable, false);
				}
				else {
					owner.PlayEnableTrigger(EBlockEnableTrigger.TouchDisable, true);
				}
			}
			if (evt is ClickPropEvent) {
				ClickPropEvent blockEvent = evt as ClickPropEvent;

				owner.OnActiveDungeonProp(blockEvent.arg);
			}
			if (evt is EnterBlockEvent) {
				EnterBlockEvent blockEvent = evt as EnterBlockEvent;

				owner.OnEnterDungeonActor(blockEvent.enterUnit, blockEvent.isDestBlock);
			}
			if (evt is LeaveBlockEvent) {
				LeaveBlockEvent blockEvent = evt as LeaveBlockEvent;

				owner.OnLeaveDungeonActor(blockEvent.leaveUnit);
			}
			if (evt is EnterNearBlockEvent) {
				owner.OnEnterNearBlockEvent();
			}
			if (evt is LeaveNearBlockEvent) {
				owner.OnLeaveNearBlockEvent();
			}

			if (evt is SelectCrossEvent) {
				if (owner.BlockType == EBlockType.Cross) {
					SelectCrossEvent blockEvent = evt as SelectCrossEvent;

					owner.OnOpenCrossBlockState(blockEvent.selectedID);
				}
			}

			if (evt is ClearBlockEvent) {
				owner.OnClearDungeonBlock(sender);
			}

			if (evt is OpenGateBlockEvent) {
				OpenGateBlockEvent blockEvent = evt as OpenGateBlockEvent;

				owner.OnOpenGateBlock(sender, blockEvent.isOpen);
			}

			return false;
		}
	}

	/// <summary>
	/// Hidden state. Tile and prop are deactivated, and events are ignored until the block becomes
	/// Active again.
	/// </summary>
	public class InactiveState : State<DungeonBlock> {
		public DungeonBlock owner;

		public InactiveState(DungeonBlock owner) {
			this.owner = owner;
		}

		public override void Enter() {
			if (owner.PrefabProp != null && owner.PrefabProp.activeInHierarchy) {
				owner.PrefabProp.SetActive(false);
			}
			if (owner.PrefabTile != null && owner.PrefabTile.activeInHierarchy) {
				owner.PrefabTile.SetActive(false);
			}
		}

		public override void Exit() {
		}

		public override void Update() {

		}

		public override bool OnMessage(DungeonBlock sender, BaseEvent evt) {
			return false;
		}
	}

	public class DisableState : State<DungeonBlock> {
		public DungeonBlock owner;

		public DisableState(DungeonBlock owner) {
			this.owner = owner;
		}

		public override void Enter() {
		}

		public override void Exit() {
		}

		public override void Update() {

		}
	}

	/// <summary>
	/// Reveal state. It activates the objects, starts the tile and prop Show animations, and puts a
	/// dust effect at the "Show" anchor. The move to Active comes from OnDisableTrigger when the
	/// animation finishes.
	/// </summary>
	public class ShowState : State<DungeonBlock> {
		public DungeonBlock owner;

		public ShowState(DungeonBlock owner) {
			this.owner = owner;
		}

		public override void Enter() {
			if (owner.PrefabTile != null) {
				owner.PrefabTile.SetActive(true);
			}
			if (owner.PrefabProp != null) {
				owner.PrefabProp.SetActive(true);
			}

			owner.PlayStateTrigger(EBlockTrigger.Show);

			if (owner.BlockShape != EBlockShape.Tile_None) {
				var effect = owner.SpawnEffect("EffBoomFog_Brown", false, false);
				if (owner.ShowBlockEffect != null) {
					effect.position = owner.ShowBlockEffect.transform.position;
				}
			}
		}

		public override void Exit() {
		}

		public override void Update() {
			// Blocks of shape Tile_None switch to Active on the next Update instead of waiting for
			// the Show animation to finish.
			if (owner.BlockShape == EBlockShape.Tile_None) {
				owner.ChangeState(EBlockState.Active);
			}
		}
	}

	/// <summary>
	/// Mirror of ShowState. It plays Hide, and OnDisableTrigger or, for Tile_None blocks, the next
	/// Update moves the block to Inactive.
	/// </summary>
	public class HideState : State<DungeonBlock> {
		public DungeonBlock owner;

		public HideState(DungeonBlock owner) {
			this.owner = owner;
		}

		public override void Enter() {
			owner.PlayStateTrigger(EBlockTrigger.Hide);
		}

		public override void Exit() {
		}

		public override void Update() {
			if (owner.BlockShape == EBlockShape.Tile_None) {
				owner.ChangeState(EBlockState.Inactive);
			}
		}
	}
	#endregion State Machine

	#region Pre Function
	/// <summary>
	/// Handles a tap on the prop. For a Gate, arg must be a boxed bool saying whether to open,
	/// otherwise the cast throws. OnStartBlockTrigger is broadcast after each handled tap.
	/// </summary>
	public void OnActiveDungeonProp(object arg = null) {
		// Ignores taps while a Switching lever animation is still playing, so isSwitchOn cannot
		// flip twice during one swing.
		if (IsPlayingActiveTrigger() == true) {
			return;
		}

		isEntered = true;

		switch (BlockType) {
			case EBlockType.Gate: {
					bool willOpen = (bool)arg;

					if (willOpen) {
						var result = PlayActiveTrigger(EBlockActiveTrigger.OpenDoor);
						if (result == true) {
							isOpened = willOpen;
						}
					}
					else {
						var result = PlayActiveTrigger(EBlockActiveTrigger.CloseDoor);
						if (result == true) {
							isOpened = willOpen;
						}
					}
				}
				break;

			case EBlockType.Switching:
				SetCollisionActive(EBlockTriggerType.Prop, true);
				SetCollisionActive(EBlockTriggerType.Tile, false);

				// Example: with isSwitchOn false, willSwitching is true, so RightToLeft plays and
				// isSwitchOn becomes true only if that animation started.
				bool willSwitching = !isSwitchOn;
				if (willSwitching) {
					var result = PlayActiveTrigger(EBlockActiveTrigger.RightToLeft);
					if (result == true) {
						isSwitchOn = willSwitching;
					}
				}
				else {
					var result = PlayActiveTrigger(EBlockActiveTrigger.LeftToRight);
					if (result == true) {
						isSwitchOn = willSwitching;
					}
				}
				isOpened = true;
				break;

			// Opening a Cross clears isEntered, so the SelectCross completion keeps the normal
			// look. The 3.5 second DungeonSystem delay covers the choice animation.
			case EBlockType.Cross:
				SetCollisionActive(EBlockTriggerType.Prop, false);
				SetCollisionActive(EBlockTriggerType.Tile, false);
				isOpened = true;
				isEntered = false;
				if (effClickHere != null) {
					effClickHere.SetActive(false);
				}
				PlayActiveTrigger(EBlockActiveTrigger.SelectCross, true);
				PlayEnableTrigger(EBlockEnableTrigger.Normal, true);
				SetDefaultMaterialColor();

				StartCoroutine(dungeonSystem.OnDisablePlayByDelay(3.5f));

				break;

			case EBlockType.Clear:
				dungeonSystem.OnClickClearBlock(this);
				break;
		}

		Messenger<string>.Broadcast("OnStartBlockTrigger", "OnActiveDungeonProp : " + BlockType.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Called by every ActiveSpawnParticle under this block when it creates its particle (wired in
	/// RefreshShape). It fills in the shown text or icon and routes the particle's button callback
	/// back to this block.
	/// </summary>
	public void OnGeneratedParticle(GameObject prefab) {
		var drops = GameDataManager.Instance.GetDungeonInfo().GetBlockDropInfo(ID);

		switch (BlockType) {
			case EBlockType.Coin: {
					var printNumber = prefab.transform.GetComponent<PrintNumber>();
					if (printNumber) {
						printNumber.label.text = "+" + drops.dropGold.ToString();
					}
				}
				break;

			case EBlockType.Skill: {
					// The skill icon is set and the button wired only when both the skill data and
					// the UIFilledSprite on the "imgSkill" child exist.
					var skill = DataSkill.GetByID(drops.skillItemID);

					var imgSkillDesc = GameObjectHelper.Search(prefab.transform, "imgSkill").gameObject;
					var spriteSkill = imgSkillDesc.GetComponent<UIFilledSprite>();
					if (skill != null && spriteSkill != null) {
						spriteSkill.spriteName = skill.GetICON();

						var returnScript = prefab.GetComponent<UIButtonActivateMessage>();
						returnScript.target = gameObject;
						returnScript.functionName = "OnFinishedApplySkill";
					}
				}
				break;

			case EBlockType.Treasure: {
					var returnScript = prefab.GetComponent<UIButtonActivateMessage>();
					returnScript.target = gameObject;
					returnScript.functionName = "OnFinishedGetTreasure";
				}
				break;

			case EBlockType.Companion: {
					var returnScript = prefab.GetComponent<UIButtonActivateMessage>();
					returnScript.target = gameObject;
					returnScript.functionName = "OnFinishedGetCompanion";
				}
				break;
		}
	}

	/// <summary>
	/// Reached by name through the functionName set in OnGeneratedParticle. The type check keeps
	/// the callback from applying a drop that belongs to another block type.
	/// </summary>
	protected void OnFinishedApplySkill() {
		if (BlockType != EBlockType.Skill) {
			return;
		}

		var drop = GameDataManager.Instance.GetDungeonInfo().GetBlockDropInfo(ID);
		if (drop != null) {
			Messenger<uint>.Broadcast("OnApplyDungeonSkill", drop.skillItemID, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	protected void OnFinishedGetTreasure() {
		if (BlockType != EBlockType.Treasure) {
			return;
		}

		var drop = GameDataManager.Instance.GetDungeonInfo().GetBlockDropInfo(ID);
		Messenger<DungeonBlock, DungeonSystem.EDungeonEffect, object, object>.Broadcast("OnApplyDungeonEffect", this, DungeonSystem.EDungeonEffect.GetItem, drop.dropItemID, drop.dropItemCount, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	protected void OnFinishedGetCompanion() {
		if (BlockType != EBlockType.Companion) {
			return;
		}

		var drop = GameDataManager.Instance.GetDungeonInfo().GetBlockDropInfo(ID);
		var level = drop.dropCharacterLevel;
		Messenger<DungeonBlock, DungeonSystem.EDungeonEffect, object, object>.Broadcast("OnApplyDungeonEffect"
			, this, DungeonSystem.EDungeonEffect.GetCompanion, DataActor.GetEnumIDByID(drop.dropCharacterID), level, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// For a Gate with randomSwitch, each required key switch is kept or dropped at random. Entries
	/// that are false stay false, so {true,false,true} may become {false,false,true}.
	/// </summary>
	public void InitAllocBlockState() {
		switch (BlockType) {
			case EBlockType.Gate:
				if (randomSwitch == true) {
					for (int i = 0; i < keySwitch.Length; ++i) {
						if (keySwitch[i] == true) {
							keySwitch[i] = MathHelper.RandomBoolean();
						}
					}
				}
				break;

			case EBlockType.Portal:
				break;
		}
	}

	/// <summary>
	/// Runs every time an actor enters. The block becomes DungeonSystem's active block, and each
	/// type applies its effect, most of them only on the first entry. The first-entry visuals at
	/// the end run once.
	/// </summary>
	protected void ProcessEnterBlock(DungeonActor actor) {
		dungeonSystem.SetActiveDungeonBlock(this);

		var blockDropInfo = GameDataManager.Instance.GetDungeonInfo().GetBlockDropInfo(ID);

		switch (BlockType) {
			case EBlockType.Start:
				// 시작 블럭을 위치 의미에 따라 트리거 텍스트를 다르게
				if (isEntered == false) {
					if (dungeonSystem.startBlock != this) {
						// The index is the block's position among all Start blocks sorted by ID.
						// Example: Start blocks with IDs 3, 7 and 12 give entry into block 12
						// index 2. Entering dungeonSystem.startBlock shows no subtitle.
						int startIndex = 0;
                        List<DungeonBlock> arrStartBlock = dungeonSystem.GetBlockListByType(EBlockType.Start);
                        foreach(DungeonBlock startBlock in arrStartBlock.OrderBy((DungeonBlock key) => key.ID)) {
                            if (this == startBlock) {
                                break;
                            }
                            ++startIndex;
                        }

						Messenger<int>.Broadcast("OnShowDungeonSubTitle", startIndex);
					}
				}
				break;

			case EBlockType.Blank:
				if (isEntered == false) {
					if (isHiddenKeyBlock == true && isOpened == false) {
						// 여기서는 Open의 의미가 아니라 발견의 개념으로 사용
						bool isOpenedSwitch = OnEnterHiddenKeyBlock();
						if (isOpenedSwitch == true) {
							dungeonSystem.OnBlockMove(DungeonSystem.EBlockMoveEvent.Hidden, this);
						} else {
							dungeonSystem.OnBlockMove(DungeonSystem.EBlockMoveEvent.Blank, this);
						}
					} else {
						dungeonSystem.OnBlockMove(DungeonSystem.EBlockMoveEvent.Blank, this);
					}
				}
				break;

			case EBlockType.Random:
				if (isEntered == false) {
					// A random block holding a monster puts the entering actor into Idle before
					// the random move event is processed.
					if (randomBlockType == ERandomBlockType.Monster) {
						actor.ChangeState(DungeonActor.EDungeonActorState.Idle, true);
					}
				}
				if (isEntered == false) {
					dungeonSystem.OnBlockMove(DungeonSystem.EBlockMoveEvent.Random, this);
				}
				break;

			case EBlockType.Monster:
				if (isEntered == false) {
					dungeonSystem.OnBlockMove(DungeonSystem.EBlockMoveEvent.Monster, this);
				}
				isOpened = true;
				break;

			case EBlockType.Cross:
				// A Cross is reset to unopened with its tile collision off on every entry, so the
				// player must choose a direction again.
				isOpened = false;
				SetCollisionActive(EBlockTriggerType.Tile, false);
				break;

			case EBlockType.Companion:
				if (isEntered == false) {
					DataActor companion = DataActor.GetByID(blockDropInfo.dropCharacterID);

					// Grade D plays the low companion animation, grade C the middle one, and every
					// other grade the high one.
					if (companion.GetGRADE() == (uint)EGrade.D) {
						PlayActiveTrigger(EBlockActiveTrigger.GetCompanionLow);
					} else if (companion.GetGRADE() == (uint)EGrade.C) {
						PlayActiveTrigger(EBlockActiveTrigger.GetCompanionMid);
					} else {
						PlayActiveTrigger(EBlockActiveTrigger.GetCompanionHigh);
					}
					isOpened = true;
				}
				break;

			case EBlockType.Treasure:
				if (isEntered == false) {
					PlayActiveTrigger(EBlockActiveTrigger.OpenBox);
					isOpened = true;
				}
				break;

			case EBlockType.Heal:
				if (isEntered == false) {
					PlayActiveTrigger(EBlockActiveTrigger.ApplyHeal);
					isOpened = true;
				}
				break;

			case EBlockType.Coin:
				if (isEntered == false) {
					// GameDropHelper decides whether the dropped gold counts as a jackpot, which
					// picks the larger coin animation.
					if (GameDropHelper.IsJackPotGold(dropInfoID, blockDropInfo.dropGold) == true) {
						PlayActiveTrigger(EBlockActiveTrigger.GetCoinHigh);
					} else {
						PlayActiveTrigger(EBlockActiveTrigger.GetCoin);
					}

					isOpened = true;
				}
				break;

			case EBlockType.Skill:
				if (isEntered == false) {
					PlayActiveTrigger(EBlockActiveTrigger.ApplySkill);
					isOpened = true;
				}
				break;

			case EBlockType.Portal:
				// 포탈 블럭은 연결된 포탈이 없을 경우 새로 지정
				if (LinkedPortalBlock == null) {
					DungeonBlock destinationPortalBlock = null;

					// 몬스터 Spawn 처럼 N정 시점에 Portal을 결정할 경우
					if (blockDropInfo != null) {
						destinationPortalBlock = global::DungeonSystem.Instance.GetBlockByID(blockDropInfo.movablePortalBlockID);
					}
					// 처음 생성할 때 Portal을 결정할 경우
					else {
						List<DungeonBlock> linkPortalList = GetLinkedBlockListByType(EBlockType.Portal);
						if (linkPortalList.Count > 0) {
							int randomIndex = MathHelper.RndRange(linkPortalList.Count);
							destinationPortalBlock = global::DungeonSystem.Instance.GetBlockByID(linkPortalList[randomIndex].ID);
						}
					}

					if (destinationPortalBlock == null) {
						Debug.LogError("Not Exist Link Portal : " + name);
						// Returning here also skips the first-entry visuals below, so isEntered
						// stays false when no destination exists.
						return;
					}

					// 도착지 포탈에 출발지 포탈을 링크시켜준다.
					LinkedPortalBlock = destinationPortalBlock;
					if (destinationPortalBlock.LinkedPortalBlock == null) {
						destinationPortalBlock.LinkedPortalBlock = this;
					}
				}
				isOpened = true;
				// Unlike most types, a portal moves the player on every entry, not just the first.
				dungeonSystem.OnBlockMove(DungeonSystem.EBlockMoveEvent.Portal, this, LinkedPortalBlock);
				break;
		}

		if (isEntered == false) {
			// Entering any non-Monster block notifies a linked Clear block and a linked gate that
			// opens. The notifications go through DungeonSystem.Discharge as events.
			if (BlockType != EBlockType.Monster) {
				DungeonBlock clearDungeonBlock = dungeonSystem.GetIsClearDungeonBlock(this);
				if (clearDungeonBlock) {		// 클리어 던전 블록과 연결되어있는 지 검사
					dungeonSystem.Discharge(clearDungeonBlock, this, new ClearBlockEvent());
				}

				DungeonBlock gateBlock = dungeonSystem.GetIsOpenGateBlock(this);
				if (gateBlock) {			// 열리는 문 블록
					dungeonSystem.Discharge(gateBlock, this, new OpenGateBlockEvent(true));
				}
			}

			// The current touch look is switched off before Normal is played. Normal is then
			// played with a tween restart, and the ambient colour is reapplied.
			DisableEnableTrigger(CurrEnableTrigger);
			SpawnEffect("Eff_Square", false, false);
			isEntered = true;

			PlayEnableTrigger(EBlockEnableTrigger.Normal, true);
			SetDefaultMaterialColor();
		}
	}

	/// <summary>
	/// Reveals this block if DungeonSystem allows it. With isLinked, the reveal spreads to
	/// neighbours unless this is a closed Gate or an unopened Cross.
	/// </summary>
	public void ShowBlockEvent(DungeonBlock root, bool isLinked = false) {
		if (dungeonSystem.IsEnableShowBlock(this) == true) {
			ChangeState(EBlockState.Show);

			if (isLinked == true && IsVisibleLinkedBlock()) {
				StartCoroutine(dungeonSystem.SendVisibleLinkedBlockEvent(this, root, true));
			}
		}
	}

	public void HideBlockEvent(DungeonBlock root, bool isLinked = false) {
		if (dungeonSystem.IsEnableHideBlock(this) == true) {
			ChangeState(EBlockState.Hide);

			if (isLinked == true && IsVisibleLinkedBlock()) {
				StartCoroutine(dungeonSystem.SendVisibleLinkedBlockEvent(this, root, false));
			}
		}
	}

	/// <summary>
	/// After the block's own entry logic, each non-null neighbour gets a near-block event so
	/// touchable neighbours can show their hints.
	/// </summary>
	public void OnEnterDungeonActor(DungeonActor actor, bool isDestBlock = false) {
		Debug.Log("OnEnterDungeonActor()" + name + ", BlockType : " + BlockType.ToString());
		ProcessEnterBlock(actor);

		foreach (DungeonBlock linkedBlocks in linkedBlock) {
			if (linkedBlocks != null) {
				linkedBlocks.OnEnterNearBlockEvent();
			}
		}
	}

	public void OnLeaveDungeonActor(DungeonActor actor) {
		Debug.Log("OnLeaveDungeonActor()" + name + ", BlockType : " + BlockType.ToString());

		foreach (DungeonBlock linkedBlocks in linkedBlock) {
			if (linkedBlocks != null) {
				linkedBlocks.OnLeaveNearBlockEvent();
			}
		}
	}

	/// <summary>
	/// A Monster block plays its clear animation, hides its spawned monster and sends a
	/// ClearBlockEvent back to the sender. A Clear block just opens and plays ClearDungeon.
	/// </summary>
	public void OnClearDungeonBlock(DungeonBlock senderBlock) {
		switch (BlockType) {
			case EBlockType.Monster:
				PlayActiveTrigger(EBlockActiveTrigger.BattleClear);

				Transform monsterActor = GameObjectHelper.Search(transform, "[ DungeonMonster ]");
				if (monsterActor != null) {
					monsterActor.gameObject.SetActive(false);
				}

				if (senderBlock != null) {
					dungeonSystem.Discharge(senderBlock, this, new ClearBlockEvent());
				}
				break;

			case EBlockType.Clear:
				isOpened = true;
				PlayActiveTrigger(EBlockActiveTrigger.ClearDungeon);
				break;
		}
	}

	/// <summary>
	/// Sets isOpened before the animation starts, so the door's completion handler in
	/// OnDisableActiveTrigger sees the new value.
	/// </summary>
	public void OnOpenGateBlock(DungeonBlock senderBlock, bool isOpen) {
		switch (BlockType) {
			case EBlockType.Gate:
				isOpened = isOpen;
				if (isOpen == true) {
					PlayActiveTrigger(EBlockActiveTrigger.OpenDoor);
				} else {
					PlayActiveTrigger(EBlockActiveTrigger.CloseDoor);
				}
				break;
		}
	}

	/// <summary>
	/// Only Switching, Cross and Clear blocks react. The click-hint effect is spawned on first need
	/// and reused, and it is shown while the block is still unopened, or always for a Clear block.
	/// </summary>
	public void OnEnterNearBlockEvent() {
		Debug.Log("OnEnterNearBlockEvent() " + name);
		if (IsUseTouchBlock()) {
			if (effClickHere == null) {
				effClickHere = SpawnEffect("EffClickHere", false, false).gameObject;
			}

			if (!isOpened || BlockType == EBlockType.Clear) {
				bool isTouchable = true;
				// 방문한 크로스 블럭은 터치 대상이 아님
				if (BlockType == EBlockType.Cross && IsEntered) {
					isTouchable = false;
				}

				if (isTouchable) {
					SetCollisionActive(EBlockTriggerType.Prop, true);
					PlayEnableTrigger(EBlockEnableTrigger.Movable);

					effClickHere.SetActive(true);
				}
				else {
					SetCollisionActive(EBlockTriggerType.Prop, false);
					PlayEnableTrigger(EBlockEnableTrigger.Normal);
					effClickHere.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Hides the click hint and resets the look of a block the player has moved away from. Visited
	/// blocks go back to Normal and unvisited ones to Disable.
	/// </summary>
	public void OnLeaveNearBlockEvent() {
		Debug.Log("OnLeaveNearBlockEvent() " + name);
		if (effClickHere != null && effClickHere.activeInHierarchy) {
			effClickHere.SetActive(false);
		}

		switch (BlockType) {
			case EBlockType.Blank:		// 크로스 블럭의 맵 이펙트의 위치 초기화
				if (dungeonSystem.IsSelectCrossBlock(this)) {
					PlayEnableTrigger(EBlockEnableTrigger.Movable);
				}
				break;

			case EBlockType.Cross:
				// 선택되지 않은 map 만 액티브 풀리게(?)
				if (selectedBlockID <= 0) {
					SetCollisionActive(EBlockTriggerType.Prop, true);
					if (isEntered == false) {		// 방문하지 않은 경우(보라색)
						PlayEnableTrigger(EBlockEnableTrigger.Disable, true);
						isOpened = false;
						OnVisibleSelectCrossBlockList(false);
					} else {						// 방문한 경우(초라색)
						// 방문한 던전이면 가보고는 싶으니까..
						PlayEnableTrigger(EBlockEnableTrigger.Normal);
						SetDefaultMaterialColor();
					}
				}
				break;

			case EBlockType.Switching:
			case EBlockType.Treasure:
			case EBlockType.Heal:
			case EBlockType.Clear:
			case EBlockType.Monster:
			case EBlockType.Companion:
			case EBlockType.Skill:
				if (isEntered == false) {
					PlayEnableTrigger(EBlockEnableTrigger.Disable, true);
				} else {
					// 방문한 던전이면 가보고는 싶으니까..
					PlayEnableTrigger(EBlockEnableTrigger.Normal);
					SetDefaultMaterialColor();
				}
				break;
		}
	}

	/// <summary>
	/// Avoids restarting the Disable tweens when that look is already current, and never dims a
	/// block the player has entered.
	/// </summary>
	public void SetDisableTrigger() {
		if (CurrEnableTrigger != EBlockEnableTrigger.Disable && !IsEntered) {
			PlayEnableTrigger(EBlockEnableTrigger.Disable, true);
		}
	}

	public bool IsEntered {
		get {
			return isEntered;
		}
		set {
			isEntered = value;
		}
	}
	#endregion	Pre Function

	#region Cross	 BLock FUnction
	/// <summary>
	/// Applies the player's choice at a Cross. The chosen block reveals every block linked to it
	/// except this Cross, and each other choice block is hidden again.
	/// </summary>
	public void OnOpenCrossBlockState(int selectedBlockID) {
		if (BlockType != EBlockType.Cross) {
			return;
		}

		this.selectedBlockID = selectedBlockID;

		SetCollisionActive(EBlockTriggerType.Prop, false);
		SetCollisionActive(EBlockTriggerType.Tile, true);

		// 평상시는 무조건 On상태 이기 때문에..
		isOpened = true;

		var arrSelectedBlock = GetSelectCrossBlockList();
		foreach (DungeonBlock selectedBlock in arrSelectedBlock) {
			// 실제로 선택된 블럭
			if (selectedBlock.ID == selectedBlockID) {
				foreach (DungeonBlock destBlock in selectedBlock.linkedBlock) {
					if (destBlock == null || destBlock == this) {
						continue;
					}
					dungeonSystem.OnVisibleBlock(this, destBlock, selectedBlock, true, true);
				}
			}
				// 선택 블럭이 아닌 경우
			else {
				dungeonSystem.OnVisibleBlock(this, selectedBlock, this, false);
			}
		}
	}

	/// <summary>
	/// Shows or hides every block marked in isSelectBlock. No root block is passed, and the call
	/// asks for no propagation beyond those blocks.
	/// </summary>
	public void OnVisibleSelectCrossBlockList(bool isShow) {
		if (BlockType != EBlockType.Cross) {
			return;
		}

		var arrSelectedBlock = GetSelectCrossBlockList();
		foreach (DungeonBlock selectedBlock in arrSelectedBlock) {
			dungeonSystem.OnVisibleBlock(this, selectedBlock, null, isShow, false);
		}
	}
	#endregion	Cross	 BLock FUnction

	#region Hidden Block
	/// <summary>
	/// Returns whether the hidden key was found. On success DungeonSystem switches on the block's
	/// key slot from GetSwitchIndex.
	/// </summary>
	protected bool OnEnterHiddenKeyBlock() {
		isOpened = true;

		if (MathHelper.IsPercentChanceByFloat(findHiddenRate)) {
			dungeonSystem.OnSwitchedKeyBlock(this, GetSwitchIndex(), true, true);
			return true;
		}

		return false;
	}
	#endregion Hidden Block

	/// <summary>
	/// A boss block is a Monster block for which DungeonSystem finds a linked Clear block. Without
	/// a DungeonSystem the answer is false.
	/// </summary>
	public bool IsBossMonsterBlock() {
		if (BlockType != EBlockType.Monster) {
			return false;
		}

		if (dungeonSystem == null) {
			return false;
		}

		if (dungeonSystem.GetIsClearDungeonBlock(this) == null) {
			return false;
		}

		return true;
	}


	#region Attribute
	/// <summary>
	/// Ises the playing active trigger.
	/// </summary>
	/// <returns><c>true</c>, if playing active trigger was ised, <c>false</c> otherwise.</returns>
	private bool IsPlayingActiveTrigger() {
		// Only a Switching block is ever busy. It counts as playing while either lever animation
		// is active in the hierarchy.
		switch (BlockType) {
			case EBlockType.Switching:
				GameObject trigger = null;
				if (dicActivePropTrigger.TryGetValue(EBlockActiveTrigger.RightToLeft.ToString(), out trigger)) {
					if (trigger.activeInHierarchy == true) {
						return true;
					}
				}
				if (dicActivePropTrigger.TryGetValue(EBlockActiveTrigger.LeftToRight.ToString(), out trigger)) {
					if (trigger.activeInHierarchy == true) {
						return true;
					}
				}
				break;
		}

		return false;
	}

	/// <summary>
	/// Restores the entered, opened and switch flags from a save, then replays the matching looks
	/// and prop animations so the block appears as it was left.
	/// </summary>
	public void RefreshSaveBlockInfo(SaveBlockInfo info) {
		isEntered = info.isEntered;
		isOpened = info.isOpened;
		isSwitchOn = info.isSwitchOn;

		// 도착하거나 오픈되었던 블럭 활성화
		if (isEntered || isOpened) {
			PlayEnableTrigger(EBlockEnableTrigger.Normal);
		} else {
			PlayEnableTrigger(EBlockEnableTrigger.Disable);
		}

		switch (BlockType) {
			case EBlockType.Gate:
				if (isOpened) {
					// Unlike ActiveState's replay, these calls keep event application on, so the
					// door's completion handler will reveal or hide neighbours again.
					PlayActiveTrigger(EBlockActiveTrigger.OpenDoor);
				} else {
					PlayActiveTrigger(EBlockActiveTrigger.CloseDoor);
				}
				break;

			case EBlockType.Cross:
				break;

			case EBlockType.Switching:
				if (isSwitchOn == true) {
					SetCollisionActive(EBlockTriggerType.Prop, true);
					SetCollisionActive(EBlockTriggerType.Tile, false);

					PlayActiveTrigger(EBlockActiveTrigger.RightToLeft);
				}
				break;

			case EBlockType.Portal:
				SetCollisionActive(EBlockTriggerType.Prop, true);
				SetCollisionActive(EBlockTriggerType.Tile, false);
				break;

			case EBlockType.Treasure:
			case EBlockType.Heal:
			case EBlockType.Monster:
			case EBlockType.Coin:
			case EBlockType.Companion:
				if (isOpened) {
					if (prefabProp) {
						prefabProp.SetActive(false);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Ises use touch block.
	/// </summary>
	/// <returns><c>true</c>, if use touch block was ised, <c>false</c> otherwise.</returns>
	public bool IsUseTouchBlock() {
		// Only these three types wait for a tap on the prop instead of being walked onto.
		if (BlockType == EBlockType.Switching || BlockType == EBlockType.Cross || BlockType == EBlockType.Clear) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 드롭 정보가 반드시 필요한 블럭인지 체크
	/// </summary>
	/// <returns><c>true</c>, if need drop info block was ised, <c>false</c> otherwise.</returns>
	public bool IsNeedDropInfoBlock() {
		// Block types that read a GameDataManager drop entry when entered or when their prop
		// animation finishes.
		if (BlockType == EBlockType.Skill || BlockType == EBlockType.Heal || BlockType == EBlockType.Coin
			|| BlockType == EBlockType.Companion || BlockType == EBlockType.Monster || BlockType == EBlockType.Treasure) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Changes the state.
	/// </summary>
	/// <param name="state">State.</param>
	public void ChangeState(EBlockState state) {
		// CurrState is updated only after the new state's Enter has run, so code inside Enter
		// still sees the previous state in CurrState.
		PrevState = CurrState;
		this.StateMachine.ChangeState(GetNewState(state));
		CurrState = state;
	}

	/// <summary>
	/// 블럭 타입에 따른 움직임 체크
	/// </summary>
	public bool IsMovable {
		get {
			// Listed walkable types return true and Switching and Clear return false. Any other
			// type, such as Gate or Cross, is walkable only once opened.
			switch (BlockType) {
				case EBlockType.Random:
				case EBlockType.Portal:
				case EBlockType.Treasure:
				case EBlockType.Heal:
				case EBlockType.Monster:
				case EBlockType.Coin:
				case EBlockType.Companion:
				case EBlockType.Skill:
				case EBlockType.Start:
				case EBlockType.Blank:
					return true;

					// 움직일 수 없는 블럭
				case EBlockType.Switching:
				case EBlockType.Clear:
					return false;
			}

			return isOpened;
		}
	}

	/// <summary>
	/// 크로스 블럭에서 선택한 블럭의 ID
	/// </summary>
	/// <value>The selected block I.</value>
	public int SelectedBlockID { get; private set; }

	/// <summary>
	/// The state of the curr.
	/// </summary>
	public EBlockState CurrState { get; private set; }
	/// <summary>
	/// The state of the prev.
	/// </summary>
	public EBlockState PrevState { get; private set; }

	/// <summary>
	/// 링크된 블럭에게 보이기 이벤트를 던진다.
	/// </summary>
	/// <returns><c>true</c>, if visible linked block was ised, <c>false</c> otherwise.</returns>
	public bool IsVisibleLinkedBlock() {
        // Gates and Crosses pass visibility on to neighbours only when opened; every other type
        // always does.
        if (BlockType == EBlockType.Gate || BlockType == EBlockType.Cross) {
            if (isOpened) {
                return true;
            } else {
                return false;
            }
        }

        return true;
    }

	/// <summary>
	/// 스위치 블럭 또는 숨겨진 키 블럭의 스위치 인덱스
	/// </summary>
	public int GetSwitchIndex() {
		// Returns the first set slot, read from settingSwitch for a Switching block or from
		// keyHiddenSwitch for a hidden key block, or -1 when no slot is set.
		if (BlockType == EBlockType.Switching) {
			for (int i = 0; i < mDefine.DUNGEON_MAX_SWITCH; i++) {
				if (settingSwitch[i]) {
					return i;
				}
			}
		}
		else if (isHiddenKeyBlock) {
			for (int i = 0; i < mDefine.DUNGEON_MAX_SWITCH; i++) {
				if (keyHiddenSwitch[i]) {
					return i;
				}
			}
		}

		return -1;
	}
	#endregion Attribute

	#region Unity Function
	// Use this for initialization
	void Start () {
		
	}

	// Awake is called when the script instance is being loaded.
	void Awake() {
		myTrans = this.gameObject.transform;
	}

	/// <summary>
	/// Raises the draw gizmos event.
	/// </summary>
	void OnDrawGizmos() {
		// Editor-only preview drawn at the first BoxCollider under the block. Tile_None and
		// Monster blocks are drawn yellow and Blank blocks red. A Tile_None Blank block is drawn
		// twice, red last.
		var arrayBoxCollider = this.gameObject.GetComponentsInChildren<BoxCollider>(true);
		if (arrayBoxCollider != null && arrayBoxCollider.Length > 0) {
			if (BlockShape == EBlockShape.Tile_None) {
				Gizmos.color = Color.yellow;
				Gizmos.DrawCube(arrayBoxCollider[0].center + this.gameObject.transform.position, arrayBoxCollider[0].size);
			}
			if (BlockType == EBlockType.Monster) {
                Gizmos.color = Color.yellow;
				Gizmos.DrawCube(arrayBoxCollider[0].center + this.gameObject.transform.position, arrayBoxCollider[0].size);
			} else
			if (BlockType == EBlockType.Blank) {
				Gizmos.color = Color.red;
				Gizmos.DrawCube(arrayBoxCollider[0].center + this.gameObject.transform.position, arrayBoxCollider[0].size);
			}

		}
	}
	#endregion Unity Function

	/// <summary>
	/// The order matters: the state array and the two-slot arrays must exist before RefreshShape
	/// fills them and InitBlockTriggers wires them. RefreshAmbientColor needs the prefabs loaded.
	/// </summary>
	public void Init(DungeonSystem dungeonSystem) {
		this.dungeonSystem = dungeonSystem;
		// StateMachine 생성
		this.StateMachine = new StateMachine<DungeonBlock>();
		this.StateMachine.globalState = new DungeonBlockGlobalState(this);

		// Five slots indexed by EBlockState value. GetNewState returns null for any state left
		// without an entry.
		States = new State<DungeonBlock>[5];
		States[(int)EBlockState.Active] = new ActiveState(this);
		States[(int)EBlockState.Inactive] = new InactiveState(this);
		States[(int)EBlockState.Disable] = new DisableState(this);
		States[(int)EBlockState.Show] = new ShowState(this);
		States[(int)EBlockState.Hide] = new HideState(this);

		node.block = this;

		trigger = new GameObject[2];
		triggerEnable = new GameObject[2];
		collision = new GameObject[2];

		RefreshShape();
		RefreshAmbientColor();
	}

	/// <summary>
	/// Without a shape mesh the height is the block's own local y. Otherwise it adds the local y of
	/// the mesh's parent.
	/// </summary>
	public float GetHeight() {
		return shapeMesh == null ? this.gameObject.transform.localPosition.y
						: shapeMesh.transform.parent.transform.localPosition.y + this.gameObject.transform.localPosition.y;
	}

	public Vector3 GetCollisionPos() {
		return collision[0].transform.position;
	}

	/// <summary>
	/// Combines the tile collision's world x and z with GetHeight for y, so collision[0] must
	/// exist.
	/// </summary>
	public Vector3 GetMovablePos() {
		var collisionPos = GetCollisionPos();
		return new Vector3(collisionPos.x, GetHeight(), GetCollisionPos().z);
	}

	/// <summary>
	/// Destroys all children and rebuilds the block from its current BlockShape and BlockProp.
	/// Every cached prefab, collision and trigger reference is then re-read.
	/// </summary>
	public void RefreshShape() {
		GameObjectHelper.DestroyAllChild(gameObject);

		prefabTile = ResourceHelper.Load("Prefab/Dungeon/Block/" + BlockShape.ToString(), true) as GameObject;
		prefabTile.gameObject.transform.parent = gameObject.transform;
		prefabTile.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		prefabTile.name = BlockShape.ToString();

		Transform effPosition = GameObjectHelper.Search(PrefabTile.transform, "EffPosition");
		Transform showEffect = GameObjectHelper.Search(effPosition, "Show");
		if (showEffect != null) {
			showBlockEffect = showEffect.gameObject;
		} else {
			showBlockEffect = null;
		}

		Transform triggerTransform = prefabTile.transform.FindChild("Collision");
		if (triggerTransform != null) {
			collision[0] = triggerTransform.gameObject;

			// Clicks on the tile's collision go to DungeonSystem's OnClickDungeonBlock, and clicks
			// on the prop's collision go to OnClickDungeonProp.
			UIButtonMessage blockButton = collision[0].GetComponentInChildren<UIButtonMessage>();
			if (blockButton != null && dungeonSystem != null) {
				blockButton.target = dungeonSystem.gameObject;
				blockButton.functionName = "OnClickDungeonBlock";
			}
		}

		// find prop object
		if (BlockProp != EBlockProp.None) {
			prefabProp = ResourceHelper.Load("Prefab/Dungeon/Prop/" + BlockProp.ToString(), true) as GameObject;
			prefabProp.gameObject.transform.parent = gameObject.transform;
			prefabProp.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			prefabProp.name = BlockProp.ToString();

			triggerTransform = prefabProp.transform.FindChild("Collision");
			if (triggerTransform != null) {
				collision[1] = triggerTransform.gameObject;

				UIButtonMessage blockButton = collision[1].GetComponentInChildren<UIButtonMessage>();
				if (blockButton != null && dungeonSystem != null) {
					blockButton.target = dungeonSystem.gameObject;
					blockButton.functionName = "OnClickDungeonProp";
				}

				// When the prop has a collision, both collisions start off. ActiveState.Enter
				// turns them on once the block becomes playable.
				collision[0].SetActive(false);
				collision[1].SetActive(false);
			}
		}

		var arrActiveSpawnParticle = GetComponentsInChildren<ActiveSpawnParticle>(true);
		foreach (var activeSpawnParticle in arrActiveSpawnParticle) {
			activeSpawnParticle.onCallGenerated = OnGeneratedParticle;
		}

		InitBlockTriggers();
	}
	#region Monster
	/// <summary>
	/// Spawns at most one monster per Monster block, using the first monster of the group under the
	/// block's "Tween" child. Groups without monsters are reported and ignored.
	/// </summary>
	public void CreateMonsterOnBlock(uint monsterGroupID) {
		if (BlockType != EBlockType.Monster) {
			return;
		}
		if (dungeonMonster != null) {
			return;
		}

		DataMonsterGroup dataMonsters = DataMonsterGroup.GetByID(monsterGroupID);
		if (dataMonsters.GetMONSTER_IDCount() <= 0) {
			Debug.LogError("Not ExistMonsterGroup ID : " + monsterGroupID);
			return;
		}

		var target = GameObjectHelper.Search(gameObject.transform, "Tween").gameObject;
		var monsterObj = FactoryHelper.CreateDungeonMonster(dataMonsters.GetMONSTER_ID(0).GetID(), target);
		if (monsterObj != null) {
			monsterObj.SetActive(true);

			var dungeonMonsters = monsterObj.GetComponentsInChildren<DungeonMonster>(true);
			// Only the first DungeonMonster found under the spawned object is kept and initialised
			// with this block.
			dungeonMonster = dungeonMonsters[0];
			dungeonMonster.Init(this);
		}
	}
	#endregion Monster

	#region Ambient Color
	public void RefreshAmbientColor() {
		// Each channel is drawn separately between the min and max colours. Example: red bounds
		// 0.2 and 0.6 give a red value somewhere in that range.
		if (isRandomColor == true) {
			float red = UnityEngine.Random.Range(minRandomColor.r, maxRandomColor.r);
			float green = UnityEngine.Random.Range(minRandomColor.g, maxRandomColor.g);
			float blue = UnityEngine.Random.Range(minRandomColor.b, maxRandomColor.b);
			ambientColor = new Color(red, green, blue);
		}
		SetMaterialColor(ambientColor);
	}

	public void SetDefaultMaterialColor() {
		SetMaterialColor(ambientColor);

		SetTweenColorTo(ambientColor);
	}

	/// <summary>
	/// Points every TweenColor under tile and prop at the ambient colour, so colour tweens end on
	/// the block's own tint.
	/// </summary>
	protected void SetTweenColorTo(Color c) {
		if (PrefabTile != null) {
			var childTweenArray = PrefabTile.GetComponentsInChildren<TweenColor>(true);
			foreach (TweenColor tween in childTweenArray) {
				tween.to = ambientColor;
			}
		}
		if (prefabProp != null) {
			var childTweenArray = prefabProp.GetComponentsInChildren<TweenColor>(true);
			foreach (TweenColor tween in childTweenArray) {
				tween.to = ambientColor;
			}
		}
	}

	/// <summary>
	/// Stores the colour as the ambient colour and writes it to sharedMaterial. That asset is
	/// shared by every renderer using the same material, so they all change with it.
	/// </summary>
	protected void SetMaterialColor(Color c) {
		ambientColor = c;
		if (PrefabTile != null) {
			var meshArray = PrefabTile.GetComponentsInChildren<MeshRenderer>(true);
			foreach (MeshRenderer mesh in meshArray) {
				mesh.sharedMaterial.color = ambientColor;
			}
		}
		if (prefabProp != null) {
			var meshArray = prefabProp.GetComponentsInChildren<MeshRenderer>(true);
			foreach (MeshRenderer mesh in meshArray) {
				mesh.sharedMaterial.color = ambientColor;
			}
		}
	}
	#endregion Ambient Color

    /// <summary>
    /// Events go to the state machine with the sender cast to DungeonBlock. A sender of any other
    /// type arrives as null, and before Init the call returns false.
    /// </summary>
    public override bool HandleMessage(BaseObject sender, BaseEvent evt) {
        if (this.StateMachine != null) {
            return this.StateMachine.HandleMessage(sender as DungeonBlock, evt);
        }
        return false;
    }

    /// <summary>
    /// Drives the current state's Update. This is how ShowState and HideState move Tile_None blocks
    /// on.
    /// </summary>
    void Update() {
        if (this.StateMachine != null) {
            this.StateMachine.Update();
        }
    }

    /// <summary>
    /// With needReset the cached state object is reset before reuse. States are never created anew
    /// here.
    /// </summary>
    public virtual State<DungeonBlock> GetNewState(EBlockState wantedState, bool needReset = false) {
		if (States[(int)wantedState] != null) {
			if (needReset) {
				States[(int)wantedState].Reset();
			}
			return States[ (int)wantedState];
		} else {
			Debug.Log("I could't find State!");
			return null;
		}
	}

    /// <summary>
    /// 인자로 넘겨진 블럭이 현재 Zone에 Linking된 정보를 체크해줍니다.
    /// </summary>
	public bool GetIsLinkedBlock(DungeonBlock b, bool reset = false) {
		for (int i = 0; i < mDefine.DUNGEON_MAX_LINK_BLOCK; i++) {
			if (linkedBlock[i] != null && b == linkedBlock[i]) {
				if (reset) {
					linkedBlock[i] = null;
				}
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// 크로스 블럭에서 선택된 블럭 목록을 리턴합니다.
    /// </summary>
	protected List<DungeonBlock> GetSelectCrossBlockList() {
		if (BlockType != EBlockType.Cross) {
			return null;
		}

		var selectedBlockList = new List<DungeonBlock>();
		for (int i = 0; i < mDefine.DUNGEON_MAX_LINK_BLOCK; i++) {
			if (linkedBlock[i] != null) {
				if (isSelectBlock[i] == true) {
					selectedBlockList.Add(linkedBlock[i]);
				}
			}
		}

		return selectedBlockList;
	}

	/// <summary>
	/// 받은 인자 BlockType을 가진 블럭을 첫 블럭만 찾아 돌려줍니다.
	/// </summary>
	public DungeonBlock GetLinkedBlockByType(EBlockType type) {
		for (int i = 0; i < mDefine.DUNGEON_MAX_LINK_BLOCK; i++) {
			if (linkedBlock[i] != null) {
				if (linkedBlock[i].BlockType == type) {
					return linkedBlock[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 받은 인자 BlockType을 가진 블럭을 List로 전부 찾아 돌려줍니다.
	/// </summary>
	public List<DungeonBlock> GetLinkedBlockListByType(EBlockType type) {
		var arrBlocks = new List<DungeonBlock>();

		for (int i = 0; i < mDefine.DUNGEON_MAX_LINK_BLOCK; i++) {
			if (linkedBlock[i] != null) {
				if (linkedBlock[i].BlockType == type) {
					arrBlocks.Add(linkedBlock[i]);
				}
			}
		}
		return arrBlocks;
	}

	/// <summary>
	/// Same as GetSwitchIndex's settingSwitch scan but without checking the block type.
	/// </summary>
	public int GetSettingOnSwitchIndex() {
		int i = 0;

		foreach (bool isSet in settingSwitch) {
			if (isSet == true) {
				return i;
			}
			++i;
		}

		return -1;
	}

	public bool GetIsHiddenBlock() {
		foreach (bool visible in VisibleSwitch) {
			if (visible == true) {
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Gets the is key switch gate block.
    /// </summary>
    /// <returns><c>true</c>, if is key switch gate block was gotten, <c>false</c> otherwise.</returns>
    public bool GetIsKeySwitchGateBlock() {
		foreach (bool isKey in keySwitch) {
			if (isKey == true) {
				return true;
			}
		}

		return false;
	}

	#region Effect
	/// <summary>
	/// Spawns the named effect from the effect pool at this block.
	/// </summary>
	/// <returns>The spawned effect, or null if the effect prefab is not found.</returns>
	/// <param name="name">Name.</param>
	/// <param name="ignoreRotaion">If set to <c>true</c> ignore rotaion.</param>
	/// <param name="ignoreScale">If set to <c>true</c> ignore scale.</param>
	public Transform SpawnEffect(string name, bool ignoreRotaion, bool ignoreScale) {
		GameObject prefabEffect = ResourceHelper.Load("Prefab/Effect/Play/" + name) as GameObject;
		if (prefabEffect != null) {
			Transform effect = PoolManager.Pools[effectPoolName].Spawn(prefabEffect.transform, transform.localPosition, transform.rotation);

			if (ignoreRotaion == true) {
				effect.rotation = Quaternion.identity;
			}
			if (ignoreScale == true) {
				effect.localScale = Vector3.one;
			}

			return effect;
		}
		return null;
	}
	#endregion Effect
}
