using UnityEngine;

/// <summary>
/// Holds references for one character entry; Start and Update do nothing.
/// </summary>
public class UIItemCharacter : MonoBehaviour
{
	public GameObject anotherParty;
	public GameObject selectedParty;
	public UICharacterFrameLow frame;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
}
