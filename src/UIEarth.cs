/*
 * Drives a rotatable globe of regions. Dragging spins userRotation, enabling sets which region
 * triggers are active and returns to Idle, and clicking a nation broadcasts the choice and enters
 * Selected. SetState first hides every rotation trigger. Idle then re-enables the auto-rotation
 * components, while Selected shows the matching trigger and highlights that nation's outline.
 * currentRegion keeps a second click on the same nation from selecting it again.
 */
using UnityEngine;

public class UIEarth : UIManager
{	
	#region // member variables
	public GameObject userRotation;			//필드에 올라오는 지역(회전)
	public GameObject triggerRotation;			//마우스 이벤트 지역(회전)
	public GameObject triggerDisable;			//마우스 이벤트 지역(비활성화중)

	private TweenRotation360 globalPositionTween;

	public Camera camera;
	public GameObject globalPostition;

	private string currentRegion = string.Empty;
	#endregion

	public enum STATE
	{
		Idle,
		Selected,
	}

	protected STATE currentState;

	#region // member methods (unity)
   
	public override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void Start()
	{
		
	}

	void OnEnable()
	{
		SetDisableTrigger();

		SetState(STATE.Idle);
	}
	
	void OnDisable()
	{
		
	}

	void OnDrag(Vector2 delta)
	{
		// Horizontal drag turns around the world y axis and vertical drag around the world x axis,
		// both pivoting at the object's own position.
		userRotation.transform.RotateAround(userRotation.transform.position, new Vector3(0f,1f,0f),-delta.x);	//y-axis
		userRotation.transform.RotateAround(userRotation.transform.position, new Vector3(1f,0f,0f),delta.y);	//x-axis
	}

	protected void SetDisableTrigger()
	{
		for(int i = 0 ; i < triggerDisable.transform.childCount ; ++i)
		{
			Transform disableNom = triggerDisable.transform.GetChild(i);
			XSUIEnumIDItem idItem = disableNom.gameObject.GetComponent<XSUIEnumIDItem>();
			
			XSUIState state = disableNom.gameObject.GetComponent<XSUIState>();
			
			if(null != idItem)
			{
				// A region is active when it is ARENA and the arena is unlocked by the last
				// dungeon, or when its _EASY region is explorable; children without an enum ID
				// item are deactivated.
				if ((idItem.enumID == "ARENA" && Root.Instance.UserInfo.IsEnterContentByLastDungeon(EContentsByLastDungeon.Arena) == true) ||
					GameHelper.isExplorableRegion(DataRegion.GetIDByEnumID(idItem.enumID + "_EASY")))
				{
					state.SetActive(XSUIState.eLayout.Active.ToString());
				}
				else
				{
					state.SetActive(XSUIState.eLayout.Deactive.ToString());
				}
			}
			else
			{
				state.SetActive(XSUIState.eLayout.Deactive.ToString());
			}
		}
		
	}

	/// <summary>
	/// name is used only by Selected. A name containing Water returns before currentState changes,
	/// which leaves every trigger hidden.
	/// </summary>
	public void SetState(STATE state, string name = "")
	{
		ClearAllTrigger();

		switch (state)
		{
			case STATE.Idle:
				currentRegion = string.Empty;
				TweenRotation360 t = globalPostition.GetComponent<TweenRotation360>();
				t.enabled = true;

				iTween tween = userRotation.GetComponent<iTween>();
				if(null != tween)
				{
					tween.enabled = true;
				}
				break;
			
			case STATE.Selected:
			
				if(name.Contains("Water"))
				{
					return;
				}
				
				Transform findObj = GameObjectHelper.Search(triggerRotation.transform, name);
				
				if(null != findObj)
				{
					findObj.gameObject.SetActive(true);
				}

				currentRegion = name;
				OnSelectedNationOutline(name);
				break;
			
			default:
				break;
		}

		currentState = state;
	}

	void OnSelectedNationOutline(string name)
	{
		// Every nation is reset to Normal first, so only the nation found afterwards ends up
		// Selected.
		for(int i = 0 ; i < userRotation.transform.childCount ; ++i)
		{
			Transform nationColor = userRotation.transform.GetChild(i);

			XSUIState state = nationColor.GetComponentInChildren<XSUIState>();

			if(null == state)
				continue;

			state.SetActive(XSUIState.eLayout.Normal.ToString());
		}

		Transform selectNation = GameObjectHelper.Search(userRotation.transform, name);
		
		if(null != selectNation)
		{
			XSUIState state = selectNation.GetComponentInChildren<XSUIState>();

			state.SetActive(XSUIState.eLayout.Selected.ToString());
		}
	}

	void ClearAllTrigger()
	{
		for (int i = 0; i < triggerRotation.transform.childCount; ++i)
		{
			triggerRotation.transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	void OnClickNation(GameObject go)
	{
		// Water and the region that is already selected are ignored, so the broadcast fires once
		// per change of region.
		if(!go.name.Equals("Water") && !currentRegion.Equals(go.name))
		{
			Messenger<string, bool>.Broadcast("OnSelectEarthRegion", go.name, true, MessengerMode.DONT_REQUIRE_LISTENER);
			
			SetState(STATE.Selected, go.name);
		}
	}
	#endregion   
}
