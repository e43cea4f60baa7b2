/*
 * Runs the startup logo screen as a two-state machine built on the FSM base class. The CI state
 * waits changeSceneTime seconds, or until a click sets the skip flag, and then switches to
 * LOAD_INTRO. LOAD_INTRO deactivates a scene object, requests the intro scene and ends the
 * machine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Logo : FSM<Logo.State>
{
    public GameObject ob;
    public float changeSceneTime;    
    public GameObject googleCI;
    public GameObject lorvatiaCI;

    private bool bSkipBI = false;    

    public enum State
    {
        CI,
        LOAD_INTRO
    }

    void Awake()
    {
    }

    private void Start()
    {        
        Debug.Log("Logo::Start()");
        StartFSM();
        XSPartyTrack.Start();
        
    }

    IEnumerator OnState_CI()
    {
        // Builds for stores other than Google Play show the other logo and use a fixed six-second
        // display, which overrides the inspector value.
        if (Root.Instance.buildSettings.storeType != BuildSettings.StoreType.GooglePlay)
        {
            googleCI.SetActive(false);
            lorvatiaCI.SetActive(true);
            changeSceneTime = 6.0f;
        }
                
        // Real time is measured here, so Time.timeScale does not change the length of the wait.
        float time = Time.realtimeSinceStartup;
        
        while (!bSkipBI && Time.realtimeSinceStartup - time < changeSceneTime)
		{
			yield return null;
		}

        ChangeState(State.LOAD_INTRO, false);
    }

    IEnumerator OnState_LOAD_INTRO()
    {
        ob.SetActive(false);
        SceneManager.Instance.ChangeScene("02.Intro", false);
        EndFSM();
        yield return null;
    }

    void OnClickFenvirioCI(GameObject go)
    {
        go.SetActive(false);
    }

    void OnClickAlviriaCI(GameObject go)
    {
        // The CI wait loop sees this flag on its next frame and stops early.
        bSkipBI = true;
    }
}
