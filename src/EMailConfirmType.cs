/// <summary>
/// Gap between 1 and 10 is deliberate in the numbering; keep the explicit values when adding
/// states.
/// </summary>
public enum EMailConfirmType
{
    UnConfirm = 0,                  // 미확인
    ConfirmMessage = 1,             // 메시지 확인
    ConfirmGift = 10,               // 선물 확인
    Delete = 11,                    // 삭제 확인
}
