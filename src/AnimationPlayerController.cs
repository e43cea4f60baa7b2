/*
 * Plays a timed sequence of animation states on one AnimationPlayer. Enabling the object calls
 * Play, which resets the sequence, finds the player and jitters each state's start time. Update
 * then starts each state once its time is reached. With disableWhenFinished, the object
 * deactivates itself as soon as the player stops after any state has started, and enabling it
 * again replays the sequence.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationPlayerController : MonoBehaviour 
{
	public GameObject actorTarget;

	[ HideInInspector ]
	public AnimationPlayer player;
	public float randomTime;
	public LobbyActorState[] states;

	private int index;
	private float accumulateTime;
	public bool ignoreTimescale;

	protected bool isPlayAnimation;
	public bool disableWhenFinished = true;

	void Awake()
	{
	}

	void Start()
	{
	}

	void OnEnable()
	{
		Play();
	}

	void OnDisable()
	{
	}

	void Update()
	{
		if( player != null )
		{
			if( index < states.Length )
			{
				accumulateTime += ignoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime;

				// Start times are counted from Play, not from the previous state, because
				// accumulateTime is never reset between states. At most one state starts per
				// frame.
				if( accumulateTime >= states[ index ].playTimeWithRandom )
				{
					player.PlayAnimaion( states[ index ].animation, false, !states[ index ].playOnce, true, true, true, false, 1f, ignoreTimescale );
					index++;

					isPlayAnimation = true;
				}
			}

			if( isPlayAnimation )
			{
				if( disableWhenFinished )
				{
					if( player.isPlaying == false )
					{
						gameObject.SetActive( false );
					}
				}
			}
		}
	}

	public void Play()
	{
		index = 0;
		accumulateTime = 0f;
		
		AnimationPlayer[] players;
		if( actorTarget != null )
			players = actorTarget.GetComponentsInChildren< AnimationPlayer >( true );
		else
			players = GetComponentsInChildren< AnimationPlayer >( true );
		
		if( players.Length > 0 )
			player = players[ 0 ];

		// Random Time 계산
		for( int i=0;i<states.Length; i++ )
		{
			// With playTime 2 and randomTime 0.5 the state starts between 1.5 and 2.5 seconds. A
			// randomTime of zero or below keeps the exact times.
			states[ i ].playTimeWithRandom = states[ i ].playTime + ( ( randomTime <= 0f ) ? 0f : UnityEngine.Random.Range( -randomTime, randomTime ) );
		}
		
		isPlayAnimation = false;
	}
}
