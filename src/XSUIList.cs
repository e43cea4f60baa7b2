using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SPRITE_ANIM_KEY
{
    public float minKeepTime;
    public float maxKeepTime;
    public int no;
}

/// <summary>
/// Keeps a scrollable list of child GameObjects under this object, where every direct child counts
/// as one item and its index is its sibling order, and drives the UIGrid or UITable on the same
/// object to lay them out.
/// </summary>
[AddComponentMenu("Renvanix/UI/XSUIList")]
public class XSUIList : MonoBehaviour {
    public delegate void CallbackType();
    /// <summary>
    /// Invoked only from LateUpdate, after a repositionOnLateUpdate pass has run.
    /// </summary>
    public CallbackType repositionCallback;
    public GameObject listItem;
    public bool repositionOnLateUpdate;           // 假設排序不是在Flaged的那個物件 會需要下一輪更新後才會工作
    public bool isAnimatedActiveList;             // 假設是隨時開啟的列表 而你又希望需要顯示出物件的先後順序
    public float activeDelayTime;
    public bool readOnly;
    public int scrollStartIndex;//滚动(列表显示)起始下标
    /// <summary>
    /// Index of the next hidden item the animated reveal will show; the count of items shown so far
    /// since OnEnable.
    /// </summary>
    protected int activeItemIndex;
    /// <summary>
    /// Seconds gathered toward activeDelayTime for the current reveal step.
    /// </summary>
    protected float currentActiveTime;
    
#region USE_UIGRID_OR_UITABLE
    private void Start()
    {
    }
#endregion

    /// <summary>
    /// Reveals at most one item per frame, once activeDelayTime has built up, and relays out after
    /// each one. With activeDelayTime 0.2 and 5 children, item i shows about 0.2*(i+1) seconds
    /// after enable. A delay of 0 shows one item per frame.
    /// </summary>
    void Update() {
        if (isAnimatedActiveList) {
            if (activeItemIndex < GetItemCount()) {
                currentActiveTime += Time.deltaTime;
                if (currentActiveTime >= activeDelayTime) {
                    GameObject item = GetItemByIndex(activeItemIndex);
                    if (item == null) {
                        Debug.LogError("what the fuck");
                    } else {
                        item.SetActive(true);
                    }

                    OnRepositionNow();
                    // Set back to zero rather than reduced by activeDelayTime, so time past the
                    // threshold is dropped.
                    currentActiveTime = 0f;
                    activeItemIndex++;
                }
            }
        }
    }

    /// <summary>
    /// For animated lists, hides all items and restarts the reveal at index 0 each time the object
    /// is enabled, then snaps the parent panel back to its start.
    /// </summary>
    void OnEnable() {
        if (isAnimatedActiveList) {
            for (int i = 0; i < GetItemCount(); i++) {
                GameObject item = GetItemByIndex(i);
                item.SetActive(false);
            }
            activeItemIndex = 0;
            currentActiveTime = 0f;
            OnRepositionNow();
            
            // Reads the parent's panel, so the list must have a parent transform here.
            UIDraggablePanel mainDrag = transform.parent.GetComponent<UIDraggablePanel>();
            if (mainDrag != null) {
                mainDrag.ResetPosition();
            }
        }
    }

    
    /// <summary>
    /// Lays the items out in the same frame. OnReposition only raises the flag for the layout
    /// components' own update.
    /// </summary>
    void OnRepositionNow() {
        UIGrid grid = gameObject.GetComponent<UIGrid>();
        if (grid != null) {
            grid.Reposition();
        }

        UITable table = gameObject.GetComponent<UITable>();
        if (table != null) {
            table.Reposition(true);
        }
    }

    /// <summary>
    /// Runs after the Update calls of this frame, so items added or moved this frame are part of
    /// the layout.
    /// </summary>
    void LateUpdate() {
        if (repositionOnLateUpdate) {
            OnRepositionNow();
            repositionOnLateUpdate = false;

            if (repositionCallback != null) {
                repositionCallback();
            }
        }
    }

    public int GetChildCount() {
        return gameObject.transform.childCount;
    }

    /// <summary>
    /// Parents the new item under the list and wires its NGUI event components to listenerTarget.
    /// It must run before the rename, because handler names come from the item's old name.
    /// </summary>
    protected void BuildItem(GameObject item, string goName, GameObject listenerTarget, Vector3 scale) {
        item.transform.parent = gameObject.transform;
        item.transform.localScale = scale;

        if (listItem != null) {
            // Starts at (1, 1) in x and y with the template's depth. The grid or table sets the
            // final x and y.
            item.transform.localPosition = new Vector3(1f, 1f, listItem.transform.localPosition.z);
        } else {
            item.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        // Kept so the default handler names use the template's name, not goName.
        string nameOrg = item.name;
        item.name = goName;

        UIDragPanelContents content = item.gameObject.GetComponent<UIDragPanelContents>();
        if (content != null) {
            // Lets drags on the item scroll the panel that is the list's parent.
            content.draggablePanel = gameObject.transform.parent.gameObject.GetComponent<UIDraggablePanel>();
        }

        UIButtonMessage[] comp = item.gameObject.GetComponents<UIButtonMessage>();        
        foreach (UIButtonMessage c in comp) {
            if (c.doNotAutoRegister) {				
                continue;
            }
            c.target = listenerTarget;
            // An empty name gets the trigger plus the old name, for example trigger OnClick on an
            // item named Btn gives OnClickBtn.
            if (c.functionName.Length <= 0) {
                c.functionName = c.trigger.ToString() + nameOrg;
            }
        }

        UICheckbox ck = item.gameObject.GetComponent<UICheckbox>();
        if (ck != null && !ck.doNotAutoRegister) {
            ck.eventReceiver = listenerTarget;
            // Always replaced, even if the checkbox already had a name, for example OnCheckBtn.
            ck.functionName = "OnCheck" + nameOrg;
        }
    }

    public GameObject AddItem(string goName, GameObject listenerTarget = null) {
        if (listItem == null) {
            return null;
        }

        if (readOnly) {
            Debug.LogError("this List Is Setting -> ReadOnly ");
            return null;
        }

        GameObject newObj = Instantiate(listItem, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        // Strips the Unity "(Clone)" suffix so the handler names built in BuildItem match the
        // template name. AddPrefabItem does not strip it.
        newObj.name = newObj.name.Replace("(Clone)", string.Empty);
        BuildItem(newObj, goName, listenerTarget, new Vector3(listItem.transform.localScale.x, listItem.transform.localScale.y, listItem.transform.localScale.z));
        NGUITools.SetLayer(newObj, gameObject.layer);

        return newObj;
    }

    /// <summary>
    /// Only flags the layout. The table is also repositioned now without animation.
    /// </summary>
    public void OnReposition() {
        UIGrid grid = gameObject.GetComponent<UIGrid>();
        if (grid != null) {
            grid.repositionNow = true;
        }

        UITable table = gameObject.GetComponent<UITable>();
        if (table != null) {
            table.repositionNow = true;
            table.Reposition(false);
        }
    }

    public GameObject GetCenterItem() {
        XSUICenterOnChild cc = GetComponent<XSUICenterOnChild>();
        if (cc == null) {
            return null;
        }
        else {
            return cc.centeredObject;
        }
    }

    public GameObject AddPrefabItem(string prefName, string goName, GameObject listenerTarget = null) {
        // Loads from the Resources folder at Prefab/UI/prefName, and the scale is forced to 1.
        GameObject newObj = Instantiate(Resources.Load("Prefab/UI/" + prefName), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        BuildItem(newObj, goName, listenerTarget, new Vector3(1f, 1f, 1f));
        NGUITools.SetLayer(newObj, gameObject.layer);
        return newObj;
    }

    public GameObject AddPrefabItemWithLabel(string prefName, string goName, string text, GameObject listenerTarget = null) {
        GameObject newObj = AddPrefabItem(prefName, goName, listenerTarget);
        if (newObj == null) {
            return null;
        }

        // Includes inactive children. Only the first label found gets the text. With no label the
        // method returns null, but the new item stays in the list.
        UILabel[] labels = newObj.GetComponentsInChildren<UILabel>(true);
        if (labels.Length <= 0) {
            return null;
        }

        NGUITools.SetLayer(newObj, gameObject.layer);

        labels[0].text = text;
        return newObj;
    }

    public GameObject AddItemWithLabel(string goName, string text, GameObject listenerTarget = null) {
        GameObject newObj = AddItem(goName, listenerTarget);
        if (newObj == null) {
            return null;
        }

        UILabel[] labels = newObj.GetComponentsInChildren<UILabel>(true);
        if (labels.Length <= 0) {
            return null;
        }
        NGUITools.SetLayer(newObj, gameObject.layer);

        labels[0].text = text;
        // Returns the label's GameObject, not the item root that AddPrefabItemWithLabel returns.
        return labels[0].gameObject;
    }
    

    /// <summary>
    /// Compares names exactly and returns the first direct child that matches, or -1.
    /// </summary>
    public int GetIndex(string name) {
        int max = gameObject.transform.childCount;
        for (int i = 0; i < max; i++) {
            GameObject obj = gameObject.transform.GetChild(i).gameObject;
            if (obj.name.Equals(name)) {
                return i;
            }
        }
        return -1;
    }

    public GameObject GetItemByIndex(int index) {
        if (index < 0) {
            return null;
        }
        else if (index >= gameObject.transform.childCount) {
            return null;
        }
        else {
            if (gameObject.transform.GetChild(index) != null) {
                return gameObject.transform.GetChild(index).gameObject;
            }
            else {
                return null;
            }
        }
    }

    public GameObject GetItemByName(string name) {
        int max = gameObject.transform.childCount;
        for (int i = 0; i < max; i++) {
            GameObject obj = gameObject.transform.GetChild(i).gameObject;
            if (obj.name.Equals(name)) {
                return obj;
            }
        }
        return null;
    }

    public int GetItemCount() {
        return gameObject.transform.childCount;
    }

    /// <summary>
    /// Searches all descendants, inactive ones included, so nested checkboxes count too.
    /// </summary>
    public UICheckbox[] GetCheckedItems(bool check) {
        UICheckbox[] all = gameObject.GetComponentsInChildren<UICheckbox>(true);
        List<UICheckbox> x = new List<UICheckbox>();

        foreach (UICheckbox one in all) {
            if (one.isChecked == check) {
                x.Add(one);
            }
        }

        return x.ToArray();
    }

    public void ClearItems() {
        if (!readOnly) {
            // Does nothing, with no log, when the list is read-only.
            NGUIHelper.DestroyAllChild(gameObject);
        } 
    }

    public bool RemoveItem(string name) {
        if (readOnly) {
            Debug.LogError("this List Is Setting -> ReadOnly ");
            return false;
        }

        for (int i = 0; i < gameObject.transform.childCount; i++) {
            GameObject obj = gameObject.transform.GetChild(i).gameObject;
            if (obj.name.Equals(name)) {
                // Destroyed at once, so childCount and the indices of later items change before
                // this returns.
                NGUITools.DestroyImmediate(obj);
                return true;
            }
        }
        return false;
    }

    public bool RemoveItem(int idx) {
        if (readOnly) {
            Debug.LogError("this List Is Setting -> ReadOnly ");
            return false;
        }

        // Out-of-range or negative indices return false and leave the list as it was.
        if (idx >= 0 && idx < transform.childCount) {
            NGUITools.DestroyImmediate(transform.GetChild(idx).gameObject);
            return true;
        }
        return false;
    }
}
