/*
 * Drives one battle HUD slot for a character's first equipped skill. It shows cooldown progress
 * and switches the slot's visual state between Empty, None, Normal, Ready and Dead, and it lets
 * the player trigger the skill once it is ready. Setup must run first: it binds a CharInfo and
 * takes the skill from the matching BattleActor, after which Update polls cooldown index 0 each
 * frame while the slot shows Normal. Messenger events keep the slot in step with skill use,
 * revival and death. A fever effect spawned when the slot turns ready is copied into the skill's
 * isFever flag when the skill is used, whether by a press or by auto-ready.
 */
using UnityEngine;

/// <summary>
/// Class that represents ActiveSkillItem.
/// </summary>
public class ActiveSkillItem : MonoBehaviour {

	public UICharacterFrameLow characterFrame = null;
	public XSUIState state = null;
	
	public UISlider sliderCooltime = null;
	public UILabel labelCooltime = null;
	
	public CharInfo charInfo = null;
	
	protected EquipSkill activeSkill = null;
	protected bool isReadySkill = false;
	protected Transform feverEffect;
	protected Transform feverReadyEffect;
	
	void Start() {
	}
	
	protected virtual void OnEnable() {
		// Each listener added here is removed in OnDisable with a matching callback, so a disabled
		// slot stops reacting to battle events.
		Messenger<BattleActor, EquipSkill>.AddListener("OnUsedEqupSkill", new Callback<BattleActor, EquipSkill>(OnUsedEqupSkill));
		Messenger.AddListener("OnContinueBattle", new Callback(OnContinueBattle));
		Messenger<CharInfo>.AddListener("OnRefreshActorState", new Callback<CharInfo>(OnRefreshActorState));
	}
	
	protected virtual void OnDisable() {
		Messenger<BattleActor, EquipSkill>.RemoveListener("OnUsedEqupSkill", new Callback<BattleActor, EquipSkill>(OnUsedEqupSkill));
		Messenger.RemoveListener("OnContinueBattle", new Callback(OnContinueBattle));
		Messenger<CharInfo>.RemoveListener("OnRefreshActorState", new Callback<CharInfo>(OnRefreshActorState));
		
		// The ready effect is a spawned UI effect, so it is handed back through GameHelper here;
		// the field keeps its reference.
		if(this.feverReadyEffect != null) {
			GameHelper.DespawnUIEffect(this.feverReadyEffect);
		}
	}
	
	private void OnContinueBattle() {
		if(charInfo != null) {
			// Continuing the battle revives the bound character at full MaxHP and puts the slot
			// back into Normal, so Update resumes the cooldown display.
			charInfo.OnRevival(charInfo.MaxHP);
			state.SetActive("Normal");
		}
	}
	
	protected virtual void OnRefreshActorState(CharInfo info) {
		// The event carries any actor's CharInfo; only the one bound by Setup is handled.
		if(this.charInfo != info || info == null) {
			return;
		}
		
		if(this.state == null) {
			return;
		}
		
		if(info.IsDie()) {
			this.state.SetActive("Dead");
		} else {	
			this.state.SetActive("Normal");
		}
	}

	protected virtual void Update() {
		if(this.charInfo == null || this.activeSkill == null) {
			return;
		}
		
		// Only Normal is polled. Once the cooldown reaches zero and the slot switches to Ready,
		// the block below runs a single time, until OnUsedEqupSkill returns the slot to Normal.
		if(!this.state.GetActive().name.Equals("Normal")) {
			return;
		}
		
		// The "##" format rounds and prints no zero digit, so 12.6 shows "13" and 0.4 shows an
		// empty label.
		this.labelCooltime.text = charInfo.CooldownTimer(0).ToString("##");
		this.sliderCooltime.sliderValue = charInfo.CooldownRate(0);
		
		if(charInfo.CooldownRate(0) <= 0.0f) {
			bool tutorialIsBlockFever = false;
			bool tutorialIsMustFever = false;
			
			// During an unfinished tutorial, a slot carrying a UITutorialObject defers to the
			// tutorial manager. The manager can hold the slot in Normal, block the fever roll, or
			// force it.
			if(Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial) {
				if(Root.Instance.tutorialUIManager != null && gameObject.GetComponent<UITutorialObject>() != null) {					
					if(Root.Instance.tutorialUIManager.isBlockActiveSkill == true) {
						return;
					}
					tutorialIsBlockFever = Root.Instance.tutorialUIManager.isBlockFever;
					tutorialIsMustFever = Root.Instance.tutorialUIManager.isMustFever;
				}
			}
			
			this.isReadySkill = false;
			this.state.SetActive("Ready");
			if(!string.IsNullOrEmpty(this.charInfo.CharacterData.GetFEVER_EFFECT())) {
				if(tutorialIsBlockFever) {
					return;
				}
				
				// Random.Range with integer bounds excludes 100, so 21 of the 100 possible values
				// (0 to 20) pass, giving a 21% fever chance unless the tutorial forces it.
				if(Random.Range(0, 100) <= 20 || tutorialIsMustFever) {
					this.feverEffect = GameHelper.SpawnFeverEffect(this.charInfo.CharacterData.GetFEVER_EFFECT(), gameObject);
					this.feverReadyEffect = GameHelper.SpawnUIEffect("Eff_EmblemReadyUI", transform.position);
				}
			}
		}
	}
	
	private void OnDisableFeverEffect(GameObject go) {
		Debug.LogError("OnDisableFeverEffect");
		if(feverReadyEffect != null) {
			GameHelper.DespawnUIEffect(feverReadyEffect);
			feverReadyEffect = null;
		}
		
		feverEffect = null;
	}
	
	public void Setup(CharInfo info) {
		if(Root.Instance == null) {
			return;
		}
		
		this.charInfo = info;
		if(info == null) {
			this.state.SetActive("Empty");
		} else {
			BattleActor actor = BattleSystem.Instance.GetActorByCharInfo(this.charInfo);
			if(actor == null) {
				Debug.LogError("Not Exist BattleActor : ActiveSkillItem" + this.charInfo.Name);
				return;
			}
			this.activeSkill = actor.skillController.GetSkillByIndex(0);
			// A missing skill, or one whose OCCUR_TRIGGER is 1, leaves the slot in None with
			// activeSkill null, so Update and OnUseActiveSkill do nothing for it.
			if(this.activeSkill == null || this.activeSkill.dataSkill.GetOCCUR_TRIGGER() == 1) {
				this.state.SetActive("None");
				this.activeSkill = null;
			} else {
				this.state.SetActive("Normal");
			}
			
			UIManagerHelper.SetCharacterFrameLow(this.characterFrame.gameObject, this.charInfo, true, false, false);
		}
	}
	
	/// <summary>
	/// Click handler. Each guard below rejects the press in turn; a press that passes them all
	/// copies whether the fever effect is still visible into isFever and hides the effects. The
	/// result of Ready() goes into isReadySkill, so later presses are refused until OnUsedEqupSkill
	/// clears it.
	/// </summary>
	public virtual void OnUseActiveSkill(GameObject go) {
		
		if(this.activeSkill == null) {
			Debug.LogError("OnUseActiveSkill activeSkill == null");
			return;
		}
		
		if(this.isReadySkill) {
			Debug.LogError("OnUseActiveSkill isReadySkill == true");
			return;
		}
		
		if(this.charInfo.CooldownRate(0) > 0.0f) {
			Debug.LogError("OnUseActiveSkill charInfo.CooldownRate(0)" + charInfo.CooldownRate(0));
			return;
		}
		
		// The press is accepted only while the slot shows Ready.
		if(!this.state.GetActive().name.Equals("Ready") || this.state.GetActive().name.Equals("Empty")) {
			Debug.LogError("OnUseActiveSkill33 ");
			return;
		}
		
		if(this.activeSkill.isPassiveSkill) {
			Debug.LogError("skill is isPassiveSkill");
			return;
		}
				
				
		if(!BattleSystem.Instance.IsPlayableBattle) {
			Debug.LogError("IsPlayableBattle == false");
			return;
		}
		
		
		BattleActor actor = BattleSystem.Instance.GetActorByCharInfo(this.charInfo);
		
		// Only one skill lock-on may run at a time across the whole battle.
		if(BattleSystem.Instance.IsPlaySkillLockOn())
		{
			Debug.Log("SkillOnActor exist Another Actor!!!");
			return;
		}
		
		
		if(feverEffect != null) {
			this.activeSkill.isFever = feverEffect.gameObject.activeSelf ? true : false;
		} else {
			this.activeSkill.isFever = false;
		}
		this.OnDisableSkillEffects();
		
		this.isReadySkill = activeSkill.Ready();
	}

	private void OnUsedEqupSkill(BattleActor owner, EquipSkill skill) {
		// Every actor's skill use reaches this handler, but only this slot's skill resets it. For
		// actors with autoReadySkill, isFever is set here because the press path in
		// OnUseActiveSkill was not taken.
		if(this.activeSkill == skill) {
			this.state.SetActive("Normal");
			this.isReadySkill = false;
			
			if(owner.autoReadySkill == true) {
				if(feverEffect != null) {
					this.activeSkill.isFever = feverEffect.gameObject.activeSelf ? true : false;
				} else {
					this.activeSkill.isFever = false;
				}
			}
			
			this.OnDisableSkillEffects();
		}
	}
	
	/// <summary>
	/// The effects are hidden and their references dropped, so the next ready transition spawns
	/// fresh ones.
	/// </summary>
	private void OnDisableSkillEffects() {
		if(this.feverEffect != null) {
			this.feverEffect.gameObject.SetActive(false);
			this.feverEffect = null;
		}
		
		if(this.feverReadyEffect != null) {
			this.feverReadyEffect.gameObject.SetActive(false);
			this.feverReadyEffect = null;
		}
	}

	private void OnPressActiveSkill(GameObject go) {
		// Holding the button while the skill is still cooling down broadcasts the skill ID for a
		// detail popup, and OnReleaseActiveSkill hides it again.
		if((this.charInfo != null) && this.charInfo.CooldownRate(0) > 0.0f) {
			Messenger<uint, CharInfo>.Broadcast("OnShowSkillDetailInfo", this.activeSkill.dataSkill.GetID(), this.charInfo, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
	
	private void OnReleaseActiveSkill(GameObject go) {
		Messenger.Broadcast("OnHideSkillDetailInfo", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
