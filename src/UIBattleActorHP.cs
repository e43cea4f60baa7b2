/*
 * Shows a two-layer health bar for either a BattleActor or a CharInfo. The front slider moves
 * toward the current HP ratio, and the back slider lags behind it at a slower speed. Setup with an
 * actor also pins the bar to the actor's High socket each frame, rotates it and sets the role and
 * element icons. Reset drops the actor, so Update falls back to the CharInfo ratio or, with
 * neither set, a full bar.
 */
using UnityEngine;

public class UIBattleActorHP : MonoBehaviour 
{
	[HideInInspector]
	public BattleActor battleActor;
	[HideInInspector]
	public CharInfo	charInfo;

	public UISlider healthFront;
	public UISlider healthBack;
	public UISprite imgrole;
	public UISprite[] imgElement;
	public XSUIState state;
	public Transform	followTransform;

	/// <summary>
	/// Speeds are in slider fraction per second. The front bar always falls at 1.0 per second, so
	/// frontRechargeSpeed only governs rises.
	/// </summary>
	public float frontRechargeSpeed = 0.5f;
	public float backRechargeSpeed = 0.1f;

	private float targetValueBack;

	public void Setup(CharInfo ci)
	{
		if (ci == null)
			return;

		charInfo = ci;
		// This overload stores hp/max, the same value Update aims at, so the bar starts at the
		// real value.
		healthFront.sliderValue = (float)charInfo.Hp / (float)charInfo.FinalMaxHP;
		healthBack.sliderValue = healthFront.sliderValue;

		followTransform = null;
	}

	public void Setup(BattleActor ba)
	{
		if (ba == null)
		{
			return;
		}

		battleActor = ba;

		if (imgrole != null)
		{
			imgrole.spriteName = ba.classType.ToString ();
			imgrole.MakePixelPerfect();
		}
		healthFront.sliderValue = (float)battleActor.hp / (float)battleActor.maxHp;
		healthBack.sliderValue = healthFront.sliderValue;

		// Update copies this socket's world position onto the bar on every frame.
		followTransform = ba.sockets[(int)ESocketId.High];

		transform.Rotate(new Vector3(0f, 0f, 270f));

		foreach (UISprite sprite in imgElement)
		{
			// Every sprite in imgElement gets the same name, the EElement name of the actor's
			// element value.
			sprite.spriteName = ((EElement)(int)ba.actorData.GetELEMENT()).ToString();
			sprite.MakePixelPerfect();
		}

		SetAttackState(false);
	}

	public void SetAttackState(bool isAttack)
	{
		if (state == null)
		{
			return;
		}

		state.GetActive().SetActive(false);
		state.SetActive("RoleIcon");
	}

	/// <summary>
	/// Only the actor is cleared, so charInfo and followTransform stay in effect. After
	/// Reset(false) with no charInfo, Update raises the bar back toward full.
	/// </summary>
	public void Reset(bool isFullHP = false)
	{
		battleActor = null;

		if (isFullHP)
		{
			healthFront.sliderValue = 1.0f;
			healthBack.sliderValue = 1.0f;
		}
		else
		{
			healthFront.sliderValue = 0.0f;
			healthBack.sliderValue = 0.0f;
		}
	}
	
	void Update()
	{
		if (followTransform)
		{
			gameObject.transform.position = followTransform.position;
		}

		float targetValue = healthFront.sliderValue;
		// An actor takes priority over a CharInfo when both are set.
		if (battleActor != null)
		{
			targetValue = (float)battleActor.hp / (float)battleActor.maxHp;
		}
		else if (charInfo != null)
		{
			targetValue = (float)charInfo.Hp / (float)charInfo.FinalMaxHP;
		}
		else
		{
			targetValue = 1.0f;
		}

		if (targetValue > healthFront.sliderValue)
		{
			healthFront.sliderValue = Mathf.Min(targetValue, healthFront.sliderValue + Time.deltaTime * frontRechargeSpeed);
		}
		else if (targetValue < healthFront.sliderValue)
		{
			healthFront.sliderValue = Mathf.Max(targetValue, healthFront.sliderValue - Time.deltaTime * 1.0f);
		}
		else
		{
			targetValueBack = healthFront.sliderValue;
		}

		if (targetValueBack > healthBack.sliderValue)
		{
			healthBack.sliderValue = Mathf.Min(targetValueBack, healthBack.sliderValue + Time.deltaTime * backRechargeSpeed);
		}
		else if (targetValueBack < healthBack.sliderValue)
		{
			healthBack.sliderValue = Mathf.Max(targetValueBack, healthBack.sliderValue - Time.deltaTime * backRechargeSpeed);
		}
	}
}
