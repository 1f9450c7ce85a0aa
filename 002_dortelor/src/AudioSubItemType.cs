/// <summary>
/// Two kinds of audio sub-item: a single clip or an item.
/// </summary>
public enum AudioSubItemType
{
	Clip = 0,
	Item = 1,
}
