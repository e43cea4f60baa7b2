/// <summary>
/// Whether a broadcast requires at least one registered listener for its event name.
/// </summary>
public enum MessengerMode
{
	DONT_REQUIRE_LISTENER,
	REQUIRE_LISTENER,
}
