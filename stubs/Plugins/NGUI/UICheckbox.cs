// Stand-in for NGUI's UICheckbox, UISlider and UIInput (the UI kit is not available here).
using UnityEngine;

/// <summary>
/// A toggle. Checking one of a radio group (same radioButtonRoot) unchecks the others; with
/// optionCanBeNone unset a group member cannot be unchecked directly. After Start, every change
/// sends functionName to eventReceiver with this checkbox.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public bool useClick = true;
	public bool doNotAutoRegister = false;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	[SerializeField] bool mChecked = false;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (!value && radioButtonRoot != null && !optionCanBeNone && mStarted) return;
			Set(value);
		}
	}

	void Start()
	{
		mStarted = true;
	}

	void OnClick()
	{
		if (enabled && useClick) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		// Before Start the state is only recorded.
		if (!mStarted)
		{
			mChecked = state;
			return;
		}
		if (mChecked == state) return;

		if (state && radioButtonRoot != null)
		{
			UICheckbox[] group = radioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
			for (int i = 0; i < group.Length; ++i)
			{
				if (group[i] != this && group[i].radioButtonRoot == radioButtonRoot) group[i].Set(false);
			}
		}
		mChecked = state;

		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A value from 0 to 1; each change sends functionName to eventReceiver with the new value.
/// </summary>
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == rawValue) return;
			rawValue = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>
/// A text field shown through its label (defaultText while empty). The text the game writes while
/// the field is not selected is its default text too (the game writes its hints so, and empties
/// defaultText after writing a value to edit); selecting the field clears the default text, so
/// typing starts afresh. Typed characters arrive as OnInput while selected; a line break ends the
/// selection and submits the text to onSubmit and sends functionName to eventReceiver with it.
/// </summary>
public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public UILabel label;
	public OnSubmit onSubmit;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public bool selected = false;

	string mText = "";
	string mDefaultText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (!selected) mDefaultText = mText;
			UpdateLabel();
		}
	}

	void Awake()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
	}

	void OnSelect(bool isSelected)
	{
		selected = isSelected;
		if (selected && mText == mDefaultText) mText = "";
		UpdateLabel();
	}

	void OnInput(string input)
	{
		if (!selected || !enabled) return;
		for (int i = 0; i < input.Length; ++i)
		{
			char c = input[i];
			if (c == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
			}
			else if (c == '\r' || c == '\n')
			{
				selected = false;
				UpdateLabel();
				if (onSubmit != null) onSubmit(mText);
				if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
					eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
				return;
			}
			else mText += c;
		}
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mText.Length > 0 || selected ? mText : mDefaultText;
	}
}
