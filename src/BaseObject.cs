/*
 * Virtual defaults: object type None, and messages reported as unhandled.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour {
    virtual public EObjectType GetObjectType() { return EObjectType.None; }
    virtual public bool HandleMessage(BaseObject sender, BaseEvent evt) { return false; }
}
