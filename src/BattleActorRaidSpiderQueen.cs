/// <summary>
/// Keeps every raid monster behaviour and replaces only the attack cycle with a 15-step pattern
/// whose Idle waits add up to 40.4 seconds. Several single-hit steps carry their own animation.
/// </summary>
public class BattleActorRaidSpiderQueen : BattleActorRaidMonster
{
	protected override void SettingActionPattern()
	{
		queuePattern.Clear();

		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Idle" , 1.1f ,  0  ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.8f ,  1) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.5f ,  2) );
		// One hit with an override, so StateAttack plays Attack2 instead of the Attack1 fallback.
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.0f ,  1 , new ECharAnimation[] { ECharAnimation.Attack2 } ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "StunAtk" , 3.0f ,  0 ) );
		// Steps without anims give patternAnims null, so all three hits play Attack1.
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 0.2f ,  3) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.0f ,  1 , new ECharAnimation[] { ECharAnimation.Attack3 } ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "KnockbackAtk" , 3.0f ,  0 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 2.5f ,  2 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.0f ,  1 , new ECharAnimation[] { ECharAnimation.Attack2 } ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "StunAtk" , 3.8f ,  0 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 0.2f ,  4) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.0f ,  1 , new ECharAnimation[] { ECharAnimation.Attack3 } ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "KnockbackAtk" , 3.8f ,  0 ) );
		queuePattern.Enqueue( new ActionPattern( actionPatternSeq++, "Attack" , 3.5f ,  2 ) );
	}
}
