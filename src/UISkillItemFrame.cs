/*
 * Stores the skill ID shown by a frame. Pressing the frame broadcasts OnShowSkillDetailInfo with
 * that ID and a null CharInfo; releasing it or disabling the frame hides the detail.
 */
using UnityEngine;

public class UISkillItemFrame : UIManager
{
	[HideInInspector]
	public uint ID;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		Messenger.Broadcast("OnHideSkillDetailInfo", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	public void Setup(uint id)
	{
		// ID stays 0 when DataSkill.GetByID finds no skill.
		Reset();
		
		DataSkill dataSkill = DataSkill.GetByID(id);
		if(dataSkill != null)
		{
			ID = id;
		}
	}
	
	public void Reset()
	{
		ID = 0;
	}

	void OnPress(bool isPres)
	{
		if(isPres)
			Messenger<uint, CharInfo>.Broadcast("OnShowSkillDetailInfo", ID, null, MessengerMode.DONT_REQUIRE_LISTENER);

		else
			Messenger.Broadcast("OnHideSkillDetailInfo", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	void OnHover(bool isOver)
	{
		
	}
}
