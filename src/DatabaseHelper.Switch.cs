public partial class DatabaseHelper
{
	/// <summary>
	/// Size of the per-block switch arrays in IRenvanixSaveData (at most 20 switches a map).
	/// </summary>
	public const int MAX_SWITCH_NUMBER = 20;
}
