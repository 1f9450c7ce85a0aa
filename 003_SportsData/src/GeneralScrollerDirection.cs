/// <summary>
/// Axis along which a GeneralScroller scrolls.
/// </summary>
public enum GeneralScrollerDirection
{
	Horizontal,
}
