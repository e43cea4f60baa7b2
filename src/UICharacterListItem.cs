/*
 * Holds the parts of one list entry; UICharacterEnchant sets its partyState deck badge.
 */
using UnityEngine;

public class UICharacterListItem : MonoBehaviour
{
	public UICharacterFrameLow characterFrame;
	public UIItemFrame[] itemFrames;
	public UISkillFrame[] skillFrames;
	public XSUIState partyState;

	void Start () {

	}
	
	void Update () {

	}
}
