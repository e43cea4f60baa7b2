/*
 * Shows a spawned character model in a UI slot and cycles it between an idle pose and short random
 * reactions. SetBlockActor clears the resize transform's children, spawns the character there,
 * keeps the first AnimationPlayer, UIEmoticon and UIFaceAnimation found under it, moves it to the
 * LobbyUI layer and enters Idle. Update counts down a random idle time, then picks laugh or
 * provoke; once that reaction's animation stops playing it returns to Idle. Since state starts at
 * None, Update does nothing until SetBlockActor has run.
 */
using UnityEngine;

public class UIBlockActor : MonoBehaviour
{
    public enum STATE{
        None = 0,
        Idle,
        laugh,
        provoke,
    }

    /// <summary>
    /// None keeps Update inert; SetBlockActor moves it to Idle once a character and its components
    /// exist.
    /// </summary>
    public STATE	state = STATE.None;
    public uint		ID = 0;
    
    protected AnimationPlayer player;
    protected UIEmoticon emoticon;
    protected UIFaceAnimation face;

    public Transform resize;

    /// <summary>
    /// Seconds left in Idle before a reaction; SetState(Idle) rearms it with a value between 3 and
    /// 11.
    /// </summary>
    protected float changeStateTime = 0f;

    // Use this for initialization
    void Start()
    {
    }
	
    // Update is called once per frame
    void Update()
    {
        if(state == STATE.None)
        {
            return;
        }

        // A reaction lasts only while its animation plays; when the player stops, control drops
        // back to Idle, which also restarts the countdown.
        if(state != STATE.Idle)
        {
            if(player.isPlaying == false)
            {
                SetState(STATE.Idle);
            }
        }
        else
        {
            changeStateTime -= Time.deltaTime;
            if(changeStateTime <= 0f)
            {
                // MathHelper.RandomBoolean decides which of the two reactions follows the idle
                // period.
                if(MathHelper.RandomBoolean())
                {
                    SetState(STATE.laugh);
                }
                else
                {
                    SetState(STATE.provoke);
                }
            }
        }
    }

    public void OnEnable()
    {
    }

    public void SetBlockActor(uint id)
    {
        // Removing the previous model first keeps repeated calls from stacking characters under
        // the same transform.
        GameObjectHelper.DestroyAllChild(resize.gameObject);

        var go = FactoryHelper.CreateCharacter(id, resize.gameObject, false, false);
        go.SetActive(true);

        // The true argument includes inactive children; only the first match is used.
        var aps = go.GetComponentsInChildren<AnimationPlayer>(true);
        if(aps.Length > 0)
        {
            player = aps[0];
            player.Init(false);

            player.moveBox = null;
        }

        var ems = go.GetComponentsInChildren<UIEmoticon>(true);
        if(ems.Length > 0)
        {
            emoticon = ems[0];
        }

        var fas = go.GetComponentsInChildren<UIFaceAnimation>(true);
        if(fas.Length > 0)
        {
            face = fas[0];
        }

        GameObjectHelper.ChangeLayersRecursively(go, "LobbyUI");

        ID = id;

        SetState(STATE.Idle);
    }

    protected void SetState(STATE s)
    {
        switch(s)
        {
        case STATE.Idle:
            player.PlayAnimaion(ECharAnimation.Idle, false, true, true, true, true, false, 1f, false);
            face.Play(EFaceAnimation.Idle);
            // Example: a roll of 4.5 keeps the actor idle for about 4.5 seconds of Update ticks
            // before a reaction.
            changeStateTime = Random.Range(3f, 11f);
            break;

        case STATE.laugh:
            player.PlayAnimaion(ECharAnimation.ShowJump, false, false, true, true, true, false, 1f, false);
            emoticon.SetEmotion(EEmoticon.SMILE);
            face.Play(EFaceAnimation.Laugh);
            break;

        case STATE.provoke:
            player.PlayAnimaion(ECharAnimation.Attack1, false, false, true, true, true, false, 1f, false);
            emoticon.SetEmotion(EEmoticon.ANGRY);
            face.Play(EFaceAnimation.Idle);
            break;
        }

        // The new state is stored after the animations start, so the next Update checks the
        // animation that was just started.
        state = s;
    }    
}
