/*
 * Runs a tutorial guide as a finite state machine over eStep values. On wake it sorts the UIGuide
 * list by enum value and starts the first entry unless it is Max. Starting shows the XSUIState
 * child named after the guide and runs the FSM, where each step moves the effect object onto that
 * step's GuideLine target. Clicks advance or finish the guide, and finishing clears its
 * SettingPrefs flag, removes it from the list and chains into the next one.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class GuideState : FSM<GuideState.eStep>
{
	/// <summary>
	/// Step values double as GuideLine target indices, from STEP1 at 0 to STEP7 at 6, with STOP at
	/// 7.
	/// </summary>
	public enum eStep
	{
		STEP1 = 0,
		STEP2,
		STEP3,
		STEP4,
		STEP5,
		STEP6,
		STEP7,
		STOP
	}
	
	public XSUIState state;
    private UIGuide uiGuide;
    /// <summary>
    /// Max means no guide, and each start and chain check compares against it.
    /// </summary>
    private UIGuide.eGuide currentGuide = UIGuide.eGuide.Max;
    public GameObject effect;
    
	private void Awake()
	{
		base.Awake();
        uiGuide = Root.Instance.CommonUIManager.GetGuide();
        // The sorted list is written back to UIGuide, so the lowest-valued guide runs first and
        // later removals see the same order.
        uiGuide.currentGuideList = uiGuide.currentGuideList.OrderBy(x => (int)x).ToList();
        this.currentGuide = uiGuide.currentGuideList[0];

        if (this.currentGuide != UIGuide.eGuide.Max)
        {
            StartGuide();
        }
	}

    private void StartGuide()
    {
        // A guide runs only when ReCheckGuide passes and its enum value is below 9; otherwise only
        // a log line is written.
        bool checkValue = uiGuide.ReCheckGuide();
        if (checkValue)
        {
            if ((int)currentGuide < 9)
            {
                Debug.LogError(currentGuide.ToString() + " Guide Start");
                // The child made active here is the one whose GuideLine SetTarget and the click
                // handlers read.
                state.SetActive(currentGuide.ToString());
                StartFSM();
            }
            else
            {
                Debug.LogError("Non Guide!!!!!");
            }
        }
        else
        {
            Debug.LogError("Guide is modifier!!!!!");
        }
    }

    public void StopGuide()
    {
        EndFSM();
        if (currentGuide != UIGuide.eGuide.Max)
        {
            // Each case sets the matching SettingPrefs flag to false; a guide with no case is only
            // removed from the list.
            switch (currentGuide)
            {
                case UIGuide.eGuide.EquipEquipment:
                    SettingPrefs.Instance.EQUIP_EQUIPMENT_GUIDE = false;
                    break;
                case UIGuide.eGuide.EquipEnchant:
                    SettingPrefs.Instance.EQUIP_ENCHANT_GUIDE = false;
                    break;
                case UIGuide.eGuide.EquipUpgrade:
                    SettingPrefs.Instance.EQUIP_UPGRADE_GUIDE = false;
                    break;
                case UIGuide.eGuide.CharEnchant:
                    SettingPrefs.Instance.CHAR_ENCHANT_GUIDE = false;
                    break;
                case UIGuide.eGuide.CharUpgrade:
                    SettingPrefs.Instance.CHAR_UPGRADE_GUIDE = false;
                    break;
                case UIGuide.eGuide.CharSkillUp:
                    SettingPrefs.Instance.CHAR_SKILLUP_GUIDE = false;
                    break;
                case UIGuide.eGuide.CharLevelUp:
                    SettingPrefs.Instance.CHAR_LEVELUP_GUIDE = false;
                    break;
                case UIGuide.eGuide.NationSkillUp:
                    SettingPrefs.Instance.NATION_SKILLUP_GUIDE = false;
                    break;
            }
            Debug.LogError(currentGuide.ToString() + " Guide Stop");
            // Removing the finished guide before reading index 0 moves the chain forward, and the
            // effect is hidden before the next guide starts.
            uiGuide.currentGuideList.Remove(currentGuide);
            effect.SetActive(false);
            this.currentGuide = uiGuide.currentGuideList[0];
            state.SetActive("Max");
            if (this.currentGuide != UIGuide.eGuide.Max)
            {
                StartGuide();
            }
        }
    }

    private void NextStep()
    {
        Debug.LogError("NextStep!!!!");
        this.NextState();
    }

    private void SetTarget()
    {
        eStep enumState = CurrentState;
        Debug.LogError(currentGuide.ToString() + " Guide " + enumState.ToString());
        // The step's integer picks the target, so STEP3 asks GetTarget(2); a null target leaves
        // the effect untouched.
        GameObject target = state.GetActive().GetComponent<GuideLine>().GetTarget((int)enumState);
        if (target != null)
        {
            effect.transform.parent = target.transform;
            effect.transform.localPosition = new Vector3(0, 0, -30);
            effect.SetActive(true);
        }
    }
    
    /// <summary>
    /// Each step coroutine places the effect once, then yields a frame at a time until the state
    /// changes; STEP2 to STEP7 do the same.
    /// </summary>
    private IEnumerator OnState_STEP1()
    {
        this.SetTarget();
        while (this.IsNotChangedState)
            yield return null;
    }
	
	private IEnumerator OnState_STEP2()
	{
        SetTarget();
        while (this.IsNotChangedState)
            yield return null;
	}
	
	private IEnumerator OnState_STEP3()
	{
        SetTarget();
        while (this.IsNotChangedState)
            yield return null;
	}
	
	private IEnumerator OnState_STEP4()
	{
        SetTarget();
        while (this.IsNotChangedState)
            yield return null;
	}
	
	private IEnumerator OnState_STEP5()
	{
        SetTarget();
        while (this.IsNotChangedState)
            yield return null;
	}
	
	private IEnumerator OnState_STEP6()
	{
        SetTarget();
        while (this.IsNotChangedState)
            yield return null;
	}
	
	private IEnumerator OnState_STEP7()
	{
        SetTarget();
        while (this.IsNotChangedState)
            yield return null;
	}
	
	/// <summary>
	/// STOP waits one frame before ending the guide.
	/// </summary>
	private IEnumerator OnState_STOP()
	{
        yield return null;
        StopGuide();
	}
	
    private void OnClickNextStep( GameObject go )
    {
        if (this.gameObject.name == "Max")
            return;
        eStep enumState = CurrentState;

        GuideLine guideLine = state.GetActive().GetComponent<GuideLine>();
        // A click advances only if GuideLine accepts it and the step is below the last index; at
        // or past that index any click ends the guide. With three targets, accepted clicks at
        // STEP1 and STEP2 advance, and any click at STEP3 stops the guide.
        if (guideLine.AcceptGoNextStep((int)enumState, go) && (int)enumState < (guideLine.StepTarget.Length - 1))
            NextStep();
        else if ((int)enumState >= (guideLine.StepTarget.Length - 1))
            StopGuide();
    }
    
    private void OnClickResetStep(GameObject go)
    {
        if (this.gameObject.name == "Max")
            return;
        ChangeState(eStep.STEP1);
    }

    private void OnClickResetGuide(GameObject go)
    {
        // Only Dev and Staging builds can reset: all eight flags go back on, RESET_GUIDE_CHECK is
        // reset and each value is logged.
        if (Root.Instance.buildSettings.serverType == BuildSettings.ServerType.Dev ||
            Root.Instance.buildSettings.serverType == BuildSettings.ServerType.Staging)
        {
            Debug.Log("Reset! Guide!!!!");

            SettingPrefs.Instance.EQUIP_EQUIPMENT_GUIDE = true;
            SettingPrefs.Instance.EQUIP_ENCHANT_GUIDE = true;
            SettingPrefs.Instance.EQUIP_UPGRADE_GUIDE = true;
            SettingPrefs.Instance.CHAR_ENCHANT_GUIDE = true;
            SettingPrefs.Instance.CHAR_UPGRADE_GUIDE = true;
            SettingPrefs.Instance.CHAR_SKILLUP_GUIDE = true;
            SettingPrefs.Instance.CHAR_LEVELUP_GUIDE = true;
            SettingPrefs.Instance.NATION_SKILLUP_GUIDE = true;
            SettingPrefs.Instance.RESET_GUIDE_CHECK = "0,0,0,0,0,0,0,0";

            Debug.Log("EQUIP_EQUIPMENT_GUIDE " + SettingPrefs.Instance.EQUIP_EQUIPMENT_GUIDE);
            Debug.Log("EQUIP_ENCHANT_GUIDE " + SettingPrefs.Instance.EQUIP_ENCHANT_GUIDE);
            Debug.Log("EQUIP_UPGRADE_GUIDE " + SettingPrefs.Instance.EQUIP_UPGRADE_GUIDE);
            Debug.Log("CHAR_ENCHANT_GUIDE " + SettingPrefs.Instance.CHAR_ENCHANT_GUIDE);
            Debug.Log("CHAR_UPGRADE_GUIDE " + SettingPrefs.Instance.CHAR_UPGRADE_GUIDE);
            Debug.Log("CHAR_SKILLUP_GUIDE " + SettingPrefs.Instance.CHAR_SKILLUP_GUIDE);
            Debug.Log("CHAR_LEVELUP_GUIDE " + SettingPrefs.Instance.CHAR_LEVELUP_GUIDE);
            Debug.Log("NATION_SKILLUP_GUIDE " + SettingPrefs.Instance.NATION_SKILLUP_GUIDE);
            Debug.Log("RESET_GUIDE_CHECK " + SettingPrefs.Instance.RESET_GUIDE_CHECK);
        }
    }
}
