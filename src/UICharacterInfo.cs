/*
 * Shows details for a nation chosen elsewhere. While enabled it listens for the
 * OnSelectCharacterInfo message, then fills the emblem, localized names, portrait, default
 * character frames and skill frames. Pressing and releasing a skill frame broadcasts show and hide
 * messages for its detail. The select button opens nickname creation for users who are not logged
 * in.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UICharacterInfo : UIManager 
{
    private const int MAX_DEFCHARACTER_COUNT = 3;
    
    public UICharacterFrameMid[] charFrame;
	public UISprite spriteEmblem;

	public UILabel labelCharacterName;
	public UILabel labelCharacterDesc;
	public UILabel labelNation;

    public UISkillFrame[] SkillInfo;

	public ENation nation;

	public XSUIState portrait;
	public XSUIState activeState;
	protected bool isBuyNation;

	void Awake()
	{
		base.Awake();
	}

	void OnEnable()
	{
		Messenger<ENation>.AddListener("OnSelectCharacterInfo", OnSelectCharacterInfo );
		activeState.SetActive( "Active" );

	}

	void OnDisable()
	{
		Messenger<ENation>.RemoveListener("OnSelectCharacterInfo", OnSelectCharacterInfo );
	}

	void OnSelectCharacterInfo( ENation nation )
	{
		spriteEmblem.spriteName = nation.ToString();
		spriteEmblem.MakePixelPerfect();
        labelNation.text = Localization.instance.Get( nation.ToString() );

		// Nations outside these five leave the name and description labels as they were.
		switch( nation )
		{
			case ENation.SaintWest	:
				labelCharacterName.text = Localization.instance.Get( "UI_LABEL_RACHEL" );
				labelCharacterDesc.text = Localization.instance.Get( "UI_LABEL_RACHEL_DESC" );
			break;

			case ENation.Green		:
				labelCharacterName.text = Localization.instance.Get( "UI_LABEL_BATHORY" );
				labelCharacterDesc.text = Localization.instance.Get( "UI_LABEL_BATHORY_DESC" );
			break;

			case ENation.Estoris		:
				labelCharacterName.text = Localization.instance.Get( "UI_LABEL_XIAKAN" );
				labelCharacterDesc.text = Localization.instance.Get( "UI_LABEL_XIAKAN_DESC" );
			break;

			case ENation.Wasted		:
				labelCharacterName.text = Localization.instance.Get( "UI_LABEL_BARAKA" );
				labelCharacterDesc.text = Localization.instance.Get( "UI_LABEL_BARAKA_DESC" );
			break;

			case ENation.Marinos	:
				labelCharacterName.text = Localization.instance.Get( "UI_LABEL_RERA" );
				labelCharacterDesc.text = Localization.instance.Get( "UI_LABEL_RERA_DESC" );
			break;
		}

		// 모델 포트레이트 활성화 처리
		portrait.SetActive( nation.ToString() );		
		this.nation = nation;
        

		// The nation record is looked up by its enum name in upper case, so the data IDs must
		// match that form.
		DataNation n = DataNation.GetByEnumID( nation.ToString().ToUpper() );
        // One frame is filled per actor in the nation record, so charFrame needs at least that
        // many entries.
        for (int i = 0; i < n.GetACTOR_IDCount(); i++)
            charFrame[i].SetCharacterID( (int)GameHelper.GetDefaultCharacterIDByNation( (int)nation, i ) );

		// Skills come from the last stage of the main actor's upgrade chain, one skill per skill
		// frame.
		DataActor main = GetMainCharacterByNation( n );
        for( int i=0;i<SkillInfo.Length; i++ )
            SkillInfo[i].Set( main.GetSKILL_ID( i ).GetID(), null, UISkillFrame.ECurrentState.Normal, true );
	}

	/// <summary>
	/// Starts at the nation's first actor and follows GetUPGRADE_CHAR_ID until it returns null,
	/// which gives the final upgrade. Returns null when the nation has no first actor.
	/// </summary>
	DataActor GetMainCharacterByNation( DataNation nation )
	{
		DataActor result = nation.GetACTOR_ID( 0 );
		if( result != null )
		{
            while (result.GetUPGRADE_CHAR_ID() != null)
            {
                result = result.GetUPGRADE_CHAR_ID();
            }
			return result;
		}

		return null;
	}

	void OnPressSkillFrame( GameObject go )
	{
		UISkillFrame frame = go.GetComponent<UISkillFrame>();
        // Sends the frame's skill id with no character info, and no listener is required.
        Messenger<uint, CharInfo>.Broadcast("OnShowSkillDetailInfo", frame.id, null, MessengerMode.DONT_REQUIRE_LISTENER);

	}
	
	void OnReleaseSkillFrame( GameObject go )
	{
		Messenger.Broadcast("OnHideSkillDetailInfo", MessengerMode.DONT_REQUIRE_LISTENER);
	}

    void OnClickBack(GameObject go)
    {
        gameObject.SetActive(false);
    }

	void OnClickSelectCharacter( GameObject go )
	{
		// Nickname 화면으로 넘어간다
        if (!Root.Instance.isLoginUser)
		{
			UIWindowManager.Instance.OnShowUIWindow("CreateNickname", true);
		}
	}

    public object Dictionary { get; set; }
}
