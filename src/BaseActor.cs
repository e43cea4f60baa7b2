/*
 * Caches its transform and clears IgnoreChangeState on Awake, then calls the overridable Init
 * hook.
 */
using UnityEngine;

public class BaseActor : BaseObject {
    public Transform myTrans;
    public BaseActor() { }

    public bool IgnoreChangeState { get; set; }

    private void Awake() {
        myTrans = transform;
        IgnoreChangeState = false;

        Init();
    }

    public virtual void Init() {}
}
