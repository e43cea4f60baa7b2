// Stand-in for the iTween animation kit's component (not available here).
using UnityEngine;

/// <summary>
/// A running tween on an object; the callers only switch it on and off.
/// </summary>
public class iTween : MonoBehaviour
{
}
