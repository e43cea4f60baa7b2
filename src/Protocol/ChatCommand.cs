namespace Protocol
{
	/// <summary>
	/// Command numbers of the chat server packets ChatSender writes; the replies come back under
	/// the same numbers (ChatReceiver). LeaveChannel is sent only, so it takes the free 4.
	/// </summary>
	public enum ChatCommand
	{
		Authorize = 1,
		EnterChannel = 2,
		ChangeChannel = 3,
		LeaveChannel = 4,
		SendMessage = 5,
		GetNextArenaRankUpdateDateTime = 6,
		GetOnlineAllies = 7,
		InviteUser = 8,
		RejectUser = 9,
		KeepAlive = 51,
	}
}
