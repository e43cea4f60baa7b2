/*
 * Shows a single chat line, optionally led by a rank icon, and stretches the background to the
 * text width on each ShowMessage call; Awake caches the label, background and icon it uses.
 */
using UnityEngine;

public class UIChattingOneLine : UIManager
{
    UILabel labelMessage;
    GameObject objectBg;
    UIFilledSprite titleSprite;

    public float showPeriod = 5.0f;

    public override void Awake()
    {
        base.Awake();

        labelMessage = GetLabel("Message");
        objectBg = GetControlGameObject("bg");
        titleSprite = GetControlComponent<UIFilledSprite>("IconArenaTitle");
    }

    private void OnEnable()
    {
    }

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void ShowMessage(int title, string message)
    {
        gameObject.SetActive(true);

        labelMessage.text = message;

        // A title above 0 shows icon Rank_NN and widens the background by the icon's width. With
        // text width 10, label scale 20 and icon width 30, the background is (10+1)*20+30 = 250,
        // and the icon x is the background x minus 250, plus 15, plus 4.
        if (title > 0)
        {
            titleSprite.spriteName = "Rank_" + title.ToString("D2");
            titleSprite.gameObject.SetActive(true);

            objectBg.transform.localScale = new Vector3((labelMessage.relativeSize.x + 1) * labelMessage.transform.localScale.x + titleSprite.transform.localScale.x, objectBg.transform.localScale.y, 1f);
            titleSprite.transform.localPosition = new Vector3((objectBg.transform.localPosition.x - (objectBg.transform.localScale.x) + titleSprite.transform.localScale.x / 2.0f) + 4f, titleSprite.transform.localPosition.y, titleSprite.transform.localPosition.z);
        }
        else
        {
            titleSprite.gameObject.SetActive(false);
            objectBg.transform.localScale = new Vector3((labelMessage.relativeSize.x + 1) * labelMessage.transform.localScale.x, objectBg.transform.localScale.y, 1f);
        }
    }
}
