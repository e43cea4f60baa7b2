/*
 * Plays a scripted scene. Start finds five ally and five enemy spawn points, spawns the characters
 * listed by enum ID under "Actors", loads the dungeon's battleground on lobby layers, fades in,
 * and then runs a localized script one step at a time. The script text is split on ';' into steps.
 * Each ApplyScript coroutine resets every actor, performs one step, and calls OnNextApplyScript,
 * which starts the next step until the list runs out. A step reads "TARGET:ACTION". FADEIN and
 * FADEOUT steps fade the screen and then advance.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Class that represents TheatreSystem.
/// </summary>
public class TheatreSystem : MonoBehaviour {
		
	/// <summary>
	/// Seconds a step that plays no animation waits before the next step starts.
	/// </summary>
	protected const float PROGRESS_SCRIPT_TIME = 1.8f;
	
	public string dungeonID = string.Empty;
	
	public string[] allyIDs;
	public string[] enemyIDs;
	
	[HideInInspector]
	public List<TheatreActor> allyList = new List<TheatreActor>(5);
	[HideInInspector]
	public List<TheatreActor> enemyList = new List<TheatreActor>(5);
	
	[HideInInspector]
	public List<TheatreActor> allList = new List<TheatreActor>();
	
	public string scriptID;
	[HideInInspector]
	public List<string> scriptList = new List<string>();
	public bool isPastPlay = false;
	public GrayscaleEffect grayScaleEffect = null;
	
	protected int currentScriptIndex = 0;
	protected float nextScriptTime = 0.0f;
	/// <summary>
	/// Filled in Start from children named PositionAlly01 to PositionAlly05 and PositionEnemy01 to
	/// PositionEnemy05.
	/// </summary>
	protected Transform[] allySpawnPoint = new Transform[5];
	protected Transform[] enemySpawnPoint = new Transform[5];
	
	public FadeInOut FadeInOut {
		get;
		set;
	}
	
	private void Awake() {
		this.FadeInOut = this.GetComponent<FadeInOut>();
	}
	
	private IEnumerator Start() {
		Transform tmPosition = GameObjectHelper.Search(transform, "Positions");
		for(int i = 0; i < 5; ++i) {
			this.allySpawnPoint[i] = GameObjectHelper.Search(tmPosition, "PositionAlly0" + (i+1));
			this.enemySpawnPoint[i] = GameObjectHelper.Search(tmPosition, "PositionEnemy0" + (i+1));
		}
	
		// 1. Crate Battle Actor
		Transform tmActors = GameObjectHelper.Search(transform, "Actors");
		if(tmActors != null) {
			// Any actors left under the Actors node are destroyed before new ones are spawned.
			GameObjectHelper.DestroyAllChild(tmActors.gameObject);
		}
		
		this.allList.Clear();
		this.allyList.Clear();
		this.enemyList.Clear();

		// 2. Create Asset Character
		for(int i = 0; i < this.allyIDs.Length; ++i) {
			uint id = DataActor.GetIDByEnumID(this.allyIDs[i]);
			TheatreActor ally = CreateActor(id, this.allySpawnPoint[i]);
			this.allyList.Add(ally);
			this.allList.Add(ally);
		}
		
		for(int i = 0; i < this.enemyIDs.Length; ++i) {
			uint id = DataActor.GetIDByEnumID(this.enemyIDs[i]);
			TheatreActor enemy = CreateActor(id, this.enemySpawnPoint[i]);
			this.enemyList.Add(enemy);
			this.allList.Add(enemy);
		}
		
		// 3. Create Scrips
		this.scriptList.Clear();
		// Empty entries are dropped, so the text "A:Hello;;FADEOUT" yields two steps.
		string[] keywords = DatabaseHelper.OnLocalization(this.scriptID).Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		foreach(string k in keywords) {
			this.scriptList.Add(k);
		}
		
		this.nextScriptTime = 0.0f;
		this.currentScriptIndex = 0;
		this.grayScaleEffect.enabled = this.isPastPlay;
		this.SpawnBattlefield(this.dungeonID);
		// The first step starts only after the fade-in finishes, and it reads index 0, so the
		// script must contain at least one step.
		yield return this.FadeInOut.StartFadeIn();
		this.StartCoroutine(ApplyScript(this.scriptList[this.currentScriptIndex]));
	}
	
	private void Update() {
	}
	
	void OnNextApplyScript() {
		// Once the index passes the last step, nothing further is started and the scene stays as
		// it is.
		++this.currentScriptIndex;
		if(scriptList.Count <= this.currentScriptIndex) {
			return;
		}
		
		this.StartCoroutine(ApplyScript(this.scriptList[this.currentScriptIndex]));
	}
	
	private IEnumerator ApplyScript(string script) {
		
		// Reset hides talk boxes and returns face, emoticon and animation to idle, so each step
		// shows only its own action.
		foreach(TheatreActor actor in this.allList) {
			actor.Reset();
		}
		Debug.LogError("ApplyScript : " + script);
		
		bool isScript = false;
		List<TheatreActor> actorList = new List<TheatreActor>();
		// keywords[0] is the target or command and keywords[1] is the action. Text after a second
		// ':' falls into keywords[2] and is not shown.
		string[] keywords = script.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
		// TITLE, DESC and any unknown key leave isScript false and never call OnNextApplyScript,
		// so the script halts at such a step.
		switch(keywords[0]) {
		case "A":
			actorList.Add(this.allyList[0]);
			isScript = true;
			break;
		case "A_ALL":
			// The shared list itself is used here, not a copy.
			actorList = this.allyList;
			isScript = true;
			break;
		case "E":
			actorList.Add(this.enemyList[0]);
			isScript = true;
			break;
		case "E_ALL":
			actorList = this.enemyList;
			isScript = true;
			break;
		case "EVERY":
			actorList = this.allList;
			isScript = true;
			break;
		case "FADEIN":
			yield return this.FadeInOut.StartFadeIn();
			OnNextApplyScript();
			break;
		case "FADEOUT":
			yield return this.FadeInOut.StartFadeOut();
			OnNextApplyScript();
			break;
		case "TITLE":
			break;
		case "DESC":
			break;
		}
		
		// The action's first character selects what happens: "[Name]" sets an EEmoticon, "{Name}"
		// plays an ECharAnimation, "(x,z)" moves, "!text" shouts, and anything else is spoken in a
		// normal talk box.
		if(isScript == true) {
			bool isAnimation = false;
			if(keywords[1][0] == '[') {
				string value = keywords[1].Replace("[", string.Empty);
				value = value.Replace("]", string.Empty);
				
				EEmoticon emotionValue = (EEmoticon)System.Enum.Parse(typeof(EEmoticon), value);
				foreach(TheatreActor actor in actorList) {
					actor.emoticon.SetEmotion(emotionValue);
				}
			} else if(keywords[1][0] == '{') {
				string value = keywords[1].Replace("{", string.Empty);
				value = value.Replace("}", string.Empty);
				ECharAnimation animValue = (ECharAnimation)System.Enum.Parse(typeof(ECharAnimation), value);
				foreach(TheatreActor actor in actorList) {
					actor.animPlayer.PlayAnimaion(animValue, false, false, true, true, true, false, 1.0f, false);
				}
				isAnimation = true;
			} else if(keywords[1][0] == '(') {
				string value = keywords[1].Replace("(", string.Empty);
				value = value.Replace(")", string.Empty);
				string[] pos = value.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach(TheatreActor actor in actorList) {
					// Moves run as separate coroutines and are not awaited; the step still
					// advances after PROGRESS_SCRIPT_TIME.
					StartCoroutine(OnMoveTo(actor, float.Parse(pos[0]), float.Parse(pos[1])));
				}
			} else if(keywords[1][0] == '!') {
				// The leading '!' is removed and the rest of the text goes into the shout box.
				string value = keywords[1].Remove(0, 1);
				foreach(TheatreActor actor in actorList) {
					this.OnTalkActor(actor, value, true);
				}
			} else {
				foreach(TheatreActor actor in actorList) {
					this.OnTalkActor(actor, keywords[1]);
				}
			}
			
			if(!isAnimation) {
				yield return new WaitForSeconds(PROGRESS_SCRIPT_TIME);
				this.OnNextApplyScript();
			} else {
				// An animation step waits only on the first target actor's animPlayer before
				// advancing.
				while(actorList[0].animPlayer.isPlaying) {
					yield return null;
				}
				this.OnNextApplyScript();
			}
		}
	}
	
	private void OnEnable() {
	}
	
	private void OnDisable() {
	}
	
	public void SpawnBattlefield(string dungeonID) {
		DataDungeon dungeon = DataDungeon.GetByID(DataDungeon.GetIDByEnumID(dungeonID));
		
		// The dungeon record names the battleground prefab, which is loaded and parented under
		// this object. Its four named parts are then moved from battle layers onto lobby layers.
		GameObject defaultBattleground = ResourceHelper.Load("Prefab/Battle/BattleGround/" + dungeon.GetBATTLEGROUND_PREFAB_NAME(),true) as GameObject;
		defaultBattleground.transform.parent = transform;
		defaultBattleground.name = "BattleGround";
		
		Transform t = GameObjectHelper.Search(defaultBattleground.transform, "Battle Back");
		GameObjectHelper.ChangeLayersRecursively(t.gameObject, "Lobby Back");
		
		t = GameObjectHelper.Search(defaultBattleground.transform, "Battle Sky");
		GameObjectHelper.ChangeLayersRecursively(t.gameObject, "Lobby Back");
		
		t = GameObjectHelper.Search(defaultBattleground.transform, "Battle Front");
		GameObjectHelper.ChangeLayersRecursively(t.gameObject, "Lobby Front");
		
		t = GameObjectHelper.Search(defaultBattleground.transform, "Battle Ground");
		GameObjectHelper.ChangeLayersRecursively(t.gameObject, "Lobby Ground");
	}
	
	public TheatreActor CreateActor(uint id, Transform spawnPoint, string rootName = "Actors") {
		Transform actors = GameObjectHelper.Search(transform, rootName);
		GameObject prefab = FactoryHelper.CreateCharacter(id, actors.gameObject, false, false);
		// Each actor takes its spawn point's local pose at battle scale, is moved to the
		// LobbyActor layer, and is wrapped in a TheatreActor holding its animation, emoticon and
		// face components.
		prefab.transform.localScale = CommonDefine.BATTLE_ACTOR_SCALE;
		prefab.transform.localRotation = spawnPoint.localRotation;
		prefab.transform.localPosition = spawnPoint.localPosition;
		
		TheatreActor actor = new TheatreActor();
		actor.prefab = prefab;
		actor.animPlayer = prefab.GetComponentInChildren<AnimationPlayer>();
		actor.emoticon = prefab.GetComponentInChildren<UIEmoticon>();
		actor.faceAnimation = prefab.GetComponentInChildren<UIFaceAnimation>();
		GameObjectHelper.ChangeLayersRecursively(prefab, "LobbyActor");
				
		return actor;
	}
	
	/// <summary>
	/// Plays Run, then moves in 0.05 s ticks while time climbs 0.05, 0.10 and so on to about 1.
	/// Lerp with that fraction reaches (x, 0, z) after roughly 20 ticks, about one second, and then
	/// Idle plays.
	/// </summary>
	IEnumerator OnMoveTo(TheatreActor actor, float x, float z) {
		// Run Animation
		actor.animPlayer.PlayAnimaion(ECharAnimation.Run, false, true, true, true, true, false, 1.0f, false);
		Vector3 currentPos = actor.prefab.transform.localPosition;
		Vector3 destPos = new Vector3(x, 0.0f, z);
		float time = 0.0f;
		while (time < 1.0f) {
			yield return new WaitForSeconds(0.05f);
			time += 0.05f;
			actor.prefab.transform.localPosition = Vector3.Lerp(currentPos, destPos, time);
		}
		actor.animPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, true, true, true, false, 1.0f, false);
	}
	
	/// <summary>
	/// Per-actor handles. The talk fields are empty until OnTalkActor first creates a talk box for
	/// the actor.
	/// </summary>
	public class TheatreActor {
		public GameObject prefab = null;
		public UILabel labelTalk = null;
		public UISlicedSprite imgTalkBG = null;
		public UILabel labelTalkShout = null;
		public UISlicedSprite imgShoutBG = null;
		public UIFaceAnimation faceAnimation = null;
		public UIEmoticon emoticon = null;
		public AnimationPlayer animPlayer = null;
		
		public void Reset() {
			if(this.labelTalk != null) {
				// The visible box root sits three parents above its label, so that object is
				// hidden rather than the label itself.
				this.labelTalk.transform.parent.parent.parent.gameObject.SetActive(false);
			}
			
			if(this.labelTalkShout != null) {
				this.labelTalkShout.transform.parent.parent.parent.gameObject.SetActive(false);
			}
			
			if(this.faceAnimation != null) {
				this.faceAnimation.Play(EFaceAnimation.Idle);
			}
		
			if(this.emoticon != null) {
				this.emoticon.SetEmotion(EEmoticon.None);
			}
			
			if(this.animPlayer != null) {
				this.animPlayer.PlayAnimaion(ECharAnimation.Idle, false, true, true, true, false, false, 1.0f, false);
			}
		}
	}

	private void OnTalkActor(TheatreActor actor, string msg, bool isShout = false) {		
		string spriteName = "TalkBox_NormalUI";
		if(isShout == true) {
			spriteName = "TalkBox_ShoutUI";
		}
		
		UILabel label = null;
		UISlicedSprite image = null;
		
		Transform tmSocket = GameObjectHelper.Search(actor.prefab.transform, "Socket High");
		Transform spawnedObject = GameObjectHelper.Search(actor.prefab.transform, spriteName);
		if(spawnedObject == null) {
			// A new box is loaded, placed at the actor's "Socket High" point, and named after its
			// sprite. Its label and background are stored on the actor, so Reset can hide them
			// later.
			GameObject prefab = ResourceHelper.Load("Prefab/Effect/Play/" + spriteName, true) as GameObject;
			prefab.transform.parent = transform;
			spawnedObject = prefab.transform;
			spawnedObject.localScale = Vector3.one;
			spawnedObject.position = tmSocket.position;
			spawnedObject.name = spriteName;
			
			label = GameObjectHelper.Search(spawnedObject, "labelScript").GetComponent<UILabel>();
			image = GameObjectHelper.Search(spawnedObject, "imgBackground").GetComponent<UISlicedSprite>();
			if(isShout) {
				actor.labelTalkShout = label;
				actor.imgShoutBG = image;
			} else {
				actor.labelTalk = label;
				actor.imgTalkBG = image;
			}
			GameObjectHelper.ChangeLayersRecursively(prefab, "LobbyActor");
		} else {
			label = GameObjectHelper.Search(spawnedObject, "labelScript").GetComponent<UILabel>();
			image = GameObjectHelper.Search(spawnedObject, "imgBackground").GetComponent<UISlicedSprite>();
		}
		
		label.text = msg;
		// A base height of 142.77 fits one line, and each extra unit of the label's relative
		// height adds 50. A relativeSize.y of 3 gives 142.77 + 100 = 242.77.
		float height = 142.77f + (label.relativeSize.y - 1.0f) * 50.0f;
		image.transform.localScale = new Vector3(image.transform.localScale.x, height, 1.0f);
		spawnedObject.gameObject.SetActive(true);
	}
}
