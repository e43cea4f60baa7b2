/// <summary>
/// Text filter targets: chat at 0 and nicknames at 1.
/// </summary>
public enum EFilterType
{
    EFilterChat,
    EFilterNick,
}
