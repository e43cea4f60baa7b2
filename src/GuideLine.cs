/*
 * Maps each step of a tutorial guide to a UI object to highlight, and checks whether the player's
 * choice lets the guide advance. The guide type comes from parsing this GameObject's name into
 * UIGuide.eGuide. The step number picks the StepTarget parent and also keys the keyword in the
 * UIGuide's checkKeyWord dictionary. GetTarget asks ExectionTarget for a child matched by that
 * keyword and falls back to the parent itself. AcceptGoNextStep runs the Check method for the same
 * guide and step pairs and lets every other step of a known guide pass.
 */
using UnityEngine;

public class GuideLine : MonoBehaviour {
	/// <summary>
	/// Indexed by guide step number; each entry is the parent whose children are searched for that
	/// step.
	/// </summary>
	public UnityEngine.GameObject[] StepTarget;

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	public UnityEngine.GameObject  GetTarget(int step) 
	{
		// A step past the array end logs and yields null instead of a target.
		if(step >= StepTarget.Length)
		{
			Debug.LogError("Guide Current Step Error!!!    step : " + step);
			return null;
		}

		UnityEngine.GameObject selectTarget = ExectionTarget(step);
		// Null means no keyword, no rule for this guide and step, or no matching child; the step's
		// parent is then highlighted as a whole.
		if(selectTarget == null)
		{
			selectTarget = StepTarget[step];
		}

		return selectTarget;
	}

	/// 캐릭터 정보창에서 선택된 캐릭터
	private UnityEngine.GameObject GetCheckChar(int guideStep, string keyword)
	{
		UnityEngine.GameObject parent = StepTarget[guideStep];
		for(int i = 0; i < parent.transform.childCount; ++i)
		{
			// The first child whose name equals the keyword wins.
			if(parent.transform.GetChild(i).name == keyword)
			{
				Debug.LogError("GetTarget    " + guideStep  + "   " + keyword);
				return parent.transform.GetChild(i).gameObject;
			}
		}

		return null;
	}

	private UnityEngine.GameObject GetCheckEquip(int guideStep, string keyword)
	{
		UnityEngine.GameObject parent = StepTarget[guideStep];

		Debug.LogError("GetTarget    " + guideStep  + "   " + keyword);
		// The keyword is read as a child index, so "2" selects the third child; it must be a
		// decimal number below childCount.
		return  parent.transform.GetChild(int.Parse(keyword)).gameObject;
	}
	//ItemFrameLarge라는 하위 오브젝트가 있는 부모에게  아이템 정보가 있는 필드를 검사 함.
	private UnityEngine.GameObject GetCheckInvenItem(int guideStep, string keyword)
	{
		UnityEngine.GameObject parent = StepTarget[guideStep];
		// Children are scanned in order, and the scan stops with null at the first child holding
		// no UIItemFrame, even if a later child would match.
		for(int i = 0; i < parent.transform.childCount; ++i)
		{
			UIItemFrame frame = parent.transform.GetChild(i).GetComponentInChildren<UIItemFrame>();
			if(frame == null)
			{
				Debug.LogError("Frame is null");
				return null;
			}

			// Item ids are compared as decimal strings, so keyword "1001" matches an id of 1001.
			if(frame.GetID().ToString() == keyword)
			{
				Debug.LogError("GetTarget    " + guideStep  + "   " + keyword);
				return parent.transform.GetChild(i).gameObject;
			}
		}

		return null;
	}

	//CharacterFrameLow라는 하위 오브젝트가 있는 부모에게  캐릭터 정보가 있는 필드를 검색.
	private UnityEngine.GameObject GetCheckInvenChar(int guideStep, string keyword)
	{
		UnityEngine.GameObject parent = StepTarget[guideStep];
		for(int i = 0; i < parent.transform.childCount; ++i)
		{
			// Same scan as for items, matching the character frame's ID instead.
			UICharacterFrameLow frame = parent.transform.GetChild(i).GetComponentInChildren<UICharacterFrameLow>();
			if(frame == null)
			{
				Debug.LogError("Frame is null");
				return null;
			}

			uint val = frame.ID; 
			if(val.ToString() == keyword)
			{
				Debug.LogError("GetTarget    " + guideStep  + "   " + keyword);
				return parent.transform.GetChild(i).gameObject;
			}
		}

		return null;
	}

	private UnityEngine.GameObject GetCheckSkill(int guideStep, string keyword)
	{
		UnityEngine.GameObject parent = StepTarget[guideStep];

		Debug.LogError("GetTarget    " + guideStep  + "   " + keyword);
		// Same index lookup as for equipment: the keyword is a child position, not an id.
		return parent.transform.GetChild(int.Parse(keyword)).gameObject;
	}

	private UnityEngine.GameObject GetCheckNationSkill(int guideStep, string keyword)
	{
		UnityEngine.GameObject parent = StepTarget[guideStep];
		for(int i = 0; i < parent.transform.childCount; ++i)
		{
			// GetComponent looks on the child itself, not on its descendants as the item and
			// character scans do.
			UISkillFrame nationSkill = parent.transform.GetChild(i).GetComponent<UISkillFrame>();
			if(nationSkill == null)
			{
				Debug.LogError("Frame is null");
				return null;
			}
			
			uint val = nationSkill.id; 
			if(val.ToString() == keyword)
			{
				Debug.LogError("GetTarget    " + guideStep  + "   " + keyword);
				return parent.transform.GetChild(i).gameObject;
			}
		}
		
		return null;
	}

	private UnityEngine.GameObject ExectionTarget(int guideStep)
	{
		UIGuide gui = Root.Instance.CommonUIManager.GetGuide();
		// The GameObject name must spell an eGuide member exactly; otherwise Enum.Parse throws.
		UIGuide.eGuide guideName = (UIGuide.eGuide)System.Enum.Parse(typeof(UIGuide.eGuide), this.gameObject.name);
		// The same integer indexes StepTarget, keys checkKeyWord and is cast to eStep, so all
		// three must agree on step numbering.
		GuideState.eStep step = (GuideState.eStep)guideStep;
		string keyword = string.Empty;
		if(gui.checkKeyWord.TryGetValue(guideStep, out keyword) == false)
		{
			// Without a keyword, GetTarget falls back to StepTarget[guideStep].
			Debug.LogError("keyword Get Value Fail!!!!!    " + guideStep + "   " + keyword);
			return null;
		}
		UnityEngine.GameObject target = null;
		// Only the guide and step pairs listed below get a specific child; any other pair leaves
		// target null. For example, EquipEquipment at STEP4 with keyword "1" returns the second
		// child of that step's parent.
		switch (guideName) 
		{
		    case UIGuide.eGuide.EquipEquipment:
			//「장비」 STEP2(캐릭터), STEP4(장비)
			if(step == GuideState.eStep.STEP2)
			{
				target = GetCheckChar(guideStep, keyword);
			}
			else if(step == GuideState.eStep.STEP4)
			{
				target = GetCheckEquip(guideStep ,keyword);
			}
			else if(step == GuideState.eStep.STEP5)
			{
				target = GetCheckInvenItem(guideStep,keyword);
			}
            break;
		case UIGuide.eGuide.CharLevelUp:
			//「캐릭터 레벨 업」 STEP2(캐릭터), STEP6(창고아이템)
			if(step == GuideState.eStep.STEP2)
			{
				target = GetCheckChar(guideStep, keyword);
			}
			else if(step == GuideState.eStep.STEP6)
			{
				target = GetCheckInvenItem(guideStep,keyword);
			}
			break;
		case UIGuide.eGuide.EquipEnchant:
			//「장비 강화」 STEP2(캐릭터), STEP4(장비), STEP6(창고아이템)
			if(step == GuideState.eStep.STEP2)
			{
				target = GetCheckChar(guideStep, keyword);
			}
			else if(step == GuideState.eStep.STEP4)
			{
				target = GetCheckEquip(guideStep, keyword);
			}
			else if(step == GuideState.eStep.STEP6)
			{
				target = GetCheckInvenItem(guideStep,keyword);
			}
			break;
		case UIGuide.eGuide.EquipUpgrade:
			//「장비 강 승급」STEP2(캐릭터), STEP4(장비)
			if(step == GuideState.eStep.STEP2)
			{
				target = GetCheckChar(guideStep, keyword);
			}
			else if(step == GuideState.eStep.STEP4)
			{
				target = GetCheckEquip(guideStep, keyword);
			}
			break;
		case UIGuide.eGuide.CharEnchant:
			//「캐릭터 강화」 STEP2(캐릭터), STEP4(창고), 메인씬에 나오는 캐릭터
			if(step == GuideState.eStep.STEP2)
			{
				target = GetCheckChar(guideStep, keyword);
			}
			else if(step == GuideState.eStep.STEP4)
			{
				target = GetCheckInvenChar(guideStep, keyword);
			}
			break;
		case UIGuide.eGuide.CharSkillUp:
			//「캐릭터 스킬 강화」 STEP2(캐릭터), STEP4(스킬), 126
			if(step == GuideState.eStep.STEP2)
			{
				target = GetCheckChar(guideStep, keyword);
			}
			else if(step == GuideState.eStep.STEP4)
			{
				target = GetCheckSkill(guideStep, keyword);
			}
			break;
		case UIGuide.eGuide.CharUpgrade:
			//「캐릭터 승급」 STEP2(캐릭터)
			if(step == GuideState.eStep.STEP2)
			{
				target = GetCheckChar(guideStep, keyword);
			}
			break;
		case UIGuide.eGuide.NationSkillUp:
			//「국가 스킬 강화」 STEP2(자신의 국가 스킬)
			if(step == GuideState.eStep.STEP2)
			{
				target = GetCheckNationSkill(guideStep, keyword);
			}
			break;
		}
		
		return target;
	}

	/// <summary>
	/// Only CheckChar uses selectTarget; the other checks look only at the step's parent and
	/// keyword.
	/// </summary>
	public bool AcceptGoNextStep(int guideStep,  UnityEngine.GameObject selectTarget) 
	{
		UIGuide gui = Root.Instance.CommonUIManager.GetGuide();
		UIGuide.eGuide guideName = (UIGuide.eGuide)System.Enum.Parse(typeof(UIGuide.eGuide), this.gameObject.name);
		GuideState.eStep state = (GuideState.eStep)guideStep;
		bool   result = false;
        switch (guideName)
		{
		    case UIGuide.eGuide.EquipEquipment:
			//「장비」 STEP2(캐릭터), STEP4(장비)
			if(state == GuideState.eStep.STEP2)
			{
				result = CheckChar(guideStep, selectTarget);
			}
			else if(state == GuideState.eStep.STEP4)
			{
				result = CheckEquip(guideStep);
			}
			else if(state == GuideState.eStep.STEP5)
			{
				result = CheckInvenItem(guideStep);
			}
			else
			{
				// Steps without a check in a handled guide always let the guide advance.
				result = true;
			}
            break;
		case UIGuide.eGuide.CharLevelUp:
			//「캐릭터 레벨 업」 STEP2(캐릭터), STEP6(창고아이템)
			if(state == GuideState.eStep.STEP2)
			{
				result = CheckChar(guideStep, selectTarget);
			}
			else if(state == GuideState.eStep.STEP6)
			{
				result = CheckInvenItem(guideStep);
			}
			else
			{
				result = true;
			}
			break;
		case UIGuide.eGuide.EquipEnchant:
			//「장비 강화」 STEP2(캐릭터), STEP4(장비), STEP6(창고아이템)
			if(state == GuideState.eStep.STEP2)
			{
				result = CheckChar(guideStep, selectTarget);
			}
			else if(state == GuideState.eStep.STEP4)
			{
				result = CheckEquip(guideStep);
			}
			else if(state == GuideState.eStep.STEP6)
			{
				result = CheckInvenItem(guideStep);
			}
			else
			{
				result = true;
			}
			break;
		case UIGuide.eGuide.EquipUpgrade:
			//「장비 강 승급」STEP2(캐릭터), STEP4(장비)
			if(state == GuideState.eStep.STEP2)
			{
				result = CheckChar(guideStep, selectTarget);
			}
			else if(state == GuideState.eStep.STEP4)
			{
				result = CheckEquip(guideStep);
			}
			else
			{
				result = true;
			}
			break;
		case UIGuide.eGuide.CharEnchant:
			//「캐릭터 강화」 STEP2(캐릭터), STEP4(창고), 메인씬에 나오는 캐릭터
			if(state == GuideState.eStep.STEP2)
			{
				result = CheckChar(guideStep, selectTarget);
			}
			else if(state == GuideState.eStep.STEP4)
			{
				result = CheckInvenChar(guideStep);
			}
			else
			{
				result = true;
			}
			break;
		case UIGuide.eGuide.CharSkillUp:
			//「캐릭터 스킬 강화」 STEP2(캐릭터), STEP4(스킬), 126
			if(state == GuideState.eStep.STEP2)
			{
				result = CheckChar(guideStep, selectTarget);
			}
			else if(state == GuideState.eStep.STEP4)
			{
				result = CheckSkill(guideStep);
			}
			else
			{
				result = true;
			}
			break;
		case UIGuide.eGuide.CharUpgrade:
			//「캐릭터 승급」 STEP2(캐릭터)
			if(state == GuideState.eStep.STEP2)
			{
				result = CheckChar(guideStep, selectTarget);
			}
			else
			{
				result = true;
			}
			break;
		case UIGuide.eGuide.NationSkillUp:
			//「국가 스킬 강화」 STEP2(자신의 국가 스킬)
			if(state == GuideState.eStep.STEP2)
			{
				result = CheckNationSkill(guideStep);
			}
			else
			{
				result = true;
			}
			break;
		// A guide that parses but has no case here never advances.
		default:
			result = false;
			break;
		}
        return result;
    }

	/// 캐릭터 정보창에서 선택된 캐릭터가 설정된 keyword와 동일하면 다음으로 넘어감.
	private bool CheckChar(int guideStep, UnityEngine.GameObject selectTarget)
	{
		UIGuide gui = Root.Instance.CommonUIManager.GetGuide();
		string keyword = string.Empty;
		// A missing keyword blocks advancing instead of letting the step pass.
		if(gui.checkKeyWord.TryGetValue(guideStep, out keyword) == false)
		{
			Debug.LogError("keyword Get Value Fail!!!!!    " + guideStep + "   " + keyword);
			return false;
		}
		UnityEngine.GameObject parent = StepTarget[guideStep];
		
		for(int i = 0; i < parent.transform.childCount; ++i)
		{
			// Both must hold: a child named keyword exists and the selected object has that name.
			// With keyword "A", selecting "B" fails even though child "A" exists.
			if(parent.transform.GetChild(i).name == keyword && selectTarget.name == keyword)
			{
				return true;
			}
		}
		
		return false;
	}

	private bool CheckEquip(int guideStep)
	{
		UIGuide gui = Root.Instance.CommonUIManager.GetGuide();
		string keyword = string.Empty;
		if(gui.checkKeyWord.TryGetValue(guideStep, out keyword) == false)
		{
			Debug.LogError("keyword Get Value Fail!!!!!    " + guideStep + "   " + keyword);
			return false;
		}
		UnityEngine.GameObject parent = StepTarget[guideStep];

		// Passes whenever the keyword parses to an index GetChild accepts; the player's selection
		// is not consulted.
		if(parent.transform.GetChild(int.Parse(keyword)) != null)
		{
			return true;
		}

		return false;
	}
	//ItemFrameLarge라는 하위 오브젝트가 있는 부모에게  아이템 정보가 있는 필드를 검사 함.
	private bool CheckInvenItem(int guideStep)
	{
		UIGuide gui = Root.Instance.CommonUIManager.GetGuide();
		string keyword = string.Empty;
		if(gui.checkKeyWord.TryGetValue(guideStep, out keyword) == false)
		{
			Debug.LogError("keyword Get Value Fail!!!!!    " + guideStep + "   " + keyword);
			return false;
		}
		UnityEngine.GameObject parent = StepTarget[guideStep];
		// Mirrors the item search in GetCheckInvenItem but returns whether a match exists; a child
		// without a UIItemFrame ends the scan with false.
		for(int i = 0; i < parent.transform.childCount; ++i)
		{
			UIItemFrame frame = parent.transform.GetChild(i).GetComponentInChildren<UIItemFrame>();
			if(frame == null)
			{
				Debug.LogError("Frame is null");
				return false;
			}
			
			if(frame.GetID().ToString() == keyword)
			{
				return true;
			}
		}
		
		return false;
	}
	
	//CharacterFrameLow라는 하위 오브젝트가 있는 부모에게  캐릭터 정보가 있는 필드를 검색.
	private bool CheckInvenChar(int guideStep)
	{
		UIGuide gui = Root.Instance.CommonUIManager.GetGuide();
		string keyword = string.Empty;
		if(gui.checkKeyWord.TryGetValue(guideStep, out keyword) == false)
		{
			Debug.LogError("keyword Get Value Fail!!!!!    " + guideStep + "   " + keyword);
			return false;
		}
		UnityEngine.GameObject parent = StepTarget[guideStep];
		// Like CheckInvenItem, but compares UICharacterFrameLow IDs; the first child lacking the
		// frame ends the scan with false.
		for(int i = 0; i < parent.transform.childCount; ++i)
		{
			UICharacterFrameLow frame = parent.transform.GetChild(i).GetComponentInChildren<UICharacterFrameLow>();
			if(frame == null)
			{
				Debug.LogError("Frame is null");
				return false;
			}
			
			uint val = frame.ID; 
			if(val.ToString() == keyword)
			{
				Debug.LogError("GetTarget    " + guideStep  + "   " + keyword);
				return true;
			}
		}
		
		return false;
	}

	private bool CheckSkill(int guideStep)
	{
		UIGuide gui = Root.Instance.CommonUIManager.GetGuide();
		string keyword = string.Empty;
		if(gui.checkKeyWord.TryGetValue(guideStep, out keyword) == false)
		{
			Debug.LogError("keyword Get Value Fail!!!!!    " + guideStep + "   " + keyword);
			return false;
		}
		UnityEngine.GameObject parent = StepTarget[guideStep];

		// Same index check as CheckEquip: only the keyword's position among the children is
		// tested.
		if(parent.transform.GetChild(int.Parse(keyword)) != null)
		{
			return true;
		}

		return false;
	}
	
	private bool CheckNationSkill(int guideStep)
	{
		UIGuide gui = Root.Instance.CommonUIManager.GetGuide();
		string keyword = string.Empty;
		if(gui.checkKeyWord.TryGetValue(guideStep, out keyword) == false)
		{
			Debug.LogError("keyword Get Value Fail!!!!!    " + guideStep + "   " + keyword);
			return false;
		}
		UnityEngine.GameObject parent = StepTarget[guideStep];
		for(int i = 0; i < parent.transform.childCount; ++i)
		{
			// As in GetCheckNationSkill, the frame must sit on each child directly; the first
			// child without one ends the scan with false.
			UISkillFrame nationSkill = parent.transform.GetChild(i).GetComponent<UISkillFrame>();
			if(nationSkill == null)
			{
				Debug.LogError("Frame is null");
				return false;
			}
			
			uint val = nationSkill.id; 
			if(val.ToString() == keyword)
			{
				Debug.LogError("GetTarget    " + guideStep  + "   " + keyword);
				return true;
			}
		}
		
		return false;
	}
}
