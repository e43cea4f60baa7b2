using UnityEngine;

/// <summary>
/// Moves a slider from a start value toward a target value over time. Values are counts out of a
/// maximum; the bar stops when it reaches the target or fills up, and then sends functionName
/// with this component to eventReceiver, so a receiver can roll the bar over to the next level.
/// </summary>
[RequireComponent(typeof(UISlider))]
public class XSUIAnimatedSlider : MonoBehaviour
{
	/// <summary>
	/// Fraction of a full bar moved per second.
	/// </summary>
	public float speed = 1f;
	public GameObject eventReceiver;
	public string functionName = string.Empty;

	/// <summary>
	/// True while the bar is moving; Play sets it, and arrival or a caller clears it.
	/// </summary>
	public bool enable = false;

	private UISlider mSlider;
	private UILabel label;
	private float current = 0f;
	private float target = 0f;
	private float max = 1f;

	public UISlider slider
	{
		get
		{
			if (mSlider == null)
				mSlider = GetComponent<UISlider>();
			return mSlider;
		}
	}

	/// <summary>
	/// Sets the bar to start out of max and remembers target for Play. A target above max stops at
	/// a full bar. The label, when given, shows the bar as a whole percent.
	/// </summary>
	public void Setup(int start, int max, int target, UILabel label = null)
	{
		this.max = max > 0 ? max : 1;
		this.current = start;
		this.target = target;
		this.label = label;
		enable = false;
		Refresh();
	}

	/// <summary>
	/// Shows the current value on the slider and the label.
	/// </summary>
	public void Refresh()
	{
		float value = Mathf.Clamp01(current / max);
		slider.sliderValue = value;
		if (label != null)
		{
			label.text = string.Format("{0}%", (int)(value * 100f));
		}
	}

	public void Play()
	{
		enable = true;
	}

	void Update()
	{
		if (!enable)
			return;

		// The end is the target or a full bar, whichever comes first.
		float end = Mathf.Min(target, max);
		current = Mathf.MoveTowards(current, end, speed * max * Time.deltaTime);
		Refresh();

		if (current == end)
		{
			enable = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
