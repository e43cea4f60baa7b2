/// <summary>
/// Guild log entry kind. Values are explicit, so a stored log keeps its meaning only while these
/// numbers stay fixed; add new kinds at the end with the next number.
/// </summary>
public enum EGuildLogType
{
    None = 0,                                   // 기본
    Create = 1,                                 // 길드 생성
    SignUp = 2,                                 // 길드 가입
    Deactivate = 3,                             // 길드 해체
    Ban = 4,                                    // 길드 추방
    DelegateMaster = 5,                         // 길드 마스터 위임
    UpdateSignUpTypeByFree = 6,                 // 가입 방식 변경 선택 일때
    UpdateSignUpTypeByPermit = 7,               // 가입 방식 변경 승인 일때
    UpdateNotice = 8,                           // 공지사항 변경
    UpdateDesc = 9,                             // 소개문 변경
    UpdateEmblem = 10,                          // 문장 변경
    ResetGuildSkill = 11,                       // 길드 스킬 초기화
    AssignSubMaster = 12,                       // 부 마스터 임명
    DismissSubMaster = 13,                      // 부 마스터 해임
}
