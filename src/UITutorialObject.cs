/*
 * Marks a UI object that takes part in the tutorial. While either tutorial phase is incomplete it
 * turns off drag panel contents, and it pulses its scale when a heartbeat message names it. A
 * click forwards MoveNextStep to the receiver once, then drops the receiver and turns dragging
 * back on. The completion broadcast also turns dragging on and ends the pulse.
 */
using UnityEngine;
using System.Collections;

public class UITutorialObject : MonoBehaviour
{
    public GameObject receiver;
    public UIDragPanelContents dragContents;
    private bool isHeartbeat;
    
    void Start()
    {
        
    }

    void OnEnable()
    {
        // Dragging is disabled while the base tutorial or the extension points are incomplete.
        // dragContents is fetched only in this branch; the else branch uses whatever is already
        // assigned.
        if ((Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial) 
            || (Root.Instance.tutorialUIManager != null && !Root.Instance.tutorialUIManager.isCompleteExtensionTutorial))
        {
            dragContents = GetComponent<UIDragPanelContents>();
            if (dragContents != null)
            {
                dragContents.enabled = false;
            }
        }
        else
        {
            if (dragContents != null)
            {
                dragContents.enabled = true;
            }
        }

        Messenger.AddListener("OnCompleteTutorial", CompleteTutorial);
        Messenger<string>.AddListener("OnHeartbeatTutorialObject", HeartbeatTutorialObject);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("OnCompleteTutorial", CompleteTutorial);
        Messenger<string>.RemoveListener("OnHeartbeatTutorialObject", HeartbeatTutorialObject);

        StopCoroutine(Heartbeat());
        isHeartbeat = false;
    }

    //# Messenger Function ------------------------------------------

    void CompleteTutorial()
    {
        if (dragContents != null)
        {
            dragContents.enabled = true;
        }
        isHeartbeat = false;
    }

    IEnumerator Heartbeat()
    {
        Vector3 origin = this.transform.localScale;

        float realTimeStartUp = Time.realtimeSinceStartup;
        // The phase starts at 0.25 and wraps to 0 once it passes 1 second of real time. The scale
        // factor is Lerp(0.8, 1.2, sin(π·t)): t 0.25 gives about 1.083, t 0.5 gives 1.2, and t 0
        // or 1 gives 0.8.
        float accumulateTime = 0.25f;
        while (isHeartbeat)
        {
            accumulateTime += Time.realtimeSinceStartup - realTimeStartUp;
            if (accumulateTime > 1.0f)
            {
                accumulateTime = 0.0f;
            }
            float ratio = Mathf.Lerp(0.8f, 1.2f, Mathf.Sin(Mathf.PI * accumulateTime));
            Vector3 temp = origin;
            temp.x = temp.x * ratio;
            temp.y = temp.y * ratio;
            this.transform.localScale = temp;
            realTimeStartUp = Time.realtimeSinceStartup;
            yield return null;
        }
        // The starting scale is restored once isHeartbeat is cleared.
        this.transform.localScale = origin;
    }

    void HeartbeatTutorialObject(string name)
    {
        // Only the named object starts pulsing. Every other listener clears its flag, which ends
        // its own pulse loop.
        if (gameObject.name == name)
        {
            if (!isHeartbeat)
            {
                isHeartbeat = true;
                StartCoroutine(Heartbeat());
            }
            return;
        }
        isHeartbeat = false;
    }

    void Update()
    {
        
    }

    void OnClick()
    {
        if (receiver != null)
        {
            receiver.SendMessage("MoveNextStep", SendMessageOptions.DontRequireReceiver);
            // The receiver is cleared, so later clicks send nothing.
            receiver = null;

            if (dragContents != null)
            {
                dragContents.enabled = true;
            }
        }
    }
}
