/// <summary>
/// UI language; NONE (0) means unset.
/// </summary>
public enum ELanguage
{
	NONE,             /// 정의되지 않은 국가
	KOREAN,           /// 대한민국
	CHINESE,          /// 중국
	JAPANESE,         /// 일본
	ENGLISH,          /// 영어
}
