/*
 * Spawns a named visual effect on the receiver of a battle event at one of its sockets. Process
 * picks one of two receiver methods depending on whether the effect name ends in an underscore,
 * after remapping the socket for raid-monster receivers.
 */
using UnityEngine;

public class SpawnEffectEvent : BattleEvent
{
    private string effectName = string.Empty;
    private ESocketId socketID;
    private bool followSocket;
    private bool ignoreRotation;
    private bool ignoreScale;

    public SpawnEffectEvent( BattleActor sender, BattleActor receiver, string name, ESocketId socket, bool followSocket, 
        bool ignoreRotation, bool ignoreScale ) : base(sender, receiver)
    {
        this.effectName = name;
        this.socketID = socket;
        this.followSocket = followSocket;
        this.ignoreRotation = ignoreRotation;
        this.ignoreScale = ignoreScale;
    }

    public override void Process()
    {
        // effectName must be non-empty, because indexing Length-1 of an empty name throws. A
        // trailing underscore sends the name to CallbackSpawnElementEffectEvent with the socket
        // object itself rather than its id.
        if( this.effectName[effectName.Length-1] == '_' )
        {
            if (receiver is BattleActorRaidMonster)
            {
                // The remapped socket is stored back into the field, so a second Process call
                // starts from the remapped id.
                socketID = BattleSystemRaid.Instance.GetTargetRaidSocket(sender, socketID);
            }
            receiver.CallbackSpawnElementEffectEvent(receiver.animPlayer, effectName, 
                receiver.sockets[(int)socketID], followSocket, ignoreRotation, ignoreScale);
        }
        else
        {
            if( receiver is BattleActorRaidMonster )
            {
                socketID = BattleSystemRaid.Instance.GetTargetRaidSocket(sender, socketID);
            }
            // The final argument is always false here.
            receiver.SpawnEffect(this.effectName, this.socketID, this.followSocket, this.ignoreRotation, this.ignoreScale, false);
        }
    }
}
