/*
 * Shows clear progress for one battle area as a list item: the area name, a percentage, a slider,
 * a clear mark and up to five stars. It redraws only when the OnRefreshBattleAreaListItem message
 * arrives, listens for it only while enabled, and finds its area by the enumID field.
 */
using UnityEngine;




public class UIBattleAreaListItem : UIManager
{
    public string enumID;

    public override void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
        Messenger.AddListener("OnRefreshBattleAreaListItem", OnRefreshBattleAreaListItem);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("OnRefreshBattleAreaListItem", OnRefreshBattleAreaListItem);
    }

    void OnRefreshBattleAreaListItem()
    {
        UILabel name = GetLabel("ItemName");
        UILabel battleAreaName = GetLabel("BattleAreaName");
        UISlider slider = GetSlider("ResultValue");
        UILabel value = GetLabel("Value", slider.gameObject);
        GameObject objClear = GetControlGameObject("imgClear");
        GameObject objStar = GetControlGameObject("Star");
        GameObject[] objStars = new GameObject[5];

        for (int i = 0; i < 5; i++)
        {
            objStars[i] = GetControlGameObject("imgStar0" + (i + 1));
            // All stars start hidden, so an unknown area returns with no stars shown.
            objStars[i].SetActive(false);
        }

        DataBattleArea dataBattleArea = DataBattleArea.GetByEnumID(enumID);

        if (dataBattleArea == null)
            return;

        battleAreaName.text = dataBattleArea.GetNAME();
        float clearRate = UIManagerHelper.GetClearBattleAreaRate(dataBattleArea.GetID());

        // The rate runs from 0 to 1, so 0.5 shows "50%".
        value.text = (clearRate * 100) + "%";
        slider.sliderValue = clearRate;

        objClear.SetActive(false);

        if (clearRate >= 1f)
        {
            objClear.SetActive(true);
            for (int i = 0; i < 5; i++)
                objStars[i].SetActive(true);
        }
        else
        {
            // Below a full clear, each star takes 20 percent, rounded down. A rate of 0.73 gives 7
            // tenths and 3 stars; 0.95 gives 4 stars.
            for (int i = 0; i < (int)(clearRate * 10) / 2; i++)
                objStars[i].SetActive(true);
        }
    }
}
