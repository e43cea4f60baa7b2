/*
 * Shows a reminder popup that points the player to a feature and takes them there. The static
 * Invoke methods broadcast OnShowRemind with a Type when a level-up or a package purchase
 * qualifies. Set fills the labels for that Type and remembers it. OnClickShow opens the matching
 * window, going to the lobby first when needed.
 */
using UnityEngine;

public class UIRemind : MonoBehaviour
{
    public enum Type
    {
        NationSkill,
        Equip,
        Character,
        CharacterSkill,
    }

    public UILabel labelTitle;
    public UILabel labelDesc;
    public UILabel labelBtn;

    private Type current;

    /// <summary>
    /// Fires only when the level crosses from 1–9 to 10 or more, e.g. 8 → 10 fires, while 10 → 11
    /// and 0 → 12 do not.
    /// </summary>
    public static void Invoke_LevelUp(int prev, int current)
    {
        if( prev > 0 && prev < 10 && current > 9)
        {
            Messenger<Type>.Broadcast("OnShowRemind", Type.NationSkill, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// Maps specific package IDs to a reminder type; any other ID broadcasts nothing.
    /// </summary>
    public static void Invoke_Package( uint id)
    {
        if (id == 1300062)
        {
            // 장비 열풍가능
            Messenger<Type>.Broadcast("OnShowRemind", Type.Equip, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else if (id == 1300030 || id == 1300031 || id == 1300032 || id == 1300034 || id == 1300063)
        {
            // 캐릭터 열풍 가능
            Messenger<Type>.Broadcast("OnShowRemind", Type.Character, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else if (id == 1300035 || id == 1300059)
        {
            // 스킬 열풍 가능
            Messenger<Type>.Broadcast("OnShowRemind", Type.CharacterSkill, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

	void Start () {
	
	}

	void Update () {
	
	}

    /// <summary>
    /// Localization keys are built from the enum name, e.g. Equip reads
    /// "UI_LABEL_REMIND_TITLE_Equip"; only NationSkill gets its own button label.
    /// </summary>
    public void Set(Type type)
    {
        labelTitle.text = Localization.instance.Get("UI_LABEL_REMIND_TITLE_" + type.ToString());
        labelDesc.text = Localization.instance.Get("UI_LABEL_REMIND_DESC_" + type.ToString());
        labelBtn.text = (type == Type.NationSkill) ? Localization.instance.Get("UI_LABEL_GO_NATION_SKILL") : Localization.instance.Get("UI_LABEL_GO_UNIT");
        current = type;
    }

    void OnClickShow(GameObject go)
    {
        // Outside the lobby, the target window is reserved to open together with LobbyMain after
        // the scene change. Inside the lobby it is shown only if it is not already visible. The
        // reminder closes in every case.
        string popupName = (current == Type.NationSkill) ? "NationSkillInfo" : "Unit";
        if (SceneManager.Instance.IsLobby() == false)
        {
            UIWindowManager.Instance.AddReservedEnableUIWindow(new string[] { "LobbyMain", popupName} );
            SceneManager.Instance.ChangeScene("04.Lobby", true);
        }else if( UIWindowManager.Instance.IsShow( popupName) == false)
        {
            UIWindowManager.Instance.OnShowUIWindow(popupName, true);
        }
        gameObject.SetActive(false);
    }
}
