/*
 * Shows a grid of skill slot items spawned from the "Battle" pool, one per ActiveSkill added. Only
 * the first three slots in the list are active; the rest stay hidden until earlier slots are
 * removed. The count field names spawned items in order and goes back to zero only through
 * ResetCount.
 */
using PathologicalGames;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class that represents UISkillSlotList.
/// </summary>
public class UISkillSlotList : MonoBehaviour {
	
	private UIGrid uiGrid = null;
	private List<UISkillSlot> slotList = new List<UISkillSlot>();
	private int count = 0;
	
	private void Awake() {
		this.uiGrid = this.GetComponent<UIGrid>();
	}
	
	public void ResetCount() {
		this.count = 0;
	}
	
	public void OnActiveSkill(ActiveSkill skill) {
		GameObject prefab = ResourceHelper.Load("Prefab/UI/SkillSlotItem") as GameObject;
		if(prefab == null) {
			Debug.LogError("Not Exist Prefab : Prefab/UI/SkillSlotItem");
			return;
		}

		Transform spawn = PoolManager.Pools["Battle"].Spawn(prefab.transform, this.transform);
		SoundController.PlayObjectSound(spawn);
		spawn.localPosition = Vector3.zero;
		spawn.localScale = Vector3.one;
		// Items are named by spawn order since the last ResetCount, so the third one spawned is
		// named "2".
		spawn.name = count.ToString();
		count++;
		// The spawned item is moved onto this list's own layer, so it renders with the rest of the
		// list.
		GameObjectHelper.ChangeLayersRecursively(spawn.gameObject, LayerMask.LayerToName(gameObject.layer));
		UISkillSlot slot = spawn.GetComponent<UISkillSlot>();
		slot.Setup(this.uiGrid, skill);
		this.slotList.Add(slot);
		Reposition();
	}
	
	public bool IsExistSkill(ActiveSkill skill) {
		for(int i = 0; i < this.slotList.Count; ++i) {
			if(this.slotList[i].skill == skill) {
				return true;
			}
		}

		return false;
	}
	
	public void OnRemoveSkill(ActiveSkill skill) {
		for(int i = 0; i < this.slotList.Count; ++i) {
			if(this.slotList[i].skill == skill) {
				PoolManager.Pools["Battle"].Despawn(this.slotList[i].transform);
				// Only the first slot holding the skill is despawned.
				this.slotList.RemoveAt(i);
				break;
			}
		}
		Reposition();
	}
	
	public void OnRemoveAll() {
		for(int i = 0; i < this.slotList.Count; ++i) {
				PoolManager.Pools["Battle"].Despawn(this.slotList[i].transform);
		}
		
		// Unlike OnRemoveSkill, this neither repositions the grid nor resets count.
		this.slotList.Clear();
	}
	
	private void Reposition() {
		for(int i = 0; i < this.slotList.Count; ++i) {
			// Slots at index 0 to 2 stay visible; later slots are hidden but kept, and they move
			// up as earlier slots are removed.
			if( i < 3) {
				this.slotList[i].gameObject.SetActive(true);
			} else {
				this.slotList[i].gameObject.SetActive(false);
			}
		}
		
		this.uiGrid.Reposition();
	}
}
