/*
 * Plays a timed list of animations on the first LobbyActor under actorTarget, or under its own
 * object. It restarts every time the object is enabled. When the last entry has started, it calls
 * OnEndState on the actor with its own GameObject, whose name tells the actor which sequence
 * finished, and then optionally disables itself.
 */
using UnityEngine;

[System.Serializable]
public class LobbyActorState
{
    public ECharAnimation animation;
    /// <summary>
    /// Seconds since Play, not since the previous entry, because accumulateTime is never reset
    /// between entries.
    /// </summary>
    public float playTime;
    /// <summary>
    /// Filled in by Play as playTime plus a random offset within ±randomTime.
    /// </summary>
    public float playTimeWithRandom;
    public bool playOnce = false;
}

// 로비화면
[System.Serializable]
public class LobbyActorController : MonoBehaviour
{
	public GameObject actorTarget;              // 로비 액터 오브젝트
	
	[HideInInspector]
	public LobbyActor	actor;                  // 로비 액터 컨트롤러
	
	public float		randomTime	= 0;        // 시간(초) 입력
	public LobbyActorState[] states;            // 에니메이션 입력

    public bool disableWhenFinished = true;
    public bool ignoreTimescale = false;

	private int			index		= 0;
	private float		accumulateTime 	= 0.0f;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
	}

	void OnEnable()
	{
		Play();
	}

	void OnDisable()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		if (actor != null && index < states.Length)
		{
			accumulateTime += Time.deltaTime;

			// At most one entry starts per frame, in index order, even if the jittered times end
			// up out of order.
			if (accumulateTime >= states[index].playTimeWithRandom)
			{
                actor.anim.PlayAnimaion(
                    states[index].animation,
                    false,
                    !states[index].playOnce,
                    false,
                    true, true, false, 1.0f, ignoreTimescale);				

				index++;
				if (index >= states.Length)
				{
					actor.SendMessage("OnEndState", this.gameObject, SendMessageOptions.DontRequireReceiver);
                    // Sets active to !disableWhenFinished; enabling the object again runs Play
                    // from the start.
                    gameObject.SetActive(disableWhenFinished == false);
				}
			}
		}
	}

	// 로비 액터 설정
	public void Play()
	{
		index = 0;
		accumulateTime = 0.0f;	
		
		LobbyActor[] actors;
		if (actorTarget != null) actors = actorTarget.GetComponentsInChildren<LobbyActor>(true);
		else actors = GetComponentsInChildren<LobbyActor>(true);

		// With no LobbyActor found, the previously found actor is kept.
		if (actors.Length > 0) actor = actors[0];
		
		for (int i = 0; i < states.Length; i++)
		{
            if (randomTime <= 0)
            {
                states[i].playTimeWithRandom = states[i].playTime;
            }
            else
            {
                // For example, playTime 2 with randomTime 0.5 gives a start time between 1.5 and
                // 2.5 seconds.
                states[i].playTimeWithRandom = states[i].playTime + Random.Range(-randomTime, randomTime);
            }
		}
	}	
}
