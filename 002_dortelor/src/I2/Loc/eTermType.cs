/*
 * Kinds of asset a localization term can hold, from text through fonts, media and objects.
 */
namespace I2.Loc
{
	public enum eTermType
	{
		Text = 0,
		Font = 1,
		Texture = 2,
		AudioClip = 3,
		GameObject = 4,
		Sprite = 5,
		TextMeshPFont = 6,
		Object = 7,
	}
}
