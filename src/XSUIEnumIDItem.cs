/*
 * Attaches one public string identifier to a GameObject.
 */
using UnityEngine;

[AddComponentMenu("Renvanix/UI/XSUIEnumIDItem")]
public class XSUIEnumIDItem : MonoBehaviour{
    public string enumID;
}
