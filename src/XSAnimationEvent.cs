/*
 * Data component holding an animation event name, frame type, time and string value.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationPlayer))]
public class XSAnimationEvent : MonoBehaviour {

    public ECharAnimation eventName;
    public EventFrameType type;
    public float time;
    public string value;

    [HideInInspector]
    public bool init = true;
}
