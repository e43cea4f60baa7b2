/*
 * Drives a character card UI. SetCharacterID fills in the role, nation, grade and name from
 * DataActor data, then places the character model under slot: it loads it asynchronously when
 * asset bundles are in use, and builds it synchronously through FactoryHelper otherwise.
 * SetPlayerCharacterID and SetPlayerCharacterKey call SetCharacterID first, then add per-player
 * details such as enchant, stars, level and like marker. The key variant also fills the equipment
 * and skill frames from the user's CharInfo. The ID field is shared state: SetCharacterID skips
 * work when it already matches, and the async callback instantiates only if ID still equals the
 * requested one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICharacterFrameMid : MonoBehaviour {
	#region Static
	/// <summary>
	/// Index of the first of three grade-gated equipment frames; SetEquipSlot touches indices 3, 4
	/// and 5, and the equipment loop treats any index above 2 as extension slot i-3.
	/// </summary>
	const int EXTENSION_SLOT = 3;
	#endregion

	/// <summary>
	/// Actor ID currently shown, 0 for none; SetCharacterID compares against it to skip rebuilds,
	/// and the async callback compares against it to drop loads that are no longer wanted.
	/// </summary>
	public int ID;
	public GameObject[] goElement;
	public GameObject goLike;
	public GameObject goSpecial;
	public UISprite imgNation;
	public UISprite imgGrade; // GradeFrame 과 같은 구성
	public UISprite imgGradeFrame;
	public UISprite imgRole;
	public UISprite masterIcon;
	public UILabel labelEnchant;
	public UILabel labelLevel;
	public UILabel labelName;

	/// <summary>
	/// Assigned only on the synchronous load path; SetAnimation, SetFaceAnimation and SetEmoticon
	/// act only while it is non-null.
	/// </summary>
	protected GameObject character;
	public Transform slot;

	public bool isBookUI = false;
	public UIItemFrame[] itemFrame;
	public UISkillFrame[] skillFrame;
	
	
	public XSUIList listEnchant;
	public GameObject upgradable;
	
	public GameObject charUpgradeSeq;
	
	public GameObject GetCharacterObject()
	{
		return character;
	}
	
	/// <summary>
	/// Captured in Awake so ResetScale can restore the authored scale after other code changes it.
	/// </summary>
	private Vector3 localScale;

	/// <summary>
	/// Invoked once after an async model is instantiated and then cleared, so it must be assigned
	/// again before each load that should notify.
	/// </summary>
	public LoadAsyncCallback callback;
	public XSAssetBundle.AssetRequest request;
	/// <summary>
	/// Set by SetPlayerCharacterID's useLoadAsync and kept afterwards, so later SetCharacterID and
	/// SetPlayerCharacterKey calls reuse the last choice.
	/// </summary>
	private bool isAsync = true;
	
	private void Awake()
	{
		localScale = transform.localScale;
	}
	
	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
	}
	
	private void OnEnable()
	{
		
	}

	/// <summary>
	/// Returns the frame to a blank state by hiding optional widgets, destroying the spawned
	/// character and resetting every item and skill frame to Normal; goElement, itemFrame and
	/// skillFrame must be non-null arrays.
	/// </summary>
	public void Reset()
	{
		if (goLike != null) goLike.SetActive(false);
		
		if (imgNation != null) imgNation.gameObject.SetActive(false);
		if (imgRole != null) imgRole.gameObject.SetActive(false);

		if (labelLevel != null) labelLevel.gameObject.SetActive(false);
		if (labelEnchant != null) labelEnchant.gameObject.SetActive(false);
		if (labelName != null) labelName.gameObject.SetActive(false);
		
		// The grade frame stays visible and falls back to the D-grade sprite instead of being
		// hidden.
		if (imgGradeFrame != null) imgGradeFrame.spriteName = "Frame" + EGrade.D;
		if (imgGrade != null) imgGrade.gameObject.SetActive(false);
		
		if (upgradable != null) upgradable.SetActive(false);

		foreach (var go in goElement) {
			if (go != null) go.SetActive(false);
		}

		if (character != null) {
			Destroy(character);
		}
		
		if (itemFrame.Length > 0 ) {
			for (int i = 0; i < itemFrame.Length; i++) {
				if (itemFrame[i] != null) itemFrame[i].Reset(UIItemFrame.EStateCurrent.Normal);
			}
		}
		
		if (skillFrame.Length > 0 ) {
			for (int i = 0; i < skillFrame.Length; i++) {
				if (skillFrame[i] != null) skillFrame[i].Reset(UISkillFrame.ECurrentState.Normal);
			}
		}
		
		SetCharacterID(0);
		SetEnchant(0);
		ResetColor(Color.white);

		ID = 0;
	}

	public void ResetColor(Color col)
	{
		if (imgGradeFrame != null) UIManager.SetColor(imgGradeFrame, col);
		if (imgGrade != null) UIManager.SetColor(imgGrade, col);
	}
	
	public void ResetScale()
	{
		// A zero scale means Awake has not stored one yet, so the transform is left alone.
		if (localScale != Vector3.zero) {
			transform.localScale = localScale;
		}
	}

	/// <summary>
	/// Returns true only for a new positive ID found in DataActor. Slot children are destroyed
	/// before the non-positive and lookup checks, so an unknown ID empties the slot but leaves
	/// this.ID unchanged.
	/// </summary>
	public bool SetCharacterID(int ID)
	{
		if (this.ID == ID) {
			return false;
		}
		
		GameObjectHelper.DestroyAllChild(slot.gameObject);
		if (ID <= 0) {
			return false;
		}
		
		DataActor data = DataActor.GetByID((uint)ID);
		if (data == null) {
			return false;
		}

		if (imgRole != null) {
			imgRole.gameObject.SetActive(true);
			imgRole.spriteName = ((EClassType)data.GetECLASSTYPE()).ToString();
			imgRole.MakePixelPerfect();
		}

		foreach(var go in goElement) {
			// Of the element objects, only the one named "Water" is shown.
			go.SetActive(go.name == "Water");
		}

		if (imgNation != null) {
			imgNation.spriteName = ((ENation)data.GetNATION()).ToString();
		}

		if (imgGrade != null) {
			imgGrade.spriteName = "GradeMark" + ((EGrade)data.GetGRADE());
			imgGrade.MakePixelPerfect();
			// Assumes imgGradeFrame is assigned whenever imgGrade is.
			imgGradeFrame.spriteName = GameHelper.GetGradeFrame((EGrade)data.GetGRADE());
			imgGrade.gameObject.SetActive(true);
		}

		if (labelName != null) {
			labelName.text = data.GetNAME();
			labelName.gameObject.SetActive(true);
		}

		if (goLike != null) goLike.SetActive(false);

		if (labelEnchant != null) labelEnchant.gameObject.SetActive(false);
		if (labelLevel != null) labelLevel.gameObject.SetActive(false);

		if (goSpecial != null) goSpecial.SetActive(false);
		
		if (masterIcon != null) masterIcon.gameObject.SetActive(Root.Instance.UserInfo.isMasterCharacter((uint)ID));

		if (upgradable != null) upgradable.SetActive(false);

		// Assigned before the load starts so the async callback's comparison sees the newest
		// request.
		this.ID = ID;
		
		if (Root.Instance.buildSettings.useAssetBundle && isAsync)
		{
			string path = "Prefab/Character/" + (ERace)data.GetRACE() + "/" + data.GetPREFAB_NAME();

			// The requested ID travels as user data and comes back as fdata for the staleness
			// check.
			request = ResourceHelper.LoadAsync(path, typeof(GameObject),delegate(UnityEngine.Object asset, object fdata)
			{
				// Unity's overloaded == reports a destroyed object as null, so a load finishing
				// after the frame is destroyed does nothing.
				if (gameObject == null) return;
				
				int id = (int)fdata;
				// If IDs 101 then 102 were requested, the 101 asset arrives while ID is 102 and is
				// discarded.
				if (this.ID == id)
				{
					var go = Instantiate(asset) as GameObject;
					go.transform.parent = slot;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
					go.name = data.GetPREFAB_NAME();
					
					// A model with a "Socket High" child gets an emoticon prefab attached there,
					// with random emoticons turned off.
					var emoticonSlot = GameObjectHelper.Search(go.transform, "Socket High");
					if (emoticonSlot != null)
					{
						var emoticon = ResourceHelper.Load("Prefab/UI/Emoticon", true) as GameObject;
						emoticon.transform.parent = emoticonSlot;
						emoticon.transform.localScale = Vector3.one;
						emoticon.transform.localPosition = Vector3.zero;
						emoticon.name = "Emoticon";
						emoticon.SetActive(true);
						
						UIEmoticon uiEmoticon = emoticon.GetComponent<UIEmoticon>();
						uiEmoticon.randomEmoticon = false;
    				}										

					// Moves the whole model hierarchy onto this frame's layer.
					GameObjectHelper.ChangeLayersRecursively(go, LayerMask.LayerToName(gameObject.layer));
					
					if (callback != null)
					{
						callback(this, go);
						callback = null;
					}
				}
				
			},ID, gameObject);
		}
		else
		{
			character = FactoryHelper.CreateCharacter((uint)ID, slot.gameObject, false, false);
			if (character != null)
			{
				GameObjectHelper.ChangeLayersRecursively(character, LayerMask.LayerToName(gameObject.layer));
			}
			else
			{
				Debug.LogError("Not Exist Charater : " + ID);
			}
		}

		return true;
	}

	/// <summary>
	/// Shows a player character from explicit values; isLike drives the like marker and ultimate
	/// drives the star count.
	/// </summary>
	public void SetPlayerCharacterID(int ID, int level, int enchant, int ultimate, bool isLike, bool useLoadAsync = true)
	{
		this.isAsync = useLoadAsync;
		
		SetCharacterID(ID);
		
		if (goLike != null) goLike.SetActive(isLike);

		DataActor data = DataActor.GetByID((uint)ID);
		if (data == null) {
			return;
		}

		if (labelEnchant != null) {
			if (enchant > 0) {
				labelEnchant.gameObject.SetActive(true);
				ArrayList extraInfos = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "characterEnchantCountByGrade");
				// The server table holds the maximum enchant per grade, indexed by grade. With an
				// entry of 5, enchant 3 shows "+3" and enchant 5 or more shows "+Max".
				int maxEnchant = int.Parse(extraInfos[(int)data.GetGRADE()].ToString());
				labelEnchant.text = string.Format("+{0}", maxEnchant > enchant ? enchant.ToString() : "Max");
			} else {
				labelEnchant.gameObject.SetActive(false);
			}
		}

		SetEnchant(ultimate);

		if (labelLevel != null) {
			labelLevel.gameObject.SetActive(true);
			// The conditional applies to (max > level || isBookUI). With a max of 60, level 60
			// shows "LV.Max", but the book UI shows "LV.60".
			labelLevel.text = "LV." + (data.GetMAX_LEVEL() > level || isBookUI ? level.ToString() : "Max");
		}

		if (masterIcon != null) masterIcon.gameObject.SetActive(Root.Instance.UserInfo.isMasterCharacter((uint)ID));

		if (upgradable != null) upgradable.SetActive(false);
	}

	/// <summary>
	/// key identifies the owned character; the like flag, upgrade marker, equipment and skills are
	/// looked up by it rather than passed in.
	/// </summary>
	public void SetPlayerCharacterKey(int ID, int key, int level, int enchant, int ultimate)
	{
		SetCharacterID(ID);

		if (goLike != null) goLike.SetActive(GameDataManager.Instance.IsLike((uint)key));
		
		DataActor data = DataActor.GetByID((uint)ID);
		if (data == null) {
			return;
		}

		if (labelEnchant != null) {
			if (enchant > 0) {
				labelEnchant.gameObject.SetActive(true);
				ArrayList extraInfos = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "characterEnchantCountByGrade");
				int maxEnchant = int.Parse(extraInfos[(int)data.GetGRADE()].ToString());
				labelEnchant.text = string.Format("+{0}", maxEnchant > enchant ? enchant.ToString() : "Max");
			} else {
				labelEnchant.gameObject.SetActive(false);
			}
		}

		SetEnchant(ultimate);

		if (labelLevel != null) {
			labelLevel.gameObject.SetActive(true);
			labelLevel.text = "LV." + (data.GetMAX_LEVEL() > level || isBookUI ? level.ToString() : "Max");
		}

		if (masterIcon != null) masterIcon.gameObject.SetActive(Root.Instance.UserInfo.isMasterCharacter((uint)ID));

		if (upgradable != null)
		{
			var info = Root.Instance.UserInfo.GetCharInfoByKey((uint)key);
			// The upgrade marker appears only when the GameAlarm setting is off and an upgrade is
			// possible.
			if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleCharacter(info))
			{
				upgradable.SetActive(true);
			}
			else
			{
				upgradable.SetActive(false);
			}
		}

		if (itemFrame.Length > 0)
		{
			var charInfo = Root.Instance.UserInfo.GetCharInfoByKey((uint)key);
			// Shows the extension frames the character's grade allows before their contents are
			// filled.
			SetEquipSlot(charInfo);
			
			for (int i = 0; i < itemFrame.Length; i++) {
					// A key of 0 or less resets every slot, though SetEquipSlot above still
					// looks up the CharInfo.
					if (key <= 0) {
						itemFrame[i].Reset(UIItemFrame.EStateCurrent.Normal);
					} else {
						EquipItem equip = charInfo.GetEquipItemBySlotNo(i);
						if (equip != null) {
							if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.UpgradeIsPossibleOneDepth(equip.id, equip.EnchantCount) && !Root.IsVisitUser)
							{
								itemFrame[i].Setup(equip, UIItemFrame.EStateCurrent.Upgradable, false);
							}
							else
							{
								itemFrame[i].Setup(equip, UIItemFrame.EStateCurrent.Normal, false);
							}
						} else {
							bool allowEquip = true;
							if (i > 2)
							{
								// Extension slots are usable only if the CharInfo reports them
								// open; otherwise they show Locked.
								allowEquip = charInfo.IsOpenEquipmentSlot(i-3);
							}

							if (allowEquip)
							{
								// Maps the slot index to an item type: slots 0 to 2 give types 1
								// to 3, and slots 3 to 5 give i-2, which is again 1 to 3.
								var itemType = (EEquipItemType)(i >= 3 ? i - 2 : i + 1);
								if (!Root.IsVisitUser)
								{
									if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.EquipPossible(itemType))
									{
										itemFrame[i].Reset(UIItemFrame.EStateCurrent.Upgradable);
									}
									else
									{
										itemFrame[i].Reset(UIItemFrame.EStateCurrent.Empty);
									}
								}
								else
								{
									itemFrame[i].Reset(UIItemFrame.EStateCurrent.Normal);
								}
							}
							else
							{
								itemFrame[i].Reset(UIItemFrame.EStateCurrent.Locked);
							}
						}
					}
			}
		}

		if (skillFrame.Length > 0 && key > 0)
		{
			CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey((uint)key);
			
			ArrayList extraInfos = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("maxes", "skillSlotCountByGrade");
			// Entries are boxed longs, so they are unboxed as long before narrowing; a direct int
			// cast would throw InvalidCastException.
			int maxSlot = (int) (long) extraInfos[(int) charInfo.CharacterData.GetGRADE()];
			
			// Walks four skill frames; a frame holds a skill only when its index is below the
			// actor's skill count.
			for (int i = 0; i < 4; i++) {
				var state = skillFrame[i].transform.FindChild("SkillState").GetComponent<XSUIState>();
				if (charInfo.CharacterData.GetSKILL_IDCount() > i) {
					skillFrame[i].gameObject.SetActive(true);
					
					// Level 0 is an unlearned skill. It shows Upgradable if learnable, or Normal
					// when GameAlarm is on, Locked if not learnable, and Normal for visitors.
					if (charInfo.GetSkillLevel(i) <= 0) {
						state.SetActive("Empty");
						
						if (!Root.IsVisitUser)
						{
							if (NavigateHelper.SkillUpgradeIsPossible(charInfo.CharacterData.GetSKILL_ID(i).GetID(), charInfo.GetSkillLevel(i)))
							{
								skillFrame[i].Set(charInfo.CharacterData.GetSKILL_ID(i).GetID(), charInfo, SettingPrefs.Instance.GameAlarm ? UISkillFrame.ECurrentState.Normal : UISkillFrame.ECurrentState.Upgradable, false);
							}
							else
							{
								skillFrame[i].Set(charInfo.CharacterData.GetSKILL_ID(i).GetID(), charInfo, UISkillFrame.ECurrentState.Locked, false);
							}
						}
						else
						{
							skillFrame[i].Set(charInfo.CharacterData.GetSKILL_ID(i).GetID(), charInfo, UISkillFrame.ECurrentState.Normal, false);
						}
					} else {
						state.SetActive("On");
						
						// A learned skill is Upgradable only with alarms off, an upgrade possible,
						// a level below the grade's maximum and no visitor view.
						if (!SettingPrefs.Instance.GameAlarm && NavigateHelper.SkillUpgradeIsPossible(charInfo.CharacterData.GetSKILL_ID(i).GetID(), charInfo.GetSkillLevel(i)) && charInfo.GetSkillLevel(i) < NavigateHelper.GetMaxSkillLevel(charInfo.GetGrade()) && !Root.IsVisitUser) {
							skillFrame[i].Set(charInfo.CharacterData.GetSKILL_ID(i).GetID(), charInfo, UISkillFrame.ECurrentState.Upgradable, false);
						} else {
							skillFrame[i].Set(charInfo.CharacterData.GetSKILL_ID(i).GetID(), charInfo, UISkillFrame.ECurrentState.Normal, false);
						}
					}
				} else {
					// Frames beyond the skill count are cleared and hidden.
					state.SetActive("Empty");
					skillFrame[i].Reset(UISkillFrame.ECurrentState.Normal);
					skillFrame[i].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the star list, so enchant 3 adds "Star01", "Star02" and "Star03". Zero or negative
	/// values leave the list empty.
	/// </summary>
	private void SetEnchant(int enchant)
	{
		if (listEnchant == null)
		{
			return;
		}

		listEnchant.ClearItems();

		for (int i = 0; i < enchant; i++)
		{
			listEnchant.AddItem("Star0" + (i + 1)).SetActive(true);
		}

		listEnchant.OnReposition();
	}
	
	private void SetEquipSlot(CharInfo info)
	{
		if (info == null)
		{
			return;
		}

		// All three extension frames are hidden first, then shown cumulatively: grade S shows one,
		// SS two and SSS three, relying on EGrade's ordering.
		itemFrame[EXTENSION_SLOT].gameObject.SetActive(false);
		itemFrame[EXTENSION_SLOT+1].gameObject.SetActive(false);
		itemFrame[EXTENSION_SLOT+2].gameObject.SetActive(false);
		
		if (info.GetGrade() >= EGrade.S)
		{
			itemFrame[EXTENSION_SLOT].gameObject.SetActive(true);
			if (info.GetGrade() >= EGrade.SS)
			{
				itemFrame[EXTENSION_SLOT+1].gameObject.SetActive(true);
				if (info.GetGrade() >= EGrade.SSS)
				{
					itemFrame[EXTENSION_SLOT+2].gameObject.SetActive(true);
				}
			}
		}
	}

	public void SetAnimation(ECharAnimation animation)
	{
		if (character != null) {
			// Restarts the model's AnimationPlayer before playing, so the new clip replaces the
			// current one.
			AnimationPlayer ap = character.GetComponentInChildren<AnimationPlayer>();
			ap.Init(false);
			ap.PlayAnimaion(animation, false, true, true, true);
		}
	}

	public void SetFaceAnimation(EFaceAnimation face)
	{
		if (character != null) {
			UIFaceAnimation ua = character.GetComponentInChildren<UIFaceAnimation>();
			ua.Play(face);
		}
	}
	
	public void SetEmoticon(EEmoticon emoticon)
	{
		if (character != null) {
			UIEmoticon ue = character.GetComponentInChildren<UIEmoticon>();
			ue.SetEmotion(emoticon);
		}
	}

	/// <summary>
	/// Receives the frame and the newly instantiated model once an async load finishes.
	/// </summary>
	public delegate void LoadAsyncCallback(UICharacterFrameMid frame, GameObject go);


	/// <summary>
	/// Compares every stat from AS_MinDamage up to but not including AS_Max and records only
	/// changed ones as after minus before, so 100 rising to 120 stores +20.
	/// </summary>
	public void ShowUpgradeSequence(DataActor beforeData, DataActor afterData)
	{
		Dictionary<EAppliableStat, float> diff = new Dictionary<EAppliableStat, float>();
		for (EAppliableStat i = EAppliableStat.AS_MinDamage; i < EAppliableStat.AS_Max; ++i)
		{
			if (StatHelper.statWithoutItem(beforeData, i) != StatHelper.statWithoutItem(afterData, i))
			{
				diff.Add(i, StatHelper.statWithoutItem(afterData, i) - StatHelper.statWithoutItem(beforeData, i));
			}
		}
		StartCoroutine(UpgradeSequence(diff));
	}
	
	public void ShowUpgradeSequence(CharInfo beforeInfo, CharInfo afterInfo)
	{
		Dictionary<EAppliableStat, float> diff = new Dictionary<EAppliableStat, float>();
		for (EAppliableStat i = EAppliableStat.AS_MinDamage; i < EAppliableStat.AS_Max; ++i)
		{
			if (StatHelper.statWithoutItem(beforeInfo, i) != StatHelper.statWithoutItem(afterInfo, i))
			{
				diff.Add(i, StatHelper.statWithoutItem(afterInfo, i) - StatHelper.statWithoutItem(beforeInfo, i));
			}
		}
		StartCoroutine(UpgradeSequence(diff));
	}
	
	/// <summary>
	/// Shows one stat every half second. The text is red when setPenalty marks the change and green
	/// otherwise, "[-]" closes the color, and non-negative values get a "+" prefix. An empty
	/// dictionary shows nothing.
	/// </summary>
	private IEnumerator UpgradeSequence(Dictionary<EAppliableStat, float> stats)
	{
		foreach (var stat in stats)
		{
			charUpgradeSeq.SetActive(true);
			string type = (StatHelper.setPenalty(stat.Value, stat.Key) ? "[ff0000]" : "[31f54a]") + Localization.Localize(stat.Key.ToString()) + "[-]";
			string value = (StatHelper.setPenalty(stat.Value, stat.Key) ? "[ff0000]" : "[31f54a]") + (stat.Value < 0 ? " " : " +") + StatHelper.statToString(stat.Value, stat.Key, false) + "[-]";
			charUpgradeSeq.GetComponent<ActiveSpawnParticle>().SetText(type, value);
			charUpgradeSeq.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}
		yield return null;
	}
}
