namespace SportsData
{
	/// <summary>
	/// Difficulty of a moment. VERY_EASY..VERY_HARD are five contiguous levels (the level from the
	/// difficulty buckets steps down from VERY_HARD and is clamped at VERY_EASY), and SUPER_HARD and
	/// INSANE follow because the card-collide sound switches on the level plus two. No caller names
	/// the second level other than MedEasy. Count means "no override".
	/// The other names are ones callers use for these levels; names that differ only in case share
	/// a value because tuning names are parsed without regard to case.
	/// </summary>
	public enum DifficultyLevel
	{
		VERY_EASY = 0,
		MedEasy = 1,
		MEDIUM = 2,
		HARD = 3,
		VERY_HARD = 4,
		SUPER_HARD = 5,
		INSANE = 6,
		Count = 7,

		Easy = VERY_EASY,
		Medium = MEDIUM,
		MedHard = HARD,
		Hard = HARD,

		AllPro = VERY_EASY,
		Pro = MedEasy,
		SemiPro = HARD,
		College = VERY_HARD,
	}
}
