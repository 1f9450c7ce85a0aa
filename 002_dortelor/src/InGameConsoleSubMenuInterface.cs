using System.Collections.Generic;

/// <summary>
/// What a console submenu button needs of the menu holding it: which button list is shown, a
/// history of opened submenus and a step back through it.
/// </summary>
public interface InGameConsoleSubMenuInterface
{
	bool CurrentlyActive(List<InGameConsoleButtonOption> buttonOptions);
	void StepBack();
	void AddToMenuHistory(InGameConsoleButtonSubMenu subMenu);
	void SetActiveButtonList(List<InGameConsoleButtonOption> buttonOptions);
}
