/*
 * Plays a dialogue as a sequence of lines. Each line names a side, a talker and a text, and the
 * text may carry a leading emotion mark and a {sound} tag. Set fetches the localized script, loads
 * a portrait prefab once per talker and shows the first line. Each click on the window advances
 * one line through OnNextApplyScript and ApplyScript. After the last line the window closes and
 * callbackScriptEnd fires with the script ID. While the window is enabled, Time.timeScale is zero.
 */
using UnityEngine;
using System.Collections.Generic;

//! 대화창
public class UIPortraitScript : MonoBehaviour
{
	/// <summary>
	/// Receives currentScriptIndex after each click, i.e. how many lines have been shown.
	/// </summary>
	public delegate void ScriptClickEventFunction(int index);
	public delegate void ScriptEndEventFunction(string id);

	public class Script
	{
		public string state;
		public string contents;
		public bool isLeft;
		public EPortraitEmotion emotion;
	}

	/// <summary>
	/// Portrait now shown in each slot, index 0 on the left and 1 on the right; Set clears both.
	/// </summary>
	public UICharacterPortrait[] currentPortrait = new UICharacterPortrait[2];
	/// <summary>
	/// Anchors whose rotation and local position the portrait in the same slot copies.
	/// </summary>
	public GameObject[] portraitTransform;
	/// <summary>
	/// Portraits loaded by Set and searched by name in GetTalkerObject; nothing here removes them,
	/// so they stay loaded across Set calls.
	/// </summary>
	protected List<UICharacterPortrait> listTalker = new List<UICharacterPortrait>();
	public GameObject rootResource;

	//읽을 스크립트 ID
	public string scriptID;

	[HideInInspector]
	public List<string> scriptList = new List<string>();
    	
	public UILabel labelName;
	public UILabel labelScript;

    //! 대화창 동작 테스트
    // 대화창 OnEnable 시점에서 Set() 호출하여 대화창 동작하도록 구성함
	public bool isTest;

    //! 대화창 뒤에 깔리는 다른 UI 메뉴
    public GameObject bottomMenu;
	
	protected float nextScriptTime;
	/// <summary>
	/// Index of the next line to show; after line k is shown it equals k + 1.
	/// </summary>
	protected int currentScriptIndex;

	public ScriptEndEventFunction callbackScriptEnd;
	public ScriptClickEventFunction callbackClick;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Builds the line list for scriptID. It hides both slot portraits, gets the localized text,
	/// loads missing talker portraits under rootResource, then shows the first line. An empty
	/// script closes the window instead.
	/// </summary>
	public void Set(string scriptID, string layer = "")
	{
		for (int i = 0; i < currentPortrait.Length; ++i)
		{
			if (currentPortrait[i] != null)
				currentPortrait[i].gameObject.SetActive(false);
			currentPortrait[i] = null;
		}

		scriptList.Clear();

		string scriptSplit = SetForm(scriptID);

		if (string.IsNullOrEmpty(scriptSplit))
		{
			gameObject.SetActive(false);
			return;
		}

		// Lines are ';'-separated and empty pieces are dropped, so a trailing ';' adds no line.
		string[] scriptLines = scriptSplit.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

		foreach (var line in scriptLines)
		{
			// Each line reads "SIDE_Talker:text", e.g. "R_A:!Hi" gives side R and talker A; only
			// the talker part is used here.
			string[] data = line.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
			string[] states = data[0].Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
			// "Prefab/UI/Portrait_<talker>" is loaded only when no loaded portrait name contains
			// the talker name. It starts hidden and is named after the resource, and ApplyScript
			// later uses that name as the localization key for the speaker label.
			if (GetTalkerObject(states[1]) == null)
			{
				string resource = "Portrait_" + states[1];
				Debug.Log(resource);
				GameObject result = ResourceHelper.Load("Prefab/UI/" + resource) as GameObject;
				if (result != null)
				{
					result.transform.parent = rootResource.transform;
					result.transform.localPosition = Vector3.zero;
					result.transform.localScale = Vector3.one;
					result.transform.localRotation = Quaternion.identity;
					result.name = resource;
					result.SetActive(false);

					listTalker.Add(result.GetComponent<UICharacterPortrait>());

					// A non-empty layer name moves the portrait and all of its children to that
					// layer.
					if (!string.IsNullOrEmpty(layer))
					{
						GameObjectHelper.ChangeLayersRecursively(result, layer);
					}
				}
			}

			scriptList.Add(line);
		}

		nextScriptTime = 0.0f;
		currentScriptIndex = 0;

		this.scriptID = scriptID;
        
		OnNextApplyScript();
	}

	/// <summary>
	/// Returns the script in the current language. For any language other than ko or en, it
	/// rebuilds each line from the Korean row's state, emotion and sound, with the other language's
	/// text. It returns null and closes the window when either text is empty or the line counts
	/// differ.
	/// </summary>
	private string SetForm(string id)
	{
		if (Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.ko || 
            Root.Instance.buildSettings.languageType == BuildSettings.LanguageType.en)
		{
			return DatabaseHelper.OnLocalization(id);
		}else
		{
			string script = string.Empty;
			switch (Root.Instance.buildSettings.languageType)
			{
				case BuildSettings.LanguageType.de:
					script = DataLocalization.GetByEnumID(id).GetDE();
					break;
				case BuildSettings.LanguageType.es:
					script = DataLocalization.GetByEnumID(id).GetESP();
					break;
				case BuildSettings.LanguageType.fr:
					script = DataLocalization.GetByEnumID(id).GetFR();
					break;
				case BuildSettings.LanguageType.it:
					script = DataLocalization.GetByEnumID(id).GetIT();
					break;
				case BuildSettings.LanguageType.pt:
					script = DataLocalization.GetByEnumID(id).GetFG();
					break;

				case BuildSettings.LanguageType.ja:
					script = DataLocalization.GetByEnumID(id).GetJPN();
					break;

				case BuildSettings.LanguageType.zh_TW:
					script = DataLocalization.GetByEnumID(id).GetTWN();
					break;

				case BuildSettings.LanguageType.th:
					script = DataLocalization.GetByEnumID(id).GetTH();
					break;

				case BuildSettings.LanguageType.id:
					script = DataLocalization.GetByEnumID(id).GetIN();
					break;

				default:
					script = DataLocalization.GetByEnumID(id).GetENG();
					break;
			}
			
			
			if (string.IsNullOrEmpty(script))
			{
				gameObject.SetActive(false);
				return null;
			}

			string koreaData = DataLocalization.GetByEnumID(id).GetKOR();
			if (string.IsNullOrEmpty(koreaData))
			{
				gameObject.SetActive(false);
				return null;
			}

			string[] korSplitData = koreaData.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
			string[] splitData = script.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);


			//개행하는 방식으로 스크립트 관리를 했다가 하나의 줄에 있는 방식으로 변경하여 언어 체크 불가하게 변경, 현재 로컬라이제이션도 CSV 파일에서 관리중이라 체크해줌.
			if (korSplitData.Length != splitData.Length)
			{
                Debug.LogError("Language Change Fail!!!!   Kor Lines != CurrnetLanguage Lines");
				gameObject.SetActive(false);
				return null;
			}

			string[] scriptState = new string[korSplitData.Length];
            string[] scriptEmotion = new string[korSplitData.Length];
            string[] scriptSound = new string[korSplitData.Length];
			string[] scriptText = new string[korSplitData.Length];
			// For each line, the Korean entry supplies the state, an emotion mark if its text
			// starts with one, and the text between the first '{' and the first '}'. The target
			// language supplies only the second ':'-separated piece.
			for (int i = 0; i < korSplitData.Length; i++)
			{
				string[] data = korSplitData[i].Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
				scriptState[i] = data[0];
                if (data[1][0] == '!' ||
                    data[1][0] == '$' ||
                    data[1][0] == '^' ||
                    data[1][0] == '*' ||
                    data[1][0] == '#' )// Emotion 체크
                {
                    scriptEmotion[i] = data[1][0].ToString();
                }else
                {
                    scriptEmotion[i] = string.Empty;
                }

                if( data[1].Contains( "{"))
                {
                    int index = data[1].IndexOf('{');
                    int index2 = data[1].IndexOf('}');
                    scriptSound[i] = data[1].Substring(index + 1, index2 - index - 1);
                }

				string[] currentData = splitData[i].Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
				scriptText[i] = currentData[1];
			}

			// Reassembles the lines, e.g. Korean "L_A:!X{s1}" with target "L_A:Hallo" gives
			// "L_A:!Hallo{s1};".
			string newLine = string.Empty;
			for (int i = 0; i < korSplitData.Length; i++)
			{
                if(!string.IsNullOrEmpty( scriptSound[i]))
                {
                    newLine += scriptState[i] + ":" + scriptEmotion[i] + scriptText[i] + "{" + scriptSound[i] + "};";
                }else
                {
                    newLine += scriptState[i] + ":" + scriptEmotion[i] + scriptText[i] + ";";
                }
			}
            Debug.LogError( newLine);
			return newLine;
		}
	}

	/// <summary>
	/// Shows one line: places the talker in its slot, dims the other slot, sets the emotion, the
	/// speaker name and the text, and plays any tagged sound.
	/// </summary>
	protected void ApplyScript(string script)
	{
		string[] splitSript = script.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
		string[] states = splitSript[0].Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);

		int index = 0;
		// Side "R" uses slot 1; any other side uses slot 0.
		if (states[0].Trim() == "R")
			index = 1;

		UICharacterPortrait currentTalker;
		currentTalker = GetTalkerObject(states[1]);

		//캐릭터 변경시 가운데 맞추기
		if (currentPortrait[index == 0 ? 1 : 0] != null)
			currentPortrait[index == 0 ? 1 : 0].activeState.SetActive("Deactive");

		Debug.Log(states[1]);

		// A different talker already in this slot is hidden before being replaced; the same talker
		// stays and is reused.
		if (currentPortrait[index] != null && currentPortrait[index].gameObject.name.Equals(currentTalker.gameObject.name) == false)
		{
			currentPortrait[index].gameObject.SetActive(false);
		}

		currentPortrait[index] = currentTalker;

		currentPortrait[index].transform.rotation = portraitTransform[index].transform.rotation;
		currentPortrait[index].transform.localPosition = portraitTransform[index].transform.localPosition;
		currentPortrait[index].gameObject.SetActive(true);
		currentPortrait[index].activeState.SetActive("Active");

		EPortraitEmotion emotion = EPortraitEmotion.Normal;
		// The first text character picks the emotion, and a recognized mark is stripped from the
		// shown text, e.g. "^Hi" shows "Hi" with Happy; any other first character keeps Normal and
		// the text unchanged.
		switch (splitSript[1][0])
		{
			case '!':
				emotion = EPortraitEmotion.Angry;
				break;
			case '$':
				emotion = EPortraitEmotion.Shout;
				break;
			case '^':
				emotion = EPortraitEmotion.Happy;
				break;
			case '*':
				emotion = EPortraitEmotion.Joy;
				break;
			case '#':
				emotion = EPortraitEmotion.Sad;
				break;
		}

		if (emotion != EPortraitEmotion.Normal)
		{
			splitSript[1] = splitSript[1].Remove(0, 1);
		}		

        labelName.text = Localization.instance.Get(currentTalker.gameObject.name);
        // The sound name between braces plays from "Scenario/<name>.wav", and the braces with
        // their content are removed, e.g. "Hi{s1}" plays s1 and shows "Hi".
        if (splitSript[1].Contains("{"))
        {
            int index1 = splitSript[1].IndexOf('{');
            int index2 = splitSript[1].IndexOf('}');
            string soundStr = splitSript[1].Substring(index1 + 1, index2 - index1 - 1);
            StartCoroutine(GameHelper.PlayCharacterSound(gameObject, ECharacterSoundType.Custom, null, "Scenario/" + soundStr + ".wav"));
            splitSript[1] = splitSript[1].Remove(index1, index2 - index1 + 1);
        }
        labelScript.text = splitSript[1];
        currentTalker.SetEmotion(emotion);
	}

    public virtual void OnEnable()
    {
        //대화 출력중에는 멀티터치로 언박싱 못하는 버그가 있어서 이렇게 검.
        Time.timeScale = 0;

        if (isTest == true)
        {
            Set(scriptID, string.Empty);
        }
        // The saved BGM volume is broadcast on open and again on close.
        float bgm = SettingPrefs.Instance.BGMRatio;
        Messenger<SoundController.SoundType, float>.Broadcast("RefreshVolume", SoundController.SoundType.BGM, bgm);
    }

    void OnDisable()
    {
        Time.timeScale = 1;
        Messenger<SoundController.SoundType, float>.Broadcast("RefreshVolume", SoundController.SoundType.BGM, SettingPrefs.Instance.BGMRatio);
    }

    //다음 대화 출력
    public virtual bool OnNextApplyScript()
    {
        // Returns false once every line has been shown, and leaves the index unchanged.
        if (scriptList.Count <= currentScriptIndex)
        {
            return false;
        }
        ApplyScript(scriptList[currentScriptIndex]);
        currentScriptIndex++;
        return true;
    }

    //포트레이트 오브젝트 반환 (리스트에 없으면 null 리턴)
	private UICharacterPortrait GetTalkerObject(string name)
	{
		// Matches by substring, so the first loaded portrait whose name contains the talker name
		// wins.
		foreach (var talker in listTalker)
		{
			if (talker.gameObject.name.Contains(name) == true)
				return talker;
		}
		return null;
	}



    //! 대화창 클릭시 동작
	private void OnClickNextScript(GameObject go)
	{
        //Tutorial 이벤트시 Set, ApplySript하기전에 대화창을 보여줘서 UI 클릭으로 인한 버그 발생.. 강제 클로즈 삽입
        if (!OnNextApplyScript())
        {
            // After the last line the window closes and the end callback receives the script ID.
            gameObject.SetActive(false);

            if (callbackScriptEnd != null)
            {
                callbackScriptEnd(scriptID);
            }
        }

        // The click callback also fires on the final click, with the index equal to the line
        // count.
        if (callbackClick != null)
        {
            callbackClick(currentScriptIndex);
        }
    }


}
