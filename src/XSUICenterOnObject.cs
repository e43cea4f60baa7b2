/*
 * Scrolls the assigned drag panel so this object ends up at the panel's local origin, springing it
 * to the negated local position.
 */
using UnityEngine;

[AddComponentMenu("Renvanix/XSUICenterOnObject")]
public class XSUICenterOnObject : MonoBehaviour {

    public UIDraggablePanel dragPanel;

    private void Start () {
    }

    public void OnCenter () {
        Vector3 localPosition = dragPanel.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
        SpringPanel.Begin(dragPanel.gameObject, -localPosition, 8);
    }
}
