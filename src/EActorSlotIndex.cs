/// <summary>
/// Deck slot indexes beyond the five real slots (0 to 4): the slot after them holds the extra
/// character or, when there is none, the mercenary (DeckInfo.GetCharInfo).
/// </summary>
public enum EActorSlotIndex
{
	BuddySlot = 5,
}
