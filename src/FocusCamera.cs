/*
 * Component whose only method, Start, is empty, so it adds no behaviour.
 */
using UnityEngine;

public class FocusCamera : MonoBehaviour 
{
	void Start () 
	{
	}
}
