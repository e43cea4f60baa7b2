using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[AddComponentMenu("Renvanix/UI/UIManager")]
public class UIManager : MonoBehaviour
{
    
    /// <summary>
    /// Object that receives every auto-registered message; left null until Awake or a caller
    /// assigns it.
    /// </summary>
    private GameObject listener = null;
    /// <summary>
    /// When false, Refresh still relocalizes labels but wires no control to the listener.
    /// </summary>
    public bool isRegListener = true;
    public GameObject Listener
    {
        get{ return listener; }
        // Assigning runs Refresh at once, so changing the listener rewires every child control to
        // the new target.
        set{ 
            listener = value;
            Refresh();
        }
    }
    public virtual void Awake()
    {
        // DONT_REQUIRE_LISTENER lets the broadcast go out even when nothing has subscribed to
        // "OnRegUIManager" yet.
        Messenger<UIManager, string>.Broadcast("OnRegUIManager", this, gameObject.name, MessengerMode.DONT_REQUIRE_LISTENER);
        // If no listener has been assigned, the window itself becomes the listener, and the setter
        // performs the first Refresh.
        if (Listener == null) 
            Listener = this.gameObject; 
    }
    // Use this for initialization
    public void Start() { }
    // Update is called once per frame
    public virtual void Update() { }
    void OnEnable()
    {
	}
	
	void OnDisable()
	{
	}

    //抓UI Camer
    public Camera GetUICamera()
    {
        
        return this.GetComponentInChildren<Camera>();
    }

    //Refresh
    public void Refresh()
    {
        // Assigning Listener runs Refresh, so a null listener here triggers a nested Refresh
        // before this one continues.
        if (Listener == null) 
            Listener = this.gameObject;
        // Labels are refreshed even when isRegListener is false; only the wiring below depends on
        // it.
        RefreshLabels();
        if (Listener != null  && isRegListener)
        {
            RegButtonsListener();
            RegCheckboxsListener();
            RegTweenListener();
            RegTweenButtonsListener();
            RegSliderListener();
            RegActivateListener();
            RegXSUICenterOnChildListener();
        }
    }

    //刷新文字
    public void RefreshLabels()
    {
        // Passing true includes inactive children, so hidden panels are localized as well.
        UILabel[] labels = gameObject.transform.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel lb in labels)
        {
            lb.RefreshFont();
            // Only labels with a localization key are rewritten; the text of the others is kept
            // after the font refresh.
            if (lb.localKey.Length > 0)
            {
                string key = lb.localKey.Trim();
                string text = Localization.Localize(key);
                // Localize returning the key unchanged is treated as "no translation", and the
                // trimmed key is shown instead.
                if (!key.Equals(text)) lb.text = text;
                else lb.text = key;
            }
        }
    }

    public void InputLabelTextByKey(UILabel lb , string key)
    {
        string text = Localization.Localize(key);
        // Unlike RefreshLabels, a missing translation leaves the label's current text in place.
        if (!key.Equals(text)) lb.text = text;
    }

   //監聽按鈕
    void RegButtonsListener()
    {
        if (Listener == null) return;
        UIButtonMessage[] btns = gameObject.transform.GetComponentsInChildren<UIButtonMessage>(true);
        foreach (UIButtonMessage btn in btns)
        {
            // Each Reg method skips controls flagged doNotAutoRegister, with the slider pass as
            // the one exception.
            if (btn.doNotAutoRegister) continue;
            
            // The target is always overwritten with the listener, but a handler name already set
            // in the inspector is kept.
            btn.target = Listener;
            if (btn.functionName.Length <= 0)
            {
                string objName = btn.gameObject.name.Trim();
                // The name is the trigger's enum name followed by StringHelper.UpperStartString of
                // the trimmed object name.
                btn.functionName = btn.trigger.ToString() + StringHelper.UpperStartString(objName);
            }
        }
    }
    
    void RegCheckboxsListener()
    {
        if (Listener == null) return;
        UICheckbox[] checkboxs = gameObject.transform.GetComponentsInChildren<UICheckbox>(true);
        foreach(UICheckbox checkbox in checkboxs)
        {
            if (checkbox.doNotAutoRegister) continue;
            
            // Both receiver and function name are overwritten on every Refresh, so the name is
            // always "OnCheck" plus the transformed object name.
            checkbox.eventReceiver = Listener;
            {
                string objName =checkbox.gameObject.name.Trim();
                checkbox.functionName = "OnCheck" + StringHelper.UpperStartString(objName);
            }
        }
    }
   
    void RegTweenButtonsListener()
    {
        if (Listener == null) return;
        UIButtonTween[] btns = gameObject.transform.GetComponentsInChildren<UIButtonTween>(true);
        foreach (UIButtonTween btn in btns)
        {
            if (btn.doNotAutoRegister) continue;
            // Only click-triggered tweens that have no receiver yet are wired, so manual wiring is
            // kept.
            if (btn.trigger != UIButtonTween.Trigger.OnClick) continue;
            if (btn.eventReceiver != null) continue;
            btn.eventReceiver = Listener;
            // A null callWhenFinished is left alone; only an empty one gets a generated name.
            if (btn.callWhenFinished != null && btn.callWhenFinished.Length <= 0)
            {
                string objName = btn.gameObject.name.Trim();
                // The first three characters are dropped. For example, "btnPlay" becomes
                // "OnClickTweenPlay". Names of three characters or fewer keep the empty callback.
                if (objName.Length > 3) btn.callWhenFinished = "OnClickTween" + objName.Remove(0, 3);
            }
        }
    }

    void RegXSUICenterOnChildListener()
    {
        if (Listener == null) return;
        XSUICenterOnChild[] scs = gameObject.transform.GetComponentsInChildren<XSUICenterOnChild>(true);
        foreach(XSUICenterOnChild sc in scs)
        {
            if (sc.doNotAutoRegister) continue;
            Debug.Log("RegXSUICenterOnChildListener()");
            sc.target = Listener;
            string objName = sc.gameObject.name.Trim();
            // "list" is removed wherever it appears in the raw name. For example, "listItems"
            // yields the handler "OnFinishedDragItems".
            objName = sc.gameObject.name.Replace("list", string.Empty);
            sc.functionName = "OnFinishedDrag" + objName;
        }
    }

    void RegTweenListener()
    {
        if (Listener == null) return;
        UITweener[] tweens = gameObject.transform.GetComponentsInChildren<UITweener>(true);
        foreach (UITweener tween in tweens)
        {
            if (tween.doNotAutoRegister) continue;
            if (tween.eventReceiver != null) continue;
            // Tweens whose callWhenFinished is null are not given a receiver at all.
            if (tween.callWhenFinished == null) continue;
            if (tween.callWhenFinished.Length <= 0)
            {
                string objName = tween.gameObject.name.Trim();
                // For example, a tween on "panelTop" calls "OnFinishedTweenpanelTop"; the case of
                // the name is kept.
                tween.callWhenFinished = "OnFinishedTween" + objName;
            }
            tween.eventReceiver = Listener;
        }
    }
    void RegSliderListener()
    {
        if (Listener == null) return;
        UISlider[] sliders = gameObject.transform.GetComponentsInChildren<UISlider>(true);
        foreach (UISlider slider in sliders)
        {
            // Sliders have no doNotAutoRegister check; only an existing receiver stops the
            // assignment.
            if (slider.eventReceiver != null) continue;
            slider.eventReceiver = Listener;
        }
    }

    void RegActivateListener()
    {
        if (Listener == null) return;
        UIButtonActivateMessage[] actives = gameObject.transform.GetComponentsInChildren<UIButtonActivateMessage>(true);
        foreach (UIButtonActivateMessage active in actives)
        {
            if (active.doNotAutoRegister) continue;
            // An existing target is kept, and only an empty function name is defaulted by the
            // enable/disable flag.
            if (active.target == null) active.target = Listener;
            if (active.functionName.Length <= 0)
            {
                if (active.isEnableMessage) active.functionName = "OnEnableUI";
                else active.functionName = "OnDisableUI";
            }
        }
    }

    public T GetControlComponent<T>(string name, GameObject parent = null) where T : Component
    {
        Transform tran = null;
        // With no parent the search starts at this window. A null result means nothing was found
        // by that name, and GetComponent may still return null.
        if (parent == null)
            tran = GameObjectHelper.Search(gameObject.transform, name);
        else
            tran = GameObjectHelper.Search(parent.transform, name);
        if (tran == null) return null;
        return tran.gameObject.GetComponent<T>();
    }

    public GameObject GetControlGameObject(string name, GameObject parent = null)
    {
        Transform tran = null;
        if (parent == null)
            tran = GameObjectHelper.Search(gameObject.transform, name);
        else
            tran = GameObjectHelper.Search(parent.transform, name);
        if (tran == null) return null;
        return tran.gameObject;
    }

    public UILabel GetLabel(string name, GameObject parent = null)
    {
        GameObject parentGO = gameObject;
        if (parent != null) parentGO = parent;
        UILabel[] ctrls = parentGO.transform.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel lb in ctrls)
        {
            // Contains rather than equality, so GetLabel("Name") also matches "labelNameTitle";
            // the first match in hierarchy order wins.
            if (lb.gameObject.name.Contains("label" + name)) return lb;
        }
        return null;
    }

    public GameObject GetButton(string name, GameObject parent = null)
    {
        GameObject parentGO = gameObject;
        if (parent != null) parentGO = parent;
        // Buttons are found through their BoxCollider, so a "btn" object without a collider is not
        // returned.
        BoxCollider[] ctrls = parentGO.transform.GetComponentsInChildren<BoxCollider>(true);
        foreach (BoxCollider bc in ctrls)
        {
            if (bc.gameObject.name.Contains("btn" + name)) return bc.gameObject;
        }

        return null;
    }

    public UISprite GetSprite(string name, GameObject parent = null)
    {
        GameObject parentGO = gameObject;
        if (parent != null) parentGO = parent;
        UISprite[] ctrls = parentGO.transform.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite s in ctrls)
        {
            if (s.gameObject.name.Contains("img" + name)) return s;
        }
        return null;
    }

    public UIGrid GetGrid(string name, GameObject parent = null)
    {
        GameObject parentGO = gameObject;
        if (parent != null) parentGO = parent;
        UIGrid[] ctrls = parentGO.transform.GetComponentsInChildren<UIGrid>(true);
        foreach (UIGrid grid in ctrls)
        {
            if (grid.gameObject.name.Contains("list" + name)) return grid;
        }
        return null;
    }

    public UISlider GetSlider(string name, GameObject parent = null)
    {
        GameObject parentGO = gameObject;
        if (parent != null) parentGO = parent;
        UISlider[] ctrls = parentGO.transform.GetComponentsInChildren<UISlider>(true);
        foreach (UISlider slider in ctrls)
        {
            if (slider.gameObject.name.Contains("slider" + name)) return slider;
        }
        return null;
    }

    public UICheckbox GetCheckbox(string name, GameObject parent = null)
    {
        GameObject parentGO = gameObject;
        if (parent != null) parentGO = parent;
        UICheckbox[] ctrls = parentGO.transform.GetComponentsInChildren<UICheckbox>(true);
        foreach (UICheckbox cb in ctrls)
        {
            // Checkboxes share the "btn" prefix with buttons.
            if (cb.gameObject.name.Contains("btn" + name)) return cb;
        }
        return null;
    }

    public UICheckbox[] GetCheckboxArray(string name, GameObject parent = null)
    {
        GameObject parentGO = gameObject;
        if (parent != null) parentGO = parent;
        UICheckbox[] ctrls = parentGO.transform.GetComponentsInChildren<UICheckbox>(true);
        // Returns every match rather than the first; the array is empty when none match.
        return ctrls.Where(cb => cb.gameObject.name.Contains("btn" + name)).ToArray();
    }

    public XSUIList GetXSUIList(string name, GameObject parent = null)
    {
        GameObject parentGO = gameObject;
        if (parent != null) parentGO = parent;
        XSUIList[] ctrls = parentGO.transform.GetComponentsInChildren<XSUIList>(true);
        foreach (XSUIList l in ctrls)
        {
            if (l.gameObject.name.Contains("list" + name)) return l;
        }
        return null;
    }

    public void EnableButtonsCollider(bool enabled, string name)
    {
        // Finds the named group under this window, then enables or disables every collider whose
        // object name contains "btn".
        GameObject go = GetControlGameObject(name, this.gameObject);
        BoxCollider[] bcs = go.GetComponentsInChildren<BoxCollider>(true);
        foreach (BoxCollider bc in bcs)
        {
            if (bc.gameObject.name.Contains("btn")) bc.enabled = enabled;
        }
    }

    //使用的AssetBundle
    public virtual HashSet<string> usingAssetBundles
    {
        get
        {
            // Returns null here; subclasses override it to report the bundles they use.
            return null;
        }
    }

    public static void SetColor(UIWidget dest, Color src)
    {
        // Only the RGB channels are copied, so the widget keeps its own alpha.
        Color col = dest.color;
        col.r = src.r;
        col.g = src.g;
        col.b = src.b;
        dest.color = col;
    }

    public static void CheckOn(UICheckbox checkbox, bool value = true)
    {
        if (checkbox != null)
        {
            bool prev = checkbox.optionCanBeNone;
            // optionCanBeNone is lifted just for the assignment so the new value, false included,
            // is applied, then the previous setting is restored.
            checkbox.optionCanBeNone = true;
            checkbox.isChecked = value;
            checkbox.optionCanBeNone = prev;
        }
    }

    public static UILabelAlpha BeginLabelAlpha(GameObject go, Color col)
    {
        UILabelAlpha la = go.GetComponent<UILabelAlpha>();
        // Both alpha helpers add a UILabelAlpha when the object lacks one, so the caller always
        // gets a component back.
        if (la == null) la = go.AddComponent<UILabelAlpha>();
        la.enabled = true;
        la.col = col;
        return la;
    }


    public static UILabelAlpha StopLabelAlpha(GameObject go, Color col)
    {
        UILabelAlpha la = go.GetComponent<UILabelAlpha>();
        if (la == null) la = go.AddComponent<UILabelAlpha>();
        la.enabled = false;
        // After the effect is stopped, the label is left at the given color.
        if (la.label != null) la.label.color = col;
        return la;
    }

    public enum LockStyle { Alpha, Gray }
    public static void Lock(GameObject go, bool isLock, LockStyle style = LockStyle.Alpha)
    {
        // The object is activated even when it is being locked, so a locked control stays visible.
        go.SetActive(true);
        BoxCollider bc = go.GetComponent<BoxCollider>();
        // Only the collider on the object itself is toggled; child colliders stay as they are.
        if (bc != null) bc.enabled = !isLock;
        if (style == LockStyle.Alpha)
        {
            UISprite[] sprites = go.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite s in sprites)
            {
                // Locked sprites fade to 0.42 alpha, and unlocking restores full alpha.
                s.alpha = (isLock) ? 0.42f : 1f;
            }
        }
        else if (style == LockStyle.Gray)
        {
            UISprite[] sprites = go.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite s in sprites)
            {
                // Gray style tints instead of fading; unlocking sets white, which replaces any
                // earlier sprite tint.
                s.color = (isLock) ? Color.gray : Color.white;
            }
        }
    }
}
