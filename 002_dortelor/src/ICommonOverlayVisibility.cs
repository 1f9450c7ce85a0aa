/// <summary>
/// Per-scene visibility control for a shared overlay, with a list of scenes where it hides.
/// </summary>
public interface ICommonOverlayVisibility
{
	void SetVisible(Scenes scene);
	bool GetVisible();
	bool GetIsHidden(Scenes scene);
	void UpdateHideList(Scenes scene, bool addScene);
}
