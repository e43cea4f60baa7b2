/*
 * Sets one label's alpha from the shared UICommon.effectAlpha every frame, keeping the RGB of col.
 * On starts an appear phase that leaves the label's colour unchanged until effectAlpha reaches
 * 0.98, after which it follows the value. Off disables the component, so the last colour stays.
 */
using UnityEngine;

public class UILabelAlpha : MonoBehaviour
{


    public UILabel label;
    string buf;
    private bool isAppear;


    public Color col = Color.white;

    // 라벨 컴포넌트에 추가해서 사용합니다. 라벨의 알파값을 UICommon.effectAlpha에 맞춘다
    
    
    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {
        if (label != null)
        {
            if (isAppear)
            {
                if (UICommon.effectAlpha >= 0.98f)
                {
                    isAppear = false;
                    col.a = UICommon.effectAlpha;
                    label.color = col;
                }
            }
            else
            {
                col.a = UICommon.effectAlpha;
                label.color = col;
            }
        }
    }

    void OnEnable()
    {
        // Takes the first UILabel on this object or its children, including inactive ones. If none
        // is found, the previous label is kept.
        UILabel[] labels = GetComponentsInChildren<UILabel>(true);
        if (labels.Length > 0) 
            label = labels[0];
    }

    public void Off()
    {
        if (enabled == true)
        {
            enabled = false;
        }
    }

    public void On()
    {
        if (enabled == false)
        {
            if (label != null)
            {
                isAppear = true;
            }

            enabled = true;
        }
    }
}
