/*
 * Holds one catalogue slot's parts: character frame, equipment frame and title, which the
 * catalogue lists show or hide.
 */
using UnityEngine;


public class UIBookItem : MonoBehaviour
{
    public UICharacterFrameLow frameCharacter;
    public UIItemFrame frameEquipment;
    public GameObject goTitle;
    public UILabel labelTitle;
    public UISprite imgRole;
    public UILabel labelDesc;
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
}
