/*
 * Child activation and destruction loops. DestroyAllChild always destroys through
 * NGUITools.DestroyImmediate, in the editor and in builds alike.
 */
using UnityEngine;

public class NGUIHelper
{
    public static void ActiveAllChild(GameObject parent, bool enable)
    {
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
            // Runs backwards so the indices stay valid as each child is detached.
            for (int i = childs - 1; i >= 0; --i)
            {
                GameObject child = parent.transform.GetChild(i).gameObject;
                child.transform.parent = null;
                NGUITools.DestroyImmediate(child);
                child = null;
            }
        }
    }
}
