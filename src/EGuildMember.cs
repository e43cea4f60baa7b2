/// <summary>
/// Only the sub master rank is listed; 0 marks an ordinary member.
/// </summary>
public enum EGuildMember
{
    None    = 0,                    // 일반 

    SubMaster = 1,                  // 부 마스터
}
