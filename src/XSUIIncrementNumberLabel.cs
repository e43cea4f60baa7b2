using UnityEngine;

[RequireComponent(typeof(UILabel))]
[AddComponentMenu("Renvanix/UI/IncrementNumberLabel")]
public class XSUIIncrementNumberLabel : MonoBehaviour {
    protected UILabel uiLabel;
	public UILabel label
	{
		get
		{
			return GetComponent<UILabel>();
		}
	}

    private bool enable = false;
    private float timeElapsed = 0.0f; // time elapsed since we started incrementing
    public float initValue = 0.0f;
    public float finalValue = 0.0f;
	public float duration = 1.0f;
    public float currentValue = 0.0f;

    private string format = "##";

    void Awake () {
        uiLabel = GetComponent<UILabel>();
        
    }

    void Update () {
        if (!enable)
            return;

        timeElapsed += Time.deltaTime;

		// if we have reached the target, stop incrementing
        if (timeElapsed > duration){
            uiLabel.text = finalValue.ToString(format);
            if (uiLabel.text.Length <= 0)
                uiLabel.text = "0";
            enable = false;
        }
        else{
            // Example: 0 to 100 over 1.5 seconds shows 50 after 0.75 seconds.
            currentValue = Mathf.Lerp(initValue, finalValue, timeElapsed / duration);
            uiLabel.text = currentValue.ToString(format);
            // The "##" format renders zero as an empty string.
            if (uiLabel.text.Length <= 0)
                uiLabel.text = "0";
        }
    }

    void OnEnable () {
    }


    /** parameters:
        init:     the initial value of the counter
        final:    the target value of the counter. The text will count from init to final over duration seconds
        duration: the time in seconds the counting takes
        format:   the number format used for the text
    */
    public void Setup(int init, int final, float duration = 1.5f, string format = "##") {
        if (uiLabel == null)
            uiLabel = GetComponent<UILabel>();
        uiLabel.text = init.ToString(format);
        // A zero start would print empty with "##", so default formatting is used.
        if (init == 0)
            uiLabel.text = init.ToString();
        this.format = format;

		this.duration = duration;
		initValue = init;
		currentValue = init;
        finalValue = final;
        timeElapsed = 0.0f;

		// Equal values need no counting; the label already shows init.
		if (init == final)
			enable = false;
		else 
			enable = true;
    }
}
