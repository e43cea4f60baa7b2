/*
 * Positions this object over a world point by projecting through worldCamera to screen space and
 * back out through uiCamera. Set stores its arguments and places the object once, from target or
 * else spawnPos, and resets its scale. Update repeats the projection each frame only while
 * followTarget is on and target exists.
 */
using UnityEngine;

[AddComponentMenu("Renvanix/Util/SetWorldToScreenPoint")]
public class SetWorldToScreenPoint : MonoBehaviour
{
  public Camera worldCamera;
  public Camera uiCamera;

  public Vector3 spawnPos;
  public Transform target;
  public bool followTarget;

  /// <summary>
  /// Both cameras must be non-null because they are used at once.
  /// </summary>
  public void Set(Camera worldCamera, Camera uiCamera, Vector3 spawnPos, Transform target, bool followTarget = false)
  {
    this.worldCamera = worldCamera;
    this.uiCamera = uiCamera;
    this.spawnPos = spawnPos;
    this.target = target;
    this.followTarget = followTarget;
    Vector3 newPos = Vector3.zero;

    if (target != null)
    {
      newPos = worldCamera.WorldToScreenPoint(target.transform.position);
    }
    else
    {
      newPos = worldCamera.WorldToScreenPoint(spawnPos);
    }
    // The screen point's z is its distance from worldCamera, and uiCamera reuses it as its own
    // depth.
    Vector3 newWorldPos = uiCamera.ScreenToWorldPoint(newPos);
    transform.position = newWorldPos;
    transform.localScale = Vector3.one;
  }

  void OnEnable()
  {
  }

  void Update()
  {
    // Without a target, Update never moves the object again, even with followTarget set.
    if (followTarget && (target != null))
    {
      Vector3 newPos = worldCamera.WorldToScreenPoint(target.transform.position);
      Vector3 newWorldPos = uiCamera.ScreenToWorldPoint(newPos);
      transform.position = newWorldPos;
    }
  }
}
