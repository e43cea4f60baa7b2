/*
 * Static helpers for scrolling panels, frame widgets and stage progress. The drag-panel methods
 * read or move a scrolling panel by whole grid cells. While moving, they disable its SpringPanel,
 * and afterwards they ask any center-on-child component to recenter. The frame methods fill the
 * first matching frame component under a GameObject from character, item or equipment data. The
 * stage methods compare IDs against the dungeon in Root.Instance.UserInfo.LastDungeonID, treating
 * lower IDs as reached or cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////
public static class UIManagerHelper
{
	public delegate void scrollDragCallback();
	
	/// <summary>
	/// Converts the SpringPanel's target offset into a cell index: the absolute x offset is
	/// rounded, divided by the scaled cell width and truncated. Example: offset.x -245.6 with
	/// cellWidth 100 and scale 1 gives 246 / 100 = 2.46, so 2. Without a SpringPanel or a UIGrid
	/// the result is 0.
	/// </summary>
	public static int GetDragPanelIndex(GameObject dragPanel)
	{
		SpringPanel s = dragPanel.GetComponentInChildren<SpringPanel>();
		UIGrid g = dragPanel.GetComponentInChildren<UIGrid>();
		UITable p = dragPanel.GetComponentInChildren<UITable>();

		float x_pos = 0;
		if( s != null )
		{
			x_pos = s.offset.x;
		}

		float rx_pos = Mathf.Abs(x_pos);
		rx_pos = Mathf.Round( rx_pos );

		float fIndex = 0;
		if(g != null)
		{
			fIndex = rx_pos/(g.cellWidth*g.transform.localScale.x);
		}

		int nIndex = (int)fIndex;
		int nFinalIndex = Mathf.Abs(nIndex);

		return nFinalIndex;
	}
	
	/// <summary>
	/// Jumps the panel so the given cell sits at the origin. Horizontally it moves left by
	/// cellWidth times the grid's x scale times index; vertically it moves up by cellHeight times
	/// index, with no scale applied. Example: index 3, cellWidth 120 and scale 1 move the panel 360
	/// units left of originLocalPosition.
	/// </summary>
	public static void SetDragPanelIndex(GameObject draggablePanel, int index, bool isVertical = false, UIGrid grid = null)
	{
		if(grid == null)
		{
			grid = draggablePanel.GetComponentInChildren<UIGrid>();
		}

		// The spring is turned off during the move so it does not pull the panel toward its old
		// target, and turned back on afterwards.
		SpringPanel p = draggablePanel.GetComponent<SpringPanel>();
		if(p != null)
		{
			p.enabled = false;
		}

		if(grid == null)
		{
			return;
		}

		UIDraggablePanel d = draggablePanel.GetComponent<UIDraggablePanel>();
		
		float td = 1f;
		
		float deltaX = 0;
		float deltaY = 0;
		
		Vector3 toPos = Vector3.zero;
		
		if(isVertical == false)
		{
			td = 1f;
			deltaX = grid.cellWidth * grid.transform.localScale.x * index;
			deltaX = Mathf.Abs(deltaX);
			toPos = new Vector3(d.originLocalPosition.x - deltaX, d.originLocalPosition.y, d.originLocalPosition.z);
		}
		else
		{
			td = 1f;
			deltaY = grid.cellHeight * index;
			deltaY = Mathf.Abs(deltaY);	
			toPos = new Vector3(d.originLocalPosition.x, d.originLocalPosition.y + deltaY, d.originLocalPosition.z);
		}
		
		d.MoveToPos(toPos, new Vector2(deltaX, deltaY));
		
		if(p != null)
		{
			p.enabled = true;
		}

		XSUICenterOnChild c1 = draggablePanel.GetComponentInChildren<XSUICenterOnChild>();
		if(c1 != null)
		{
			c1.Recenter();
		}
		
		UICenterOnChild c2 = draggablePanel.GetComponentInChildren<UICenterOnChild>();
		if(c2 != null)
		{
			c2.Recenter();
		}
	}
	
	/// <summary>
	/// Coroutine, to be run with StartCoroutine. After waitT seconds it slides the panel
	/// horizontally by moveAmount cells, then re-enables the spring, recenters and calls callback.
	/// </summary>
	public static IEnumerator ScrollDragPanel(GameObject draggablePanel, float moveAmount, float waitT, float tweenT, scrollDragCallback callback = null)
	{
		if(waitT > 0)
		{
			yield return new WaitForSeconds(waitT);
		}

		UIGrid grid = draggablePanel.GetComponentInChildren<UIGrid>();
		SpringPanel spring = draggablePanel.GetComponent<SpringPanel>();
		if(spring != null)
		{
			spring.enabled = false;
		}
		
		float fDir = 1;
		// The sign of the move becomes fDir and the size is kept positive. Example: moveAmount -2,
		// cellWidth 100 and scale 1 give deltaX -200, so fDir is -1 with 200 units to cover.
		float deltaX = grid.cellWidth * grid.transform.localScale.x * moveAmount;
		if(deltaX < 0)
		{
			fDir = -1;
		}
		
		deltaX = Mathf.Abs(deltaX);
		
		float current = deltaX;
		
		if(tweenT > 0)
		{
			while(current > 0)
			{
				yield return new WaitForEndOfFrame();
				
				// Each frame moves deltaX * deltaTime / tweenT, spreading the move over about
				// tweenT seconds; with deltaX 200, tweenT 0.5 and 0.02 s frames, that is 8 units a
				// frame for about 25 frames.
				float t = deltaX * Time.deltaTime / tweenT;
				
				current -= t;
				
				Vector3 delta = new Vector3(t * fDir, 0, 0);
				
				draggablePanel.GetComponent<UIDraggablePanel>().MoveRelative(delta);
			}
		}
		else
		{
			// With tweenT of zero or less, the full move is applied at once.
			Vector3 delta = new Vector3(deltaX * fDir, 0, 0);
			draggablePanel.GetComponent<UIDraggablePanel>().MoveRelative(delta);
		}
		
		if(spring != null)
		{
			spring.enabled = true;
		}

		XSUICenterOnChild centerOnChild1 = draggablePanel.GetComponentInChildren<XSUICenterOnChild>();
		if(centerOnChild1 != null)
		{
			centerOnChild1.Recenter();
		}
		
		UICenterOnChild centerOnChild2 = draggablePanel.GetComponentInChildren<UICenterOnChild>();
		if(centerOnChild2 != null)
		{
			centerOnChild2.Recenter();
		}
		
		if(callback != null)
		{
			callback();
		}
	}

	public static void SetCharacterFrameLow(GameObject charFrame, CharInfo charInfo, bool showLevel = true, bool showLeader = false, bool showEnchant = true)
	{
		// Passing true includes inactive children; only the first frame found is set up, and a
		// null charInfo resets it instead.
		UICharacterFrameLow[] comps = charFrame.GetComponentsInChildren<UICharacterFrameLow>(true);
		if(comps.Length > 0)
		{
			if(charInfo != null)
			{
				comps[0].Setup(charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate, null, false);

				comps[0].labelLevel.gameObject.SetActive(showLevel);
				comps[0].labelEnchant.gameObject.SetActive(showEnchant);
			}
			else
			{
				comps[0].Reset();
			}
		}
	}
	
	public static void SetCharacterFrameMid(GameObject charFrame, CharInfo charInfo, bool showLevel = true, bool showLeader = false)
	{
		// Fills the first UICharacterFrameMid found, inactive ones included, with the character's
		// id, key, level, enchant and ultimate, or resets it when charInfo is null.
		UICharacterFrameMid[] comps = charFrame.GetComponentsInChildren<UICharacterFrameMid>(true);
		if(comps.Length > 0)
		{
			if(charInfo != null)
			{
				comps[0].SetPlayerCharacterKey((int)charInfo.ID, (int)charInfo.Key, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);
			}
			else
			{
				comps[0].Reset();
			}
		}
	}
	
	public static void SetCharacterFrameMidUseKey(GameObject charFrame, CharInfo charInfo, bool showLevel, bool showLeader)
	{
		UICharacterFrameMid[] comps = charFrame.GetComponentsInChildren<UICharacterFrameMid>(true);
		if(comps.Length > 0)
		{
			if(charInfo != null)
			{
				comps[0].SetPlayerCharacterKey((int)charInfo.ID, (int)charInfo.Key, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);
			}
			else
			{
				comps[0].Reset();
			}
		}
	}

	public static void SetCharacterFrameLowByID(GameObject charFrame, uint charID, bool showLevel = true, bool showSimpleInfo = false)
	{
		UICharacterFrameLow[] comps = charFrame.GetComponentsInChildren<UICharacterFrameLow>(true);
		if(comps.Length > 0)
		{
			// The frame is filled only when the actor data exists, at level 1 with no enchant;
			// otherwise it is left as it was.
			DataActor actor = DataActor.GetByID(charID);
			if(actor != null)
			{
				comps[0].Setup(charID, 1, 0, 0, null, showSimpleInfo);
				comps[0].labelLevel.gameObject.SetActive(showLevel);
			}
		}
	}
	
	public static void SetCharacterFrameMidByID(GameObject charFrame, uint charID, bool useLoadAsync = true)
	{
		UICharacterFrameMid[] comps = charFrame.GetComponentsInChildren<UICharacterFrameMid>(true);
		if(comps.Length > 0)
		{
			DataActor actor = DataActor.GetByID(charID);
			if(actor != null)
			{
				comps[0].SetPlayerCharacterID((int)charID, 1, 0, 0, false, useLoadAsync);
			}
		}
	}
	
	public static void SetItemFrame(GameObject itemFrame, uint itemID, int count = 1, bool showSimpleInfo = false)
	{
		UIItemFrame[] comps = itemFrame.GetComponentsInChildren<UIItemFrame>(true);
		if(comps.Length > 0)
		{
			comps[0].Setup(itemID, count, UIItemFrame.EStateCurrent.Normal, showSimpleInfo);
		}
	}
	
	public static void SetEquipmentFrameByItem(GameObject itemFrame, EquipItem item, GameObject prefabJewelItem, int index)
	{
		// A negative index skips the UIEquipmentFrame setup, which adds the component first when
		// it is absent; the sprite, icon and enchant label below are set in either case.
		if(index >= 0)
		{
			UIEquipmentFrame itemSlot = itemFrame.GetComponent<UIEquipmentFrame>();
			if(itemSlot == null)
			{
				itemSlot = itemFrame.AddComponent<UIEquipmentFrame>();
			}
			itemSlot.Setup(item.id, index, item);
		}
		
		DataEquipment d = DataEquipment.GetByID(item.id);
		
		GameObject goImgItemFrame = GameObjectHelper.Search(itemFrame.transform, "imgItemFrame").gameObject;
		// The frame sprite name is the EEquipItemGrade name of the item's grade.
		goImgItemFrame.GetComponent<UISprite>().spriteName = ((EEquipItemGrade)d.GetGRADE()).ToString();
		
		GameObject goImgItemIcon = GameObjectHelper.Search(itemFrame.transform, "imgItemIcon").gameObject;
		string strImgName = string.Empty;
		// Item types outside the three cases leave the icon sprite name empty.
		switch((EEquipItemType)item.data.GetTYPE())
		{
		case EEquipItemType.Weapon:		strImgName = "Slash"; break;
		case EEquipItemType.Armor:		strImgName = "Medium"; break;
		case EEquipItemType.Accessory:	strImgName = "btnLikesmall"; break;
		}
		
		goImgItemIcon.GetComponent<UISprite>().spriteName = strImgName;
		goImgItemIcon.SetActive(true);
		
		GameObject goLabelEnchant = GameObjectHelper.Search(itemFrame.transform, "labelEnchant").gameObject;
		goLabelEnchant.SetActive(false);
		
		UILabel labelEnchant = goLabelEnchant.GetComponent<UILabel>();
		
		// The enchant label is shown and its alpha effect started only for an enchant count above
		// zero.
		if(item.EnchantCount > 0)
		{
			goLabelEnchant.SetActive(true);
			labelEnchant.text = item.EnchantCountToString;
				
			UIManager.BeginLabelAlpha(labelEnchant.gameObject, labelEnchant.color);
		}
		else
		{
			goLabelEnchant.SetActive(false);
		}
	}
	
	//Stage////////////////////////////////////////////////////////////
	public static bool IsVisibleRegion(uint id)
	{
		// A LastDungeonID of 0 is replaced by 800000 and written back into the user info, so later
		// calls to the other stage helpers see that value too.
		if(Root.Instance.UserInfo.LastDungeonID == 0)
		{
			Root.Instance.UserInfo.LastDungeonID = 800000;
		}
		
		DataDungeon dngData = DataDungeon.GetByID((uint)Root.Instance.UserInfo.LastDungeonID);
		if(dngData == null)
		{
			return false;
		}
		
		DataBattleArea battleArea = dngData.GetBATTLEAREA_ID();
		if(battleArea == null)
		{
			return false;
		}
		
		DataRegion region = battleArea.GetREGION_ID();
		if(region == null)
		{
			return false;
		}
		
		// A region is visible when its ID is at most the region of the last dungeon's battle area.
		if(id <= region.GetID())
		{
			return true;
		}
		
		return false;
	}
	
	public static float GetClearRegionRate(uint id)
	{
		DataDungeon dngData = DataDungeon.GetByID((uint)Root.Instance.UserInfo.LastDungeonID);
		if(dngData == null)
		{
			return 0;
		}
		
		DataBattleArea battleArea = dngData.GetBATTLEAREA_ID();
		if(battleArea == null)
		{
			return 0;
		}
		
		DataRegion region = battleArea.GetREGION_ID();
		if(region == null)
		{
			return 0;
		}
		
		if(id > region.GetID())
		{	
			return 0;
		}
		
		int allCount = 0;
		int clearCount = 0;
		
		// Counts the battle areas in region id, and those with a lower ID than the current battle
		// area. Example: four areas in the region, three of them below the current one, give 0.75;
		// when none are cleared, 0 is returned without dividing.
		foreach(KeyValuePair<uint, DataBattleArea> battleAreaPair in DataBattleArea.GetDicDataBattleArea())
		{
			if(battleAreaPair.Value.GetREGION_ID().GetID() != id)
				continue;
			
			allCount++;
			
			if(battleArea.GetID() > battleAreaPair.Value.GetID())
			{
				clearCount++;
			}
		}
		
		if(clearCount > 0)
		{
			return (float)clearCount/(float)allCount;
		}
		
		return 0;
	}
	
	public static bool IsVisibleBattleArea(uint id)
	{
		DataDungeon dngData = DataDungeon.GetByID((uint)Root.Instance.UserInfo.LastDungeonID);
		if(dngData == null)
		{
			return false;
		}
		
		DataBattleArea battleArea = dngData.GetBATTLEAREA_ID();
		if(battleArea == null)
		{
			return false;
		}
		
		if(id <= battleArea.GetID())
		{
			return true;
		}
		
		return false;
	}
	
	public static float GetClearBattleAreaRate(uint id)
	{
		DataDungeon dngData = DataDungeon.GetByID((uint)Root.Instance.UserInfo.LastDungeonID);
		if(dngData == null)
		{
			return 0;
		}
		
		DataBattleArea battleArea = dngData.GetBATTLEAREA_ID();
		if(battleArea == null)
		{
			return 0;
		}
		
		if(id > battleArea.GetID())
		{	
			return 0;
		}
		
		int allCount = 0;
		int clearCount = 0;
		
		// Same count for dungeons in battle area id against the last dungeon's ID: ten dungeons
		// with three below it give 0.3, and allCount above zero guards the division.
		foreach(KeyValuePair<uint, DataDungeon> dngPair in DataDungeon.GetDicDataDungeon())
		{
			if(dngPair.Value.GetBATTLEAREA_ID().GetID() != id)
				continue;
			
			allCount++;
			
			if(dngData.GetID() > dngPair.Value.GetID())
			{
				clearCount++;
			}
		}
		
		if(allCount > 0)
		{
			return (float)clearCount/(float)allCount;
		}
		
		return 0;
	}
	
	public static bool IsVisibleDungeon(uint id)
	{
		DataDungeon dngData = DataDungeon.GetByID((uint)Root.Instance.UserInfo.LastDungeonID);
		if(dngData == null)
		{
			return false;
		}

		// A dungeon is visible up to and including the last dungeon ID.
		if(id <= dngData.GetID())
		{
			return true;
		}
		
		return false;
	}
}
