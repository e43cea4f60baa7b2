/*
 * Shows the result screen after a guild siege battle and reports it to the server. The window is
 * found once by the name SiegeResult and cached, and enabling or disabling it starts or stops its
 * state machine. The Record state shows the damage score, a portrait and a random victory line
 * with its voice file, queues a siege-entry completion check, sends finishSiegeWarfare and moves
 * to Idle. The exit buttons broadcast an Exit siege play state and then park the window in Lobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISiegeResult : FSM<UISiegeResult.State>
{
    private static UISiegeResult _instance;
    /// <summary>
    /// The cache is filled on the first access that finds the window; until then each access looks
    /// it up again.
    /// </summary>
    public static UISiegeResult instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = UIWindowManager.Instance.GetUIWindowComponent<UISiegeResult>("SiegeResult");
            }
            return _instance;
        }
    }

    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    private void OnEnable()
    {
        StartFSM();
    }

    void OnDisable()
    {
        EndFSM();
    }

    #region FSM

    public enum State
    {
        Record,
        Idle,
        Lobby
    }

    /// <summary>
    /// Reads the recorded damage, the play time with its fraction truncated by the int cast, and
    /// the player's selected nation, which picks the portrait and victory line.
    /// </summary>
    IEnumerator OnState_Record()
    {
        int score = GuildDef.Siege.Record.instance.damage;
        int time = (int)BattleSystem.Instance.BattlePlayTime;
        ENation nation = (ENation)Root.Instance.UserInfo.SelectedNation;

        GameObject go = GetControlGameObject("Score", gameObject);
        if (go != null)
        {
            UILabel label = GetControlComponent<UILabel>("labelValue", go);
            if (label != null)
            {
                label.text = score.ToString("n0");
            }
        }

        XSUIState state = GetControlComponent<XSUIState>("Portrait", go);
        if (state != null)
        {
            state.SetActive(nation.ToString());
        }

        go = GetControlGameObject("Message", gameObject);
        if (go != null)
        {
            // Gives 0, 1 or 2. The localization key ends in that index, while the voice file adds
            // one, so index 0 plays _Victory1.wav.
            int idx = Random.Range(0, 3);
            UILabel label = GetControlComponent<UILabel>("labelMessage", go);
            if (label != null)
            {
                label.text = Localization.instance.Get("UI_LABEL_WIN_" + nation.ToString() + idx.ToString());
                PlayCharacterSoundOnEnable sound = label.GetComponent<PlayCharacterSoundOnEnable>();
                if (sound != null)
                {
                    sound.soundFileName = "UI/" + nation.ToString() + "_Victory" + (idx + 1).ToString() + ".wav";
                    // Switching the object off and back on runs the component's OnEnable again
                    // with the file name set just above.
                    sound.gameObject.SetActive(false);
                    sound.gameObject.SetActive(true);
                }
            }
        }

        string completeGoal = CompletionHelper.checkCompletion(ECompletionType.EnterSiegeWarfare, "0", 1);
        // Only a non-empty goal string is added to the checkCompletions payload.
        if (completeGoal != string.Empty)
        {
            NetworkManager.Instance.AddPayload("checkCompletions", new object[] { completeGoal });
        }

        BattleInfo info = GameDataManager.Instance.GetBattleInfo();
        if (info != null)
        {
            // The report is sent only when battle info exists, using its ID together with the
            // guild key, score, time and the siege deck's attack power.
            NetworkManager.Instance.Call(
                GuildDef.NetworkCallback.FinishSiegeWarfare,
                "GuildService.finishSiegeWarfare",
                GuildDef.Guild.instance.key, score, time, info.ID, GuildDef.Member.instance.siege.deck.GetAttackPower());
        }

        // Hands control to Idle and keeps this coroutine running until the state change takes
        // effect.
        ChangeState(State.Idle);
        while (IsNotChangedState) { yield return null; }
    }

    IEnumerator OnState_Idle()
    {
        while (IsNotChangedState) { yield return null; }
    }

    IEnumerator OnState_Lobby()
    {
        while (IsNotChangedState) { yield return null; }
    }
    #endregion FSM

    #region XSUIProperty
    /// <summary>
    /// The back button behaves like home.
    /// </summary>
    private void OnClickBack(GameObject go)
    {
        OnClickHome(go);
    }

    private void OnClickHome(GameObject go)
    {
        // Once in Lobby, further clicks do nothing, so Exit is broadcast only once.
        if (CurrentState != State.Lobby)
        {
            Messenger<PlaySiege.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlaySiege.EPlayState.Exit, string.Empty, string.Empty,
                MessengerMode.DONT_REQUIRE_LISTENER);
            ChangeState(UISiegeResult.State.Lobby);
        }
    }

    private void OnClickSiege(GameObject go)
    {
        if (CurrentState != State.Lobby)
        {
            // Set before the exit broadcast so the scene window can be restored; otherwise the
            // same as OnClickHome.
            UIWindowManager.Instance.RestoreSceneWindow = true;

            Messenger<PlaySiege.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlaySiege.EPlayState.Exit, string.Empty, string.Empty,
                MessengerMode.DONT_REQUIRE_LISTENER);
            ChangeState(UISiegeResult.State.Lobby);
        }
    }
    #endregion XSUIProperty
}
