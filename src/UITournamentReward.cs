/*
 * Lists the hero tournament daily reward packages. Awake collects the matching packages once, and
 * OnEnable rebuilds the list items from them each time the panel is shown.
 */
using UnityEngine;

using System.Collections.Generic;

public class UITournamentReward : MonoBehaviour
{
    public XSUIDraggablePanelInventory  panelListWeekly;

    public XSUIList listReward;

    public class RewardInfo
    {
        public int arenaRewardTier;
        public int seasonRate;
        public string rewardType;
        public int rewardValue;

        public RewardInfo(int tier)
        {
            arenaRewardTier = tier;
        }
    }

    private List<UIMailBoxItem.SimpleInfo>      listRewardInfo      = new List<UIMailBoxItem.SimpleInfo>();
    private List<UITournamentReward.RewardInfo> listSeasonInfo      = new List<UITournamentReward.RewardInfo>();
    /// <summary>
    /// Package ID to package, filled only in SetDicData.
    /// </summary>
    private Dictionary<uint, DataPackage>       dicData             = new Dictionary<uint, DataPackage>();

    void Awake()
    {
        SetDicData();
    }
    
	void Start()
    {
	}

	void Update () {
	}

    void OnEnable()
    {
        BuilRewardList();
    }

    void BuilRewardList()
    {
        listReward.ClearItems();

        foreach (var data in dicData)
        {
            // Each item is named after its package ID, and its labels are found by child name.
            var obj = listReward.AddItem(data.Key.ToString());
            GameObjectHelper.Search(obj.transform, "labelTitle").GetComponent<UILabel>().text         = data.Value.GetNAME();
            GameObjectHelper.Search(obj.transform, "labelTrophyValue").GetComponent<UILabel>().text   = data.Value.GetREWARD_VALUE();
            obj.SetActive(true);
        }


        // Lays out the newly added items.
        listReward.OnReposition();
    }

    void SetDicData()
    {
        foreach (var data in DataPackage.GetDicDataPackage().Values)
        {
            // Keeps a package if the enum name of its ID contains the daily reward prefix; an ID
            // with no enum member turns into a number string and never matches.
            if (((DataPackage.ePackageID)data.GetID()).ToString().IndexOf("P_HEROTOURNAMENT_DAILYREWARD") > -1)
            {
                dicData.Add(data.GetID(), data);
            }
        }        
    }
}
