/// <summary>
/// Kind of board object: actor or block.
/// </summary>
public enum EObjectType
{
	None = 0,
	/// 액터
	Actor = 1,
	/// 블럭
	Block = 2,
}
