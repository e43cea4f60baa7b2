using UnityEngine;

/// <summary>
/// Plays the Last25SecAtPVP sound while the prologue UI is enabled. On skip it marks the prologue
/// as skipped, then starts the prologue battle or, in the lobby, removes itself.
/// </summary>
public class UIPrologue : UIManager
{
    public GameObject btnSkip;

    void Awake()
    {
        base.Awake();
    }

    void Start()
    {
    }

    void OnEnable()
    {
        Messenger<string>.Broadcast("PlaySound", "Last25SecAtPVP", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnDisable()
    {
        Messenger<string>.Broadcast("StopSound", "Last25SecAtPVP", MessengerMode.DONT_REQUIRE_LISTENER );
    }

    void Update()
    {

    }

    void OnClickSkip( GameObject go )
    {
        OnFinishedPrologue();
        // Disabling the collider stops a second click from repeating the skip.
        go.collider.enabled = false;
    }

    void OnFinishedPrologue()
    {
        Root.Instance.SetUserActionFlag( ENewUserAction.ExceptPrologueSkip );

        if (Application.loadedLevelName == "03.PrologueBattle")
        {
            Messenger.Broadcast("OnPlayPrologueBattle", MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else if (Application.loadedLevelName == "04.Lobby")
        {
            Destroy(this.gameObject);
        }
    }
}
