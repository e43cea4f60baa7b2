/// <summary>
/// Script text kind; only tips are listed.
/// </summary>
public enum EScriptType
{
    None, 
    Tip,    //팁
}
