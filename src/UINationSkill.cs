using UnityEngine;

public class UINationSkill : MonoBehaviour {
	
	// Labels
	public UILabel			name;
	public UILabel			desc;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Name and description keys use the enum name, so renaming an ENation member breaks these
	/// lookups.
	/// </summary>
	public void Set(ENation nation)
	{
		name.text	= Localization.instance.Get("UI_LABEL_NATIONSKILL_NAME_" + nation.ToString());
		desc.text	= Localization.instance.Get("UI_LABEL_NATIONSKILL_DESC_" + nation.ToString());
	}
	
	void OnEnable()
	{
	}
}
