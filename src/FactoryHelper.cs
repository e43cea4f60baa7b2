/*
 * Builds character game objects from actor data. CreateCharacter looks the actor up by ID, loads
 * its prefab from a path built from the race and prefab name, places it under the parent or the
 * parent's "Resize" child, and attaches an emoticon to its "Socket High" socket. The UI and
 * dungeon builders wrap that call: they place a loaded prefab or a given object under a parent and
 * scale the mesh. For dungeon objects, they also add a behaviour component that points back at the
 * outer object, then deactivate it. When CreateCharacter returns null, the dungeon builders
 * destroy the prefab they loaded and return null.
 */
using UnityEngine;

public class FactoryHelper
{
	public enum ObjectType
	{
		Character,
		Monster,
		Block
	}
	
	public static GameObject CreateUICharacter(uint ID, GameObject parent, GameObject uiActor, string layer = "LobbyUI")
	{
		// UIActor 내부 구현을 바꿔서 앞단에서 Prefab을 로딩하고 넘겨준다.
		// 자체적으로 로딩하지 않고 로딩까지 한 상태로 내보낸다.
		
		if(uiActor != null)
		{				
			uiActor.transform.parent = parent.transform;
			uiActor.name = ID.ToString();
			uiActor.transform.localScale	  = Vector3.one;
			uiActor.transform.localPosition	  = Vector3.zero;
			
			CreateCharacter(ID, uiActor, true);
			// This runs after CreateCharacter so the newly added mesh and emoticon are moved to
			// the layer too.
			GameObjectHelper.ChangeLayersRecursively( uiActor, layer );
		}
		return uiActor;
	}
	
	public static GameObject CreateDungeonCharacter(CharInfo charInfo, GameObject parent)
	{
		GameObject dungeonActor = (GameObject)ResourceHelper.Load("Prefab/Dungeon/DungeonActor", true);
		dungeonActor.transform.parent = parent.transform;
		dungeonActor.name = "[ DungeonActor ]";
		
		//Batching이 깨지더라도 Resize를 해줘야한다
		GameObject chrMesh = CreateCharacter(charInfo.ID, dungeonActor, true);
		if (chrMesh == null) {
			GameObject.Destroy(dungeonActor);
			return null;
		}
		// The x and y scale shrink to a fifth, and the zero z scale flattens the mesh along its
		// depth.
		chrMesh.transform.localScale = new Vector3(0.2f, 0.2f, 0.0f);
		
		DungeonActor script = chrMesh.AddComponent<DungeonActor>();
		script.myTrans = dungeonActor.transform;
		// The object is returned inactive, so the caller must activate it.
		dungeonActor.SetActive(false);
		
		return dungeonActor;
	}
	
	public static GameObject CreateDungeonMonster(uint ID, GameObject parent)
	{
		GameObject dungeonMonster = (GameObject)ResourceHelper.Load("Prefab/Dungeon/DungeonMonster", true);
		GameObject chMesh = CreateCharacter(ID, dungeonMonster, true);
		if (chMesh == null) {
			GameObject.Destroy(dungeonMonster);
			return null;
		}
		dungeonMonster.transform.parent = parent.transform;
		dungeonMonster.transform.localPosition = Vector3.zero;
		dungeonMonster.name = "[ DungeonMonster ]";		
		chMesh.transform.localScale = new Vector3(0.2f, 0.2f, 0.0f);
		DungeonMonster script = chMesh.AddComponent<DungeonMonster>();
		script.myTrans = dungeonMonster.transform;		
		dungeonMonster.SetActive(false);
		
		return dungeonMonster;
	}
	
	public static GameObject CreateBattleCharacter(CharInfo charInfo, GameObject parent)
	{
		return null;
	}
	
	public static GameObject CreateCharacter(uint ID, GameObject parent, bool resizeParent = true, bool randomEmoticon = false)
	{
		DataActor dataActor = DataActor.GetByID(ID);
		if (dataActor == null) {
			Debug.LogError("Not Exist Character Data : " + ID);
			return null;
		}
		
		Debug.Log("CreateCharacter : " + (ERace)dataActor.GetRACE() + "/" + dataActor.GetPREFAB_NAME());
		GameObject actorMesh = (GameObject)ResourceHelper.Load("Prefab/Character/" + (ERace)dataActor.GetRACE()
			+ "/" + dataActor.GetPREFAB_NAME(), true);
		if (actorMesh == null) {
			Debug.LogError("Not Exist Character Prefab : " + (ERace)dataActor.GetRACE() + "/" + dataActor.GetPREFAB_NAME());
			return null;
		}
		
		// With resizeParent set, the mesh goes under a direct child named "Resize". If that child
		// is missing, FindChild yields null and the mesh ends up at the scene root.
		actorMesh.transform.parent = resizeParent ? parent.transform.FindChild("Resize") : parent.transform;
		actorMesh.name = dataActor.GetPREFAB_NAME();
		actorMesh.transform.localScale = Vector3.one;
		actorMesh.transform.localPosition = Vector3.zero;
		actorMesh.transform.localRotation = Quaternion.identity;
			
		// 소켓에 이모티콘을 붙인다.
		Transform transSocket = GameObjectHelper.Search(actorMesh.transform, "Socket High");
		if (transSocket != null) {		
			GameObject emoticon = (GameObject)ResourceHelper.Load("Prefab/UI/Emoticon", true);
			emoticon.transform.parent = transSocket;
			emoticon.transform.localScale = Vector3.one;
			emoticon.transform.localPosition = Vector3.zero;
			emoticon.name = "Emoticon";
			emoticon.SetActive(true);		
			
			UIEmoticon script = emoticon.GetComponent<UIEmoticon>();
			script.randomEmoticon = randomEmoticon;	
		} else {
			// A missing socket only logs an error; the mesh is still returned, without an
			// emoticon.
			Debug.LogError("Not Exist SocketHigh " + (ERace)dataActor.GetRACE() + "/" + dataActor.GetPREFAB_NAME());
		}
		
		return actorMesh;
	}
	
	private static GameObject CreateObject(ObjectType type)
	{
		return null;
	}
}
