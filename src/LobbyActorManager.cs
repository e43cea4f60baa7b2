/*
 * Creates and tracks the lobby actors for the characters in the user's decks. It keeps them in a
 * key-to-actor dictionary and uses a slot array as parents for the actors of the current deck.
 * BuildDeckCharacter creates hidden actors and replaces ones whose character ID changed.
 * RefreshDeckActor moves current-deck actors into free slots with RunIn and sends the others off
 * with RunOut. Update destroys actors that reached Delete or whose object is gone. Emoticons and
 * click behavior are set when an actor is created, and again when the alarm option changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyActorManager : MonoBehaviour
{
    /// <summary>
    /// 런인 런아웃 위한 슬롯을 관리하는 클래스
    /// </summary>
    [System.Serializable]
    public class LobbySlot
    {
        public GameObject go;
        /// <summary>
        /// Key 0 marks a free slot; GetEmptySlot and RefreshDeckActor depend on this.
        /// </summary>
        public uint key;
    }

    public LobbySlot[] slots;   // 런인 런아웃 시키기 위한 슬롯
	
	// 초기화한 캐릭터( 계속 등록된다. )
    private Dictionary<uint, LobbyActor> characters = new Dictionary<uint, LobbyActor>();
	// 제거대상 키
	private List<uint> remove = new List<uint>();
	
	void OnEnable()
    {
		// Visiting users never get upgrade marks; otherwise the check runs 0.1 seconds later
		// through Invoke.
		if(Root.IsVisitUser == false)
			Invoke("SetUpgradable", 0.1f);
		Messenger<int>.AddListener("OnRefreshOption",OnRefreshOption);
	}
	
	void OnDisable()
    {
		Messenger<int>.RemoveListener("OnRefreshOption",OnRefreshOption);
	}

	void Awake()
	{
	
	}

	/// <summary>
	/// Keys are collected first and destroyed afterwards, because removing entries from the
	/// dictionary inside the foreach would break the enumeration.
	/// </summary>
	void Update()
	{
		// 제거 대상 찾는다.
		foreach (KeyValuePair<uint, LobbyActor> p in characters)
		{
            LobbyActor actor = p.Value;
			if (actor.go != null)
			{
			    if (actor.state == LobbyActor.Action.Delete)
			    {
			        remove.Add(p.Key);
			    }
			}
			else
			{
				remove.Add(p.Key);			
			}
		}

        // 제거 대상이 있으면 시킨다.
        for (int i = 0; i < remove.Count; i++)
	    {
            DestoryActor(remove[i]);
	    }		
		remove.Clear();
	}
	
	//	출전덱에 있는 모든 캐릭터에 대해서 강화가능 체크후 말풍선으로 표시
	void SetUpgradable()
	{
		for(int i = 0 ; i < slots.Length ; i++)
		{
			// Empty slots are skipped; a filled slot may hold several actors and each is checked.
			if (slots[i].go.transform.childCount > 0)
			{
				LobbyActor[] actors = slots[i].go.GetComponentsInChildren<LobbyActor>();

				for (int j = 0; j < actors.Length; j++)
				{
					if (actors[j] == null) continue;

					uint key = uint.Parse(actors[j].name);
					// A null CharInfo falls through to Motion. The equip check wins over the
					// character check, and GameAlarm true puts every actor on Motion.
					CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(key);
					
					// 기본착용에 대한 카톡 예외 : 우선 장착가능 연출로 안나옴.
					if (SettingPrefs.Instance.GameAlarm == false && charInfo != null && NavigateHelper.UpgradeIsPossibleCharacterEquip(charInfo))
					{
						actors[j].emoticon.SetEmotion(EEmoticon.UPGRADABLE);
						actors[j].upgradableState = LobbyActor.EUpbradableState.EquipUpgrade;
					}
                    else if (SettingPrefs.Instance.GameAlarm == false && charInfo != null && NavigateHelper.UpgradeIsPossibleCharacter(charInfo))
					{
						actors[j].emoticon.SetEmotion(EEmoticon.UPGRADABLE);
						actors[j].upgradableState = LobbyActor.EUpbradableState.CharUpgrade;
					}
					else
					{
						actors[j].emoticon.SetEmotion(EEmoticon.None);
						actors[j].upgradableState = LobbyActor.EUpbradableState.Motion;
					}
				}
			}	
		}		// for(i
	}

	void OnRefreshOption(int flag)
	{
		// Re-checks only when the changed-option bitmask includes the gameAlarm flag.
		if (( flag & (int)Root.OptionFlag.gameAlarm) > 0)
			SetUpgradable();
	}
    
	/// <summary>
	/// 출전 덱에 배정된 캐릭터를 생성해준다.
	/// </summary>
	/// <param name="UIActor">사용할 3D 오브젝트( 카메라 마스크에 의해서 적용된다. )</param>
	public void BuildDeckCharacter(GameObject UIActor)
    {
        // Walks every deck, not only the current one. TryGetValue finds an actor already made for
        // a key, so a character in several decks still gets one actor.
        for (int i = 0; i < Root.Instance.UserInfo.MaxCurrentDeckCount; i++)
        {
            DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo(i);
            
			if(deckInfo == null)
				continue;
			
			for (int j = 0; j < (int)EDeckPosition.MAX; j++)
			{
                CharInfo charinfo = deckInfo.GetCharInfo(j);
				if (charinfo != null)
				{
                    // 강화후 캐릭터 교체 처리

					// 이미 생성된 에니 캐릭터인데 번호가 틀리다면 그 번호 에니를 찾아서 제거한다.
                    // 캐릭터 업그레이드 할 경우 로비 캐릭터의 에니번호와 다르면 에니 삭제후 재생성
					LobbyActor actor = null;
					characters.TryGetValue(charinfo.Key, out actor);
					// A stored characterID that differs from the current data ID means the
					// character changed. Its slot is freed and its actor destroyed, so it is
					// rebuilt below.
					if (actor != null && actor.characterID != charinfo.CharacterData.GetID())
					{
                        LobbySlot lobbySlot = GetSlotByKey(charinfo.Key);
                        if (lobbySlot != null)
                        {
                            lobbySlot.key = 0;
                            lobbySlot.go.SetActive(false);
                        }
						
						DestoryActor(charinfo.Key);
						actor = null;
					}

                    // 다시 로비 캐릭 생성
					if (null == actor)
					{
						LobbyActor newActor = AddCharacter(
                            charinfo.Key,
                            charinfo.ID,
                            transform.FindChild("Character"),
                            Object.Instantiate(UIActor) as GameObject
                        );
						// Stays hidden under "Character" until RefreshDeckActor moves it into a
						// slot.
						newActor.gameObject.SetActive(false);
					}
                }
            }
        }

    }
	
	/// <summary>
	/// 출전덱을 변경할 경우 캐릭터 위치 처리
	/// </summary>
	/// <param name="dontRunOut"> 캐릭터 업그레이드 할 경우 true</param>
	public void RefreshDeckActor(bool dontRunOut = false)
	{	
		// 출전 덱에 존재하지 않는 키는 제거한다.
		for(int i=0; i<(int)EDeckPosition.MAX; ++i)
		{
			// Indexes slots up to EDeckPosition.MAX, so the slot array needs at least that many
			// entries. Keys no longer in the current deck free their slots.
			if(isExistInCurrentDeck(slots[i].key) == false)
			{
				slots[i].key = 0;
			}
		}
		
		// 현재 캐릭터 업그레이드에 의해서 자식에서 재생성된 케릭터는 제거한다.
		List<uint> removeKeys = new List<uint>();

		foreach (KeyValuePair<uint, LobbyActor> p in characters)
		{
            LobbyActor actor = p.Value;
            if (actor.go == null) continue;

            // 출전덱에 존재함.
            if (isExistInCurrentDeck(p.Key))
            {
                // 비활성이거나 제거대상이라면
                if (actor.go.activeSelf == false || actor.state == LobbyActor.Action.RunOut)
                {
                    Transform root = transform.FindChild("Character");
                    // An actor that is inactive or running out while still in the current deck
                    // takes the first free slot and runs in again.
                    LobbySlot slot = GetEmptySlot();
                    if (slot != null)
                    {
                        slot.key = p.Key;

                        slot.go.SetActive(true);

                        actor.cachedTransform.parent = slot.go.transform;
                        if (actor.go.activeSelf == false)
                        {
                            // Only actors that were hidden start at x -33 in the slot; an actor
                            // caught mid run-out keeps its position.
                            actor.cachedTransform.localPosition = new Vector3(-33.0f, 0f, 0f);
                        }
                        actor.go.SetActive(true);
                        actor.PlayState(LobbyActor.Action.RunIn);
                    }
                    else
                    {
                        Debug.LogError("lobby slot is full......");
                    }
                }				
            }
            else // 출전덱에 없음
            {
                // 활성화이면
                if (actor.go.activeSelf)
                {
                    removeKeys.Add(p.Key);
                    // RunOut leads through OnEndState to Delete when upgradeID is 0, and Update
                    // then destroys the actor.
                    actor.PlayState(LobbyActor.Action.RunOut);
                }
            }

		}
		
		
		// With dontRunOut the leaving actors are destroyed at once instead of after their run-out
		// finishes.
		if(dontRunOut == true)
		{
			for(int i=0; i<removeKeys.Count; ++i)
			{
				DestoryActor(removeKeys[i]);
			}
		}
		removeKeys.Clear();
	}

    // 캐릭터 생성
    public LobbyActor AddCharacter(uint key, uint id, Transform parent, GameObject UIActor = null)
    {
        // 캐릭터 생성
        GameObject obj = FactoryHelper.CreateUICharacter(id, parent.gameObject, UIActor, "LobbyUI");

        // 리사이즈 오브젝트 알아냄
        Transform resize = obj.transform.FindChild("Resize");

        // 리사이즈 오브젝트중 카메라에서 렌더링이 가능하도록 레이어 설정
        if (resize != null) GameObjectHelper.ChangeLayersRecursively(resize.gameObject, "LobbyActor");

        DataActor tblDataActor = DataActor.GetByID(id);
		// Other members parse this name back into the key, so it must stay the plain key string.
		obj.name = key.ToString();        
        obj.SetActive(true);
        LobbyActor actor = obj.GetComponent<LobbyActor>();
        actor.characterID = id;
        // Dictionary.Add throws on a duplicate key, so callers check the dictionary before
        // creating an actor.
        characters.Add(key, actor);
		
        // 애니의 위치 설정
        actor.cachedTransform.localPosition = Vector3.zero;
        actor.cachedTransform.localScale = Vector3.one;

        // Init runs only while anim is unset, so it runs once per actor.
        if (actor.anim == null) actor.Init();
		
		CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(key);
		// 기본착용에 대한 카톡 예외 : 우선 장착가능 연출로 안나옴.
		if(SettingPrefs.Instance.GameAlarm == false && Root.IsVisitUser == false && NavigateHelper.UpgradeIsPossibleCharacterEquip(charInfo))
		{
			actor.emoticon.SetEmotion(EEmoticon.UPGRADABLE);
			actor.upgradableState = LobbyActor.EUpbradableState.EquipUpgrade;
		}
        else if (SettingPrefs.Instance.GameAlarm == false && Root.IsVisitUser == false && NavigateHelper.UpgradeIsPossibleCharacter(charInfo))
		{
			actor.emoticon.SetEmotion(EEmoticon.UPGRADABLE);
			actor.upgradableState = LobbyActor.EUpbradableState.CharUpgrade;
		}
		else
		{
			actor.emoticon.SetEmotion(EEmoticon.None);
			actor.upgradableState = LobbyActor.EUpbradableState.Motion;
		}
		actor.anim.Init(false);
		actor.state = LobbyActor.Action.None;
		
        // 리사이즈 오브젝트가 존재한다면
        if (resize != null)
        {
            // 이펙트 포지션에 소속된 오브젝트의 포지션을 로비액터의 포지션과 일치시킨다.
            Transform effPosition = resize.FindChild("EffPosition");
            if (effPosition != null)
            {
                // Makes the effect anchor follow the animated model.
                effPosition.GetComponent<FollowTransform>().target = actor.anim.transform;
            }

            // NameTag 변경
            Transform tag = resize.FindChild("Eff_NameTagUI");
            if (tag != null)
            {
                tag.FindChild("labelCharactername").GetComponent<UILabel>().text = tblDataActor.GetNAME();                
                Transform t = tag.FindChild("ReSizeimgGrade");
                if (t != null)
                {
                    // Builds the sprite name from "GradeMark" plus the EGrade name of the data's
                    // grade.
                    t.FindChild("imgGrade").GetComponent<UISprite>().spriteName = "GradeMark" + ((EGrade)(int)tblDataActor.GetGRADE()).ToString();
                }
            }

            // 3D 위치를 초기화 한다.( 강화연출시 변경되는 액터의 위치로 인해서 추가 )
            actor.prefab = resize.FindChild(tblDataActor.GetPREFAB_NAME());
            // Expects a child of "Resize" named after the data's prefab name; its position is
            // reset to undo offsets left by upgrade effects.
            actor.prefab.localPosition = Vector3.zero;
        }

		return actor;
    }

    // 로비 액터 제거
    public void DestoryActor(uint key)
    {
        if (characters.ContainsKey(key))
        {
            LobbyActor actor = characters[key];
            if (actor != null)
            {
                 // Checks the first five slots. The slot that parents the actor stays active only
                 // if it still holds a key.
                 for (int i = 0; i < 5; i++ )
                 {
                     if (slots[i].go.name.Equals(actor.transform.parent.name))
                     {
                        if(slots[i].key == 0 )
                            slots[i].go.SetActive(false);
                        else
                            slots[i].go.SetActive(true);
                     }
                 }
                // Unity destroys the object at the end of the frame, so it stays usable until
                // then.
                Destroy(actor.go);
            }
            // An actor destroyed elsewhere compares equal to null; its entry goes too.
            characters.Remove(key);
        }
    }

    /// <summary>
    /// Returns null for unknown keys; the stored actor may also test as null once destroyed.
    /// </summary>
    public LobbyActor GetActor(uint key)
    {
        if (characters.ContainsKey(key))
        {
            return characters[key];
        }
        return null;
    }

    // 출전덱에 있는지 확인
    public bool isExistInCurrentDeck(uint key)
    {
        // Checks only the current deck.
        DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
        for (int i = 0; i < (int)EDeckPosition.MAX; i++)
        {
            CharInfo charinfo = deckInfo.GetCharInfo(i);
			if(charinfo != null && charinfo.Key == key)
			{
				return true;
			}
        }

        return false;
    }

    // 전체 덱에 있는지 확인
    public bool isExistInWholeDeck(uint key)
    {
        for (int i = 0; i < Root.Instance.UserInfo.MaxCurrentDeckCount; i++)
        {
            DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo(i);
			if (deckInfo == null)
				continue;

			for (int j = 0; j < (int)EDeckPosition.MAX; j++)
			{
				CharInfo charinfo = deckInfo.GetCharInfo(j);
				if (charinfo != null && charinfo.Key == key)
				{
					return true;
				}
			}
        }

        return false;
    }

    // 출전덱의 인덱스 구함
    public int indexOfCurrentDeck(uint key)
    {
        DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
        // Counts only filled positions, so the result is the index among present characters. For
        // example, with [A, empty, B], B gives 1. A missing key returns the count of characters
        // minus one.
        int idx = -1;
        for (int i = 0; i < (int)EDeckPosition.MAX; i++)
        {
            CharInfo charinfo = deckInfo.GetCharInfo(i);
            if (charinfo != null)
            {
                idx++;
                if (charinfo.Key == key)
                {
                    return idx;
                }
            }
        }

        return idx;
    }
    
    // 비어있는 슬롯 구함
    private LobbySlot GetEmptySlot()
    {
        // Returns the first free slot in array order, or null when all are taken.
        for (int i = 0; i < (int)EDeckPosition.MAX; i++)
        {
            if (slots[i].key == 0)
            {
                return slots[i];
            }
        }
        return null;
    }

    // 키로 슬롯 구함
    private LobbySlot GetSlotByKey(uint key)
    {
        // Matches the first slot with this key; key 0 matches the first free slot.
        for (int i = 0; i < (int)EDeckPosition.MAX; i++)
        {
            if (slots[i].key == key)
            {
                return slots[i];
            }
        }
        return null;
    }
}
