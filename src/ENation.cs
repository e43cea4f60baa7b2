/// <summary>
/// Nations numbered 1 to 8, with None at 0.
/// </summary>
public enum ENation
{
	None,
	Green,
	SaintWest,
	Marinos,
	Estoris,
	Wasted,
	Frosti,
	Lenombe,
	Phedas
}
