/// <summary>
/// Bits of the flag UIOption broadcasts with OnRefreshOption, telling the listeners which option
/// changed. The alarm option sets the bit LobbyActorManager watches (Root.OptionFlag.gameAlarm)
/// and the bit UIBottomMenu watches (32), since both redraw their upgrade hints from it; no screen
/// watches the frame rate bit.
/// </summary>
[System.Flags]
public enum UIOptionEvent
{
	AlarmEvent = (int)Root.OptionFlag.gameAlarm | 1 << 5,
	FPSEvent = 1 << 6,
}
