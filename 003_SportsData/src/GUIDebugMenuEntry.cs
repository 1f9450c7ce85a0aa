/*
 * Wraps a GUIDebugMenuItemDefinition as one menu entry. Values, range, label and parents are read
 * from the definition, and changes are passed to its updateCallback. The base entry draws nothing
 * and returns false from OnGUI; its height comes from the owning menu, or is zero without one.
 */
using UnityEngine;

public class GUIDebugMenuEntry {
	protected GUIDebugMenuItemDefinition mDefinition;

	// Constructors
	public GUIDebugMenuEntry(GUIDebugMenuItemDefinition definition) {
		Debug.Assert(null != definition.updateCallback);	// Exists on build, but not while editing...
		mDefinition = definition;
	}

	// Accessors/Callbacks
	public object GetCurrentValue() {
		return mDefinition.queryCurrentValue(this);
	}

	public object GetMinimumValue() {
		return mDefinition.minimumValue;
	}

	public object GetMaximumValue() {
		return mDefinition.maximumValue;
	}

	public string GetLabel() {
		return mDefinition.label;
	}

	protected GUIDebugMenu GetParentMenu() {
		return mDefinition.parentMenu;
	}

	public GUIDebugMenuEntrySubmenu GetParentMenuItem() {
		return mDefinition.parentItem;
	}

	public GUIDebugMenuEntrySubmenu GetRootMenuItem() {
		// Only meant for submenu entries. It follows parentItem links upward until it reaches the
		// entry that has no parent, which is the top of the tree.
		GUIDebugMenuEntrySubmenu rootMenu = this as GUIDebugMenuEntrySubmenu;
		Debug.Assert(null != rootMenu);
		while (null != rootMenu.mDefinition.parentItem) {
			rootMenu = rootMenu.mDefinition.parentItem;
		}
		return rootMenu;
	}

	public void OnChange(object newValue) {
		Debug.Assert(null != mDefinition.updateCallback);	// Exists on build, but not while editing...
		mDefinition.updateCallback(newValue);
	}

	public virtual bool OnGUI(float top, float left) {
		return false;
	}

	public virtual float GetHeight() {
		GUIDebugMenu parentMenu = GetParentMenu();
		return (null != parentMenu) ? parentMenu.GetDefaultElementHeight() : 0.0f;
	}
}
