/*
 * Shows a title and message with one or two buttons and reports which one was pressed. Show fills
 * the labels, keeps the caller's data and callback, and routes every OnClick UIButtonMessage child
 * to a handler named after that child. Each handler hides the box, then passes a button index and
 * the data back.
 */
using UnityEngine;

public partial class MessageBox : MonoBehaviour
{
	public enum Mode : int
	{
		OneButton = 0,
		TwoButton ,
	}
	
	public UILabel labelTitle;
	public UILabel labelMessage;
	public GameObject oneButton;
	public GameObject twoButton1;
	public GameObject twoButton2;
	private string data;
	
	public delegate void buttonDelegate(int buttonIndex, string data);
	
	private buttonDelegate onClickButton;
	
	public void Show(string title, string text, Mode mode, string btnText1, string btnText2  = "", buttonDelegate callback = null, string data = "")
	{
		this.gameObject.SetActive(true);
		this.labelTitle.text = title;
		this.labelMessage.text = text;
		this.data = data;

		switch (mode)
		{
			case Mode.OneButton:
				
				this.oneButton.SetActive(true);
				this.oneButton.GetComponentInChildren<UILabel>().text = btnText1;
				this.twoButton1.SetActive(false);
				this.twoButton2.SetActive(false);
				break;
			case Mode.TwoButton:
				
				this.oneButton.SetActive(false);
				this.twoButton1.SetActive(true);
				this.twoButton2.SetActive(true);
				this.twoButton1.GetComponentInChildren<UILabel>().text = btnText1;
				this.twoButton2.GetComponentInChildren<UILabel>().text = btnText2;
				break;
		}
		
		// Each Show replaces the callback, so only the latest caller is answered; with null,
		// clicks just hide the box.
		this.onClickButton = callback;
		this.SettingOnClickCallback();
	}
	
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
	
	private void SettingOnClickCallback()
	{
		UIButtonMessage[] msgs = this.gameObject.transform.GetComponentsInChildren<UIButtonMessage>(true);
		foreach (var v in msgs)
		{
			if (v.trigger == UIButtonMessage.Trigger.OnClick)
			{
				v.target = this.gameObject;
				string name = v.gameObject.name.Trim();
				// A button works only if "OnClick" plus its converted name matches a method here.
				v.functionName = "OnClick" + StringHelper.UpperStartString(name);
			}
		}
	}
	
	/// <summary>
	/// OneButton and TwoButton1 report 0 and TwoButton2 reports 1, and hiding comes first so the
	/// callback can call Show again.
	/// </summary>
	private void OnClickOneButton()
	{
		this.Hide();
		if (this.onClickButton != null)
		{
			this.onClickButton(0, this.data);
		}
	}
	
	private void OnClickTwoButton1()
	{
		this.Hide();
		if (this.onClickButton != null)
		{
			this.onClickButton(0, this.data);
		}
	}
	
	private void OnClickTwoButton2()
	{
		this.Hide();
		if (this.onClickButton != null)
		{
			this.onClickButton(1, this.data);
		}
	}
}
