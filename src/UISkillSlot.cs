/*
 * Shows an active skill's icon after Setup and each frame sets the slider to the skill's timeRate;
 * the grid is only stored.
 */
using UnityEngine;

public class UISkillSlot : MonoBehaviour 
{
	UIGrid parentGrid;

	[HideInInspector]	
	public ActiveSkill skill;
	
	public UISprite spriteIcon;
	
	public UISlider sliderTime;
	
	void OnEnable () 
	{
	}
	
	public void Setup(UIGrid grid, ActiveSkill activeSkill)
	{
		parentGrid = grid;
		
		skill = activeSkill;
		
		spriteIcon.spriteName = skill.data.GetICON();
	}
	
	void Update()
	{
		if (skill != null)
		{
			sliderTime.sliderValue = skill.timeRate;
		}
	}
}
