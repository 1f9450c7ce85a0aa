using System.Collections.Generic;

/// <summary>
/// A tab of the in-game console: its button on the tab row, the drop-down buttons it offers, and
/// what it draws while active.
/// </summary>
public interface InGameConsoleOptionsInterface
{
	List<InGameConsoleButtonOption> GetButtonsList();
	InGameConsoleButtonOption GetMenuOption();
	void DrawTab();
	/// <summary>
	/// True when pressing the active tab's button again closes its drop-down.
	/// </summary>
	bool HideMenuOptions();
}
