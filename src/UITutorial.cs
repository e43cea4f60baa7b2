/*
 * Runs a staged tutorial. Each stage ("point") is a child of statePoint named by its 1-based
 * index. The Work coroutine waits for the lobby, the fade, scene loading and completion of the
 * current point. It then advances whenever the user's saved TutorialPoint is ahead of currentIdx.
 * At start, OnRestoreTutorial scans forward from the saved point and restores the first point
 * whose CheckPoint fails, so points already satisfied by game state are skipped. CheckPoint also
 * sets exceptionStartStepIdx, which MoveNextPoint and SavePoint pass to StartStep. Several
 * properties gate battle and lobby features by the point index, and AroundCol frames a target
 * control with four colliders.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UITutorial : UIManager
{
    public bool isWorking { get; private set; }
    public bool isSkip { get; private set; }
    public bool isStop { get; private set; }
    public bool isAvailableActiveSkill { get; private set; }
    public bool isBlockActiveSkill
    {
        get
        {
            // Active skills are blocked only during point 0, and only while the current step's
            // code is "ActiveSkill".
            if (currentIdx == 0)
            {
                if (currentPoint != null)
                {
                    UITutorialStep step = currentPoint.CurrentStep;
                    if (step != null)
                    {
                        return step.code == "ActiveSkill";
                    }
                }
            }
            return false;
        }
    }


    
    public bool isBlockFever
    {
        get
        {            
            // isBlockFever and isMustFever differ only in their step bound. Steps 25 and 26 of
            // wave 1 satisfy isMustFever but not isBlockFever.
            BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
            return 
                (
                currentIdx == 0
                && battleInfo != null
                && battleInfo.CurrentWave == 1
                && currentPoint != null
                && currentPoint.currentStepIndex < 25 
                );
        }
    }

    public bool isMustFever
    {
        get
        {
            BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
            return 
                (
                currentIdx == 0 
                && battleInfo != null 
                && battleInfo.CurrentWave == 1
                && currentPoint != null
                && currentPoint.currentStepIndex < 27 
                );
        }
    }

    public bool isUseAlly
    {
        get
        {
            return currentIdx == 2;
        }
    }

    public bool isCompleteExtensionTutorial
    {
        get
        {
            // After a skip this is true whatever the index. Otherwise it is true only once the
            // index is past 6.
            return (!isSkip ? currentIdx > 6 : true);                   
        }
    }

    public int currentPointIndex
    {
        get
        {
            return currentIdx;
        }
    }

    public List<KeyValuePair<uint, AllyInfo>> tutorialAllyList
    {
        get
        {
            // Every read of this getter clears the user's ally info. At point 2 it then adds one
            // dummy ally parsed from allyCharacterID; if parsing fails, for example on an empty
            // string, it adds none.
            Root.Instance.UserInfo.ClearAllyInfo();
            if (currentIdx == 2)
            {
                uint allyCharId = 0;
                if (UInt32.TryParse(allyCharacterID, out allyCharId))
                {
                    Root.Instance.UserInfo.AddAlly(AllyInfo.Dummy(allyCharId));
                }
            }
            return Root.Instance.UserInfo.sortedAllyListByLastWithPlayTime;
        }
    }
    

    /// <summary>
    /// −1 means no point is active. Stop and OnRestoreTutorial both set it back to −1.
    /// </summary>
    private int currentIdx = -1;
    
    public string allyCharacterID = string.Empty;

    public int Check_UpgradeCharacterCount = 0;

    void Start()
    {
        StartTutorial();
    }

    public void StartTutorial()
    {
        GameObject go = GetControlGameObject("Resources", gameObject);
        if (go != null)
        {
            go = GetControlGameObject("btnSkip", go);
            if (go != null)
            {
                int value = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "tutorialSkip");
                // The skip button is shown only when the server's etc/tutorialSkip value is
                // positive.
                go.SetActive(value > 0);
            }
        }

        // isStop is cleared before Work starts again. Otherwise a new Work would exit at its first
        // check.
        isStop = false;
        this.isWorking = true;
        StartCoroutine(Work());
    }

    void Update()
    {
        
    }

    //# MonoBehaviour Function --------------------------------------------------

    void OnEnable()
    {
        // Each listener added here is removed in OnDisable, so the handlers run only while this
        // object is enabled.
        Messenger<GameObject>.AddListener("OnEnableBattleMain", OnEnableBattleMain);
        Messenger.AddListener("OnStartBattle", OnStartBattle);
        Messenger.AddListener("CompletedLoadingUI", CompletedLoadingUI);
    }

    void OnDisable()
    {
        Messenger<GameObject>.RemoveListener("OnEnableBattleMain", OnEnableBattleMain);
        Messenger.RemoveListener("OnStartBattle", OnStartBattle);
        Messenger.RemoveListener("CompletedLoadingUI", CompletedLoadingUI);
    }
    //# Messenger delegate function --------------------------------------------------

    void OnEnableBattleMain(GameObject go)
    {
        if (go != null)
        {
            // The index is read through Root.Instance.tutorialUIManager. At point 3 the battle
            // main UI is shown with its menu, chat, speed-up and auto buttons locked in gray. At
            // every other point it is hidden.
            if (Root.Instance.tutorialUIManager.currentPointIndex == 3)
            {
                go.SetActive(true);
                Transform tf = go.transform.FindChild("btnMenu");
                if (tf != null)
                {
                    UIManager.Lock(tf.gameObject, true, UIManager.LockStyle.Gray);
                }
                tf = go.transform.FindChild("btnChat");
                if (tf != null)
                {
                    UIManager.Lock(tf.gameObject, true, UIManager.LockStyle.Gray);
                }
                tf = go.transform.FindChild("btnSpeedUp");
                if (tf != null)
                {
                    UIManager.Lock(tf.gameObject, true, UIManager.LockStyle.Gray);
                }
                tf = go.transform.FindChild("btnAuto");
                if (tf != null)
                {
                    UIManager.Lock(tf.gameObject, true, UIManager.LockStyle.Gray);
                }
            }
            else
            {
                go.SetActive(false);
            }
        }
    }

    void OnStartBattle()
    {
        if (currentPointIndex == 0)
        {
            BattleInfo battleinfo = GameDataManager.Instance.GetBattleInfo();
            if (battleinfo != null)
            {
                // At point 0 only wave 1 asks for the ActiveSkill step, with no delay. At any
                // other point the ReadyBattle step is requested after 1 second.
                if (battleinfo.CurrentWave < 2)
                {
                    Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.0f, "ActiveSkill", MessengerMode.DONT_REQUIRE_LISTENER);
                }
            }
        }
        else
        {
            Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 1.0f, "ReadyBattle", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    //# On ~ -----------------------------------------------------------

    public void RestrictShopList(UIDraggablePanel panel, int count)
    {
        if (currentIdx == 4)
        {
            UIGrid grid = panel.gameObject.GetComponentInChildren<UIGrid>();
            if (grid != null)
            {
                int showMax = 3;

                // Worked values: count 5 gives min 3 and diff = Clamp(2, 0, 2) = 2, so the panel
                // springs left by two cell widths. Count 4 gives diff 1, and count 3 or less gives
                // 0.
                int min = Mathf.Min(showMax, count);
                int diff = Mathf.Clamp(2, 0, count - min);
                
                Vector3 pos = new Vector3(panel.originLocalPosition.x + (grid.cellWidth * diff) * -1, panel.originLocalPosition.y, panel.originLocalPosition.z);
                SpringPanel.Begin(panel.gameObject, pos, 8);
            }
        }
    }

    void CompletedLoadingUI()
    {
        if (SceneManager.Instance.IsLobby())
        {
            // The ReadyLobby step is requested only when loading finishes in the lobby.
            Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.0f, "ReadyLobby", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    void OnClickSkip(GameObject go)
    {
        MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_LABEL_TUTORIAL_SKIP01", "NO", "YES", OnMessageBoxCallback_SkipTutorial, string.Empty);
    }

    void OnMessageBoxCallback_SkipTutorial(int idx, string data)
    {
        // Index 1 is the second button, labelled with the YES key. Setting isSkip makes every wait
        // in Work end, so Work then calls SkipTutorial.
        if (idx == 1)
        {
            isSkip = true;
            Root.Instance.SetUserActionFlag(ENewUserAction.ExceptTutorialSkip);
        }
    }

    //---core-----

    public UIScriptPortrait scriptPortrait;
    public UIPortraitScript scenarioScript;
    public GameObject colliderRoot;
    public BoxCollider[] col;
    public GameObject goNext;
    public XSUIState statePoint;
    public UITutorialPoint currentPoint;

    /// <summary>
    /// Set by CheckPoint. It is the step a point is (re)started from.
    /// </summary>
    private int exceptionStartStepIdx;
    private float startPointTime;

    public void ResetCol(bool enable)
    {
        // Collapses the mask back to the origin and parks the next marker hidden at a fixed
        // position. Each collider is then toggled by enable and has its sprite hidden.
        colliderRoot.transform.localPosition = Vector3.zero;
        goNext.transform.localPosition = new Vector3(540.0f, -290, -100);
        goNext.SetActive(false);
        for (int idx = 0; idx < col.Length; ++idx)
        {
            col[idx].gameObject.SetActive(enable);
            col[idx].transform.localPosition = Vector3.zero;
            col[idx].gameObject.GetComponent<UISprite>().enabled = false;
        }
    }

    public void AroundCol(GameObject target)
    {
        if (target != null)
        {
            // The search includes inactive children. Only a collider whose object has the same
            // name as the target is used. If the target has no colliders, the mask is reset with
            // colliders on.
            BoxCollider[] cols = target.GetComponentsInChildren<BoxCollider>(true);

            if (cols.Length <= 0)
            {
                ResetCol(true);
                return;
            }
            foreach (BoxCollider col in cols)
            {
                if (col.gameObject.name == target.name)
                {
                    // colliderRoot is moved to the target's position with z set to 0. It is then
                    // offset by the collider center scaled by the target's local scale.
                    colliderRoot.transform.position = new Vector3(target.transform.position.x, target.transform.position.y, 0);
                    
                    Vector3 toWorldPosByLocal = colliderRoot.transform.localPosition;
                    toWorldPosByLocal.x += col.center.x * target.transform.localScale.x;
                    toWorldPosByLocal.y += col.center.y * target.transform.localScale.y;
                    toWorldPosByLocal.z = 0;

                    colliderRoot.transform.localPosition = toWorldPosByLocal;

                    colliderRoot.transform.localScale = target.transform.parent != null ? target.transform.parent.localScale : Vector3.one;
                    
                    // Half extents use a factor of 0.485 and are rounded away from zero. For
                    // example, size 200 at scale 1 gives 97.
                    float halfWidth = (float)Math.Round(col.size.x * target.transform.localScale.x * 0.485f, MidpointRounding.AwayFromZero);
                    float halfHeight = (float)Math.Round(col.size.y * target.transform.localScale.y * 0.485f, MidpointRounding.AwayFromZero);

                    // rightWidth is half the left strip's width, and downHeight is half the top
                    // strip's height. Both are used to push each strip out past the hole.
                    float rightWidth = (float)Math.Round(this.col[(int)dir.l].size.x * this.col[(int)dir.l].transform.localScale.x * 0.5f, MidpointRounding.AwayFromZero);
                    float downHeight = (float)Math.Round(this.col[(int)dir.t].size.y * this.col[(int)dir.t].transform.localScale.y * 0.5f, MidpointRounding.AwayFromZero);

                    // For example, halfWidth 97 and rightWidth 500 put the left strip at x −597
                    // and the right strip at 597. The extra ±2·rightWidth and ±2·downHeight terms
                    // slide each strip along its edge.
                    this.col[(int)dir.l].transform.localPosition = new Vector3((halfWidth + rightWidth) * -1, (halfHeight + downHeight) * -1 + downHeight * 2, 0);
                    this.col[(int)dir.t].transform.localPosition = new Vector3((halfWidth + rightWidth) * -1 + rightWidth * 2, halfHeight + downHeight, 0);
                    this.col[(int)dir.r].transform.localPosition = new Vector3((halfWidth + rightWidth), halfHeight + downHeight -downHeight * 2 , 0);
                    this.col[(int)dir.b].transform.localPosition = new Vector3((halfWidth + rightWidth) - rightWidth * 2, (halfHeight + downHeight) * -1, 0);

                    foreach (BoxCollider c in this.col)
                    {
                        c.gameObject.SetActive(true);
                        c.gameObject.GetComponent<UISprite>().enabled = true;
                    }

                    goNext.transform.localPosition = toWorldPosByLocal;

                    Transform scaleFactor = goNext.transform.FindChild("ScaleFactor");
                    if (scaleFactor != null)
                    {
                        // The marker's scale is the hole size plus a fixed 40. For example,
                        // halfWidth 97 at root scale 1 gives 97·2+40 = 234.
                        float diffValue = Mathf.Min(halfWidth, halfHeight);
                        diffValue = 40.0f;
                        scaleFactor.localScale = new Vector3(
                            halfWidth * colliderRoot.transform.localScale.x * 2.0f + diffValue,
                            halfHeight * colliderRoot.transform.localScale.y * 2.0f + diffValue,
                            0);
                    }
                    goNext.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            ResetCol(true);
        }
    }

    void MoveNextPoint()
    {
        // isUseAlly is checked before currentIdx changes, so ally info is cleared when leaving
        // point 2.
        if (isUseAlly)
        {
            Root.Instance.UserInfo.ClearAllyInfo();
        }
        // currentIdx always takes the saved value. A child is activated only when one exists:
        // saved point 0 activates child "1". If the index is out of range, currentPoint stays
        // unchanged.
        currentIdx = Root.Instance.UserInfo.TutorialPoint;
        if (currentIdx < statePoint.transform.childCount)
        {
            GameObject go = statePoint.SetActive((currentIdx + 1).ToString());
            currentPoint = go.GetComponent<UITutorialPoint>();
            currentPoint.StartStep(exceptionStartStepIdx);
            startPointTime = Time.realtimeSinceStartup;
        }
    }

    int OnRestoreTutorial()
    {
        // Scans from the saved point up to the server's maxes/tutorialPoint. The first point whose
        // check fails is restored, and currentIdx is set to −1 so Work's advance condition holds.
        // If every check passes, maxCount is restored. Work treats a return of 0 or less as a
        // fresh start.
        int maxCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "tutorialPoint");
        for (int current = Root.Instance.UserInfo.TutorialPoint; current < maxCount; current++)
        {
            if (!CheckPoint(current))
            {
                currentIdx = -1;
                Root.Instance.UserInfo.RestoreTutorial(current);
                return current;
            }
        }
        Root.Instance.UserInfo.RestoreTutorial(maxCount);
        return maxCount;
    }

    public void SavePoint()
    {
        // Once the base tutorial is complete, only the local index moves on. Before that, a
        // passing check saves progress along with the time spent on this point. A failing check
        // restarts the point from exceptionStartStepIdx.
        if (Root.Instance.UserInfo.isCompleteTutorial)
        {
            currentIdx++;
        }
        else
        {
            if (CheckPoint(currentIdx))
            {
                Root.Instance.UserInfo.SaveTutorial(Time.realtimeSinceStartup - startPointTime);
            }
            else
            {
                currentPoint.StartStep(exceptionStartStepIdx);
            }
        }
    }

    bool CheckPoint(int idx)
    {
        // Returns true when game state already shows point idx done. Any index other than 0 to 5
        // returns false.
        switch (idx)
        {
        case 0:
            {
                if (Root.Instance.UserInfo.LastDungeonID > 800001)
                {
                    CharInfo she = Root.Instance.UserInfo.GetCharInfoByID(100585);
                    if (she != null)
                    {
                        exceptionStartStepIdx = 0;
                        return true;
                    }
                }
            }
            break;
        case 1:
            {
                DeckInfo currentDeck = Root.Instance.UserInfo.GetCurrentDeckInfo();
                if (currentDeck != null && currentDeck.GetCharInfoCount() > 3)
                {
                    exceptionStartStepIdx = 0;
                    return true;
                }
            }
            break;
        case 2:
            {
                if (Root.Instance.UserInfo.LastDungeonID > 800002)
                {
                    List<InvenItem> invenList = Root.Instance.UserInfo.GetDontEquipedItemList();
                    foreach (InvenItem it in invenList)
                    {
                        // The point passes only if some unequipped item has type 1 and an
                        // equipment potion of grade above 4 exists.
                        if ((it as EquipItem).data.GetTYPE() == 1)
                        {
                            List<InvenItem> list = Root.Instance.UserInfo.GetMaterialItemListByType(EMaterialType.EquipmentPotion);
                            foreach(InvenItem potion in list)
                            {
                                if (potion.GetGRADE() > 4)
                                {
                                    exceptionStartStepIdx = 0;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            break;
        case 3:
            {
                if (Root.Instance.UserInfo.LastDungeonID > 800003)
                {
                    List<CharInfo> cl = Root.Instance.UserInfo.characterListRef;
                    foreach (CharInfo it in cl)
                    {
                        // Checks the slot-0 item of each character. The first one with grade above
                        // 1 passes.
                        EquipItem eitem = it.GetEquipItemBySlotNo(0);

                        if (eitem != null)
                        {
                            DataEquipment data = eitem.data;
                            if (data.GetGRADE() > 1)
                            {
                                exceptionStartStepIdx = 0;
                                return true;
                            }
                        }
                    }
                }
            }
            break;
        case 4:
            {
                if (Root.Instance.UserInfo.LastDungeonID > 800004)
                {
                    List<InvenItem> list = Root.Instance.UserInfo.GetMaterialItemListByType(EMaterialType.CharacterPotion);
                    foreach(InvenItem potion in list)
                    {
                        if (potion.GetGRADE() > 4)
                        {
                            List<InvenItem> cll = Root.Instance.UserInfo.GetMaterialItemListByType(EMaterialType.Character);
                            if (cll.Count > 0)
                            {
                                CharInfo temps = Root.Instance.UserInfo.GetCharInfoByID(100289);
                                if (temps != null)
                                {
                                    exceptionStartStepIdx = 0;
                                    return true;
                                }
                                else
                                {
                                    // The search keeps going. If nothing later passes, false is
                                    // returned with start step 14 left in place.
                                    exceptionStartStepIdx = 14;
                                }
                            }
                        }
                    }
                }
            }
            break;
        case 5:
            {
                List<CharInfo> cl = Root.Instance.UserInfo.characterListRef;
                foreach (CharInfo it in cl)
                {
                    DataActor d = it.CharacterData;
					if (d != null)
					{
						DataActor root_data = d.GetROOT_CHARACTER();
						if (root_data != null)
						{
							// A character passes when its root character's ID satisfies isShe and
							// its own grade is above 1.
							if (isShe(root_data.GetID()))
							{
								if (d.GetGRADE() > 1)
								{
									exceptionStartStepIdx = 0;
									return true;
								}
							}
						}
					}
                }
            }
            break;
        }
        return false;
    }

    public static bool isShe(uint id)
    {
        return (id == 100585U);
    }

    public void Stop()
    {
        // Hides the skip button, both portraits and the mask, and clears the point. Work sees
        // isStop and ends without broadcasting completion.
        isStop = true;
        GameObject go = GetControlGameObject("Resources", gameObject);
        if (go != null)
        {
            go = GetControlGameObject("btnSkip", go);
            if (go != null)
            {
                go.SetActive(false);
            }
        }

        scriptPortrait.gameObject.SetActive(false);
        scenarioScript.gameObject.SetActive(false);
        ResetCol(false);
        currentIdx = -1;
        if (currentPoint != null)
        {
            if (currentPoint.CurrentStep != null)
            {
                currentPoint.CurrentStep.gameObject.SetActive(false);
            }
            currentPoint.gameObject.SetActive(false);
        }
        currentPoint = null;
    }

    private enum dir
    {
        l = 0, 
        t = 1, 
        r = 2, 
        b = 3
    }

    public IEnumerator Work()
    {
        if (OnRestoreTutorial() <= 0)
        {
            // Restoring to point 0 or below turns auto play and speed-up off.
            GameDataManager.Instance.SetAutoPlay(false);
            GameDataManager.Instance.SetSpeedUp(false);
        }
        
        // Loops until both the base tutorial and the extension points are complete.
        while (!Root.Instance.UserInfo.isCompleteTutorial || !isCompleteExtensionTutorial)
        {
            // Each of the waits below also ends early on stop or skip.
            while (!isStop && !isSkip && !SceneManager.Instance.IsLobby())
            {
                yield return null;
            }

            while (!isStop && !isSkip && Root.Instance.CommonUIManager.FadeInOut.enabled)
            {
                yield return null;
            }

            while (!isStop && !isSkip && Root.Instance.CommonUIManager.sceneLoading.gameObject.activeInHierarchy)
            {
                yield return null;
            }

            while (!isStop && !isSkip && currentPoint != null && !currentPoint.isComplete)
            {
                yield return null;
            }
            
            if (isStop)
            {
                yield break;
            }
                
            if (isSkip)
            {
                Root.Instance.UserInfo.SkipTutorial();
                while (!Root.Instance.UserInfo.isCompleteTutorial)
                {
                    yield return null;
                }
                break;
            }

                
            // Advances only when the saved point is ahead of the local index, which SaveTutorial
            // is expected to move.
            if (Root.Instance.UserInfo != null && Root.Instance.UserInfo.TutorialPoint >= 0 && Root.Instance.UserInfo.TutorialPoint > currentIdx)
            {
                MoveNextPoint();
            }
            yield return null;
        }

        this.isWorking = false;
        gameObject.SetActive(false);

        BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
        if (battleInfo != null && battleInfo.ID > 850000)
        {
            // A battle ID above 850000 is lowered by 50000. For example, 850003 becomes 800003.
            battleInfo.ID -= 50000;
        }
        Messenger.Broadcast("OnCompleteTutorial", MessengerMode.DONT_REQUIRE_LISTENER);
    }
}
