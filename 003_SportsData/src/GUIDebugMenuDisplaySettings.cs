using UnityEngine;

/// <summary>
/// Look of the debug menu on one platform (platformName is a RuntimePlatform name): sizes in
/// pixels, labels and colours. The values below are used where no platform asset is set.
/// </summary>
public class GUIDebugMenuDisplaySettings : ScriptableObject {
	public string platformName;

	public float guiDebugMenuWidth = 320.0f;
	public float guiElementHeight = 40.0f;
	public float guiElementPadding = 4.0f;
	public float guiScrollBarThicknessHint = 16.0f;
	public float guiToolbarButtonWidth = 120.0f;
	public float guiMenuToggleButtonWidth = 60.0f;
	public string guiMenuToggleButtonLabel = "Debug";
	public Texture2D guiMenuToggleButtonTexture;

	public string submenuPostfix = " >";
	public string toolbarExpandedPrefix = "- ";
	public string toolbarCollapsedPrefix = "+ ";

	public Color defaultColor = Color.white;
	public Color submenuLabelColor = Color.white;
	public Color textLabelColor = Color.white;
	public Color textValueColor = Color.yellow;
	public Color enumLabelColor = Color.white;
	public Color enumValueColor = Color.yellow;
	public Color booleanToggleColor = Color.white;
	public Color numericLabelColor = Color.white;
	public Color numericSliderColor = Color.green;
}
