using System;

/// <summary>
/// What one debug menu entry shows and edits: its label, where it sits in the menu tree, how
/// its current value is read and how a new value is applied, and the value range of numeric
/// entries.
/// </summary>
public class GUIDebugMenuItemDefinition {
	public string label;
	public GUIDebugMenu parentMenu;
	public GUIDebugMenuEntrySubmenu parentItem;
	public Action<object> updateCallback;
	public Func<GUIDebugMenuEntry, object> queryCurrentValue;
	public object minimumValue;
	public object maximumValue;

	public static GUIDebugMenuItemDefinition CreateForObject(string label,
	                                                         GUIDebugMenu parentMenu,
	                                                         GUIDebugMenuEntrySubmenu parentItem,
	                                                         Action<object> update,
	                                                         Func<GUIDebugMenuEntry, object> queryCurrent) {
		GUIDebugMenuItemDefinition definition = new GUIDebugMenuItemDefinition();
		definition.label = label;
		definition.parentMenu = parentMenu;
		definition.parentItem = parentItem;
		definition.updateCallback = update;
		definition.queryCurrentValue = queryCurrent;
		return definition;
	}

	/// <summary>
	/// A submenu's value is its list of child entries; selecting it only logs.
	/// </summary>
	public static GUIDebugMenuItemDefinition CreateForSubmenu(string label,
	                                                          GUIDebugMenu parentMenu,
	                                                          GUIDebugMenuEntrySubmenu parentItem) {
		return CreateForObject(label, parentMenu, parentItem,
		                       GUIDebugMenuEntrySubmenu.OnSelectCallback,
		                       GUIDebugMenuEntrySubmenu.QueryCurrentValue);
	}
}
