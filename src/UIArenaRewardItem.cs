/*
 * Holds the widgets of one arena reward row and can fill its reward list from a package.
 * RefreshRewardItem looks the package up, adds one list item per reward type and hands each item
 * to RefreshRewardItemValue. That method switches the item's state group to the goods type and
 * fills its label, character frame or item frame. OnEnable hides the reward slot objects each time
 * the row is enabled.
 */
using UnityEngine;

public class UIArenaRewardItem : MonoBehaviour {
    /// <summary>
    /// Serializable so Unity shows the reward array in the inspector and saves it.
    /// </summary>
    [System.Serializable]

    public class Reward
    {
        public GameObject newObj;
        public UILabel labelValue;
        public UISprite imgIcon;
    }

    public XSUIList listRewardItem;

    public UILabel labelTitle;
    public UILabel labelRank;
    public UISprite imgTitle;
    public Reward[] reward;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnEnable()
    {
        for (int i = 0; i < reward.Length; ++i)
        {
            reward[i].newObj.SetActive(false);
        }
    }

    public void RefreshRewardItem(int value, int count = 0)
    {
        // The list is cleared first so a refresh replaces earlier items; an unknown package leaves
        // it empty, and it is still repositioned.
        listRewardItem.ClearItems();
        if (DataPackage.GetDicDataPackage().ContainsKey((uint)value))
        {
            DataPackage data = DataPackage.GetDicDataPackage()[(uint)value];
            for (int i = 0; i < data.GetREWARD_TYPECount(); i++)
            {
                GameObject go = listRewardItem.AddItem(i.ToString(), gameObject);
                go.SetActive(true);

                if (data.GetREWARD_TYPE(i) == (uint)EGoodsType.Character)
                {
                    // Character rewards must hold two comma-separated parts: the first is passed
                    // as the value and the second is parsed as the count, so 'A,2' gives 'A' and
                    // 2. A value without a comma throws at the index.
                    string[] tmpValueArray = data.GetREWARD_VALUE(i).Split(',');
                    RefreshRewardItemValue(go, (EGoodsType)data.GetREWARD_TYPE(i), tmpValueArray[0], int.Parse(tmpValueArray[1]));
                    continue;
                }
                RefreshRewardItemValue(go, (EGoodsType)data.GetREWARD_TYPE(i), data.GetREWARD_VALUE(i));
            }
        }

        listRewardItem.OnReposition();
    }


    public void RefreshRewardItemValue(GameObject go, EGoodsType type, string value, int count = 0)
    {
        // Searches inactive children too; only the first state component found is used.
        XSUIState[] states = go.GetComponentsInChildren<XSUIState>(true);
        if (states.Length > 0)
        {
            // Shows the child group named after the goods type; its result is the root searched
            // below, and a null result stops here.
            GameObject root = states[0].SetActive(type.ToString());
            if (null == root)
                return;

            UILabel[] labels = root.GetComponentsInChildren<UILabel>(true);
            if (null != labels && labels.Length > 0
                && GameHelper.IsGoods(type))
            {
                // Only goods types get the value text in the first label.
                labels[0].text = value;
                labels[0].gameObject.SetActive(true);
            }

            if (type == EGoodsType.Character)
            {
                UICharacterFrameLow[] frames = root.GetComponentsInChildren<UICharacterFrameLow>(true);
                if (frames.Length > 0)
                {
                    uint idVal;
                    // The value may be a numeric ID or an enum name; a name is turned into an ID
                    // through GameHelper.GetIDByEnumID.
                    if (!uint.TryParse(value, out idVal))
                    {
                        idVal = GameHelper.GetIDByEnumID(value);
                    }
                    UIManagerHelper.SetCharacterFrameLowByID(frames[0].gameObject, idVal);
                }
            }
            else if (type == EGoodsType.Equipment)
            {
                UIItemFrame[] frames = root.GetComponentsInChildren<UIItemFrame>(true);
                if (frames.Length > 0)
                {
                    uint idVal;
                    if (!uint.TryParse(value, out idVal))
                    {
                        idVal = GameHelper.GetIDByEnumID(value);
                    }
                    // Equipment always shows a count of 1, while materials use the count passed
                    // in.
                    UIManagerHelper.SetItemFrame(frames[0].gameObject, idVal, 1, false);
                }
            }
            else if (type == EGoodsType.Material)
            {
                UIItemFrame[] frames = root.GetComponentsInChildren<UIItemFrame>(true);
                if (frames.Length > 0)
                {
                    uint idVal;
                    if (!uint.TryParse(value, out idVal))
                    {
                        idVal = GameHelper.GetIDByEnumID(value);
                    }

                    UIManagerHelper.SetItemFrame(frames[0].gameObject, idVal, count);
                }
            }
        }
    }
}
