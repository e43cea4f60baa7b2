/*
 * Shows a team's HP as two sliders and a "hp/maxHp" label. Setup only stores the values, and
 * Update moves the bars toward hp/maxHp using real-time delta each frame. The front bar moves
 * first, and the back bar trails it once the front has arrived. Reset snaps both bars to full or
 * empty.
 */
using UnityEngine;
using RaltaRio;

public class UITotalHPSlider : IgnoreTimeScale
{
	public UISlider healthFront;
	public UISlider healthBack;
	public UILabel labelHp;
    public UISprite bossHead;

    private CSecureVar<int> _max_hp = new CSecureVar<int>(0);
    /// <summary>
    /// Values of zero or below are stored as 0, and so are negative hp values.
    /// </summary>
    public int maxHp
    {
        get { return _max_hp.Get(); }
        set { _max_hp.Set((value <= 0) ? 0 : value); }
    }
    private CSecureVar<int> _hp     = new CSecureVar<int>(0);
    public int hp { get { return _hp.Get(); } set { _hp.Set((value <= 0) ? 0 : value); } }

	public float frontPlusChargeSpeed = 1f;
	public float frontMinusChargeSpeed = 0.5f;
	public float backChargeSpeed = 0.1f;
	
	private float targetValueBack = 0f;

    public void SetBossHead(string bossIconName = "")
    {
        if (bossHead != null)
        {
            bossHead.spriteName = bossIconName;
            bossHead.MakePixelPerfect();
        }
    }
	
	public void Setup(int maxHp, int hp)
	{
		this.maxHp = maxHp;
		this.hp = hp;
	}

	public void Reset(bool isFullHP = false)
	{
		if(isFullHP)
		{
			healthFront.sliderValue = 1;
			healthBack.sliderValue = 1;
		}
		else
		{
			healthFront.sliderValue = 0;
			healthBack.sliderValue = 0;
		}
	}

	void Update()
	{
		// Real-time delta keeps the bars moving independently of Time.timeScale.
		float m_PlayerDeltaTime = UpdateRealTimeDelta();
		float targetValueFront = healthFront.sliderValue;
		
		if(maxHp > 0)
		{
			// With hp 300 and maxHp 1200 the target is 0.25; a maxHp of 0 targets an empty bar.
			targetValueFront = (float)hp / (float)maxHp;
		}
		else
		{
			targetValueFront = 0;
		}

		if(targetValueFront > healthFront.sliderValue)
		{
			//plus
			healthFront.sliderValue = Mathf.Min(targetValueFront, healthFront.sliderValue + (m_PlayerDeltaTime * frontMinusChargeSpeed));
		}
		else if(targetValueFront < healthFront.sliderValue)
		{
			//minus
			healthFront.sliderValue = Mathf.Max(targetValueFront, healthFront.sliderValue - (m_PlayerDeltaTime * frontPlusChargeSpeed));
		}
		else
		{
			// The back target changes only when the front bar exactly equals its target, so the
			// back bar waits until the front stops.
			targetValueBack = healthFront.sliderValue;
		}

		if(targetValueBack > healthBack.sliderValue)
		{
			//plus
			healthBack.sliderValue = Mathf.Min(targetValueBack, healthBack.sliderValue + (m_PlayerDeltaTime * frontPlusChargeSpeed));
		}
		else if(targetValueBack < healthBack.sliderValue)
		{
			//minus
			healthBack.sliderValue = Mathf.Max(targetValueBack, healthBack.sliderValue - (m_PlayerDeltaTime * backChargeSpeed));
		}

		// The label shows the stored values at once, while the bars animate toward them.
		labelHp.text = hp.ToString() + "/" + maxHp.ToString();
	}

}
