/*
 * Turns the skill slot into a summon button for an AllyInfo. Setup(AllyInfo) puts the slot in
 * Summonable or Empty. OnSummon binds the ally's main character through the base Setup and starts
 * a 60-second countdown. When the countdown runs out while that character is alive, OnUnsummon
 * broadcasts the event and marks the slot Dead. The base cooldown and fever logic keeps running
 * every frame alongside the countdown.
 */
using UnityEngine;

/// <summary>
/// Class that represents UISummonAlly.
/// </summary>
public class UISummonAlly : ActiveSkillItem {
	
	protected const float PLAY_COOLTIME = 60.0f;
		
	public GameObject time = null;
	public UILabel labelValue = null;
	
	private AllyInfo ally = null;
	private float reaminTime = 0.0f;
	
	/// <summary>
	/// Every write also refreshes labelValue in "00" format, so 7.6 shows "08".
	/// </summary>
	private float CurrentCooltime {
		get { return this.reaminTime; }
		set { 
			this.reaminTime = value; 
			this.labelValue.text = this.reaminTime.ToString("00");
		}
	}
	
	private void Start() {
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		this.CurrentCooltime = 0.0f;
	}
	
	protected override void OnDisable() {
		base.OnDisable();
	}
	
	protected override void Update() {
		base.Update();
		
		// The countdown keeps dropping below zero, and the time object is shown only while it
		// stays positive.
		this.CurrentCooltime -= Time.deltaTime;
		this.time.SetActive(this.CurrentCooltime > 0.0f);
		if(this.time.activeSelf == false) {
			GameObject go = this.state.GetActive();
			// A living bound character is unsummoned once the countdown is not positive. On later
			// frames OnUnsummon returns early because the state is already Dead.
			if(this.charInfo != null && !this.charInfo.IsDie()) {
				this.OnUnsummon();
			}
		}
	}
	
	public void OnSummon() {
		if(this.ally == null) {
			return;
		}
		
		if(!BattleSystem.Instance.IsPlayableBattle) {
			return;
		}
		
		if(!this.state.GetActive().name.Equals("Summonable")) {
			return;
		}
		Messenger.Broadcast("OnSummonAlly", MessengerMode.DONT_REQUIRE_LISTENER);
		this.ally.IsSummonAlly = true;
		// The base Setup binds the character and sets Normal or None, replacing Summonable.
		this.Setup(this.ally.GetMainCharInfo());
		if(BattleSystem.Instance != null) {
			BattleActor actor = BattleSystem.Instance.GetActorByCharInfo(this.charInfo);
			if(actor != null) {
				// The slot's auto checkbox is synced to the summoned actor's autoReadySkill flag.
				Transform trans = GameObjectHelper.Search(transform, "btnUnitAuto");
				if(trans != null) {
					UICheckbox checkbox = trans.GetComponent<UICheckbox>();
					if(checkbox != null) {
						checkbox.isChecked = actor.autoReadySkill;
					}
				}
			}
		}
		this.CurrentCooltime = UISummonAlly.PLAY_COOLTIME;
		this.StartCoroutine(BattleSystem.Instance.OnChangeCommonTargetBySide(EActorSide.Enemy));
	}
	
	public void OnUnsummon() {
		if(this.ally == null) {
			return;
		}
		
		if(this.state.GetActive().name.Equals("Dead")) {
			return;
		}
		Messenger.Broadcast("OnUnsummonAlly", MessengerMode.DONT_REQUIRE_LISTENER);
		
		this.CurrentCooltime = 0.0f;
		this.state.SetActive("Dead");
	}
	
	protected override void OnRefreshActorState(CharInfo info) {
		if(this.charInfo != info || info == null) {
			return;
		}
		
		if(this.state == null) {
			return;
		}
		
		if(info.IsDie()) {
			this.CurrentCooltime = 0.0f;
			this.state.SetActive("Dead");
		} else if(this.CurrentCooltime > 0.0f) {
			this.state.SetActive("Normal");
		}
	}
	
	public override void OnUseActiveSkill(GameObject go) {
		// While the slot shows Summonable, a click summons, and only when the battle info carries
		// ally data; otherwise the base skill press runs.
		if(this.state.GetActive().name.Equals("Summonable")) {
			BattleInfo info = GameDataManager.Instance.GetBattleInfo();
			if(info != null && info.AllyInfo != null) {
				this.OnSummon();
			}
		} else {
			base.OnUseActiveSkill(go);
		}
	}
	
	public void Setup(AllyInfo info) {
		bool isDirect = false;
		
		if(Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial) {
			// At tutorial point index 2, the slot becomes Summonable regardless of the ally data.
			if(Root.Instance.tutorialUIManager != null && Root.Instance.tutorialUIManager.currentPointIndex == 2) {
				isDirect = true;
			}
		}
		
		// Otherwise an ally is summonable when its Key is positive or it is marked isExosAlly.
		if((info != null && info.Key > 0) || (info != null && info.isExosAlly) || isDirect == true) {
			this.ally = info;
			this.state.SetActive("Summonable");
			UIManagerHelper.SetCharacterFrameLow(this.characterFrame.gameObject, info.GetMainCharInfo(), true, false, true);
		} else {
			this.ally = null;
			this.state.SetActive("Empty");
		}
	}
}
