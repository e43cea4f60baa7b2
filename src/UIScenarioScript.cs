/*
 * A portrait-script UI for scenarios. OnNextApplyScript either shows the current script line
 * directly or, when scenario actions are tied to that line, hides itself and hands the actions to
 * ScenarioRoot.PlayActions. PlayActions then calls Continue to show the line.
 */
using UnityEngine;

using LitJson;
using System.Collections.Generic;

public class UIScenarioScript : UIPortraitScript
{
    public Scenario scenario;

    void Awake()
    {
        UILabel[] labels = gameObject.transform.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel label in labels)
        {
            label.RefreshFont();

            if (label.localKey.Length <= 0)
            {
                continue;
            }
            string id = label.localKey.Trim();
            // If localization returns the key itself, the key is shown as the label text.
            string localName = Localization.Localize(id);
            if (!id.Equals(localName))
            {
                label.text = localName;
            }
            else
            {
                label.text = id;
            }
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Time.timeScale = 1;
    }

    public override bool OnNextApplyScript()
    {
        if (scriptList.Count <= currentScriptIndex)
        {
            return false;
        }

        List<ScenarioAction> actions = new List<ScenarioAction>();
        if (scenario != null)
        {
            for (int idx = 0, max = scenario.actions.Length; idx < max; ++idx)
            {
                if (scenario.actions[idx].index == currentScriptIndex)
                {
                    // For example, delay 0.5 gives -0.6, the value PlayActions counts up from
                    // zero.
                    scenario.actions[idx].accumulate = (scenario.actions[idx].delay + 0.1f) * -1;
                    actions.Add(scenario.actions[idx]);
                }
            }
        }

        if(actions.Count > 0)
        {
            gameObject.SetActive(false);
            // The coroutine runs on ScenarioRoot because this object was just deactivated. The
            // index is not advanced here, so Continue shows this same line afterwards.
            ScenarioRoot.Instance.StartCoroutine(ScenarioRoot.Instance.PlayActions(actions));
        }
        else
        {
            ApplyScript(scriptList[currentScriptIndex]);
            currentScriptIndex = currentScriptIndex + 1;
        }
        return true;
    }

    public void Continue()
    {
        if(currentScriptIndex < scriptList.Count)
        {
            gameObject.SetActive(true);
            ApplyScript(scriptList[currentScriptIndex]);
            currentScriptIndex = currentScriptIndex + 1;
        }
    }

}
