using UnityEngine.UI;

/// <summary>
/// A UI image that can be told to let touches through: while BlockEvents is set the card it sits
/// on takes no touches from it.
/// </summary>
public class CustomImage : Image
{
	public bool BlockEvents { get; set; }
}
