/// <summary>
/// Ways to choose which audio sub-items play: none, random, sequence, several at once, or loop.
/// </summary>
public enum AudioPickSubItemMode
{
	Disabled = 0,
	Random = 1,
	RandomNotSameTwice = 2,
	Sequence = 3,
	SequenceWithRandomStart = 4,
	AllSimultaneously = 5,
	TwoSimultaneously = 6,
	StartLoopSequenceWithFirst = 7,
}
