/// <summary>
/// Evolution materials in three tiers, each for main hero, sub hero or boss.
/// </summary>
public enum EEvolution
{
	None = 0,
	FragmentMainHero,
    FragmentSubHero,
    FragmentBoss,
    PieceMainHero,
	PieceSubHero,
	PieceBoss,
    MemoryMainHero,
    MemorySubHero,
    MemoryBoss,
}
