/*
 * Shows an emotion sprite through a Show/None state. In random mode it keeps switching to a random
 * emotion after a delay drawn between minChangeTime and maxChangeTime. SetEmotion sets both the
 * sprite and, in random mode, the next delay, so Update only counts time until that delay passes.
 */
using UnityEngine;

public class UIEmoticon : MonoBehaviour
{
    public EEmoticon emotion;
    public UISprite imgEmotion;
    public XSUIState state;

    public bool randomEmoticon = false;
    public float minChangeTime = 3.0f;
    public float maxChangeTime = 20.0f;

    protected float elapsedTime = 0.0f;
    protected float randomTime = 0.0f;

    private void Start()
    {
        if (randomEmoticon)
        {
            randomTime = Random.Range(minChangeTime, maxChangeTime);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (randomEmoticon)
        {
            elapsedTime += Time.deltaTime;

            if (elapsedTime >= randomTime)
            {
                // The int overload of Random.Range excludes its upper bound, so the value runs
                // from 1 to the member count minus 1; SetEmotion then resets the timer.
                SetEmotion((EEmoticon)Random.Range(1, System.Enum.GetValues(typeof(EEmoticon)).Length));
            }
        }
    }

    private void OnEnable()
    {
        SetEmotion(emotion);
    }

    public void SetEmotion(EEmoticon emotion)
    {
        if (emotion == EEmoticon.None)
        {
            state.SetActive("None");
            imgEmotion.gameObject.SetActive(false);
        }
        else
        {
            // UPGRADABLE uses a fixed sprite at a 46 by 46 scale; any other member uses feel_ plus
            // its lower-cased name. Auto-deactivation of the shown state runs only in random mode.
            if (emotion == EEmoticon.UPGRADABLE)
            {
                imgEmotion.spriteName = "NvIcon";

                imgEmotion.transform.localScale = new Vector3(46, 46, 1);
            }
            else
            {
                imgEmotion.spriteName = "feel_" + emotion.ToString().ToLower();
            }

            imgEmotion.gameObject.SetActive(true);
            GameObject go = state.SetActive("Show");

            if (!randomEmoticon)
            {
                go.GetComponent<AutoDeactiveTime>().enabled = false;
            }
            else
            {
                go.GetComponent<AutoDeactiveTime>().enabled = true;
            }
        }

        this.emotion = emotion;

        if (randomEmoticon)
        {
            randomTime = Random.Range(minChangeTime, maxChangeTime);
            elapsedTime = 0f;
        }
    }

    private void OnDisableShowState()
    {
        imgEmotion.gameObject.SetActive(false);
    }
}
