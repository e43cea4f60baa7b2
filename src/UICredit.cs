using UnityEngine;

/// <summary>
/// Credits screen ending with a thank-you line that carries the player's nickname.
/// </summary>
public class UICredit : UIManager 
{
	public GameObject[] portraitObjects;				//표시할 캐릭터 리스트

	public UILabel labelUserNickName;
	
	#region // member methods (unity)
	
	void Awake()
	{
		base.Awake();
	}
	
	void OnEnable()
	{
		// Every portrait starts hidden each time the screen opens; null entries in the array are
		// allowed.
		for (int i = 0; i < portraitObjects.Length; i++)
		{
			if (null != portraitObjects[i])
			{
				portraitObjects[i].SetActive(false);
			}			
		}
		labelUserNickName.text = string.Format(Localization.instance.Get("CREDIT_SPECIALTHANKSTO_DESC"),Root.Instance.UserInfo.Nickname);
	}
	
	// Use this for initialization
	void Start () 
	{	
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	#endregion
}
