/*
 * Holds the widgets of one ally row that UISelectAlly fills in; each time the row is enabled, its
 * select checkbox is reset to unchecked.
 */
using UnityEngine;

public class UISelectAllyItem : MonoBehaviour
{
	public UICharacterFrameLow characterFrame;

	public UILabel labelAllyName;

	public UILabel labelArenaTitle;

	public UILabel labelLastDate;

	public UISprite spriteArenaTitle;

	public GameObject btnSelectAlly;

	public UILabel labelSelectAlly;

	public UISprite spriteSelectAlly;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		if (btnSelectAlly != null)
		{
			UICheckbox component = btnSelectAlly.GetComponent<UICheckbox>();
			component.isChecked = false;
		}
	}
}
