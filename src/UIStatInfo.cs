/*
 * Fills a stat panel with 26 rows, one per EAppliableStat value from 0 to 25. Initialize looks for
 * a child named after each enum value and, if that child is active, takes its "Value" and "Add"
 * labels. Awake, both Setups and Reset each run initialization first if it has not happened.
 * Setup(uint) shows base stats from actor data, hides labelPower and blanks the add labels.
 * Setup(CharInfo) also shows total attack power and the augmented bonus of each stat.
 */
using System;
using UnityEngine;

public class UIStatInfo : UIManager
{
    /// <summary>
    /// The loops cast 0 to 25 to EAppliableStat, so this must match how many enum values have rows.
    /// </summary>
    private const int StatCount = 26;

    [Serializable]
    public class Stat
    {
        public UILabel value;
        public UILabel add;
    }

    /// <summary>
    /// 스텟 정보
    /// </summary>
    public Stat[] stat;

    /// <summary>
    /// 공격력
    /// </summary>
    public UILabel labelPower;

    private bool isInitialized = false;

    private void Initialize()
    {
        // Replaces any array set in the inspector; the rows always come from child lookups.
        stat = new Stat[StatCount];

        for (int eStatIndex = 0; eStatIndex < StatCount; eStatIndex++)
        {
            stat[eStatIndex] = new Stat();
            GameObject goStat = GetControlGameObject(((EAppliableStat)eStatIndex).ToString(), gameObject);
            // Missing or inactive children leave both labels null, so refreshes skip that row and
            // Reset leaves it alone.
            if (goStat != null && goStat.activeSelf == true)
            {
                stat[eStatIndex].value = GetLabel("Value", goStat);
                stat[eStatIndex].add = GetLabel("Add", goStat);
            }

        }

        isInitialized = true;
    }

    void Awake()
    {
        base.Awake();
        Initialize();
    }

    void OnEnable()
    {

    }

    public void Setup(uint id)
    {
        if (!isInitialized)
        {
            Initialize();
        }


        DataActor fActor = DataActor.GetByID(id);
        // An unknown ID leaves every label as it was.
        if (fActor == null)
        {
            return;
        }

        if (labelPower != null)
        {
            // Actor data alone has no attack-power figure here, so the label is hidden.
            labelPower.gameObject.SetActive(false);
        }

        for (int eStatIndex = 0; eStatIndex < StatCount; eStatIndex++)
        {
            RefreshSate(fActor, (EAppliableStat)eStatIndex);
        }
    }

    public void Setup(CharInfo info)
    {

        if (!isInitialized)
        {
            Initialize();
        }

        if (info == null)
        {
            return;
        }

        if (labelPower != null)
        {
            // Total attack power takes the user's nation skill attack power as input.
            var fPower = info.GetTotalAttackPower(Root.Instance.UserInfo.GetNationSkillAttackPower());
            labelPower.text = fPower.ToString();
        }

        for (int eStatIndex = 0; eStatIndex < StatCount; eStatIndex++)
        {
            RefreshSate(info, (EAppliableStat)eStatIndex);
        }
    }

    private void RefreshSate(DataActor data, EAppliableStat type)
    {
        if (stat[(int)type].value == null || (stat[(int)type].add == null))
        {
            return;
        }

        // The average damage row shows no value of its own; it shows "min ~ max" built from the
        // minimum and maximum damage stats.
        if (type == EAppliableStat.AS_AverDamage)
        {
            float min = StatHelper.statWithoutItem(data, EAppliableStat.AS_MinDamage);

            float max = StatHelper.statWithoutItem(data, EAppliableStat.AS_MaxDamage);

            stat[(int)type].value.text = string.Format("{0} ~ {1}", StatHelper.statToString(min, EAppliableStat.AS_MinDamage), StatHelper.statToString(max, EAppliableStat.AS_MaxDamage));
        }
        else
        {
            float value = StatHelper.statWithoutItem(data, type);

            stat[(int)type].value.text = StatHelper.statToString(value, type);
        }

        // Base data has no augmentation, so the add label is blanked.
        stat[(int)type].add.text = string.Empty;
    }

    private void RefreshSate(CharInfo info, EAppliableStat type)
    {
        // Unlike the DataActor overload, this one also checks the array length before indexing.
        if (stat.Length <= (int)type || stat[(int)type].value == null || (stat[(int)type].add == null))
        {
            return;
        }

        if (type == EAppliableStat.AS_AverDamage)
        {
            float min = StatHelper.statWithoutItem(info, EAppliableStat.AS_MinDamage);

            float max = StatHelper.statWithoutItem(info, EAppliableStat.AS_MaxDamage);

            stat[(int)type].value.text = string.Format("{0} ~ {1}", StatHelper.statToString(min, EAppliableStat.AS_MinDamage), StatHelper.statToString(max, EAppliableStat.AS_MaxDamage));

            float augmentedMin = StatHelper.augmentedStat(info, EAppliableStat.AS_MinDamage);

            float augmentedMax = StatHelper.augmentedStat(info, EAppliableStat.AS_MaxDamage);

            string sizeLabelMin = StatHelper.statToString(augmentedMin, EAppliableStat.AS_MinDamage, true);

            string sizeLabelMax = StatHelper.statToString(augmentedMax, EAppliableStat.AS_MaxDamage, true);
            // The add text appears when either bound has augmented text, but only the max text is
            // shown, with "(+0)" when max is empty. Min "(+5)" and empty max give "(+0)".
            if (!string.IsNullOrEmpty(sizeLabelMin) || !string.IsNullOrEmpty(sizeLabelMax))
                stat[(int)type].add.text = string.Format("{0}", string.IsNullOrEmpty(sizeLabelMax) ? "(+0)" : sizeLabelMax);
            else
                stat[(int)type].add.text = string.Empty;
        }
        else
        {
            float value = StatHelper.statWithoutItem(info, type);

            stat[(int)type].value.text = StatHelper.statToString(value, type);

            float augmented = StatHelper.augmentedStat(info, type);

            stat[(int)type].add.text = StatHelper.statToString(augmented, type, true);
        }

        // Runs for every refreshed row, including rows whose add text is empty.
        BeginLabelAlpha(stat[(int)type].add.gameObject, Color.green);
    }

    public void Reset()
    {
        if (!isInitialized)
        {
            Initialize();
        }

        // Only text is cleared; the label references found by Initialize are kept.
        for (int eStatIndex = 0; eStatIndex < StatCount; eStatIndex++)
        {
            if (stat[eStatIndex].value != null)
            {
                stat[eStatIndex].value.text = string.Empty;
            }

            if (stat[eStatIndex].add != null)
            {
                stat[eStatIndex].add.text = string.Empty;
            }
        }
    }
}
