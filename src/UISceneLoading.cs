/*
 * Shows a randomly chosen loading-screen layout each time the object is enabled. OnEnable picks
 * one of the four STATE values and, for Special, a random actor that has a portrait name. It then
 * calls Set, which switches stateLoading to the child state named after the value and fills it
 * with one of three things: that actor's portrait prefab and texts, a random tip sub-state, or a
 * random actor of GRADE 6. When asset bundles are in use, the bundle priority is held at -1 while
 * Set runs and restored afterwards. In that same mode, OnDisable resets the character frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 加载场景背景
/// </summary>
public class UISceneLoading : MonoBehaviour
{
    public enum STATE
    {
        Special,   // 尼奥姆特殊载图
        Tip,       // 一般的Tip载图
        Character, // 角色特殊载图
        Tip2,      // 一般的Tip载图
    }

    public XSUIState stateLoading;
    public UISlider loadingBar;
    public GameObject goPortraitRoot;

    public UILabel labelSpecialName;
    public UILabel labelSpecialDesc;

    /// <summary>
    /// Only an initial value; OnEnable overwrites it with a random state before anything reads it.
    /// </summary>
    protected STATE currentState = STATE.Character;


    public STATE current
    {
        get { return currentState; }
    }

    protected DataActor specialActor;

    public UICharacterFrameMid characterFrame;
    public UILabel labelCharacterName;
    public UILabel labelCharacterDesc;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    void Set(STATE state)
    {
        // The enum names double as the XSUIState child names, so renaming an enum member requires
        // renaming the matching child state.
        GameObject go = stateLoading.SetActive(state.ToString());

        switch (state)
        {
            case STATE.Special:
                // Old portraits are removed first so only the newly loaded one stays under the
                // root.
                GameObjectHelper.DestroyAllChild(goPortraitRoot);

                // specialActor is the actor OnEnable picked from those with a non-empty portrait
                // name.
                string fPortraitName = specialActor.GetPORTRAIT_NAME();

                // The returned object is parented under goPortraitRoot with zero local position,
                // unit scale and no rotation, then renamed to the portrait name.
                GameObject fPrefab = ResourceHelper.Load("Prefab/UI/" + fPortraitName, true) as GameObject;
                if (fPrefab != null)
                {
                    fPrefab.transform.parent = goPortraitRoot.transform;
                    fPrefab.transform.localPosition = Vector3.zero;
                    fPrefab.transform.localScale = Vector3.one;
                    fPrefab.transform.localRotation = Quaternion.identity;
                    fPrefab.name = fPortraitName;
                    fPrefab.SetActive(true);
                }
                GameObjectHelper.ChangeLayersRecursively(fPrefab, "CommonUI");

                labelSpecialName.text = specialActor.GetNAME();
                labelSpecialDesc.text = specialActor.GetDESC();
                break;

            case STATE.Tip:
                XSUIState fState = GameObjectHelper.Search(go.transform, "State").GetComponent<XSUIState>();

                // Range(int, int) excludes the upper bound, so this picks tip sub-states "0" to
                // "9".
                int tipIndex = UnityEngine.Random.Range(0, 10);

                fState.SetActive(tipIndex.ToString());
                break;

            case STATE.Character:

                // Candidates are actors whose GACHA_GRADE is at least 2 and whose GRADE is exactly
                // 6.
                var characterActors = DataActor.GetDicDataActor().Values.ToList().Where(x => (int)x.GetGACHA_GRADE() >= 2 && x.GetGRADE() == 6).ToList();

                // Range(1, Count) yields 1 to Count-1, and the lookups use charIndex-1. With 5
                // candidates, charIndex is 1–4 and entries 0–3 are used.
                var charIndex = UnityEngine.Random.Range(1, characterActors.Count);

                UIManagerHelper.SetCharacterFrameMidByID(characterFrame.gameObject, characterActors[charIndex-1].GetID());
                labelCharacterName.text = characterActors[charIndex-1].GetNAME();
                labelCharacterDesc.text = characterActors[charIndex-1].GetDESC();
                break;

            case STATE.Tip2:
                XSUIState fState2 = GameObjectHelper.Search(go.transform, "State").GetComponent<XSUIState>();

                // Tip2 has its own tip set, sub-states "0" to "5".
                int tipIndex2 = UnityEngine.Random.Range(0, 6);

                fState2.SetActive(tipIndex2.ToString());
                break;

            default:
                break;
        }
    }

    void OnEnable()
    {
        // The values 0–3 map onto the four STATE members in declaration order, so each layout is
        // about equally likely.
        int stateInt = UnityEngine.Random.Range(0, 4);
        currentState = (STATE)stateInt;

        if (currentState == STATE.Special)
        {
            if (DataActor.GetDataCount() > 0)
            {
                // Only actors with a non-empty portrait name can be shown in the Special layout.
                List<KeyValuePair<uint, DataActor>> fDataList = DataActor.GetDicDataActor().ToList().FindAll(e => !string.IsNullOrEmpty(e.Value.GetPORTRAIT_NAME()));
                int index = UnityEngine.Random.Range(0, fDataList.Count);
                specialActor = fDataList[index].Value;
            }
        }

        int threshold = 0;

        // The current bundle priority is saved here and restored after Set, so the -1 applies only
        // to loads made while building this screen.
        if (Root.Instance.buildSettings.useAssetBundle)
        {
            threshold = XSAssetBundleManager.Instance.bundlePriority;
            XSAssetBundleManager.Instance.SetBundlePriority(-1);
        }

        Set(currentState);

        if (Root.Instance.buildSettings.useAssetBundle)
        {
            XSAssetBundleManager.Instance.SetBundlePriority(threshold);
        }
    }

    void OnDisable()
    {
        if (Root.Instance.buildSettings.useAssetBundle)
        {
            // The character frame is reset only in asset-bundle builds.
            characterFrame.Reset();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
