using UnityEngine;

/// <summary>
/// The circle stores the remaining fraction, the inverse of UICharacterHealth: 300 of 400 HP gives
/// 0.75.
/// </summary>
public class UICircleHealth : MonoBehaviour {
	// Sliders
	public	UISlider		sliderHealth;
	
	private BattleActor		battleActor;
	
	public void Setup(BattleActor ba)
	{
		battleActor = ba;
		
		sliderHealth.sliderValue	= (float)battleActor.hp / (float)battleActor.maxHp;
	}

	public void Reset()
	{
		battleActor					= null;		
		sliderHealth.sliderValue 	= 0;		
	}
	
	/// <summary>
	/// The target is recomputed each frame and written to the slider.
	/// </summary>
	private void Update()
	{
		float	targetValue			= sliderHealth.sliderValue;
		
	    if (battleActor != null)
		{
			targetValue			= (float)battleActor.hp / (float)battleActor.maxHp;
		}
		
		sliderHealth.sliderValue	= targetValue;
	}

}
