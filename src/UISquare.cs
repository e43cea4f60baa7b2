/*
 * Runs the lobby square view, which builds and refreshes deck characters through the
 * LobbyActorManager on the same GameObject. That happens at Start and again whenever
 * OnRefreshSquareCharacters is broadcast while the view is enabled. OnChangeCharacter messages
 * swap an actor's model for its upgrade ID in a coroutine, update its name tag and play an upgrade
 * animation.
 */
using UnityEngine;
using System.Collections;

public class UISquare : UIManager {
	
	[HideInInspector]
	public LobbyActorManager actorManager = null;

	public GameObject gatchaActor = null;

	public GameObject background = null;

	/// <summary>
	/// Passed to RefreshDeckActor once and then cleared, so it affects only the next refresh.
	/// </summary>
	public bool dontRunOut = false;
	

	#region Instance method
	
	public override void Awake()
	{
		base.Awake();
		// Awake runs before Start, so actorManager is set before Start's first RefreshCharacter.
		this.actorManager = this.gameObject.GetComponent<LobbyActorManager>();
	}
	
	#endregion

	void Start () {
		this.RefreshCharacter();
	}
	
	void Update () {
	
	}
	
	
	#region Event receiver methods

	private void OnEnable()
	{
		Messenger.AddListener("OnRefreshSquareCharacters", this.RefreshCharacter);
		Messenger<LobbyActor>.AddListener("OnChangeCharacter", ChangeCharacter);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("OnRefreshSquareCharacters", this.RefreshCharacter);
		Messenger<LobbyActor>.RemoveListener("OnChangeCharacter", ChangeCharacter);
	}
	
	#endregion
	
	private void RefreshCharacter()
	{
		Debug.Log("RefreshCharacter");
		actorManager.BuildDeckCharacter(gatchaActor);
		actorManager.RefreshDeckActor(dontRunOut);
		dontRunOut = false;
	}

	private void SpawnDefault(uint dungeonID)
	{
		DataDungeon dungeon = DataDungeon.GetByID(dungeonID);
		
		string dungeonName = "LobbyTown01";
		// Loads the LobbyTown01 battleground under background and moves its back and sky onto
		// Lobby Back, its front onto Lobby Front and its ground onto Lobby Ground.
		GameObject go = ResourceHelper.Load("Prefab/Battle/BattleGround/" + dungeonName, true) as GameObject;
		go.transform.parent = background.transform;
		GameObject back = this.GetControlGameObject("Battle Back", go);
		GameObjectHelper.ChangeLayersRecursively(back, "Lobby Back");
		GameObject sky = this.GetControlGameObject("Battle Sky", go);
		GameObjectHelper.ChangeLayersRecursively(sky, "Lobby Back");
		GameObject front = this.GetControlGameObject("Battle Front", go);
		GameObjectHelper.ChangeLayersRecursively(front, "Lobby Front");
		GameObject ground = this.GetControlGameObject("Battle Ground", go);
		GameObjectHelper.ChangeLayersRecursively(ground, "Lobby Ground");
		go.SetActive (true);
	}

	IEnumerator processChangeCharacter(LobbyActor actor)
	{
		if (actor != null)
		{
			Transform resize = actor.go.transform.FindChild("Resize");
			if (resize != null)
			{
				if (actor.prefab != null)
				{
					DestroyObject(actor.prefab.gameObject);
					FactoryHelper.CreateCharacter(actor.upgradeID, actor.go, true);
					GameObjectHelper.ChangeLayersRecursively(resize.gameObject, "LobbyActor");
					Transform tag = resize.FindChild("Eff_NameTagUI");
					if(tag != null) {
						DataActor data = DataActor.GetByID(actor.upgradeID);
						tag.FindChild("labelCharactername").GetComponent<UILabel>().text = data.GetNAME();
						Transform tagGrade = tag.FindChild("ReSizeimgGrade");
						if( tagGrade != null)
						{
							tagGrade.FindChild("imgGrade").GetComponent<UISprite>().spriteName = "GradeMark" + ((EGrade)data.GetGRADE()).ToString();
						}
					}

					// After one frame, upgradeID is reset to 0 unless the actor's name, parsed as
					// an ID, is still in the current deck; then the actor is initialised and plays
					// the upgrade state.
					yield return null;
					actor.upgradeID = actorManager.isExistInCurrentDeck(uint.Parse(actor.name)) == false ? 0 : actor.upgradeID;
					actor.Init();
					actor.PlayState(LobbyActor.Action.UpgradeTarget02);
				}
			}
		}
	}

	private void ChangeCharacter(LobbyActor actor)
	{
		// Started by name, so the coroutine receives the actor as its single argument.
		StartCoroutine("processChangeCharacter",actor);
	}
	

	
}
