/// <summary>
/// Reward status; None is -1, so default zero means Claimable, and Unclaimed aliases it.
/// </summary>
public enum GeneralRewardState
{
	None = -1,
	Claimable = 0,
	Claimed = 1,
	InProgress = 2,
	Count = 3,
	Unclaimed = Claimable,
}
