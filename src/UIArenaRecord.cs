/*
 * Shows the player's arena record: last week's rank, score and title, plus all-time match totals
 * and bests. Enabling the object requests ArenaService.getMyRecord unless isSetArenaRecord is
 * already true. OnNetworkCallback_GetMyRecord fills every label, using addOrdinalNumberSuffix for
 * the rank, and then sets that flag.
 */
using UnityEngine;
using System.Collections;

public class UIArenaRecord : MonoBehaviour {

    public UILabel labelLastWeekRank;
    public UILabel labelLastWeekScore;
    public UILabel labelLastWeekTitle;
    public UILabel labeltotalMatchCount;
    public UILabel labeltotalWin;
    public UILabel labeltotalLose;
    public UILabel labelTotalRate;
    public UILabel labeltotalDefense;
    public UILabel labelBestRank;
    public UILabel labelBestArenaPoint;
    public UILabel labelBestArenaTitle;

    /// <summary>
    /// Static, so all instances share it; nothing in this class clears it once set, so later
    /// enables keep the labels already filled and make no request.
    /// </summary>
    public static bool isSetArenaRecord = false;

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
        if (!isSetArenaRecord)
            NetworkManager.Instance.Call(OnNetworkCallback_GetMyRecord, "ArenaService.getMyRecord");
    }


    /// <summary>
    /// Korean appends a fixed suffix after the number. Other languages use English ordinals: 11 to
    /// 13 take 'th', otherwise the last digit decides, so 21 gives '21st', 3 gives '3rd' and 12
    /// gives '12th'.
    /// </summary>
    string addOrdinalNumberSuffix(int num)
    {
        if (SettingPrefs.Instance.LANGUAGE == BuildSettings.LanguageType.ko)
        {
            return num.ToString() + "위";
        }
        else
        {
            if (num >= 11 && num <= 13)
            {
                return num.ToString() + "th";
            }

            switch (num % 10)
            {
                case 1:
                    return num.ToString() + "st";
                case 2:
                    return num.ToString() + "nd";
                case 3:
                    return num.ToString() + "rd";
                default:
                    return num.ToString() + "th";
            }
        }
    }

    void OnNetworkCallback_GetMyRecord(Hashtable result)
    {
        //지난 주 - 순위, 점수, 칭호
        Hashtable myRecord = (Hashtable)result["myRecord"];

        // With no record, last week shows '-' for the rank and 0 for the score, and every total
        // below defaults to 0.
        if( myRecord == null )
        {
            labelLastWeekRank.text = Localization.instance.Get("UI_LABEL_RANKING") + " : " + "-";
            labelLastWeekScore.text = Localization.instance.Get("UI_LABEL_RANKINGPOINT") + " : " + "0";
            //칭호는 0 일때 None, 아닐때 현재 수치를 읽어서 설정
            labelLastWeekTitle.text = Localization.instance.Get("UI_LABEL_ARENATITLE") + Localization.instance.Get("ARENA_" + EArenaTitle.None.ToString());
            
        }
        else
        {
            // Record fields arrive as strings and go through int.Parse, which throws on
            // non-numeric text; the flag is then left unset, so the next enable requests the
            // record again.
            int lastArenaRank = int.Parse((string)myRecord["lastArenaRank"]);
            int lastArenaPoint = int.Parse((string)myRecord["lastArenaPoint"]);
            int lastArenaTitle = int.Parse((string)myRecord["lastArenaTitle"]);

            // With 0 points the rank shows '-' whatever lastArenaRank holds.
            if (lastArenaPoint == 0)
            {
                labelLastWeekRank.text = Localization.instance.Get("UI_LABEL_RANKING") + " : " + "-";
                labelLastWeekScore.text = Localization.instance.Get("UI_LABEL_RANKINGPOINT") + " : " + "0";
            }
            else
            {
                labelLastWeekRank.text = Localization.instance.Get("UI_LABEL_RANKING") + " : " + addOrdinalNumberSuffix(lastArenaRank);
                labelLastWeekScore.text = Localization.instance.Get("UI_LABEL_RANKINGPOINT") + " : " + lastArenaPoint.ToString();
            }
            //칭호는 0 일때 None, 아닐때 현재 수치를 읽어서 설정
            labelLastWeekTitle.text = Localization.instance.Get("UI_LABEL_ARENATITLE") + " : " + Localization.instance.Get("ARENA_" + ((EArenaTitle)lastArenaTitle).ToString());
        }

        // 역대 기록 - 승리 수, 경기 등
        int totalWin = myRecord == null ? 0 : int.Parse((string)myRecord["totalWin"]);
        int totalMatchCount = myRecord == null ? 0 : int.Parse((string)myRecord["totalMatchCount"]);
        int totalDefence = myRecord == null ? 0 : int.Parse((string)myRecord["totalDefence"]);
        int totalArenaPoint = myRecord == null ? 0 : int.Parse((string)myRecord["totalArenaPoint"] );

        int bestArenaRank = myRecord == null ? 0 : int.Parse((string)myRecord["bestArenaRank"]);
        int bestArenaPoint = myRecord == null ? 0 : int.Parse((string)myRecord["bestArenaPoint"]);
        int bestConsecutiveWin = myRecord == null ? 0 : int.Parse((string)myRecord["bestConsecutiveWin"]);
        int bestConsecutiveLose = myRecord == null ? 0 : int.Parse((string)myRecord["bestConsecutiveLose"]);
        int bestArenaTitle = myRecord == null ? 0 : int.Parse((string)myRecord["bestArenaTitle"]);

        labeltotalMatchCount.text = totalMatchCount.ToString();
        labeltotalWin.text = totalWin.ToString();
        labeltotalDefense.text = totalDefence.ToString();
        // Losses are derived as matches minus wins, so 10 matches with 7 wins show 3 losses and a
        // rate of 70.00%; the rate shows 0% when no match was played, which avoids dividing by
        // zero.
        labeltotalLose.text = (totalMatchCount - totalWin).ToString();
        labelTotalRate.text = totalMatchCount != 0 ? (((totalWin * 100f) / totalMatchCount).ToString("N2") + "%") : "0%";
        
        labelBestRank.text = bestArenaRank.ToString();
        labelBestArenaPoint.text = bestArenaPoint.ToString();
        
        labelBestArenaTitle.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)bestArenaTitle).ToString());

        isSetArenaRecord = true;
    }
}
