/*
 * Shows one party member's portrait, HP and skill cooldown, with XSUIState switching among Empty,
 * Normal, Ready and Dead. Setup fills the frame, and Update then advances the state each frame.
 */
using UnityEngine;

public class UIDungeonMainFrame : MonoBehaviour 
{
	public UICharacterFrameLow characterFrame;
	public XSUIState state;
	public UISlider sliderCooltime;
	public UILabel labelCooltime;
	public CharInfo charInfo;
	protected EquipSkill activeSkill;

	public UIBattleActorHP dungeonActorHP;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (charInfo == null || activeSkill == null)
			return ;

		if (charInfo.IsDie())
		{
			state.SetActive("Dead");
			return ;
		}

		// Only the Normal state draws the cooldown; once CooldownRate(0) reaches zero it switches
		// to Ready and stops updating.
		if (state.GetActive().name.Equals("Normal") == false)
			return ; 

		labelCooltime.text = charInfo.CooldownTimer(0).ToString("##");
		sliderCooltime.sliderValue = charInfo.CooldownRate(0);
		if (charInfo.CooldownRate(0) <= 0.0f)
			state.SetActive("Ready");
	}

	public void Setup(CharInfo charInfo)
	{
		if (Root.Instance == null)
			return;

		this.charInfo = charInfo;
		if (charInfo == null)
		{
			state.SetActive("Empty");
			return ;
		}
		else
		{		
			state.SetActive("Normal");	
			UIManagerHelper.SetCharacterFrameLow(characterFrame.gameObject, charInfo, true, false, true);
			dungeonActorHP.Setup(charInfo);
		}
	}
}
