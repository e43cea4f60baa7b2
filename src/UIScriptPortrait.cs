/*
 * Plays a two-portrait dialogue one line per click. Set looks up the localized text for a script
 * ID and splits it on ';' into entries. It then hides both portraits and applies the first entry.
 * Each click advances to the next entry through OnClickNextScript. After the last entry it
 * disables the object and passes the script ID to callbackScriptEnd. While the object is enabled,
 * Time.timeScale is held at 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIScriptPortrait : MonoBehaviour
{
    public class PortraitScript
    {
        public string state;
        public string contents;
        public bool shout;
        public bool isLeft;
        public ENation nation;
    }

    public delegate void ScriptEndEventFunction(string id);
    public ScriptEndEventFunction callbackScriptEnd;
    /// <summary>
    /// Receives the index of the entry about to be shown, before its bounds check, so it also fires
    /// once with an index equal to the entry count when the script ends.
    /// </summary>
    public delegate void ScriptClickEventFunction(int index);
    public ScriptClickEventFunction callbackClick;

    protected string scriptID;

    public GameObject[] goPortrait;
    
    public XSUIState[] portraitState;
    public XSUIState[] activeState;
    public XSUIState[] talkState;
    public GameObject goBackground;

    protected float nextScriptTime;
    protected int currentScriptIndex;

    [HideInInspector] public List<string> scriptList = new List<string>();

    void Start()
    {
    }

    void Update()
    {
    }



    public void Set(string scriptID, bool background = true)
    {
        scriptList.Clear();
        // Empty pieces are dropped, so ";;" or a trailing ';' adds no blank entry.
        string[] split = DatabaseHelper.OnLocalization(scriptID).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (GameObject item in goPortrait)
        {
            item.SetActive(false);
        }

        foreach (string result in split)
        {
            scriptList.Add(result);
        }

        nextScriptTime = 0;
        currentScriptIndex = 0;

        this.scriptID = scriptID;

        OnNextApplyScript();
        if (goBackground != null) goBackground.SetActive(background);
    }

    private bool OnNextApplyScript()
    {
        if (callbackClick != null) callbackClick(currentScriptIndex);

        // Returns false once every entry has been shown; the caller then closes the dialogue.
        if (scriptList.Count <= currentScriptIndex) return false;

        ApplyScript(scriptList[currentScriptIndex]);
        currentScriptIndex++;

        return true;
    }

    private void ChangePortraitActive(int isLeft, bool isActive)
    {
        // Portraits not yet shown in the hierarchy are left untouched, so only the first speaker's
        // side appears at the start.
        if (goPortrait[isLeft].activeInHierarchy == false) return;
        if (isActive == true)
        {
            activeState[isLeft].SetActive("Active");
            talkState[isLeft].gameObject.SetActive(true);
        }
        else
        {
            activeState[isLeft].SetActive("Deactive");
            talkState[isLeft].gameObject.SetActive(false);
        }
    }

    private void ApplyScript(string script)
    {
        // An entry looks like "R_Character:!Hello"; the speaker is "R_Character" and the text
        // "!Hello". Any text after a second ':' lands in a later piece and is not shown.
        string[] scriptSplit = script.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        string targetString = scriptSplit[0];

        string[] targetSplit = targetString.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

        int isLeft = 0;
        // Any side other than "R" maps to index 0 (left); "R" maps to index 1 (right).
        if (targetSplit[0].Trim() == "R") isLeft = 1;
        goPortrait[isLeft].SetActive(true);

        // The speaker is highlighted and its talk bubble shown, while the other side is dimmed and
        // its bubble hidden.
        ChangePortraitActive(isLeft, true);
        ChangePortraitActive(isLeft == 0 ? 1 : 0, false);

        // The portrait name selects the portrait state directly, except "Character", which maps to
        // the "Yom" state.
        portraitState[isLeft].SetActive(targetSplit[1] == "Character" ? "Yom" : targetSplit[1]);

        GameObject fState = talkState[isLeft].SetActive("Normal");

        // A leading '!' switches to the Shout bubble and is stripped. "!Stop" is shown as "Stop"
        // in Shout style.
        if (scriptSplit[1][0] == '!')
        {
            scriptSplit[1] = scriptSplit[1].Remove(0, 1);
            fState = talkState[isLeft].SetActive("Shout");
        }

        UILabel label = GameObjectHelper.Search(fState.transform, "labelScript").GetComponent<UILabel>();
        label.text = scriptSplit[1];
    }

    private void OnClickNextScript(GameObject go)
    {
        if (!OnNextApplyScript())
        {
            gameObject.SetActive(false);
            if (callbackScriptEnd != null)
                callbackScriptEnd(scriptID);
        }
    }

    void OnEnable()
    {
        // Pauses game time while the dialogue is open; OnDisable sets it back to 1, not to any
        // earlier value.
        Time.timeScale = 0;
    }

    void OnDisable()
    {
        Time.timeScale = 1;
    }
}
