/// <summary>
/// What fires a tutorial event: a click, or a call from code.
/// </summary>
public enum TutorialEventType
{
	OnClick = 0,
	OnCode = 1,
}
