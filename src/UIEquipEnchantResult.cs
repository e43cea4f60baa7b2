/*
 * Plays the enchant result sequence. ResultShow picks the success badge sprite and starts
 * ProcessExp. ProcessExp turns on the effect child chosen by material count, tells the enchant
 * window the enchant finished, and waits effectDelayTime. It then animates the enchant experience
 * from the pre-enchant snapshot up to the stored post-enchant value over expDelayTime, redrawing
 * through RefreshItemExp each frame. OnEnable hides the badge and every sequence child so each
 * showing starts from a blank state.
 */
using UnityEngine;
using System.Collections;

public class UIEquipEnchantResult : MonoBehaviour
{
	public UIEquipEnchant	uiEnchant;
	public UIItemFrame		itemFrame;
	public UISprite			spriteSuccessType;
	public GameObject		goSuccessType;
	public GameObject		sequence;
	public float			effectDelayTime;
	public float			expDelayTime;
	
	/// <summary>
	/// Indexed by the slider enum: 0 is before and 1 is after, so at least two entries are needed;
	/// ProcessExp writes only to index 1.
	/// </summary>
	public Exp[]			exp;
	
	[System.Serializable]
	public class Exp
	{
		public UISlider		sliderExp;
		public UILabel		labelExp;
		public UILabel		labelCount;
	
	}
	
	enum slider
	{	
		before,
		after
	}
	
	IEnumerator ProcessExp()
	{
		// The effect child is named by the material count as two digits, e.g. 3 materials selects
		// child "03".
		GameObject effect = GameObjectHelper.Search(sequence.transform, string.Format("{0:D2}", uiEnchant.GetMaterialCount())).gameObject;
		effect.SetActive(true);
		Script_ObjectActiveSet effectActive = effect.GetComponent<Script_ObjectActiveSet>();

		uiEnchant.OnCompleteEnchant();

		float		effectDelay = 0f;
		while(effectDelay < effectDelayTime)
		{
			effectDelay += Time.deltaTime;
			yield return null;
		}		
		
		EquipItem	result = Root.Instance.UserInfo.GetEquipItem(uiEnchant.targetEquipKey, uiEnchant.uiCharDetailInfo.GetCharInfo().Key);
		EquipItem	origin = uiEnchant.originEquip;
		// Gain is the stored post-enchant value minus the snapshot, e.g. 180 after and 120 before
		// gives 60.
		int			increaseExp = result.EnchantExp - origin.EnchantExp; 
		int 		tempExp = origin.EnchantExp;
		
		float 		timer = 0f;
		while (timer < expDelayTime)
		{
			timer += Time.deltaTime;
			float 	v = Mathf.InverseLerp(0f, expDelayTime, timer);
			// The snapshot item itself is overwritten each frame. With a 60 gain at v = 0.5 it
			// shows 150; on the last pass timer has reached expDelayTime, so v is 1 and the full
			// gain is shown.
			origin.EnchantExp = tempExp + (int) Mathf.Lerp(0f, increaseExp, v);
			RefreshItemExp(origin, slider.after);
			yield return null;
		}
		
		uiEnchant.RefreshExp();
		goSuccessType.gameObject.SetActive(false);

		yield return null;
	}
	
	/// <summary>
	/// Does nothing for a null item; otherwise redraws the frame and the chosen exp widget from the
	/// item's ratio, ratio text and enchant count.
	/// </summary>
	void RefreshItemExp(EquipItem equip, slider type)
	{	
		if (equip == null) return;
		
		itemFrame.Setup(equip, UIItemFrame.EStateCurrent.Normal);
		exp[(int)type].sliderExp.sliderValue = equip.currentExpRatio;
		exp[(int)type].labelExp.text = equip.currentExpRatioToString; 	
		exp[(int)type].labelCount.text = equip.EnchantCountToString;
	}
	
	#region UNITY
	void OnEnable()
	{
		goSuccessType.gameObject.SetActive(false);
		GameObjectHelper.ActiveAllChild(sequence, false);
	}
	void OnDisable()
	{
		StopCoroutine(ProcessExp());
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	#endregion UNITY
	
	public void ResultShow()
	{
		goSuccessType.gameObject.SetActive(true);
		if(uiEnchant.isExpectExpMax == true)
		{
			// A predicted max-exp result always shows the Good badge, whatever success type was
			// rolled; sprite names are the enum names.
			spriteSuccessType.spriteName = EEnchantSuccessType.Good.ToString();
		}
		else
		{
			spriteSuccessType.spriteName = uiEnchant.successType.ToString();
		}
		StartCoroutine(ProcessExp());
	}
	
	void OnClickSkip(GameObject go)
	{
		StopCoroutine(ProcessExp());
	}
}
