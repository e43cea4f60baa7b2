/*
 * Turns a wheel graphic to match the share of progress held by the WheelOfDestiny singleton, and
 * keeps the wheel hidden until that data has arrived. While enabled, the panel syncs right away if
 * data is already there and listens for the "SyncWheelOfDestiny" message; disabling it removes the
 * listener. The first sync snaps the wheel into place, and each later sync tweens it from its
 * current angle. A click asks the server for the rank and stores the reply on the singleton.
 */
using System.Collections;
using UnityEngine;

public class UIWheelOfDestiny : UIManager
{
	/// <summary>
	/// Static, so other code can see whether this panel is active; set on enable and cleared on
	/// disable.
	/// </summary>
	public static bool enable;
    
    public TweenRotation tw;

    void OnEnable()
	{
		enable = true;
        if (WheelOfDestiny.instance.isReceived)
        {
            SyncWheelOfDestiny();
        }
        else
        {
            tw.gameObject.SetActive(false);
        }
        Messenger.AddListener("SyncWheelOfDestiny", SyncWheelOfDestiny);
    }

    void OnDisable()
    {
		enable = false;
        Messenger.RemoveListener("SyncWheelOfDestiny", SyncWheelOfDestiny);
    }
    void Start()
    {

    }

    void Update()
    {
        
    }

    /// <summary>
    /// Stays false until the first sync, so only the first update snaps the wheel and every later
    /// one animates.
    /// </summary>
    bool isSynchronized = false;
    void SyncImmediately()
    {
        tw.enabled = false;

        float ratio = WheelOfDestiny.instance.ratio;
        // A ratio of 0.25 gives 90 degrees about Vector3.back.
        tw.cachedTransform.localRotation = Quaternion.AngleAxis(360 * ratio, Vector3.back);
        Debug.Log(" --------------------------------------------------------------------- >>");
        Debug.Log(" destiny max = " + WheelOfDestiny.instance.Max);
        Debug.Log(" destiny current = " + WheelOfDestiny.instance.Current);
        Debug.Log(" --------------------------------------------------------------------- <<");
    }

    void SyncByTween()
    {
        tw.Play(true);

        float ratio = WheelOfDestiny.instance.ratio;
        Vector3 euler = Quaternion.AngleAxis(360 * ratio, Vector3.back).eulerAngles;

        // When the target is larger, 360 is subtracted so the tween turns the lower way: from 10
        // to 350 becomes 10 to -10.
        if (Mathf.Abs(euler.z - tw.cachedTransform.localEulerAngles.z) > 0.01f)
        {
            if (euler.z > tw.cachedTransform.localEulerAngles.z)
                euler.z -= 360;
        }

        // The tween starts at the angle shown now, so a running animation continues from where it
        // stopped.
        tw.from = tw.cachedTransform.localEulerAngles;
        tw.toForRotation = euler;
        tw.Reset();
    }

    void SyncWheelOfDestiny()
    {
        tw.gameObject.SetActive(true);

        if (!isSynchronized)
        {
            SyncImmediately();
        }
        else
        {
            SyncByTween();
        }

        isSynchronized = true;
    }

    void OnClickWheel(GameObject go)
    {
        NetworkManager.Instance.Call(OnNetworkCallback_GetWheelOfDestinyRank, "GlobalService.getWheelOfDestinyRank", Root.Instance.UserInfo.Key);
    }
    void OnNetworkCallback_GetWheelOfDestinyRank(Hashtable result)
    {
        WheelOfDestiny.instance.SetRank(result);
    }
}
