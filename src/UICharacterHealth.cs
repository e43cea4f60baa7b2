/*
 * Draws a character's lost health on two sliders, each value being 1 minus hp over max hp (30 of
 * 100 hp gives 0.7). Setup binds a BattleActor or a CharInfo and sets both bars at once. Update
 * then reads the bound source every frame, preferring the BattleActor, and moves the front bar to
 * it. The back bar creeps up at 0.2 per second toward where the front bar last settled.
 */
using UnityEngine;

public class UICharacterHealth : MonoBehaviour {
	private CharInfo		info;
	[HideInInspector]
	public BattleActor		battleActor;
	
	public UISlider			healthFront;
	public UISlider			healthBack;
	
	/// <summary>
	/// Only updated in a frame where the front bar already equals the target.
	/// </summary>
	private float			targetValueBack;
	private bool			reverseValue;
	
	public void Setup(CharInfo charInfo)
	{
		info = charInfo;
		
		healthFront.sliderValue = 1 - ((float)info.Hp / (float)info.MaxHP);
		healthBack.sliderValue = healthFront.sliderValue;
	}
	
	public void Setup(BattleActor ba)
	{
		battleActor = ba;
		
		healthFront	.sliderValue = 1.0f - ((float)battleActor.hp / (float)battleActor.maxHp);
		healthBack	.sliderValue = healthFront.sliderValue;		
	}

	/// <summary>
	/// Unbinds both sources, so Update's target falls to 0.
	/// </summary>
	public void Reset(bool isFullHP = false)
	{
		info 				= null;
		battleActor			= null;
		if (isFullHP)
		{
			healthFront.sliderValue 	= 0;
			healthBack.sliderValue 		= 0;
		}
		else
		{
			healthFront.sliderValue 	= 1;
			healthBack.sliderValue 		= 1;
		}
	}
	
	private void Update()
	{
		float	targetValue		= healthFront.sliderValue;
		
	    if (battleActor != null)
		{
			targetValue			= 1.0f - ((float)battleActor.hp / (float)battleActor.maxHp);
		}
		else if (info != null)
		{
			targetValue			= 1 - ((float)info.Hp / (float)info.MaxHP);
		}
		else
		{
			targetValue			= 0.0f;
		}
		
		// Both branches resolve to targetValue through Max and Min, so the front bar takes it
		// within this frame.
		if (targetValue > healthFront.sliderValue)
		{
			healthFront.sliderValue	= Mathf.Max(targetValue, healthFront.sliderValue - Time.deltaTime * 1.5f);
		}
		else if (targetValue < healthFront.sliderValue)
		{
			healthFront.sliderValue	= Mathf.Min(targetValue, healthFront.sliderValue + Time.deltaTime * 1.5f);
		}
		else
		{
			targetValueBack			= healthFront.sliderValue;
		}
				
		if (targetValueBack > healthBack.sliderValue)
		{
			healthBack.sliderValue = Mathf.Min(targetValueBack, healthBack.sliderValue + Time.deltaTime * 0.2f);
		}
		else if (healthFront.sliderValue < healthBack.sliderValue)
		{
			healthBack.sliderValue = Mathf.Min(targetValueBack, healthBack.sliderValue + Time.deltaTime * 0.2f);
		}
	}
}
