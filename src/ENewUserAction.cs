/// <summary>
/// Onboarding step a new user left out; explicit values keep logged numbers stable.
/// </summary>
public enum ENewUserAction
{
	None = 0,
	ExceptSound = 1,                //사운드 제외
	ExceptPrologueSkip = 2,         //프롤로그 SKIP 제외
	ExceptPrologueBattleSkip = 3,   //프롤로그 전투 SKIP 제외
	ExceptTutorialSkip = 4,			//튜토리얼 중단
}
