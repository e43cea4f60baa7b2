/*
 * Achievement menu. Back returns to the main menu and marks the bottom menu's main button as
 * checked. The three mission buttons each open the sibling "Mission" UIMission panel with a fixed
 * title.
 */
using UnityEngine;

public class UIMenuAchievement : UIManager {
	
	public override void Awake() {
		base.Awake ();
	}
	void Update() { }

	void OnClickBack(GameObject go) {
		Debug.Log("UIMenuAchievement::OnClickBack()");

		// Hides this menu, shows MainMenu, and checks btnMain so the bottom menu shows the main
		// tab as selected.
		gameObject.SetActive(false);
		Root.Instance.GetUIManager("MainMenu").gameObject.SetActive(true);
		UIManager uiManager = Root.Instance.GetUIManager("BottomMenu");
		UICheckbox checkButton = uiManager.GetControlComponent<UICheckbox>("btnMain");
		checkButton.isChecked = true;
	}

	void OnClickAchievement(GameObject go) {
		Debug.Log("UIMenuAchievement::OnClickAchievement()");

		// The Mission panel is found under this object's parent, and nothing happens if it has no
		// UIMission component.
		UIMission achievementMission = GetControlGameObject("Mission", transform.parent.gameObject).GetComponent<UIMission>();
		if(achievementMission != null)
		{
			achievementMission.GetLabel("Title").text = "업적";
			
			achievementMission.gameObject.SetActive(true);			
			
		}
	}
	void OnClickDailymission(GameObject go) {
		Debug.Log("UIMenuAchievement::OnClickDailymission()");

		UIMission achievementMission = GetControlGameObject("Mission", transform.parent.gameObject).GetComponent<UIMission>();
		if(achievementMission != null)
		{
			achievementMission.GetLabel("Title").text = "일일미션";
			
			achievementMission.gameObject.SetActive(true);
		}
	}
	void OnClickWeeklymission(GameObject go) {
		Debug.Log("UIMenuAchievement::OnClickWeeklymission()");

		UIMission achievementMission = GetControlGameObject("Mission", transform.parent.gameObject).GetComponent<UIMission>();
		if(achievementMission != null)
		{
			achievementMission.GetLabel("Title").text = "주간미션";
			
			achievementMission.gameObject.SetActive(true);
		}
	}
}
