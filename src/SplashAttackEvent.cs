/// <summary>
/// Holds the settings of a splash hit from sender to receiver: relativity, hit event, defence
/// bypass, target count, bounce distance and hit-stop time, which defaults to 0.2.
/// </summary>
public class SplashAttackEvent : BattleEvent
{
    private ERelativity relativity = ERelativity.Bad;
    private bool ignoreDefence;
    private EHitEvent hitEvent;
    private int splashTargetCount = 1;
    private float bounceDist;
    private float hitStopTime = 0.2f;

    public SplashAttackEvent(BattleActor sender, BattleActor receiver, ERelativity relativity, EHitEvent hitEvent, bool ignoreDefence,
        int splashCount, float bounceDist = 0f, float hitStopTime = 0.2f ) : base(sender, receiver)
    {
        this.relativity = relativity;
        this.ignoreDefence = ignoreDefence;
        this.hitEvent = hitEvent;
        this.bounceDist = bounceDist;

        // Set on the receiver as soon as the event is constructed, before Process runs.
        this.receiver.attackSender = sender;

        this.splashTargetCount = splashCount;
        this.hitStopTime = hitStopTime;
    }

    public override void Process()
    {
        
    }
}
