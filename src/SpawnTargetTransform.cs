/*
 * Adds a component with no fields; its OnEnable runs no code.
 */
using UnityEngine;

[AddComponentMenu("Renvanix/Util/SpawnTargetTransform")]
public class SpawnTargetTransform : MonoBehaviour {

	void OnEnable () {
	
	}
}
