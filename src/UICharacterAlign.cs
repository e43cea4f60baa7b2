/*
 * Sort-order picker for the character list. Buttons named "btnAlign" plus a sort key choose that
 * key: clicking the active key flips between its Up and Down values, while clicking another key
 * picks that key with the direction opposite to the current one. SelectAlign moves the shared
 * ButtonState marker onto the chosen button and shows its up or down look. OnEnable restores the
 * saved order, and each click broadcasts the new order and saves it.
 */
using UnityEngine;
using System;


public class UICharacterAlign : UIManager
{
    public override void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
        SelectAlign(SettingPrefs.Instance.CharacterListAlign);
    }

    void OnDisable()
    {
    }

    void OnClickAlign(GameObject go)
    {
        string align = go.name.Replace("btnAlign", string.Empty);

        ECharacterListAlign charAlign = SettingPrefs.Instance.CharacterListAlign;
        if(charAlign.ToString().Contains(align))
        {
            if (charAlign.ToString().Contains("Up")) {
                // Stepping by 1 assumes each key's Up and Down values are next to each other in
                // the enum, with Up first.
                charAlign = charAlign + 1;
            } else {
                charAlign = charAlign - 1;
            }
        }
        else
        {
            Array values = Enum.GetValues(typeof(ECharacterListAlign));
            foreach (ECharacterListAlign value in values) 
            {
                // Example: if the current order is an Up value of key A and key B is clicked, the
                // search looks for B's Down value; from a Down value it looks for B's Up value.
                if (value.ToString().Contains(align.ToString() + (!charAlign.ToString().Contains("Up") ? "Up" : "Down"))) 
                {
                    charAlign = value;
                    break;
                }
            }
        }

        SelectAlign(charAlign);
        Messenger<ECharacterListAlign>.Broadcast("OnRefreshInventoryList", charAlign, MessengerMode.DONT_REQUIRE_LISTENER);
        // Listeners get the new order before it is saved to the settings.
        SettingPrefs.Instance.CharacterListAlign = charAlign;
    }

    void SelectAlign(ECharacterListAlign charAlign)
    {
        string align = charAlign.ToString();

        bool bUp = false;
        if (align.Contains("Up")) {
            bUp = true;
        }
        align = align.Replace("Up", string.Empty);
        align = align.Replace("Down", string.Empty);

        // The button name is the enum name with Up and Down removed, so each sort key needs a
        // matching button named for it.
        GameObject goButton = GetButton("Align" + align);

        GameObject goState = GetControlGameObject("ButtonState");
        goState.transform.localPosition = goButton.transform.localPosition;

        XSUIState state = goState.GetComponent<XSUIState>();

        if (bUp) {
            state.SetActive("UpState");
        } else {
            state.SetActive("DownState");
        }
    }
}
