// 비교 타입
[System.Serializable]
public enum ESwitchType
{
	OnlyOn = 0,					// 켜진 객체만 반응한다
	JustMatch,					// 일치 하는 경우만 되돌림
}
