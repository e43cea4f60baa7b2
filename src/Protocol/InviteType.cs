namespace Protocol
{
	/// <summary>
	/// The isInvite field of the battle server's InviteUser packet: 1 invites the user into the raid
	/// channel, any other value withdraws the invitation (BattleNetworkInterface.OnInviteUser).
	/// </summary>
	public static class InviteType
	{
		public const int CANCEL_INVITE = 0;
		public const int INVITE = 1;
	}
}
