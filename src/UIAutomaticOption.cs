/*
 * Panel for automatic-play options, run as a two-state FSM that starts on enable and stops on
 * disable. Branch picks the wave or raid option set depending on which window is open, then Idle
 * shows the matching view and sets each checkbox from that set. The OnCheck handlers write changes
 * back into the same option object: skill slots and ignore flags are bit masks, while reward and
 * repeat come from the checkbox's name parsed as a number. The reward value always belongs to the
 * wave set, whichever set is shown.
 */
using System.Collections;
using UnityEngine;

public class UIAutomaticOption : FSM<UIAutomaticOption.State>
{
	public enum State
	{
		Branch,
		Idle,
	}
	
	//********************************************************************************
	// Unity
	//********************************************************************************
    void OnEnable()
    {
        StartFSM();
    }
    
    void OnDisable()
    {
        EndFSM();
    }
	
	void Start()
	{

	}
	
	void Update()
	{
	    
    }
	
	void OnClickBack(GameObject go)
	{
	    
    }
	
	//********************************************************************************
	// Do it
	//********************************************************************************
	AutomaticDef.Option.Basic option;
	
	/// <summary>
	/// Looked up by the name "State" in Idle when it isn't already assigned.
	/// </summary>
	public XSUIState uiViewState;
	
	//********************************************************************************
	// State
	//********************************************************************************
	private IEnumerator OnState_Branch()
	{
	    
	    // SelectAlly is checked first, so the wave set is used when both windows are open; the
	    // raid set is used only when Raid is open and SelectAlly isn't.
	    if(UIWindowManager.Instance.IsShow("SelectAlly") == true)
	    {
	        option = AutomaticDef.Option.instance.wave;	        
	    }
	    else if(UIWindowManager.Instance.IsShow("Raid") == true)
	    {
	        option = AutomaticDef.Option.instance.raid;	        
	    }
	    else
	    {
	        option = AutomaticDef.Option.instance.wave;	        
	    }
	    
        // Moves straight on to Idle, then waits here until the FSM leaves this state.
        ChangeState(State.Idle, false);
        
        while(IsNotChangedState == true)
        {
            yield return null;
        }
	}
	
	private IEnumerator OnState_Idle()
	{
	    if(uiViewState == null)
	        uiViewState = GetControlComponent<XSUIState>("State");

        // Activates the view named after the option set and returns its root, under which the
        // Skill, Reward, Repeat and Ignore groups are looked up; a group that isn't found is
        // skipped.
        var goRoot = uiViewState.SetActive(option.name);
        
        var goSub = GetControlGameObject("Skill", goRoot);
        if(goSub != null)
        {
            var deck = Root.Instance.UserInfo.GetCurrentDeckInfo();
            var goGrid = GetControlGameObject("Grid", goSub);
            if(goGrid != null)
            {
                var tfParent = goGrid.transform;
                // Grid child i stands for deck slot i. It shows that character's first skill, or a
                // reset frame when there is none, and its checkbox mirrors bit i of option.auto;
                // for example, auto 5 (binary 101) checks slots 0 and 2.
                for(int i = 0, imax = tfParent.childCount; i < imax; ++i)
                {
                    var tfChild = tfParent.GetChild(i);
                    
                    var info = deck.GetCharInfo(i);
                    var data = info != null ? info.GetSkillDataByIndex(0) : null;
                    
                    var frame = tfChild.gameObject.GetComponent<UISkillFrame>();
                    if(frame != null)
                    {
                        if(data != null && info != null)
                        {   
                            frame.Set(data.GetID(), info, UISkillFrame.ECurrentState.Normal, false);
                        }
                        else
                        {
                            frame.Reset_V2(UISkillFrame.ECurrentState.Normal);                            
                        }
                        
                        var checkbox = tfChild.gameObject.GetComponent<UICheckbox>();
                        if(checkbox != null)
                        {
                            // optionCanBeNone is raised only for this assignment and then
                            // restored, so the stored option can set the box either way, unchecked
                            // included, without changing the checkbox's own setting.
                            bool temp = checkbox.optionCanBeNone;
                            checkbox.optionCanBeNone = true;
                            checkbox.isChecked = (option.auto & (1 << i)) > 0;
                            checkbox.optionCanBeNone = temp;
                        }
                    }
                }
            }
        }
        
        goSub = GetControlGameObject("Reward", goRoot);
        if(goSub != null)
        {
            var goGrid = GetControlGameObject("Grid", goSub);
            if(goGrid != null)
            {
                var tfParent = goGrid.transform;
                for(int i = 0, imax = tfParent.childCount; i < imax; ++i)
                {
                    var tfChild = tfParent.GetChild(i);
                                        
                    var checkbox = tfChild.gameObject.GetComponent<UICheckbox>();
                    if(checkbox != null)
                    {
                        bool temp = checkbox.optionCanBeNone;
                        checkbox.optionCanBeNone = true;
                        // A box is checked when its GameObject name equals the stored reward
                        // number as text, so child "2" is checked for reward 2; the wave set's
                        // reward is used even when the raid set is shown.
                        checkbox.isChecked = AutomaticDef.Option.instance.wave.reward.ToString() == tfChild.name;
                        checkbox.optionCanBeNone = temp;
                    }
                }
            }
        }
        
        goSub = GetControlGameObject("Repeat", goRoot);
        if(goSub != null)
        {
            var goGrid = GetControlGameObject("Grid", goSub);
            if(goGrid != null)
            {
                var tfParent = goGrid.transform;
                for(int i = 0, imax = tfParent.childCount; i < imax; ++i)
                {
                    var tfChild = tfParent.GetChild(i);
                                        
                    var checkbox = tfChild.gameObject.GetComponent<UICheckbox>();
                    if(checkbox != null)
                    {
                        bool temp = checkbox.optionCanBeNone;
                        checkbox.optionCanBeNone = true;
                        // Same name matching as Reward, here against the shown set's repeat count.
                        checkbox.isChecked = option.repeat.ToString() == tfChild.name;
                        checkbox.optionCanBeNone = temp;
                    }
                }
            }
        }
        
        goSub = GetControlGameObject("Ignore", goRoot);
        if(goSub != null)
        {
            var checkbox = GetControlComponent<UICheckbox>("btnDefeat", goSub);
            if(checkbox != null)
            {
                bool temp = checkbox.optionCanBeNone;
                checkbox.optionCanBeNone = true;
                // ignore is a set of flags: 0x1 for defeat, 0x2 for user level up and 0x4 for game
                // notice, each toggled by its own OnCheck method below.
                checkbox.isChecked = (option.ignore & 0x1) > 0;
                checkbox.optionCanBeNone = temp;
            }
            
            checkbox = GetControlComponent<UICheckbox>("btnUserLevelUp", goSub);
            if(checkbox != null)
            {
                bool temp = checkbox.optionCanBeNone;
                checkbox.optionCanBeNone = true;
                checkbox.isChecked = (option.ignore & 0x2) > 0;
                checkbox.optionCanBeNone = temp;
            }
            
            checkbox = GetControlComponent<UICheckbox>("btnGameNotice", goSub);
            if(checkbox != null)
            {
                bool temp = checkbox.optionCanBeNone;
                checkbox.optionCanBeNone = true;
                checkbox.isChecked = (option.ignore & 0x4) > 0;
                checkbox.optionCanBeNone = temp;
            }
        }
        
        // Waits here until another state is requested.
        while(IsNotChangedState == true)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// The checkbox's name is its slot index, and &amp; 0x1F keeps the shift between 0 and 31, so
    /// the name "35" toggles bit 3 (value 8). Names that aren't numbers are ignored.
    /// </summary>
    void OnCheckSkill(UICheckbox checkbox)
    {
        int index = 0;
        if(int.TryParse(checkbox.name, out index))
        {
            if(checkbox.isChecked == true)
            {
                option.auto |= 1 << (index & 0x1F);
            }
            else
            {
                option.auto &= ~(1 << (index & 0x1F));
            }
        }
    }
    
    /// <summary>
    /// Acts only when a box becomes checked; unchecking leaves the last reward in place, so the
    /// value comes from whichever box was checked most recently.
    /// </summary>
    void OnCheckReward(UICheckbox checkbox)
    {
        int value = 0;
        if(checkbox.isChecked == true && int.TryParse(checkbox.name, out value))
        {
            AutomaticDef.Option.instance.wave.reward = value;
        }
    }
    
    /// <summary>
    /// Picking a different repeat count, such as going from 3 to 5, resets option.current to 0;
    /// picking 3 again leaves current as it is.
    /// </summary>
    void OnCheckRepeat(UICheckbox checkbox)
    {
        int value = 0;
        if(checkbox.isChecked == true && int.TryParse(checkbox.name, out value))
        {
            if(option.repeat != value)
                option.current = 0;
            option.repeat = value;
        }
    }
    
    /// <summary>
    /// Sets or clears bit 0x1 of ignore to follow the box; the two handlers below do the same for
    /// 0x2 and 0x4.
    /// </summary>
    void OnCheckDefeat(UICheckbox checkbox)
    {
        if(checkbox.isChecked == true)
        {
            option.ignore |= 0x1;
        }
        else
        {
            option.ignore &= ~0x1;
        }
    }
    
    void OnCheckUserLevelUp(UICheckbox checkbox)
    {
        if(checkbox.isChecked == true)
        {
            option.ignore |= 0x2;
        }
        else
        {
            option.ignore &= ~0x2;
        }
    }
    
    void OnCheckGameNotice(UICheckbox checkbox)
    {
        if(checkbox.isChecked == true)
        {
            option.ignore |= 0x4;
        }
        else
        {
            option.ignore &= ~0x4;
        }
    }
}
