/*
 * Schedules and cancels Android local notifications for game timers through ELANNotification
 * components assigned in the inspector, one per reminder kind. A single instance is kept in a
 * static field and survives scene loads; Awake sets it, and GetInstance finds or creates it on
 * demand. OnEnable stamps each assigned component with its fixed ePUSHID number. Each ...PushOn
 * method works out a delay in seconds from user state or server time and passes it to SetPush,
 * which fills the component and sends it. PushOn schedules the timer reminders, PushCheckStart
 * schedules the daily one when the alarm setting is on, and PushOff cancels them all.
 */
using System;
using UnityEngine;

public class LocalPush : MonoBehaviour
{
    /// <summary>
    /// Shared instance; Awake overwrites it unconditionally, so the most recently awakened
    /// component is the one returned.
    /// </summary>
    private static LocalPush instance;

    /// <summary>
    /// Inspector-assigned notification components, one per reminder; OnEnable and PushOff skip any
    /// that are left null.
    /// </summary>
    public ELANNotification RechargedStaminaPush;
    public ELANNotification RechargedPStaminaPush;
    public ELANNotification CharGachaNormalPush;
    public ELANNotification CharGachaAdvancedPush;
    public ELANNotification ItemGachaNormalPush;
    public ELANNotification ItemGachaAdvancedPush;
    public ELANNotification FreeGoldPush;
    public ELANNotification DailyLoginPush;

    /// <summary>
    /// Numbering starts at 1 and follows declaration order, so reordering or inserting members
    /// changes the IDs of every later member. LUNCH_TIME through NIGHT_TIME have no component in
    /// this class.
    /// </summary>
    enum ePUSHID
    {
        RECHARGED_STAMINA = 1,       // 체력회복
        RECHARGED_PSTAMINA,          // 파워 체력회복
        CHAR_GACHA_NORMAL,           // 무료 일반 캐릭터 획득
        CHAR_GACHA_ADVANCED,         // 무료 최고급 캐릭터 획득
        ITEM_GACHA_NORMAL,           // 무료 일반 아이템 획득
        ITEM_GACHA_ADVANCED,         // 무료 최고급 아이템 획득
        FREE_GOLD,                   // 무료모험, 쿠폰, 릴레이 
        DAILY_LOGIN,                 // 일일 보상
        LUNCH_TIME,                  // 점심시간 알림
        DINNER_TIME,                 // 저녁시간 알림
        NIGHT_TIME,                  // 늦은시간 알림
    }

    /// <summary>
    /// Looks for an existing LocalPush in the loaded scenes first, and only when none exists
    /// creates a new GameObject that is kept across scene loads.
    /// </summary>
    public static LocalPush GetInstance()
    {
        if (instance == null)
        {
            instance = (LocalPush)GameObject.FindObjectOfType(typeof(LocalPush));
            if (instance == null)
            {
                var obj = new GameObject("LocalPush");
                instance = obj.AddComponent<LocalPush>();
                DontDestroyOnLoad(obj);
            }
        }

        return instance;
    }

    /// <summary>
    /// AddComponent runs Awake at once, so the static is already set when GetInstance creates the
    /// object. DontDestroyOnLoad keeps the notification components alive through scene changes.
    /// </summary>
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Android only; SetPush assigns the same ID again before each send, so these values matter
    /// mainly for cancel calls made before anything has been scheduled.
    /// </summary>
    void OnEnable()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (RechargedStaminaPush != null)
                RechargedStaminaPush.ID = (int)ePUSHID.RECHARGED_STAMINA;

            if (RechargedPStaminaPush != null)
                RechargedPStaminaPush.ID = (int)ePUSHID.RECHARGED_PSTAMINA;

            if (CharGachaNormalPush != null)
                CharGachaNormalPush.ID = (int)ePUSHID.CHAR_GACHA_NORMAL;

            if (CharGachaAdvancedPush != null)
                CharGachaAdvancedPush.ID = (int)ePUSHID.CHAR_GACHA_ADVANCED;

            if (ItemGachaNormalPush != null)
                ItemGachaNormalPush.ID = (int)ePUSHID.ITEM_GACHA_NORMAL;

            if (ItemGachaAdvancedPush != null)
                ItemGachaAdvancedPush.ID = (int)ePUSHID.ITEM_GACHA_ADVANCED;

            if (FreeGoldPush != null)
                FreeGoldPush.ID = (int)ePUSHID.FREE_GOLD;

            if (DailyLoginPush != null)
                DailyLoginPush.ID = (int)ePUSHID.DAILY_LOGIN;
        }
    }

    /// <summary>
    /// Only the daily reminder depends on the stored alarm setting here; PushOn schedules the timer
    /// reminders without checking it.
    /// </summary>
    public void PushCheckStart()
    {
        if (SettingPrefs.Instance.LocalPushAlarm == true)
        {
            DailyLoginPushOn();
        }
    }

    /// <summary>
    /// Schedules the seven timer reminders. Each method decides for itself whether its reminder is
    /// due, and the daily login reminder is left to PushCheckStart.
    /// </summary>
    public void PushOn()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            RechargedStaminaPushOn();
            RechargedPStaminaPushOn();
            CharGachaNormalPushOn();
            CharGachaAdvancedPushOn();
            ItemGachaNormalPushOn();
            ItemGachaAdvancedPushOn();
            FreeGoldPushOn();
        }
    }

    /// <summary>
    /// Clears pending notifications through the manager and then cancels each assigned component as
    /// well. Off Android, only the log line runs.
    /// </summary>
    public void PushOff()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            ELANManager.CancelAllNotifications();

            if (RechargedStaminaPush != null)
                RechargedStaminaPush.cancel();

            if (RechargedPStaminaPush != null)
                RechargedPStaminaPush.cancel();

            if (CharGachaNormalPush != null)
                CharGachaNormalPush.cancel();

            if (CharGachaAdvancedPush != null)
                CharGachaAdvancedPush.cancel();

            if (ItemGachaNormalPush != null)
                ItemGachaNormalPush.cancel();

            if (ItemGachaAdvancedPush != null)
                ItemGachaAdvancedPush.cancel();

            if (FreeGoldPush != null)
                FreeGoldPush.cancel();

            if (DailyLoginPush != null)
                DailyLoginPush.cancel();
        }

        Debug.Log("PushOff");
    }

    // 스테미나 회복 알림
    public void RechargedStaminaPushOn()
    {
        // Delay until stamina is full: the time left for the current point plus one full recharge
        // per other missing point. Example: a recharge of 300 s, 120 s elapsed and 3 points missing give
        // 180 + 2 × 300 = 780 s.
        int rechargeTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "staminaRecharge");
        // Time elapsed since StaminaUpdatedTime; subtracting it from one recharge period gives the
        // seconds left on the point that is currently recharging.
        TimeSpan currTime = TimeHelper.GetDiffTimeFromCurrentTime(Root.Instance.UserInfo.StaminaUpdatedTime);
        int staminaTime = rechargeTime - (int)currTime.TotalSeconds;
        int curPushTime = staminaTime + ((Root.Instance.UserInfo.MaxStamina - Root.Instance.UserInfo.Stamina - 1) * rechargeTime);

        string title = Localization.Localize("UI_LABEL_LOCALPUSH_TITLE09");
        string message = Localization.Localize("UI_LABEL_LOCALPUSH_MSG09");

        if (Application.platform == RuntimePlatform.Android)
        {
            // When stamina is already full or the computed time is not positive, any reminder
            // scheduled earlier is cancelled so that an outdated one does not fire.
            if (Root.Instance.UserInfo.Stamina < Root.Instance.UserInfo.MaxStamina && curPushTime > 0)
            {
                SetPush(RechargedStaminaPush, (int)ePUSHID.RECHARGED_STAMINA, title, message, curPushTime);
            }
            else
            {
                RechargedStaminaPush.cancel();
            }
        }

        Debug.Log("RechargedStaminaPushOn " + curPushTime);
    }

    // 파워 스테미나 회복 알림
    public void RechargedPStaminaPushOn()
    {
        // Same calculation as the stamina reminder, using the power stamina period and counters.
        // Example: a period of 600 s, 100 s elapsed and PStamina 1 of 3 give 500 + (3 − 1 − 1) ×
        // 600 = 1100 s.
        int rechargeTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "pstaminaRecharge");       
        TimeSpan currTime = TimeHelper.GetDiffTimeFromCurrentTime(Root.Instance.UserInfo.PStaminaUpdatedTime);
        int staminaTime = rechargeTime - (int)currTime.TotalSeconds;
        int curPushTime = staminaTime + ((Root.Instance.UserInfo.MaxPStamina - Root.Instance.UserInfo.PStamina - 1) * rechargeTime);

        string title = Localization.Localize("UI_LABEL_LOCALPUSH_TITLE10");
        string message = Localization.Localize("UI_LABEL_LOCALPUSH_MSG010");

        if (Application.platform == RuntimePlatform.Android)
        {
            if (Root.Instance.UserInfo.PStamina < Root.Instance.UserInfo.MaxPStamina && curPushTime > 0)
            {
                SetPush(RechargedPStaminaPush, (int)ePUSHID.RECHARGED_PSTAMINA, title, message, curPushTime);
            }
            else
            {
                RechargedPStaminaPush.cancel();
            }
        }

        Debug.Log("RechargedPStaminaPushOn " + curPushTime);
    }

    // 캐릭터 일반 뽑기 알림
    public void CharGachaNormalPushOn()
    {         
        // When expiredTime is present, it is parsed and measured against server time, and the
        // remaining seconds become the delay. A null value leaves the delay at 0, so nothing is
        // scheduled.
        RebuyInfo localPushInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(1410009);
        int freeRemainTime = 0;

        if (localPushInfo.expiredTime == null)
            freeRemainTime = 0;
        else
        {
            // Example: an expiry 90 s after server now gives a delay of 90. A time that has
            // already passed gives zero or a negative count, which the check below treats like a
            // missing one.
            TimeSpan currTime = DateTime.Parse(localPushInfo.expiredTime) - TimeHelper.GetServerCurrentTime();
            freeRemainTime = (int)currTime.TotalSeconds;
        }

        string title = Localization.Localize("UI_LABEL_LOCALPUSH_TITLE05");
        string message = Localization.Localize("UI_LABEL_LOCALPUSH_MSG05");

        if (Application.platform == RuntimePlatform.Android)
        {
            // Unlike the stamina reminders, a non-positive time sends nothing and also leaves any
            // earlier reminder for this ID untouched.
            if (freeRemainTime > 0)
            {
                SetPush(CharGachaNormalPush, (int)ePUSHID.CHAR_GACHA_NORMAL, title, message, freeRemainTime);
            }
        }

        Debug.Log("CharGachaNormalPushOn " + freeRemainTime);
    }

    // 캐릭터 최고급 뽑기 알림
    public void CharGachaAdvancedPushOn()
    {
        // Same flow as CharGachaNormalPushOn, with its own rebuy record, text and ID.
        RebuyInfo localPushInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(1410007);
        int freeRemainTime = 0;

        if (localPushInfo.expiredTime == null)
            freeRemainTime = 0;
        else
        {
            TimeSpan currTime = DateTime.Parse(localPushInfo.expiredTime) - TimeHelper.GetServerCurrentTime();
            freeRemainTime = (int)currTime.TotalSeconds;
        }

        string title = Localization.Localize("UI_LABEL_LOCALPUSH_TITLE04");
        string message = Localization.Localize("UI_LABEL_LOCALPUSH_MSG04");

        if (Application.platform == RuntimePlatform.Android)
        {
            if (freeRemainTime > 0)
            {
                SetPush(CharGachaAdvancedPush, (int)ePUSHID.CHAR_GACHA_ADVANCED, title, message, freeRemainTime);
            }
        }

        Debug.Log("CharGachaAdvancedPushOn " + freeRemainTime);
    }

    // 아이템 일반 뽑기 알림
    public void ItemGachaNormalPushOn()
    {
        // Same flow as CharGachaNormalPushOn, with its own rebuy record, text and ID.
        RebuyInfo localPushInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(1410014);
        int freeRemainTime = 0;

        if (localPushInfo.expiredTime == null)
            freeRemainTime = 0;
        else
        {
            TimeSpan currTime = DateTime.Parse(localPushInfo.expiredTime) - TimeHelper.GetServerCurrentTime();
            freeRemainTime = (int)currTime.TotalSeconds;
        }

        string title = Localization.Localize("UI_LABEL_LOCALPUSH_TITLE07");
        string message = Localization.Localize("UI_LABEL_LOCALPUSH_MSG07");

        if (Application.platform == RuntimePlatform.Android)
        {
            if (freeRemainTime > 0)
            {
                SetPush(ItemGachaNormalPush, (int)ePUSHID.ITEM_GACHA_NORMAL, title, message, freeRemainTime);
            }
        }

        Debug.Log("ItemGachaNormalPushOn " + freeRemainTime);
    }

    // 아이템 최고급 뽑기 알림
    public void ItemGachaAdvancedPushOn()
    {
        // Same flow as CharGachaNormalPushOn, with its own rebuy record, text and ID.
        RebuyInfo localPushInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(1410012);
        int freeRemainTime = 0;

        if (localPushInfo.expiredTime == null)
            freeRemainTime = 0;
        else
        {
            TimeSpan currTime = DateTime.Parse(localPushInfo.expiredTime) - TimeHelper.GetServerCurrentTime();
            freeRemainTime = (int)currTime.TotalSeconds;
        }

        string title = Localization.Localize("UI_LABEL_LOCALPUSH_TITLE06");
        string message = Localization.Localize("UI_LABEL_LOCALPUSH_MSG06");

        if (Application.platform == RuntimePlatform.Android)
        {
            if (freeRemainTime > 0)
            {
                SetPush(ItemGachaAdvancedPush, (int)ePUSHID.ITEM_GACHA_ADVANCED, title, message, freeRemainTime);
            }
        }

        Debug.Log("ItemGachaAdvancedPushOn " + freeRemainTime);
    }

    // 무료 모험, 쿠폰, 릴레이 알림
    public void FreeGoldPushOn()
    {
        // Same flow as CharGachaNormalPushOn, with its own rebuy record, text and ID.
        RebuyInfo localPushInfo = Root.Instance.UserInfo.GetRebuyLocalInfo(1410020);
        int freeRemainTime = 0;

        if (localPushInfo.expiredTime == null)
            freeRemainTime = 0;
        else
        {
            TimeSpan currTime = DateTime.Parse(localPushInfo.expiredTime) - TimeHelper.GetServerCurrentTime();
            freeRemainTime = (int)currTime.TotalSeconds;
        }

        string title = Localization.Localize("UI_LABEL_LOCALPUSH_TITLE08");
        string message = Localization.Localize("UI_LABEL_LOCALPUSH_MSG08");

        if (Application.platform == RuntimePlatform.Android)
        {
            if (freeRemainTime > 0)
            {
                SetPush(FreeGoldPush, (int)ePUSHID.FREE_GOLD, title, message, freeRemainTime);
            }
        }

        Debug.Log("FreeGoldPushOn " + freeRemainTime);
    }

    // 일일 보상 알림
    public void DailyLoginPushOn()
    {
        // Hour of day taken from server settings; GetDelaySecond converts it into the seconds
        // until its next occurrence.
        int pushTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "completionDailyResetHour");
        int delayHour = GetDelaySecond(pushTime);
        // Passed to SetPush as the repetition, so after the first delay the reminder recurs each
        // day.
        int delayInterval = 24 * TimeHelper.SEC_IN_HOUR;  // 24시간

        string title = Localization.Localize("UI_LABEL_LOCALPUSH_TITLE11");
        string message = Localization.Localize("UI_LABEL_LOCALPUSH_MSG011");

        // Runs on every platform and clears the repeating notification before a new one is
        // scheduled, so calling this again does not stack daily reminders.
        ELANManager.CancelRepeatingNotification();

        if (Application.platform == RuntimePlatform.Android)
        {
            SetPush(DailyLoginPush, (int)ePUSHID.DAILY_LOGIN, title, message, delayHour, delayInterval);
        }

        Debug.Log("DailyLoginPushOn " + delayHour);
    }

    /// <summary>
    /// Every field is written before send, so values from an earlier schedule are always replaced.
    /// The one-off reminders rely on the default repetition of 0, while the daily reminder passes
    /// its interval.
    /// </summary>
    void SetPush(ELANNotification push, int id, string title, string message, int delay, int repetition = 0)
    {
        push.ID = id;
        push.title = title;
        push.message = message;
        push.delay = delay;
        push.repetition = repetition;
        push.send();
    }

    /// <summary>
    /// Returns the seconds from server now until pushTime o'clock today, moved one day later if
    /// that moment has passed. Example: pushTime 4 at 22:00 gives 04:00 today, 18 hours in the
    /// past, so 04:00 tomorrow, which is 21600 s.
    /// </summary>
    int GetDelaySecond(int pushTime)
    {
        DateTime addTime = System.DateTime.Today;
        addTime = addTime.AddHours(pushTime);
        TimeSpan delayTime = addTime - TimeHelper.GetServerCurrentTime();

        if (delayTime < TimeSpan.Zero)
        {
            addTime = addTime.AddHours(24);
            delayTime = addTime - TimeHelper.GetServerCurrentTime();
        }

        // Truncated to whole seconds.
        return (int)delayTime.TotalSeconds;
    }
}
