/*
 * Shows a level-up dialog in one of two layouts, chosen through an XSUIState that activates a
 * child by name. Set activates the layout named after the ELevelUp value ("User" or "Vip"). For
 * User it fills reward text, a stamina-cap row, a nation-skill row and the experience bar. For Vip
 * it fills the title, benefit text and experience label. ProcessExp is a coroutine that animates
 * the user bar from startExp to endExp over two seconds, turning each interpolated total into a
 * level and the progress within that level.
 */
using UnityEngine;
using System.Collections;

public class UILevelUpDialog : UIManager
{
    public enum ELevelUp
    {
        User,
        Vip
    }
    public XSUIState state;

    private int startExp;
    private int endExp;

    private void Awake()
    {
        base.Awake();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        
    }

    void OnDiable()
    {
        
    }

    void OnClickCloseDialog(GameObject go)
    {
        // Closing gives the state an empty name instead of a layout name.
        state.SetActive(string.Empty);
    }

    IEnumerator ProcessExp()
    {
        // Labels and the slider are taken from whichever layout is active, so a layout must
        // already be set before this runs.
        GameObject goType = state.GetActive();

        UILabel labelExp = GetLabel("Exp", goType);
        UILabel labelLevel = GetLabel("Level", goType);
        UISlider sliderExp = GetSlider("Exp", goType);

        float time = 0;
        // The loop runs for a gain and ends once the 2 second animation has reached endExp.
        while(startExp < endExp && time < 2f)
        {
            time += Time.deltaTime;

            // InverseLerp clamps to 0..1. For example, time 0.5 gives ratio 0.25, and with
            // startExp 100 and endExp 300 that gives exp 150.
            float ratio = Mathf.InverseLerp(0, 2f, time);
            float exp = Mathf.Lerp(startExp, endExp, ratio);

            int currentLevel = GameHelper.GetUserLevel((int)exp);
            // The interpolated total becomes progress within its level. Say GetMaxExpByUserLevel
            // returns 100 for the previous level and 250 for the current one: exp 150 becomes 50
            // of a 150 span, so the slider shows 0.333 and the label shows "50/150".
            int currentMax = GameHelper.GetMaxExpByUserLevel(currentLevel - 1);

            exp -= currentMax;

            int nextMax = GameHelper.GetMaxExpByUserLevel(currentLevel);
            nextMax -= currentMax;

            // exp is a float here, so the division is not truncated.
            ratio = exp / nextMax;

            sliderExp.sliderValue = ratio;

            labelExp.text = ((int)exp).ToString() + "/" + (nextMax).ToString();
            labelLevel.text = "User Lv. " + currentLevel.ToString();

            yield return null;
        }
    }

    public new void Set(ELevelUp type, int prev, int current)
    {
        GameObject go = state.SetActive(type.ToString());

        UILabel labelExp = GetLabel("Exp", go);
        UILabel labelLevel = GetLabel("Level", go);

        RefreshLabels();

        if (type == ELevelUp.User)
        {
            // The reward amount is the server's rewards/userLevelUp integer times the number of
            // levels gained. For example, 5 × (12 − 10) = 10 is placed into the localized format.
            GetLabel("BasicDesc", go).text = string.Format(Localization.instance.Get("UI_LABEL_USER_LEVELUP_BASIC_DESC"), NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("rewards", "userLevelUp") * (current - prev));

            DataBalance maxStaminaLevel = DataBalance.GetByEnumID("USER_MAX_STAMINA");

            // Table rows are indexed by level minus one. The stamina row is shown only when the
            // cap at the new level is strictly higher than at the old level.
            int prevMaxStaminaValue = maxStaminaLevel.GetLEVEL(prev - 1);
            int currentMaxStaminaValue = maxStaminaLevel.GetLEVEL(current - 1);

            GameObject goStamina = GetControlGameObject("AddBenefitStemina", go);

            if (currentMaxStaminaValue > prevMaxStaminaValue)
            {
                goStamina.SetActive(true);
                 UILabel labelPrev;
                 UILabel labelCurrent;
                 labelPrev = GetLabel("PrevMaxStamina", go);
                 labelPrev.text = prevMaxStaminaValue.ToString();
                 labelCurrent = GetLabel("CurMaxStamina", go);
                 labelCurrent.text = currentMaxStaminaValue.ToString();
            }
            else
            {
                goStamina.SetActive(false);
            }


            GameObject goNationSkillLevel = GetControlGameObject("AddBenefitNationSkillLevel", go);
            // The nation-skill text uses the stored UserInfo.Level, not the current argument.
            if (Root.Instance.UserInfo.NationSkillUserLevel > 0)
            {
                goNationSkillLevel.SetActive(true);
                GetLabel("NationSkillLevel", go).text = string.Format(Localization.instance.Get("UI_LABEL_USER_LEVELUP_ADD_NATIONSKILL_DESC"), Root.Instance.UserInfo.Level);
            }
            else
            {
                goNationSkillLevel.SetActive(false);
            }
            

            UIGrid grid = this.GetControlComponent<UIGrid>("AddGrid", go);
            // The grid is re-laid out because the rows above were just shown or hidden.
            grid.repositionNow = true;

            UISlider sliderExp = GetSlider("EXP", go);

            int prevExp = GameHelper.GetMaxExpByUserLevel(current - 1);
            // The bar uses the stored Exp measured from the threshold of level current−1. For
            // example, stored Exp 540 with thresholds 500 and 660 gives 40/160.
            int exp = Root.Instance.UserInfo.Exp - prevExp;

            int max = GameHelper.GetMaxExpByUserLevel(current);
            max -= prevExp;

            // The float cast avoids integer division: 40 / 160 gives 0.25, where integer division
            // would give 0.
            float ratio = (float)exp / max;
            sliderExp.sliderValue = ratio;

            labelExp.text = exp.ToString() + "/" + (max).ToString();
            labelLevel.text = "User Lv. " + current.ToString();
        }
        else
        {
            DataBalance exp = DataBalance.GetByEnumID("USER_VIP_EXP");

            // VIP bar uses the stored VipLevel, not the current argument, for its range; the top
            // level has no next threshold, so its range is empty.
            int prevLevelExp = exp.GetLEVEL(Root.Instance.UserInfo.VipLevel - 1);
            int currentLevelExp = exp.GetLEVEL(Mathf.Min(Root.Instance.UserInfo.VipLevel, exp.GetLEVELCount() - 1));

            int max = currentLevelExp - prevLevelExp;

            UILabel title = GetLabel("VIPleveupTitle", go);
            if (title != null)
            {
                title.text = string.Format(Localization.Localize("UI_LABEL_VIPBENEFIT_TITLE"), current.ToString());
            }
            UILabel description = GetLabel("LeveupBenefit", go);
            // The level is padded to two digits, so current 3 gives the key "DESC_VIP03".
            string getID = "DESC_VIP" + string.Format("{0:D2}", current);
            if (description != null)
            {
                description.text = DatabaseHelper.OnLocalization(getID);
            }
            // Each label is null-checked before it is written, so a layout without that label is
            // left alone.
            if (labelExp != null)
            {
                labelExp.text = (Root.Instance.UserInfo.VipExp - prevLevelExp).ToString() + "/" + max;
            }

            if (labelLevel != null)
            {
                labelLevel.text = "VIP Lv. " + current.ToString();
            }
        }
    }
}
