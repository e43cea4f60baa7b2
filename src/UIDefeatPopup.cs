using UnityEngine;

public class UIDefeatPopup : MonoBehaviour
{
    public XSUIState state;
    protected int index;

    /// <summary>
    /// The stored index picks a state named "0", "1", and so on; OnQuickMove uses the same index to
    /// pick a destination.
    /// </summary>
    private void OnEnable()
    {
        index = SettingPrefs.Instance.DEFEAT_POPUP_INDEX;
        state.SetActive(index.ToString());
    }

    private void OnDisable()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    // called when the confirm button is pressed
    private void OnConfirm(GameObject go)
    {
        gameObject.SetActive(false);
    }

    // called when the quickmove button is pressed
    private void OnQuickMove(GameObject go)
    {
        Debug.LogError(index);
        // From the lobby nothing is queued and the popup just closes; elsewhere the windows are
        // queued before the scene change so they open on arrival.
        if (SceneManager.Instance.CurrentSceneName.Contains("04.Lobby") == false)
        {
            // gold or jewel -> shop
            if (index == 0)
            {
                UIWindowManager.Instance.AddReservedEnableUIWindow(new string[]{"LobbyMain",
                                                                                "Shop"});
            }
            // cost -> unit
            else if (index == 1 || index == 2)
            {
                UIWindowManager.Instance.AddReservedEnableUIWindow(new string[]{"LobbyMain",
                                                                                "Unit"});
            }
            // cp -> nationskillinfo
            else
            {
                UIWindowManager.Instance.AddReservedEnableUIWindow(new string[]{"LobbyMain",
                                                                                "NationSkillInfo"});
            }

            SceneManager.Instance.ChangeScene("04.Lobby", true);
        }
        gameObject.SetActive(false);
    }

}
