/*
 * On each frame, sets a slider to the given actor's atkTimer divided by atkCoolTime.
 */
using UnityEngine;

public class UIAttackCooldown : MonoBehaviour 
{
	private BattleActor target;

	public UISlider slider;

	public void Setup(BattleActor actor)
	{
		target = actor;
	}

	void Update()
	{
		if (target != null)
		{
			slider.sliderValue = target.atkTimer / target.atkCoolTime;
		}
	}
}
