/*
 * Draws one skill slot with an icon, name, level and a named state, and grays the icon when the
 * state is Locked. Set fills the slot from skill data, while Reset hides the icon and Reset_V2
 * shows an empty sprite instead. SetSimpleInfoButton switches the object's UIButtonMessage
 * components between click handling and the other triggers. The press and release handlers open
 * and close a shared skill detail view for the stored id and character.
 */
using UnityEngine;

public class UISkillFrame : UIManager {

    public uint id;
    public UILabel labelTitle;
    public UILabel labelLevel;
    public UISprite spriteIcon;
    /// <summary>
    /// Holds one state per ECurrentState value, selected by the value's name.
    /// </summary>
    public XSUIState stateCurrent;
    
    public enum ECurrentState
    {
        Normal,
        Empty,
        Locked,
        Upgradable,
        Upgradable2,
    }
    
    /// <summary>
    /// Scale captured in Awake; a zero vector is treated as not captured, and ResetScale then
    /// skips.
    /// </summary>
    private Vector3 localScale;
    private CharInfo charInfo;

    public void ResetScale()
    {
        if (localScale != Vector3.zero)
        {
            transform.localScale = localScale;
        }
    }
    
    // Use this for initialization
    void Awake()
    {
        localScale = transform.localScale;
    }
    
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnEnable()
    {

    }

    /// <summary>
    /// Clears the slot and hides the icon, unlike Reset_V2, which keeps it visible with the
    /// SkillEmpty sprite.
    /// </summary>
    public void Reset(ECurrentState state = ECurrentState.Normal)
    {
        spriteIcon.gameObject.SetActive(false);
        labelTitle.text = string.Empty;
        labelLevel.text = string.Empty;
        id = 0;

        SetSimpleInfoButton(false);

        ChangeState(state);
    }

    public void Reset_V2(ECurrentState state = ECurrentState.Normal)
    {
        spriteIcon.spriteName = "SkillEmpty";
        labelTitle.text = string.Empty;
        labelLevel.text = string.Empty;
        id = 0;

        SetSimpleInfoButton(false);

        ChangeState(state);
    }
    
    /// <summary>
    /// An unknown skill ID returns at once, leaving the slot's previous contents, id and state
    /// unchanged. The level label stays empty without a character.
    /// </summary>
    public void Set(uint id, CharInfo charInfo = null, ECurrentState state = ECurrentState.Normal, bool showSimpleInfo = false)
    {
        DataSkill skill = DataSkill.GetByID(id);
        if (skill == null)
        {
            return;
        }
        spriteIcon.spriteName = skill.GetICON();
        spriteIcon.gameObject.SetActive(true);
        this.id = id;
        this.charInfo = charInfo;
		// 스킬이름 출력
		labelTitle.text = skill.GetNAME();

		// 스킬레벨 출력
		if(charInfo == null) {
			labelLevel.text = string.Empty;
		}
		else {
			labelLevel.text = charInfo.GetSkillLevelByID(id).ToString();
		}

        SetSimpleInfoButton(showSimpleInfo);

        ChangeState(state);
    }

    void ChangeState(ECurrentState state)
    {
        // State names must match the enum names, since ToString is used as the key.
        stateCurrent.SetActive(state.ToString());
        if (state == ECurrentState.Locked)
        {
            UIManager.SetColor(spriteIcon, Color.gray);
        }
        else
        {
            UIManager.SetColor(spriteIcon, Color.white);
        }
    }

    /// <summary>
    /// When show is false, OnClick messages are enabled and every other trigger is disabled; when
    /// show is true, the reverse.
    /// </summary>
    void SetSimpleInfoButton(bool show)
    {
        UIButtonMessage[] messages = this.gameObject.GetComponents<UIButtonMessage>();
        for (int i = 0; i < messages.Length; ++i)
        {
            if (messages[i].trigger == UIButtonMessage.Trigger.OnClick)
            {
                messages[i].enabled = !show;
            }
            else
            {
                messages[i].enabled = show;
            }
        }
    }

    void OnPressShowSimpleInfo()
    {
        Root.Instance.CommonUIManager.OnShowSkillDetailInfo(id, charInfo);
    }

    void OnReleaseHideSimpleInfo()
    {
        Root.Instance.CommonUIManager.OnHideSkillDetailInfo();
    }
}
