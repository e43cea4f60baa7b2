/// <summary>
/// Positions of a deck; MAX is the number of deck slots (DeckInfo holds five characters).
/// </summary>
public enum EDeckPosition
{
	MAX = 5,
}
