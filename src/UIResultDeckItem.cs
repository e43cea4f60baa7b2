/*
 * Shows one deck character on a result screen, with an experience bar that can climb through
 * several levels. SetResultDeckItem draws the frame and either starts the bar or fixes it in
 * place. OnArrivedExpSlider then carries the leftover experience into the next level each time the
 * bar fills, updating the level label as it goes.
 */
using UnityEngine;

public class UIResultDeckItem : MonoBehaviour
{
    public UICharacterFrameLow      charFrame;
    public UILabel                  labelExp;
    public UILabel                  labelLevel;
    public XSUIAnimatedSlider       sliderExp;

    public GameObject               levelUp;

    /// <summary>
    /// A separate instance built from the argument. OnArrivedExpSlider raises its Level as levels
    /// are passed, and OnDisable drops it.
    /// </summary>
    protected CharInfo              charInfo = null;
    protected int                   arriveLevel = 0;
    protected int                   currentLevel = 0;
    /// <summary>
    /// Experience still to show, counted from the start of currentLevel.
    /// </summary>
    protected int                   targetExp = 0;

    void Start () 
    {
    
    }
    
    void Update () 
    {
    
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        charInfo = null;
    }

    public void SetResultDeckItem(CharInfo charInfo, int gainExp)
    {
        this.charInfo = new CharInfo(charInfo);

        UIManagerHelper.SetCharacterFrameLow(charFrame.gameObject,
                                             charInfo,
                                             true,
                                             false,
                                             false);

        if (sliderExp != null)
        {
            int deltaExp = charInfo.deltaExp;
            int expPeriod = charInfo.GetExpPeriod(charInfo.Level);

            // For example, deltaExp 80, expPeriod 100 and gainExp 50 set targetExp to 130, so the
            // bar runs past full and OnArrivedExpSlider handles the rest.
            if (gainExp > 0)
            {
                currentLevel = charInfo.Level;
                targetExp = deltaExp + gainExp;

                sliderExp.Setup(deltaExp, expPeriod, deltaExp + gainExp, labelExp);
                sliderExp.Refresh();
                sliderExp.Play();

                labelLevel.text = "LV." + currentLevel.ToString();
            }
            else
            {
                // A max-level character shows a full bar, and otherwise the bar stays at deltaExp.
                // Either way it is refreshed once and disabled, since there is nothing to animate.
                if (charInfo.IsMaxLevel)
                {
                    sliderExp.Setup(expPeriod, expPeriod, expPeriod, labelExp);
                    labelLevel.text = "LV.MAX";
                }
                else
                {
                    sliderExp.Setup(deltaExp, expPeriod, deltaExp, labelExp);
                    // With no gain, the label shows the current level.
                    labelLevel.text = "LV." + charInfo.Level.ToString();
                }
                
                sliderExp.Refresh();
                sliderExp.enable = false;
            }
        }
    }

    private void OnArrivedExpSlider(XSUIAnimatedSlider slider)
    {
        // Acts only when the bar is full. Continuing the example, 130 minus 100 leaves 30, so the
        // bar restarts at 0 against the next level's period with target 30. currentLevel is
        // incremented before that period is read.
        if (slider.slider.sliderValue >= 1f)
        {
            if (charInfo.IsMaxLevel)
            {
                labelLevel.text = "LV.MAX";
            }
            else
            {
                targetExp -= charInfo.GetExpPeriod(currentLevel);
                sliderExp.Setup(0, charInfo.GetExpPeriod(++currentLevel), targetExp, labelExp);
                sliderExp.Play();

                charInfo.Level = currentLevel;
                labelLevel.text = "LV." + currentLevel.ToString();
            }

            // Turning levelUp off and then on makes it freshly enabled, even if it was already
            // active.
            levelUp.SetActive(false);
            levelUp.SetActive(true);
        }
    }

    private void OnSliderChange(float val)
    {
        // The cast truncates, so 0.456 shows as 45%.
        labelExp.text = string.Format("{0}%", (int)(val * 100f));
    }
}
