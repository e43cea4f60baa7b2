/*
 * Static helpers that drive a GameObject's legacy Animation component by clip name. Play sets the
 * wrap mode through SetWrapMode, then either starts the clip from time zero or queues it with a
 * cross-fade. Pause and Resume work only by writing the clip state's speed, and IsPause reads that
 * same speed, so these three share that one value as their state.
 */
using UnityEngine;


public static class AnimationController
{
	public	static	void			Play(	GameObject o,
												string animName,
												bool isLoop,
												bool isPlayImmediate,
												bool isPlayNow,
												bool bForce = false,
												bool bBlend = true,
												float speed = 1.0f,
												bool ignoreTimeScale=false)
	{
		if( animName.Length <= 0 )
		{
			Debug.Log( "Animationb Name's Length is 0" );
			return;
		}

		
		if ( o.animation == null )
		{
			Debug.Log( "Play() " + o.name + " : I don't have " + animName + "  animation" );
			return;
		}
		
		
		bool			bPlay	= true;

		// With bForce false, a clip that is already playing is left alone: it keeps its current
		// time and wrap mode and is not restarted. With bForce true it always restarts.
		if( !bForce )
		{
			if( o.animation.IsPlaying(animName) )
				bPlay	= false;
			else
				bPlay	= true;
		}
		
		if( bPlay )
		{
			if ( isLoop )
				SetWrapMode( o, animName, WrapMode.Loop );
			else
				SetWrapMode( o, animName, WrapMode.Once );							

			if( isPlayImmediate )
			{
				// Stop() with no name halts every clip, so the new clip plays without blending
				// into others.
				if( !bBlend )
				{
					o.animation.Stop();
				}
				if(o.animation[animName] != null)
				{
					o.animation.Play(animName);

					// Resetting time after Play makes a clip that was already part-way through
					// restart from zero.
					o.animation[animName].time	= 0.0f;
					o.animation[animName].speed = speed;
                    
				}
			}
			else
			{		
				// Fades over 0.3 seconds. PlayNow starts at once, while CompleteOthers waits for
				// other clips to finish. isPlayNow only matters on this path.
				var a = o.animation.CrossFadeQueued(animName, 0.3f,
							(isPlayNow == true? QueueMode.PlayNow : QueueMode.CompleteOthers));			
				if( a == null )
				{
					Debug.Log( "Play() " + o.name + " : I don't have " + animName + "  animation" );
					return;
				}
				a.speed = speed;
				// Indexes the clip directly; a missing clip has already returned above.
				o.animation[animName].time		= 0.0f;			
			}	
		}
	}
	
	public	static	void			Stop( GameObject o, string animName )
	{
		if( o.animation[animName] == null )
		{
			Debug.LogError( "AnimationController Stop null : " + animName );
			return;
		}
		o.animation.Stop(animName);		
	}
	
	public static void Pause( GameObject o, string animName )
	{
		if( o.animation[animName] == null )
		{
			Debug.LogError( "AnimationController Pause null : " + animName );
			return;
		}
		// The speed becomes zero while the time is kept, so Resume continues from the same frame.
		o.animation[animName].speed	= 0.0f;	
	}
	
	public static bool IsPause( GameObject o, string animName )
	{
		if( o.animation[animName] == null )
		{
			Debug.Log( "AnimationController IsPause null : " + animName );
			return false;
		}
		
		// A clip resumed with speed 0 also counts as paused.
		if( o.animation[animName].speed == 0.0f )
			return true;
		
		return false;
	}

    public static void Resume(GameObject o, string animName, float speed = 1.0f)
    {
          if (o.animation[animName] == null)
          {
                
				Debug.Log("AnimationController Resume null : " + animName);
                return;
           }

           // Sets the given speed, default 1, not the speed the clip had before Pause.
           o.animation[animName].speed = speed;
     }
	
	public	static	void			SetWrapMode( GameObject o, string animName, WrapMode wrapMode )
	{
		if ( o.animation  == null )
		{
			Debug.Log( "SetWrapMode() " + o.name + " : I don't have " + animName + "  animation" );
			return;
		}
		
		// An empty name is skipped without logging.
		if ( animName != string.Empty )
		{
			if( o.animation[animName] )
			{
				o.animation[animName].wrapMode	= wrapMode;
			}
			else
			{
				Debug.Log( "SetWrapMode() " + o.name + " : I don't have " + animName + "  animation" );				
			}
		}
	}
	
	public	static	void			SetAnimTime( GameObject o, string name, float time )
	{
		o.animation[name].time	= time;
	}
	
	public	static	float			GetAnimLength( GameObject o, string name )
	{
		return o.animation[name].length;
	}
	
	public	static	AnimationClip	GetAnimClip( GameObject o, string name )
	{
		return o.animation.GetClip( name );		
	}
	
	public	static	AnimationState	GetAnimationState( GameObject o, string name )
	{
		return o.animation[name];		
	}
	
}
