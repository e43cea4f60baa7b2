/*
 * Keeps the Skill list in step with the current deck's dungeon skills. Enabling subscribes to
 * three messages and rebuilds the list at once. A refresh clears and rebuilds it, apply adds one
 * entry and release removes one, all keyed by the skill ID as a string.
 */
using UnityEngine;

public class UIDungeonSkillList : UIManager
{
	public UIDungeonSkillList()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	private void OnEnable()
	{
		Messenger.AddListener("OnRefreshDungeonSkill", OnRefreshDungeonSkill);
		Messenger<uint>.AddListener("OnApplyDungeonSkill", OnApplyDungeonSkill);
		Messenger<uint>.AddListener("OnReleaseDungeonSkill", OnReleaseDungeonSkill);
	
		// Rebuilding here covers any changes broadcast while the list was disabled and not
		// listening.
		OnRefreshDungeonSkill();
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("OnRefreshDungeonSkill", OnRefreshDungeonSkill);
		Messenger<uint>.RemoveListener("OnApplyDungeonSkill", OnApplyDungeonSkill);
		Messenger<uint>.RemoveListener("OnReleaseDungeonSkill", OnReleaseDungeonSkill);
	}
	
	void OnRefreshDungeonSkill()
	{
		XSUIList list = GetXSUIList("Skill");
		list.ClearItems();
		
		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
		for (int i = 0; i < deckInfo.GetDungeonSkillCount(); ++i)
		{
			DataSkill skill = DataSkill.GetByID(deckInfo.GetDungeonSkillByIndex(i));
			// An ID with no DataSkill is logged and skipped, so the rest of the list still builds.
			if (skill == null)
			{
				Debug.LogError("OnRefreshDungeonSkill() Skill is Null " + deckInfo.GetDungeonSkillByIndex(i));
				continue;
			}
			
			GameObject go = list.AddItem(skill.GetID().ToString());
			
			UISkillItemFrame item = go.GetComponent<UISkillItemFrame>();
			item.Setup(skill.GetID());

			UISprite sprite = go.GetComponentInChildren<UISprite>();
			sprite.spriteName = skill.GetICON();			
		}
		
		list.OnReposition();
	}

	void OnApplyDungeonSkill(uint id)
	{
		XSUIList list = GetXSUIList("Skill");

		// An unknown ID is logged and nothing is added.
		DataSkill skill = DataSkill.GetByID(id);
		if (skill == null)
		{
			Debug.LogError("OnApplyDungeonSkill() Skill is Null " + id);
			return;
		}

		GameObject go = list.AddItem(id.ToString());
			
		UISkillItemFrame item = go.GetComponent<UISkillItemFrame>();
		item.Setup(id);

		UISprite sprite = go.GetComponentInChildren<UISprite>();
		sprite.spriteName = skill.GetICON();	
		
		list.OnReposition();
	}

	void OnReleaseDungeonSkill(uint id)
	{
		XSUIList list = GetXSUIList("Skill");
		// Removes by the same ID-string key that AddItem used.
		list.RemoveItem(id.ToString());
	}
}
