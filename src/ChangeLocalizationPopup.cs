/*
 * Lets the player pick a display language from a row of checkboxes. On enable, only the boxes
 * whose LOCALIZATION_STATE entry reads "ON" are shown, and the box for the current build language
 * is checked. Checking a box only changes a pending choice; confirming a changed choice saves it
 * and returns to the intro.
 */
using UnityEngine;

public class ChangeLocalizationPopup : MonoBehaviour
{
	private BuildSettings.LanguageType changeLanguage;
	public GameObject[] checkBoxs;

	private void OnEnable()
	{
		// The pending choice starts as the build language, so closing without picking another
		// language raises no warning.
		changeLanguage = Root.Instance.buildSettings.languageType;
		for (int i=0; i< checkBoxs.Length; i++)
		{
			checkBoxs[i].SetActive(false);
		}
		
		// Each column below maps to a fixed slot, 0 through 11, so checkBoxs must hold at least
		// twelve objects in this order.
		DataLocalization locData = DataLocalization.GetByEnumID("LOCALIZATION_STATE");
		
		if (locData.GetKOR() == "ON")
		{
			checkBoxs[0].SetActive(true);
		}
		if (locData.GetENG() == "ON")
		{
			checkBoxs[1].SetActive(true);
		}
		if (locData.GetTWN() == "ON")
		{
			checkBoxs[2].SetActive(true);
		}
		if (locData.GetCHN1() == "ON")
		{
			checkBoxs[3].SetActive(true);
		}
		if (locData.GetESP() == "ON")
		{
			checkBoxs[4].SetActive(true);
		}
		if (locData.GetFG() == "ON")
		{
			checkBoxs[5].SetActive(true);
		}
		if (locData.GetFR() == "ON")
		{
			checkBoxs[6].SetActive(true);
		}
		if (locData.GetDE() == "ON")
		{
			checkBoxs[7].SetActive(true);
		}
		if (locData.GetIT() == "ON")
		{
			checkBoxs[8].SetActive(true);
		}
		if (locData.GetTH() == "ON")
		{
			checkBoxs[9].SetActive(true);
		}
		if (locData.GetJPN() == "ON")
		{
			checkBoxs[10].SetActive(true);
		}
		if (locData.GetIN() == "ON")
		{
			checkBoxs[11].SetActive(true);
		}

		// The box is found by name: "btn" plus the enum name, e.g. "btnen" for en.
		UICheckbox checkBox = GameObjectHelper.Search(transform, "btn"+changeLanguage.ToString()).GetComponent<UICheckbox>();
		// optionCanBeNone is raised only around the assignment and ends false, so the user cannot
		// leave the group with no box checked.
		checkBox.optionCanBeNone = true;
		checkBox.isChecked = true;
		checkBox.optionCanBeNone = false;
	}

	// Use this for initialization
	private void Start ()
	{
	
	}
	
	// Update is called once per frame
	private void Update ()
	{
	
	}

	private void OnClickConfirmPopup(GameObject go)
	{
		// Only a click whose button sits under a parent named "Localization" can trigger the
		// warning; the popup closes in every case.
		if( go.transform.parent.name == "Localization" )
		{
			if( changeLanguage != Root.Instance.buildSettings.languageType )
			{
				MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_OPTION_CHANGE_WARNING", "CANCEL", "CONFIRM", OnMessageBoxCallback_ReternToIntro);
			}
		}
		gameObject.SetActive(false);
	}

	private void OnCheckedSelectLanguage(UICheckbox checkbox)
	{
		if(checkbox.isChecked )
		{	
			// Stripping "btn" gives the enum name; en's name is passed to EnumHelper as the
			// fallback.
			string strLanguage = checkbox.name.Replace("btn", string.Empty);
			changeLanguage = (BuildSettings.LanguageType)(int)EnumHelper.EnumValue(typeof(BuildSettings.LanguageType), strLanguage, BuildSettings.LanguageType.en.ToString());

		}
	}

	private void OnMessageBoxCallback_ReternToIntro(int buttonIndex, string data)
	{
		// Index 1 is the second button, CONFIRM in the call above; any other button puts the
		// pending choice back to the build language.
		if( buttonIndex == 1 )
		{
			gameObject.SetActive(false);
			SettingPrefs.Instance.LANGUAGE = changeLanguage;
			Root.Instance.CommonUIManager.RefreshLabels();
			Root.Instance.OnRefreshTextFilter(changeLanguage);
			NetworkManager.Instance.ReturnToIntro();
		}
		else
		{
			changeLanguage = Root.Instance.buildSettings.languageType;
		}
	}
}
