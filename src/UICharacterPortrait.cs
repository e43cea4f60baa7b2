using UnityEngine;

/// <summary>
/// Small portrait that switches facial expressions.
/// </summary>
public class UICharacterPortrait : MonoBehaviour
{
    public XSUIState activeState;
    public XSUIState emotionState;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// The XSUIState name must equal the EPortraitEmotion member name.
    /// </summary>
    public void SetEmotion(EPortraitEmotion emotion)
    {
        emotionState.SetActive(emotion.ToString());
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
