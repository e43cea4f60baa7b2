/*
 * Drives one lobby character through a set of named actions. It turns each action into a matching
 * child object under "Trigger", and LobbyActorController reports back through OnEndState when the
 * sequence ends. After running in, the actor roams: each frame Update calls ChangeRoamingState,
 * which every one to four seconds picks Idle or Walk. Walk slides the object along local x. A
 * click either plays a one-off motion that pauses roaming until the legacy Animation stops, or
 * opens a character window, depending on upgradableState. Init must run before any animation or
 * emoticon call, since it caches the widgets, AnimationPlayer and UIEmoticon.
 */
using UnityEngine;
using System.Collections;

public class LobbyActor : MonoBehaviour
{
    /// <summary>
    /// PlayState and StopState look up child objects by these names through ToString, and
    /// OnEndState compares trigger object names with them. Renaming a member means renaming the
    /// matching object.
    /// </summary>
    public enum Action
    {
        None,
        Hello,
        RunIn,
        RunOut,
        SitIdle,
        Roaming,	

        Summon01,
        Summon02,
        Summon03,

        UpgradeMaterial,// 재료캐릭터 기본모습
        UpgradeTarget,	// 강화대상캐릭터 강화전
        UpgradeTarget02,// 강화대상캐릭터 강화완료 후
        Delete,			//	제거
    }
    public enum ERoamingState
    {
        Standup,
        Idle,
        Walk,
        Run,
        Attack1,
        Attack2,
        Win,
    }

    public enum EUpbradableState
    {
        Motion,
        EquipUpgrade,
        CharUpgrade
    }

    /// <summary>
    /// Bounds, in seconds, of the random wait between roaming decisions; a new wait is drawn after
    /// every decision.
    /// </summary>
    private const float ROAMING_CHANGE_MIN_TIME = 1.0f;
    private const float ROAMING_CHANGE_MAX_TIME = 4.0f;

    /// <summary>
    /// Walk speed range in local units per second, drawn again each time Walk is chosen.
    /// </summary>
    private const float MOVE_SPEED_MIN = 0.4f;
    private const float MOVE_SPEED_MAX = 0.7f;

    #region Unity

    public GameObject go;

    public Transform _cachedTransform;
    public Transform cachedTransform
    {
        get
        {
            // Unity's overloaded == makes an unassigned or destroyed reference test as null, so
            // the transform is fetched again in that case.
            if (_cachedTransform == null) _cachedTransform = transform;
            return _cachedTransform;
        }
    }

    public Transform prefab;
    public AnimationPlayer anim;
    public UIWidget[] widgets;

    [HideInInspector]
    public uint upgradeID;
    public Action state = Action.None;
    public uint characterID;

    #endregion

    #region BesideAnimation

    static public Vector3 width = new Vector3(25.0f, 0, 0);
    static public Vector3 materialWidth = new Vector3(50.0f, 0, 0);
    public Vector3 start = Vector3.zero;
    public Vector3 target = Vector3.zero;
    private float moveSpeed = 0.02f; // 초당 이속. 이동속도는 비슷해보이도록 절대값 사용. 방향은 moveDirection으로 설정
    private int moveDirection = 1;  // 오른쪽으로 +1, 왼쪽으로 -1
    public float accumulateTime = 0.0f;
    public UIEmoticon emoticon;
    public UICharacterDetailInfo uiCharDetailInfo;
    public EUpbradableState upgradableState = EUpbradableState.Motion;

    #endregion

    protected ERoamingState roamingState = ERoamingState.Idle;
    private float roamingChangeTime = 0.0f;
    private float roamingChangeRandomTime = 0.0f;
    /// <summary>
    /// Count of pending click motions. While it is above zero ChangeRoamingState does nothing, and
    /// MotionTime sets it back to 0 once the motion finishes.
    /// </summary>
    private int attacking = 0;
    protected Vector3 destPos = Vector3.zero;

    public void Awake()
    {
        // Only the first wait is drawn here. For example, with 2.5 the first Idle/Walk choice
        // comes after 2.5 seconds of roaming.
        roamingChangeRandomTime = Random.Range(ROAMING_CHANGE_MIN_TIME, ROAMING_CHANGE_MAX_TIME);
    }

    void OnDestroy()
    {

    }

    void OnEnable()
    {
        // Returning to Idle with no pending attack lets an actor that was disabled mid-motion
        // resume roaming. roamingChangeTime is kept, so the pending wait carries over.
        roamingState = ERoamingState.Idle;
        attacking = 0;
    }

    void OnDisable()
    {

    }

    void Update()
    {
        // Only roaming is animated here; every other action is played by its trigger object.
        if (state == Action.Roaming)
        {
            ChangeRoamingState();
            switch (roamingState)
            {
                case ERoamingState.Standup:
                    break;
                case ERoamingState.Idle:
                    break;
                case ERoamingState.Run:
                    break;
                case ERoamingState.Walk:
                    // Moves along local x by speed × deltaTime × direction. For example, 0.5 ×
                    // 0.016 × -1 gives -0.008 per frame.
                    transform.Translate(new Vector3(moveSpeed * Time.deltaTime * moveDirection, 0, 0));
                    // Pins local y and z to 0 so only x can drift.
                    transform.localPosition = new Vector3(transform.localPosition.x, 0, 0);
                    break;
                case ERoamingState.Attack1:
                    break;
                case ERoamingState.Attack2:
                    break;
                case ERoamingState.Win:
                    break;
            }
        }
    }

    public float alpha
    {
        get
        {
            // Reads the alpha of the first widget only and returns 0 when there are none. The
            // setter writes the same alpha into every widget cached by Init.
            return widgets == null || widgets.Length <= 0 ? 0.0f : widgets[0].color.a;
        }
        set
        {
            foreach (UIWidget w in widgets)
            {
                Color c = w.color;
                c.a = value;
                w.color = c;
            }
        }
    }

    /// <summary>
    /// Caches components that other members depend on. It expects a UIEmoticon somewhere under the
    /// actor, because its fields are set right away.
    /// </summary>
    public void Init()
    {
        go = gameObject;

        ChangeLayersRecursively(cachedTransform, "LobbyUI");
        widgets = go.GetComponentsInChildren<UIWidget>(true);
        anim = gameObject.GetComponentInChildren<AnimationPlayer>();
        emoticon = go.GetComponentInChildren<UIEmoticon>();
        emoticon.randomEmoticon = false;
        emoticon.emotion = EEmoticon.None;
    }

    public static void ChangeLayersRecursively(Transform trans, string name)
    {
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, name);
        }
    }

	void OnEndState(GameObject go)
	{
		// Reset first, so a trigger name that matches nothing below leaves the actor in None.
		state = Action.None;
		if (go.name.Equals("RunOut"))
	    {
			// A nonzero upgradeID keeps the actor in RunOut instead of Delete, so
			// LobbyActorManager.Update does not destroy it. Only its name tag effect is hidden.
			if (upgradeID != 0)
			{
				state = Action.RunOut;

				// 터치시 이펙트 숨기기
				Transform _temp = transform.FindChild("Resize");
				if (_temp != null)
				{
					Transform _tempTrans = _temp.FindChild("Eff_NameTagUI");
					if (_tempTrans != null) _tempTrans.gameObject.SetActive(false);
				}
				return;
			}
			
			// LobbyActorManager.Update finds Delete on its next pass and destroys the actor.
			state = Action.Delete;
	    }

	    if (go.name.Equals("RunIn"))
	    {
			// When RunIn ends, roaming starts; PlayState returns early for Roaming, so no trigger
			// object is needed.
			PlayState(Action.Roaming);
	    }
	
		if (go.name.Equals("UpgradeTarget"))
		{
			Messenger<LobbyActor>.Broadcast("OnChangeCharacter", this, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
	
    /// <summary>
    /// The third argument is true for the looping Run, Idle and Walk and false for the one-off
    /// motions. LobbyActorController passes !playOnce in the same position. Walk also picks a new
    /// facing before it plays.
    /// </summary>
    protected void SetRoamingAnim()
    {
        switch (roamingState)
        {
            case ERoamingState.Standup:             
                anim.PlayAnimaion(ECharAnimation.Standup, false, false, true, true, false, false, 1.0f, false);
                break;
            case ERoamingState.Run:
                anim.PlayAnimaion(ECharAnimation.Run, false, true, true, true, false, false, 1.0f, false);
                break;
            case ERoamingState.Idle:		
                anim.PlayAnimaion(ECharAnimation.Idle, false, true, true, true, false, false, 1.0f, false);
                break;
            case ERoamingState.Walk:			
                RoamingDirection();
                anim.PlayAnimaion(ECharAnimation.Walk, false, true, true, true, false, false, 1.0f, false);
                break;
            case ERoamingState.Attack1:
                anim.PlayAnimaion(ECharAnimation.Attack1, false, false, true, true, false, false, 1.0f, false);
                break;
            case ERoamingState.Attack2:
                anim.PlayAnimaion(ECharAnimation.Attack2, false, false, true, true, false, false, 1.0f, false);
                break;
            case ERoamingState.Win:
                anim.PlayAnimaion(ECharAnimation.Win, false, false, true, true, false, false, 1.0f, false);
                break;
        }
    }

	/// <summary>
	/// For example, PlayState(RunIn) deactivates "Trigger/RunOut", turns the prefab toward x 0,
	/// then activates "Trigger/RunIn", whose controller starts on enable. state is set first
	/// because RunDirection reads it.
	/// </summary>
	public void PlayState(Action state)
	{
		this.state = state;
		Transform trigger = cachedTransform.FindChild("Trigger");
		GameObject m_go;

		switch (state)
		{
			case Action.RunIn: StopState(Action.RunOut); RunDirection(); break;
			case Action.RunOut: StopState(Action.RunIn); RunDirection(); break;
			case Action.Roaming:
                break;
			// The second upgrade step lives one level deeper, at
			// "Trigger/UpgradeTarget/UpgradeTarget02".
			case Action.UpgradeTarget02: trigger = trigger.FindChild(Action.UpgradeTarget.ToString()); break;
		}

		if (state == Action.Roaming) return;
		// Every action other than Roaming needs a child with its exact name, because .gameObject
		// is read from the result of FindChild.
		m_go = trigger.FindChild(state.ToString()).gameObject;
		
		m_go.SetActive(true);
	}

	public void StopState(Action state)
	{
		Transform trigger = cachedTransform.FindChild("Trigger");
		GameObject m_go = trigger.FindChild(state.ToString()).gameObject;
		m_go.SetActive(false);
	}

    /// <summary>
    /// Faces the prefab toward the run target: x 0 for RunIn, x -100 for RunOut. For example, a
    /// prefab at x -33 running in gives ev.x = 33, so it faces forward and moveDirection is 1.
    /// </summary>
    private void RunDirection()
    {
        Vector3 ePos = Vector3.zero;

        switch (state)
        {
            case Action.RunIn:
                // The bounding collider reset is broadcast, then the actor's BoxCollider is
                // enabled on run-in; run-out disables it.
                Messenger.Broadcast("ResetBoundingCollider", MessengerMode.DONT_REQUIRE_LISTENER);
                if (gameObject.GetComponentInChildren<BoxCollider>() != null)
                {
                    gameObject.GetComponentInChildren<BoxCollider>().enabled = true;
                }
                ePos = new Vector3(0.0f, 0, 0);
                Vector3 ev = ePos - prefab.localPosition;
                prefab.localRotation = ev.x >= 0 ? Quaternion.LookRotation(Vector3.forward) : Quaternion.LookRotation(-Vector3.forward);
                moveDirection = ev.x >= 0 ? 1 : -1;
    			break;

            case Action.RunOut:
                if (gameObject.GetComponentInChildren<BoxCollider>() != null){
                    gameObject.GetComponentInChildren<BoxCollider>().enabled = false;
                }
                ePos = new Vector3(-100.0f, 0, 0);
                Vector3 v = ePos - prefab.localPosition;
                prefab.localRotation = v.x >= 0 ? Quaternion.LookRotation(Vector3.forward) : Quaternion.LookRotation(-Vector3.forward);
                moveDirection = v.x >= 0 ? 1 : -1;
    			break;
    	}
    }

    //배회 이동
    private void RoamingDirection(float direction = 0)
    {
        // With the default 0, a random side is chosen at x ±33. For example, a roll of -40 picks
        // -33; with the prefab at x 10, v.x = -43, so it faces -forward and moveDirection is -1.
        // The offset is taken from the prefab's local position, while Walk moves the actor's own
        // transform.
        Vector3 ePos = Vector3.zero;

        if (direction == 0)
        {
            direction = Random.Range(-100.0f, 100.0f);

            if (direction < 0)
            {
                ePos = new Vector3(-33.0f, 0, 0);
            }
            else
            {
                ePos = new Vector3(33.0f, 0, 0);
            }
        }

        Vector3 v = ePos - prefab.localPosition;
        prefab.localRotation = v.x >= 0 ? Quaternion.LookRotation(Vector3.forward) : Quaternion.LookRotation(-Vector3.forward);
        moveDirection = v.x >= 0 ? 1 : -1;
    }


	/// <summary>
	/// 캐릭터 배회
	/// </summary>
    private void ChangeRoamingState()
    {
        // A click motion owns the animation until MotionTime clears the counter.
        if (attacking > 0) return;
        
        roamingChangeTime += Time.deltaTime;
        if (roamingChangeTime > roamingChangeRandomTime)
        {
            // Random.Range(0, 100) on ints yields 0 to 99, so Walk is chosen for 91 to 99: nine
            // values in a hundred.
            int num = Random.Range(0, 100);
            
			// 배회 전환, 90% 정지, 10% 걷기
            if (num > 90)
            {
                moveSpeed = Random.Range(MOVE_SPEED_MIN, MOVE_SPEED_MAX);
                roamingState = ERoamingState.Walk;
            }
            else
            {
                roamingState = ERoamingState.Idle;
            }

            roamingChangeRandomTime = Random.Range(ROAMING_CHANGE_MIN_TIME, ROAMING_CHANGE_MAX_TIME);

            // The animation only restarts at a decision, so Idle after Idle replays the Idle clip.
            SetRoamingAnim();
            roamingChangeTime = 0.0f;
        }
    }

    private void SitDirection()
    {
        // Faces the prefab by the sign of its x scale: forward when it is 0 or more, backward
        // otherwise.
        prefab.localRotation = prefab.localScale.x >= 0 ? Quaternion.LookRotation(Vector3.forward) : Quaternion.LookRotation(-Vector3.forward);
    }

    /// <summary>
    /// 초기 에니 실행할 때 배회중 벽에 부딛치면 멈추는 곳을 방지하기 위해서 만든 함수
    /// </summary>
    public void TurnBack()
    {
        // Restarts the decision timer so the reversed walk lasts a full new wait before the next
        // choice.
        roamingChangeRandomTime = Random.Range(ROAMING_CHANGE_MIN_TIME, ROAMING_CHANGE_MAX_TIME);
        roamingChangeTime = 0.0f;

        moveDirection *= -1;
        prefab.localRotation = Quaternion.LookRotation(moveDirection * cachedTransform.forward);
    }

	/// <summary>
	/// Attack character.
	/// </summary>
	private void OnClickAttackMotion(GameObject go)
    {
        // The object name is the character key that AddCharacter assigns; uint.Parse throws on a
        // non-numeric name.
        CharInfo currentCharInfo = Root.Instance.UserInfo.GetCharInfoByKey(uint.Parse(gameObject.name));

        if (currentCharInfo == null) { Debug.LogError("currentCharInfo is null"); return; }

        // upgradableState is set by LobbyActorManager from the upgrade checks. Only Motion plays a
        // motion; the other two open windows.
        if (upgradableState == EUpbradableState.Motion)
        {            
            // Raising the counter stops roaming decisions until MotionTime sees the animation end.
            attacking++;
            StartCoroutine(MotionTime());

            StartCoroutine(GameHelper.PlayCharacterSound(gameObject, ECharacterSoundType.Idle, currentCharInfo.CharacterData));
        }
        else if (upgradableState == EUpbradableState.EquipUpgrade)
        {            
            uiCharDetailInfo.SetChar(currentCharInfo, !Root.IsVisitUser);
            UIWindowManager.Instance.OnShowUIWindow("CharacterDetailInfo", true);
        }
        else if (upgradableState == EUpbradableState.CharUpgrade)
        {
            uiCharDetailInfo.SetChar(currentCharInfo, !Root.IsVisitUser);
            UIWindowManager.Instance.OnShowUIWindow("Unit", true);
            Messenger<CharInfo>.Broadcast("SetSelectedCharacterInfo", currentCharInfo);
            Messenger<UIUnit.State>.Broadcast("OnChangeState", UIUnit.State.UPGRADE_SELECT_MATERIAL);
        }
    }

    private IEnumerator MotionTime()
    {
        // Random.Range(1, 100) on ints yields 1 to 99. Values 51 to 99 (49 of them) pick Attack1,
        // and 1 to 50 (50 of them) pick Win.
        int randomStateNum = UnityEngine.Random.Range(1, 100);
        if (randomStateNum > 50)
        {
            roamingState = ERoamingState.Attack1;
        }
        else
        {
            roamingState = ERoamingState.Win;
        }
        SetRoamingAnim();

        while (attacking > 0)
        {
            if (anim.animation.isPlaying == false)
            {
                attacking = 0;
                // Setting the elapsed time equal to the wait makes the next frame's addition
                // exceed it, so a new roaming decision follows immediately.
                roamingChangeTime = roamingChangeRandomTime;
            }
            yield return null;
        }

        yield return null;
    }
}
