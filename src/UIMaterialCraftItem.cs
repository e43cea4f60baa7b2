/*
 * Holds inspector references to an item frame, a checkbox and an arrow object, with no behavior.
 */
using UnityEngine;

public class UIMaterialCraftItem : MonoBehaviour {
	public UIItemFrame frame;
	public UICheckbox checkbox;
	public GameObject arrow;

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
}
