/*
 * Drives an automated battle simulator that pits every pair of configured groups against each
 * other. Awake fetches a server config and environment info, then loads game data either locally
 * or from a downloaded data file, and finally shows the simulator UI. OnStartSimulate builds and
 * sorts the list of pairings and starts Simulate, which loads the battle scene and runs the
 * pairings for the chosen number of rounds. Each battle is set up by NextBattle; OnBattleEnd
 * tallies results and starts EndBattle, which calls OnNextSimulate to advance currentVS and set up
 * the next pairing. Messenger events registered in OnEnable connect the UI and battle system to
 * these handlers.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Linq;

public class Simulator : MonoBehaviour
{
    /// <summary>
    /// Set only by OnTerminateSimulate and cleared when Simulate starts; Simulate polls it to stop
    /// the round loop early and to skip its final one-second pause.
    /// </summary>
    bool isTermianted;
	public UISimulator uiSimulator;
    /// <summary>
    /// Every pairing of two groups for one round, sorted by priority; currentVS indexes into it and
    /// is shared by NextBattle, OnBattleEnd, EndBattle, OnChangeAutoSkill and the Simulate loop.
    /// </summary>
    List<simulator.Versus> listVS  = new List<simulator.Versus>();
    int currentVS;
    /// <summary>
    /// Holds the pending EndBattle coroutine so OnNextSimulate can stop it if the next battle is
    /// requested before the result screen finishes.
    /// </summary>
    IEnumerator endBattleRoutine;

    string dataFileName = string.Empty;
    /// <summary>
    /// Found inside the loaded battle UI by Simulate, and then switched by the skill effect
    /// handlers.
    /// </summary>
    XSUIState skillState;
    void Awake()
    {
        // Runs once per component, so the config download and data load happen a single time even
        // if the object is later disabled and re-enabled.
        StartCoroutine(DownloadConfig(NetworkManager.Instance.ServerProperty.ApiServerUrl));
    }

    void OnEnable()
    {
        // Each listener added here has a matching removal in OnDisable, so the handlers stay
        // attached only while this component is enabled.
        Messenger<string>.AddListener("OnCompletedDownload", OnCompletedDownload);
        Messenger.AddListener("OnStartSimulate", OnStartSimulate);
        Messenger.AddListener("OnNextSimulate", OnNextSimulate);
        Messenger.AddListener("OnTerminateSimulate", OnTerminateSimulate);
        Messenger<string, uint, bool>.AddListener("OnChangeAutoSkill", OnChangeAutoSkill);
        Messenger.AddListener("OnRefreshHP", OnRefreshHP);

        Messenger<bool>.AddListener("OnBattleEnd", OnBattleEnd);
        Messenger<uint>.AddListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
        Messenger.AddListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);
    }
	
	void OnDisable()
	{
		Messenger<string>.RemoveListener("OnCompletedDownload", OnCompletedDownload);
        Messenger.RemoveListener("OnStartSimulate", OnStartSimulate);
        Messenger.RemoveListener("OnNextSimulate", OnNextSimulate);
        Messenger.RemoveListener("OnTerminateSimulate", OnTerminateSimulate);
        Messenger<string, uint, bool>.RemoveListener("OnChangeAutoSkill", OnChangeAutoSkill);
        Messenger.RemoveListener("OnRefreshHP", OnRefreshHP);
        Messenger<bool>.RemoveListener("OnBattleEnd", OnBattleEnd);
        Messenger<uint>.RemoveListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
        Messenger.RemoveListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);
    }
    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {   
	}

    IEnumerator DownloadConfig(string url)
    {
        Root.Instance.ChannelUserID = SystemInfo.deviceUniqueIdentifier;

        // The random query value makes each request URL differ, so a cached copy of the config is
        // less likely to be returned.
        WWW www = new WWW(url + "?random=" + UnityEngine.Random.Range( 0, 10000000 ));

        yield return www;

        if (www.error == null)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(www.text.Trim());

            // Reads the server address from config/server_list/branch/server/ip and replaces the
            // API URL used for every later network call.
            XmlNode node = xmlDoc.SelectSingleNode("config");
            XmlNode branchNode = node.SelectSingleNode("server_list/branch");
            XmlNode serverNode = branchNode.SelectSingleNode("server");

            NetworkManager.Instance.ServerProperty.ApiServerUrl = serverNode.SelectSingleNode("ip").InnerText;

            NetworkManager.Instance.Call(OnNetworkCallback_GetEnvironmentInfos,
                "GlobalService.getEnvironmentInfos",
                Root.Instance.ChannelUserID, Root.Instance.buildSettings.storeType.ToString().ToLower(), Root.Instance.GetLanguage(), Root.Instance.buildSettings.bundleVersion);
        }
        else
        {
            Debug.Log("ERROR: " + www.error);
        }
    }

    void OnNetworkCallback_GetEnvironmentInfos(Hashtable result)
    {
        NetworkManager.Instance.ServerProperty.SettingEnvironmentInfos(result);

        // The file name follows the server's data version; for example, a ClientDataVersion of 12
        // gives "data_v12.bytes". OnCompletedDownload reads the file back by this name.
        dataFileName = "data_v" + NetworkManager.Instance.ServerProperty.ClientDataVersion + ".bytes";

        // Both branches end in getGameExtraInfos: the local branch calls it directly, while the
        // download branch reaches it through the "OnCompletedDownload" message.
        if (Root.Instance.buildSettings.gameDataFrom == BuildSettings.GameDataDownloadType.Local)
        {
            // Data
            GameHelper.LoadLocalDatabase();

            NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetGameExtraInfos,
                "GlobalService.getGameExtraInfos", Root.Instance.buildSettings.storeType.ToString().ToLower(), Root.Instance.GetLanguage(), Root.Instance.buildSettings.bundleVersion);
        }
        else
        {
            StartCoroutine(RenvanixDownloadManager.Instance.Download(NetworkManager.Instance.ServerProperty.PatchGameDataUrl + "/" + dataFileName, false));
        }
	}

    void OnCompletedDownload(string path)
    {
        // The file is found from persistentDataPath and dataFileName set earlier, not from the
        // path that the message carries.
        string filePath = Application.persistentDataPath + "/" + dataFileName;
        if (!File.Exists(filePath))
        {
            Debug.LogError(string.Format("File({0}) does not exist", Application.persistentDataPath + "/" + dataFileName));
            return;
        }

        FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Read);
        StreamReader r = new StreamReader(fs, Encoding.UTF8);
        try
        {
		    // Any database already loaded is unloaded before the stream is parsed, so the
		    // downloaded data replaces it rather than being mixed with it.
		    DatabaseHelper.UnloadDatabase();

            // Data Load
            GameHelper.LoadStreamDatabase(r);

            NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetGameExtraInfos,
                "GlobalService.getGameExtraInfos", Root.Instance.buildSettings.storeType.ToString().ToLower(), Root.Instance.GetLanguage(), Root.Instance.buildSettings.bundleVersion);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return;
        }
        r.Close();
        fs.Close();
    }

    public void OnNetworkCallback_GetGameExtraInfos(Hashtable result)
	{
        NetworkManager.Instance.ServerProperty.SettingGameExtraInfos(result);
        // Showing the simulator UI is the last step of startup, so the UI can only start a
        // simulation after the game data and extra infos are loaded.
        uiSimulator.gameObject.SetActive(true);
    }

    IEnumerator NextBattle()
    {
        // When currentVS has passed the last pairing, nothing is set up; the Simulate loop then
        // sees the end of the list and finishes the round.
        if (currentVS < listVS.Count)
        {
            BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
            // Each simulated battle is a single wave.
            battleInfo.CurrentWave = 1;
            battleInfo.TotalWave = 1;
            listVS[currentVS].isEndBattle = false;
            BattleSystem.Instance.CreateSimulateActor(listVS[currentVS]);

            // 스텟 초기화
            PlayRecordInfo record = GameDataManager.Instance.GetPlayRecordInfo();
            // Stats are cleared and one record is added per spawned actor, keyed by character key
            // within the list for its side; OnBattleEnd later reads these per-side lists by index.
            record.Reset();

            List<BattleActor> actorList = BattleSystem.Instance.actorList;
            for (int i = 0; i < actorList.Count; i++)
            {
                record.simulateGroups[(int)actorList[i].actorSide].Add(actorList[i].GetCharInfo().Key, new simulator.Record(actorList[i].GetCharInfo().Key));
            }

            // 스킬 장착
            List<DataSkill> home_skills = listVS[currentVS].home.applySkills;
            List<DataSkill> away_skills = listVS[currentVS].away.applySkills;
            for (int i = 0; i < actorList.Count; i++)
            {
                actorList[i].OnBattleTrigger(EBattleTrigger.BTR_BattleStart, null, null);
                // Any actor not on the Ally side uses the away group's skills and levels; Ally
                // actors use the home group's.
                List<DataSkill> skills = actorList[i].actorSide != EActorSide.Ally ? away_skills : home_skills;
                simulator.Group group = actorList[i].actorSide != EActorSide.Ally ? listVS[currentVS].away : listVS[currentVS].home;
                foreach (DataSkill data in skills)
                {
                    // bufskill은 추가되지 않도록 체크
                    if (actorList[i].skillController.IsExistActiveBuffSkill(data.GetID()) == true)
                    {
                        // Nothing
                    }
                    else
                    {
                        actorList[i].skillController.AddActiveSkill(null, data, group.GetSkillLevelById(data.GetID()));
                    }
                }
            }

            uiSimulator.RefreshBattleVersus(listVS[currentVS]);
            yield return new WaitForSeconds(1.0f);

            // One skill-controller tick before the move broadcast lets the newly added skills
            // update once before the battle begins.
            for (int i = 0; i < actorList.Count; i++)
            {
                actorList[i].skillController.Update(Time.deltaTime);
            }

            Messenger<float>.Broadcast("OnAllyMoveToBattlePoint", 0.0f, MessengerMode.DONT_REQUIRE_LISTENER);
            uiSimulator.RefreshHP();
            // Waits frame by frame until the battle system reports that it is ready, then pauses
            // one more second before broadcasting the battle start.
            while (!BattleSystem.Instance.CheckStartBattle())
            {
                yield return null;
            }
            yield return new WaitForSeconds(1.0f);

            Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
        }
        yield return null;
    }

    IEnumerator EndBattle()
    {
        yield return new WaitForSeconds(3.0f);

        // Actors are removed three seconds after the end, and the result panel then stays up for
        // another three seconds before the next pairing.
        BattleSystem.Instance.DeleteSimulateActor();
        if (currentVS < listVS.Count)
        {
            uiSimulator.RefreshVersusResult(listVS[currentVS]);
        }

        yield return new WaitForSeconds(3.0f);

        // Cleared before OnNextSimulate runs, so that method does not stop this coroutine, which
        // is still running.
        endBattleRoutine = null;
        OnNextSimulate();
    }
   
    void OnBattleEnd(bool isWin)
    {
        // The isEndBattle guard makes each battle count once, even if both the time limit and the
        // battle system report an end.
        if (currentVS < listVS.Count && !listVS[currentVS].isEndBattle)
        {
            listVS[currentVS].isEndBattle = true;
            listVS[currentVS].playTime = 0;
            // isWin true means the home group won; false gives the win to away.
            listVS[currentVS].winner = isWin == true ? listVS[currentVS].home : listVS[currentVS].away;
            listVS[currentVS].winner.winCount++;


            PlayRecordInfo record = GameDataManager.Instance.GetPlayRecordInfo();
            for (int i = 0; i < 2; ++i)
            {
                // Side index i maps to a group: the Ally index selects home and the other index
                // selects away, matching how NextBattle filled simulateGroups.
                simulator.Group group = i == (int)EActorSide.Ally? listVS[currentVS].home : listVS[currentVS].away;
                group.battleCount++;

                for (int j = 0; j < group.list.Count; ++j )
                {
                    simulator.Tester tester = group.list[j];
                    tester.battleCount++;
                    // A tester with no record for this battle still has its battle count raised,
                    // but gains no damage, heal, kill or death totals.
                    if (record.simulateGroups[i].ContainsKey(tester.info.Key))
                    {
                        simulator.Record temp = record.simulateGroups[i][tester.info.Key];
                        for (int k = 0; k < 2; ++k)
                        {
                            tester.accumulateDamage[k] += temp.normal[k];
                            tester.accumulateSkillDamage[k] += temp.skill[k];
                            tester.accumulateHeal[k] += temp.heal[k];
                        }
                        tester.accumulateKill += temp.kill;
                        if (temp.death == true)
                        {
                            tester.accumulateDeath++;
                        }
                    }
                }
            }

            // Both groups' totals are written after every battle, each to a file named after its
            // group key.
            simulator.Data.Save(listVS[currentVS].home.ToHashTable(), simulator.Data.simulatorLocalPath + listVS[currentVS].home.key + ".txt");
            simulator.Data.Save(listVS[currentVS].away.ToHashTable(), simulator.Data.simulatorLocalPath + listVS[currentVS].away.key + ".txt");

            endBattleRoutine = EndBattle();
            StartCoroutine(endBattleRoutine);
        }
    }

    IEnumerator Simulate()
    {
        // The battle scene is loaded additively, so the simulator scene stays loaded, and its root
        // objects are found by name so they can be destroyed when the run ends.
        AsyncOperation asyncOperation = Application.LoadLevelAdditiveAsync("10.PlayWaveBattle");
        while (!asyncOperation.isDone)
        {
            yield return null;
        }
        GameObject scene_playwave = GameObject.Find("[Scene] PlayWave");
        GameObject spawnpool_battle = GameObject.Find("[SpawnPool] Battle");
        GameObject system_BattleWave = GameObject.Find("[System] BattleWave");
        yield return StartCoroutine(SceneManager.Instance.LoadPlayUI());
        GameObject scene_play = GameObject.Find("[Scene] Play");
        GameObject spawnpool_gui = GameObject.Find("[SpawnPool] GUI");
        GameObject ui_play = GameObject.Find("[UI] Play");
        GameObject input_camera = GameObject.Find("[Util] Forward Input Camera");

        // 사용 하지 않는 오브젝트 제거
        GameObject goWaveBattle = uiSimulator.GetControlGameObject("WaveBattle", ui_play);
        // The defeat and reward-game panels are removed from the battle UI; SkillState is kept for
        // the skill effect handlers.
        if (goWaveBattle != null)
        {
            GameObject go = uiSimulator.GetControlGameObject("BattleDefeat", goWaveBattle);
            if (go != null)
            {
                DestroyImmediate(go);
            }

            go = uiSimulator.GetControlGameObject("RewardShellGame", goWaveBattle);
            if (go != null)
            {
                DestroyImmediate(go);
            }

            skillState = uiSimulator.GetControlComponent<XSUIState>("SkillState", goWaveBattle);
        }

        UIWindowManager.Instance.SendMessage("OnLevelWasLoaded", 0, SendMessageOptions.DontRequireReceiver);

        // The battlefield is chosen by the stage name shown in the simulator UI.
        GameObject battleGround = BattleSystem.Instance.SpawnBattlefieldByName(uiSimulator.labelStageName.text);
        
        battleGround.SetActive(true);

        isTermianted = false;
        currentVS = 0;
        GameDataManager.Instance.SetSpeedUp(uiSimulator.isSpeedUp);

        // Each iteration is one round over all pairings: the first battle is awaited here, and
        // later battles are started by OnNextSimulate. For example, a matchCount of 2 with three
        // groups runs six battles.
        for (int i = 0; i < uiSimulator.matchCount; i++)
        {
            yield return StartCoroutine(NextBattle());

            float startupTime = Time.realtimeSinceStartup;
            while (!isTermianted && currentVS < listVS.Count)
            {
                if (!listVS[currentVS].isEndBattle)
                {
                    // playTime advances by every frame's battle time; the label and the 90 s
                    // limit below are checked once per 0.8 s of real time.
                    listVS[currentVS].playTime += Time.deltaTime;
                    if(Time.realtimeSinceStartup - startupTime > 0.8f)
                    {
                        uiSimulator.playTime.text = System.TimeSpan.FromSeconds(listVS[currentVS].playTime).ToString();
                        if (uiSimulator.isAutoEndByLimitTime && listVS[currentVS].playTime > 90.0f)
                        {
                            // A battle that reaches the time limit is ended as a loss for home, so
                            // away gets the win.
                            OnBattleEnd(false);
                        }
                        startupTime = Time.realtimeSinceStartup;
                    }
                }
                yield return null;
            }
            // Reset so the next round starts again from the first pairing.
            currentVS = 0;
            if(isTermianted == true)
            {
                break;
            }
        }

        BattleSystem.Instance.ResetBattleTimeScale();

        if (!isTermianted)
        {
            yield return new WaitForSeconds(1.0f);
        }

        DestroyImmediate(scene_playwave);
        DestroyImmediate(spawnpool_battle);
        DestroyImmediate(system_BattleWave);
       
        DestroyImmediate(scene_play);
        DestroyImmediate(spawnpool_gui);
        DestroyImmediate(ui_play);
        DestroyImmediate(input_camera);
        // One frame passes after the scene objects are destroyed before the window manager is told
        // about the level change.
        yield return null;

        UIWindowManager.Instance.SendMessage("OnLevelWasLoaded", 0, SendMessageOptions.DontRequireReceiver);

        uiSimulator.uiBattleState.SetActive(string.Empty);
        uiSimulator.uiMainState.SetActive("Simulator");
    }
    
    #region 이벤트
    void OnStartSimulate()
    {
        // Every unordered pair is created once; for example, groups A, B and C give A-B, A-C and
        // B-C, or n*(n-1)/2 pairings.
        listVS.Clear();
        List<KeyValuePair<string, simulator.Group>> list = uiSimulator.dicGroups.ToList();
        for (int i = 0; i < list.Count; i++)
        {
            for (int j = i + 1; j < list.Count; j++)
            {
                simulator.Versus vs = new simulator.Versus();
                vs.home = uiSimulator.dicGroups[list[i].Key];
                vs.away = uiSimulator.dicGroups[list[j].Key];
                listVS.Add(vs);
            }
        }

        // The comparison subtracts left from right, so pairings are sorted by descending priority;
        // for example, priorities 3 and 1 compare as -2, which puts 3 first.
        listVS.Sort((simulator.Versus l, simulator.Versus r) => { return (r.priority - l.priority); } );

        if (listVS.Count > 0)
        {
            for (int i = 0; i < listVS.Count; i++)
            {
                // If any pairing has an empty group, the simulation does not start at all.
                if (listVS[i].home.list.Count <= 0 || listVS[i].away.list.Count <= 0)
                {
                    return;
                }
            }

            uiSimulator.uiMainState.SetActive("Simulate");

            StartCoroutine(Simulate());
        }
    }

    void OnNextSimulate()
    {
        if (endBattleRoutine != null)
        {
            StopCoroutine(endBattleRoutine);
            endBattleRoutine = null;
        }

        // Moving currentVS past the end makes NextBattle do nothing, which lets the Simulate loop
        // finish the round.
        currentVS++;

        StartCoroutine(NextBattle());
    }

    void OnChangeAutoSkill(string team, uint key, bool isAuto)
    {
        // Only the exact string "Home" selects the Ally side; any other team value is treated as
        // Enemy.
        EActorSide side = team == "Home" ? EActorSide.Ally : EActorSide.Enemy;
        List<BattleActor> actorList = BattleSystem.Instance.actorList;
        for (int i = 0; i < actorList.Count; i++)
        {
            CharInfo charInfo = actorList[i].GetCharInfo();

            if (charInfo != null && actorList[i].actorSide == side && charInfo.Key == key)
            {
                actorList[i].autoReadySkill = isAuto;

                // The setting is also stored on the matching tester in the current pairing's
                // group, not only on the live actor; only the first matching actor and tester are
                // changed.
                simulator.Group group = team == "Home" ? listVS[currentVS].home : listVS[currentVS].away;
                for (int j = 0; j < group.list.Count; j++)
                {
                    if (group.list[j].info.Key == key)
                    {
                        group.list[j].isAutoSkill = isAuto;
                        break;
                    }
                }
                break;
            }
        }
    }

    void OnRefreshHP()
    {
        uiSimulator.RefreshHP();
    }

    void OnTerminateSimulate()
    {
        isTermianted = true;
    }

    void OnPlaySkillUIEffect(uint id)
    {
        GameHelper.OnPlaySkillUIEffect(uiSimulator, skillState, id);
    }

    void OnDisableSkillUIEffect()
    {
        skillState.SetActive("SkillOff");
    }
   
    #endregion
}
