/// <summary>
/// User block kinds: None at 0 and Support at 1.
/// </summary>
public enum EUserBlockType
{
    None    = 0,
    Support = 1,
}
