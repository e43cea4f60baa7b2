/*
 * Plays the result screen of a summon: a single character is spawned as an animated actor and a
 * single item is shown in the prepared item frame. Several results, or any fixed-gacha result, are
 * listed as frames in a scrolling list. The list overloads store the results and start a named
 * coroutine that waits one frame and then picks the single or list display. For lists, the
 * coroutine shows the complete object afterwards. OnEnable clears both lists, and OnDisable stops
 * the coroutines, destroys the spawned actor and hides the complete object; both send a tutorial
 * step message while the tutorial is unfinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISummonSequence : UIManager
{
	public GameObject gachaActor;
	public GameObject characterPosition;
	public GameObject gachaItem;
	public XSUIList characterList;
	public XSUIList itemList;
	public GameObject complete;
	
	/// <summary>
	/// Results handed in by the list overloads; the sequence coroutines read them later.
	/// </summary>
	List<CharInfo> characterInfoList = null;
	List<InvenItem> itemInfoList = null;
	/// <summary>
	/// When true, even a single result goes through the list display instead of the single summon
	/// view.
	/// </summary>
	bool isFixedSequence = false;

	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnEnable()
	{
		// Clearing here drops rows left from a previous showing before new rows are added.
		characterList.ClearItems();
		itemList.ClearItems();
		
		if (Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial)
		{
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.0f, "ShowSequence");
		}
	}
	
	void OnDisable()
	{
		// StopCoroutine with a name only stops coroutines started by name, which is why the list
		// overloads start them with strings.
		StopCoroutine("CharacterSequence");
		StopCoroutine("ItemSequence");
		
		// The item name tag is hidden again so it is not visible when the screen next opens.
		Transform grade = gachaItem.transform.FindChild("Eff_NameTagUI");
		if (grade != null) grade.gameObject.SetActive(false);
		
		GameObjectHelper.DestroyAllChild(characterPosition);
		complete.SetActive(false);
		
		if (Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial)
		{
			Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.0f, "CompleteSequence");
		}
	}

	public void Summon(CharInfo info)
	{
		UISquare uiSquare = Root.Instance.GetUIManager("Square") as UISquare;
		// The actor is built under characterPosition from a fresh copy of gachaActor; OnDisable
		// destroys every child there, so repeated showings do not pile up actors.
		GameObject go = FactoryHelper.CreateUICharacter(info.ID, characterPosition, Instantiate(gachaActor) as GameObject, "LobbyUI");
		
		Transform actor = go.transform.FindChild("Resize");
		if (actor != null)
		{
			GameObjectHelper.ChangeLayersRecursively(actor.gameObject, "LobbyActor");
		}

		DataActor	actorTable = DataActor.GetByID(info.ID);
		go.name = info.Key.ToString();
		go.SetActive(true);
		
		LobbyActor lobbyActor = go.GetComponent<LobbyActor>();
		lobbyActor.characterID = info.ID;	
		
		lobbyActor.cachedTransform.localPosition = Vector3.zero;
		lobbyActor.cachedTransform.localScale = Vector3.one;
		// Init runs only when no animator reference exists yet, so the following anim.Init call
		// has an object to work on.
		if (lobbyActor.anim == null) lobbyActor.Init();
		
		lobbyActor.anim.Init(false);
		
		lobbyActor.state = LobbyActor.Action.None;
		
		if (actor != null)
		{
			// 이펙트 포지션
			Transform effPosition = actor.FindChild("EffPosition");
			if (effPosition != null)
			{
				// Makes the effect anchor follow the animated body rather than staying at the
				// spawn point.
				effPosition.GetComponent<FollowTransform>().target = lobbyActor.anim.transform;	
			}
			
			// 명찰
			Transform grade = actor.FindChild("Eff_NameTagUI");
			if (grade != null)
			{
				grade.FindChild("labelCharactername").GetComponent<UILabel>().text = actorTable.GetNAME();
				Transform reSizeGrade = grade.FindChild("ReSizeimgGrade");
				if (reSizeGrade != null)
				{
					// The sprite name is built from the grade enum's name, so each grade needs a
					// sprite named GradeMark followed by that name.
					reSizeGrade.FindChild("imgGrade").GetComponent<UISprite>().spriteName = "GradeMark" + ((EGrade)actorTable.GetGRADE()).ToString();
				}
			}
			
			// The actor table's prefab name must match a child of Resize; that child is then reset
			// to the actor origin.
			lobbyActor.prefab = actor.FindChild(actorTable.GetPREFAB_NAME());
			lobbyActor.prefab.localPosition = Vector3.zero;
		}
		
		GameObjectHelper.ChangeLayersRecursively(lobbyActor.gameObject, "LobbyUI");
		
		lobbyActor.cachedTransform.localScale = Vector3.one;
		
		LobbyActor.Action state = LobbyActor.Action.None;
		// Grades compare by enum order: B or higher plays Summon03, C up to below B plays
		// Summon02, anything lower plays Summon01; a grade C character therefore plays Summon02.
		if (info.GetGrade() >= EGrade.B)
		{
			state = LobbyActor.Action.Summon03;
		}
		else if (info.GetGrade() >= EGrade.C)
		{
			state = LobbyActor.Action.Summon02;
		}
		else
		{
			state = LobbyActor.Action.Summon01;
		}

		lobbyActor.PlayState(state);

		StartCoroutine(GameHelper.PlayCharacterSound(gameObject, ECharacterSoundType.Idle, actorTable, string.Empty, 0.0f));
	}
	
	public void Summon(InvenItem info)
	{
		// Passing true includes inactive children; only the first frame found receives the item,
		// and nothing is shown if there is none.
		UIItemFrame[] items = gachaItem.GetComponentsInChildren<UIItemFrame>(true);
		if (items.Length > 0)
		{
			info.SetUI(items[0]);

			Transform grade = gachaItem.transform.FindChild("Eff_NameTagUI");
			if (grade != null)
			{
				grade.FindChild("labelItemName").GetComponent<UILabel>().text = info.GetNAME();
				// The name is filled in, but the tag is left hidden here.
				grade.gameObject.SetActive(false);
			}

			Transform idle = gachaItem.transform.FindChild("Trigger");
			if (idle != null)
			{
				Transform summon = idle.FindChild("Summon");
				if (summon != null) summon.gameObject.SetActive(true);
			}
		}
	}
	
	IEnumerator CharacterSequence()
	{
		yield return null;

		// One character from a normal summon goes to the actor view and ends without showing
		// complete; two characters, or one with isFixedSequence set, go to the list.
		if (characterInfoList.Count == 1 && isFixedSequence == false)
		{
			Summon(characterInfoList[0]);
			yield break;
		}
		
		for (int i = 0; i < characterInfoList.Count; i++)
		{
			// Each row is keyed by its index string, so row i matches characterInfoList[i].
			GameObject go = characterList.AddItem(i.ToString(), gameObject);
			UICharacterFrameLow[] frame = go.GetComponentsInChildren<UICharacterFrameLow>(true);
			if (frame.Length > 0)
			{
				UIManagerHelper.SetCharacterFrameLow(frame[0].gameObject, characterInfoList[i], true, false, false);
				XSUIState[] states = frame[0].GetComponentsInChildren<XSUIState>(true);
				for (int j = 0; j < states.Length; j ++)
				{
					if (states[j].name == "GradeState")
					{
						// A grade below 4 selects the Low state and 4 or above selects High; only
						// the first state named GradeState is changed.
						states[j].SetActive(characterInfoList[i].CharacterData.GetGRADE() < 4 ? "Low" : "High");
						break;
					}
				}
			}
		}
		characterList.repositionOnLateUpdate = true;
		yield return null;
		complete.SetActive(true);

		yield return null;
	}
	
	public void Summon(List<CharInfo> list, bool isFixedGacha)
	{
		// Both fields are set before the coroutine starts; because it reads them a frame later, a
		// second call in the meantime replaces them.
		characterInfoList = list;
		isFixedSequence = isFixedGacha;
		
		StartCoroutine("CharacterSequence");
	}

	IEnumerator ItemSequence()
	{
		yield return null;

		// Same single-or-list rule as for characters: one item with no fixed gacha is shown in the
		// gachaItem frame.
		if (itemInfoList.Count == 1 && isFixedSequence == false)
		{
			Summon(itemInfoList[0]);
			yield break;
		}

		for (int i = 0; i < itemInfoList.Count; i++)
		{
			GameObject go = itemList.AddItem(i.ToString(), gameObject);
			UIItemFrame[] frame = go.GetComponentsInChildren<UIItemFrame>(true);
			if (frame.Length > 0)
			{
				itemInfoList[i].SetUI(frame[0]);
				XSUIState[] states = frame[0].GetComponentsInChildren<XSUIState>(true);
				for (int j = 0; j < states.Length; j ++)
				{
					if (states[j].name == "GradeState")
					{
						// Same threshold as for characters: a grade below 4 is Low.
						states[j].SetActive(itemInfoList[i].GetGRADE() < 4 ? "Low" : "High");
						break;
					}
				}
			}
		}
		
		itemList.repositionOnLateUpdate = true;
		yield return null;
		complete.SetActive(true);

		yield return null;
	}
	
	public void Summon(List<InvenItem> list, bool isFixedGacha)
	{
		itemInfoList = list;
		isFixedSequence = isFixedGacha;
		
		StartCoroutine("ItemSequence");
	}
}
