/*
 * Fetches a server configuration XML at startup, parses it into the shared configInfos instance
 * read by the state coroutines, and starts the Facebook SDK. The maintenance state awaits
 * DownloadConfig and then reads configInfos, so configInfos must already exist when the download
 * runs; Start creates it.
 */
using System;
using System.Xml;
using System.Collections;
using UnityEngine;
public partial class Intro : FSM<Intro.State>
{
    private void OnReadyIntro()
    {
        isReady = true;
    }

    /// <summary>
    /// Defaults remain when a download fails, so maintenance stays -1, which the maintenance state
    /// treats as a failed update check.
    /// </summary>
    private class ConfigInfos
    {
        public int maintenance = -1;		// 0 - 정상 / 1 - 점검
        public string time = "00:00~00:00";	// HH:mm~HH:mm
        public int branchCode = 0;			// 지점 코드
        public int serverID = 0;			// 서버 고유 ID
        public string ip = string.Empty;	// 게임서버접속할 도메인 주소
        public int server_maintenance = 0;	// 0 - 정상 / 1 - 점검
    }

    /// <summary>
    /// Only the first branch under server_list and the first server inside it are read.
    /// Convert.ToInt16 limits each numeric value to -32768..32767 before it is widened to int.
    /// </summary>
    private void GetConfigInfosFromXml(string xml)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xml.Trim());

        XmlNode rootNode = xmlDoc.SelectSingleNode("config");
        configInfos.maintenance = Convert.ToInt16(rootNode.SelectSingleNode("maintenance").InnerText);
        configInfos.time = rootNode.SelectSingleNode("time").InnerText;

        XmlNode serverListNode = rootNode.SelectSingleNode("server_list/branch");
        configInfos.branchCode = Convert.ToInt16(serverListNode.Attributes.GetNamedItem("code").Value);

        XmlNode serverNode = serverListNode.SelectSingleNode("server");
        configInfos.serverID = Convert.ToInt16(serverNode.Attributes.GetNamedItem("id").Value);
        configInfos.ip = serverNode.SelectSingleNode("ip").InnerText;
        configInfos.server_maintenance = Convert.ToInt16(serverNode.SelectSingleNode("server_maintenance").InnerText);
    }

    private IEnumerator DownloadConfig(string url)
    {
        // The random query value makes each request URL differ, e.g. url?random=4821.
        WWW www = new WWW(url + "?random=" + UnityEngine.Random.Range(0, 10000000));
        yield return www;

        if (www.error == null)
        {
            Debug.Log("Loaded following XML " + www.text);
            GetConfigInfosFromXml(www.text);
        }
        else
        {
            Debug.Log("ERROR: " + www.error);
        }
    }

    private ConfigInfos configInfos = null;

    // facebook
    private void CallFBInit()
    {
        FB.Init(this.OnInitComplete, this.OnHideUnity, null);
    }

    private void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        FB.ActivateApp();
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }
}
