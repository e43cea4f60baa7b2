/*
 * Static helpers for Unity scene hierarchies: they find a transform by name, switch or destroy
 * direct children, set layers, delay activation by a frame, make effect and UI components ignore
 * the time scale, collect tagged objects and copy a component's fields by reflection. The methods
 * share no state. SetActiveEndOfFrame is an iterator, so it does nothing until a MonoBehaviour
 * starts it as a coroutine.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

public static class GameObjectHelper
{
    /// <summary>
    /// Depth-first, pre-order search: the node itself is tested before its children, and children
    /// are tried in index order. A null target or no match anywhere gives null.
    /// </summary>
    public static Transform Search(this Transform target, string name)
    {
        if (target == null) return null;
        if (target.name == name) return target;

        for (int i = 0; i < target.childCount; ++i)
        {
            Transform result = target.GetChild(i).Search(name);
            if (result != null)
                return result;
        }
        return null;
    }

    public static void ActiveAllChild(GameObject parent, bool enable)
    {
        // Only direct children are switched; grandchildren keep their own active flags.
        int childs = parent.transform.GetChildCount();
        if (childs > 0)
        {
            for (int i = 0; i < childs; ++i)
            {
                GameObject child = parent.transform.GetChild(i).gameObject;
                child.SetActive(enable);
            }
        }
    }

    public static void DestroyAllChild(GameObject parent)
    {
        int childs = parent.transform.GetChildCount();
        if (childs > 0)
        {
            // Runs backwards because each child is detached below, which shifts the indices of the
            // siblings after it. Detaching also drops the child from childCount at once, although
            // Destroy itself is deferred.
            for (int i = childs - 1; i >= 0; --i)
            {
                GameObject child = parent.transform.GetChild(i).gameObject;
                child.transform.parent = null;
                // Application.isEditor is also true in play mode inside the editor, so
                // DestroyImmediate is used there as well.
                if (Application.isEditor == true)
                    Object.DestroyImmediate(child);
                else
                    Object.Destroy(child);
                child = null;
            }
        }
    }

    public static void ChangeLayersRecursively(GameObject go, string name)
    {
        // The array holds go's own transform along with every descendant.
        Transform[] trans = go.GetComponentsInChildren<Transform>(true);       // include inactive objects

        foreach (Transform t in trans)
        {
            t.gameObject.layer = LayerMask.NameToLayer(name);
        }
    }

    public static IEnumerator SetActiveEndOfFrame(GameObject go, bool active)
    {
        yield return new WaitForEndOfFrame();
        go.SetActive(active);
    }
    #region GameSpeed

    public static void SetIgnoreTimeScaleParticle(Transform t, bool ignore)
    {
        // The IgnoreTimeScaleParticle component is looked up only on t itself and added only when
        // t has a ParticleSystem. The tweeners, generators and sprite animations come from the
        // whole subtree, inactive ones included.
        IgnoreTimeScaleParticle findIgnoreTimeScaleParticle = t.GetComponent<IgnoreTimeScaleParticle>();
        UITweener[] findTweeners = t.GetComponentsInChildren<UITweener>(true);
        PrefabGenerator_OnActive[] findGenerators = t.GetComponentsInChildren<PrefabGenerator_OnActive>(true);
        UISpriteAnimation[] findSpriteAnimations = t.GetComponentsInChildren<UISpriteAnimation>(true);
        XSAnimationSpriteSheet[] findXSAnimationSpritesheets = t.GetComponentsInChildren<XSAnimationSpriteSheet>(true);

        ParticleSystem findPS = t.GetComponent<ParticleSystem>();

        if (ignore)
        {
            if (findIgnoreTimeScaleParticle == null)
            {
                if (findPS != null)
                {
                    t.gameObject.AddComponent<IgnoreTimeScaleParticle>();
                }
            }
        }
        else
        {
            if (findIgnoreTimeScaleParticle != null)
            {
                GameObject.Destroy(findIgnoreTimeScaleParticle);
            }
        }

        for (int i = 0; i < findTweeners.Length; ++i)
            findTweeners[i].ignoreTimeScale = ignore;

        foreach (PrefabGenerator_OnActive generator in findGenerators)
            generator.ignoreTimeScale = ignore;

        foreach (UISpriteAnimation ani in findSpriteAnimations)
            ani.ignoreTimeScale = ignore;

        foreach (XSAnimationSpriteSheet ani in findXSAnimationSpritesheets)
            ani.ignoreTimeScale = ignore;
    }

    public static List<GameObject> FindGameObjectsWithTag(string tag, bool bOnlyRoot = false)
    {
        // FindObjectsOfTypeAll also returns inactive objects and loaded assets such as prefabs.
        GameObject[] gos = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
        List<GameObject> result = new List<GameObject>();
        foreach (GameObject go in gos)
        {
            if (bOnlyRoot && go.transform.parent != null)
                continue;

            // This is an equality test, so only flags exactly equal to one of these two values are
            // skipped.
            if (go.hideFlags == HideFlags.NotEditable || go.hideFlags == HideFlags.HideAndDontSave)
                continue;

            if (!go.CompareTag(tag))
                continue;

            result.Add(go);
        }

        return result;
    }
    #endregion

    public static T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        // The runtime type is used, so a subclass is copied as that subclass. GetFields() yields
        // public fields only, so properties and non-public fields keep the new component's
        // defaults.
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy as T;
    }
}
