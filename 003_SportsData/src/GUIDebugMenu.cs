using UnityEngine;
using System;
using System.Collections.Generic;

//================================================================================
/// <summary>
/// GUI debug menu designed to operate with a hardware controller, or via touch on device.
/// </summary>
public class GUIDebugMenu : MonoBehaviour {
	public const int kInvalidItemIndex = -1;

	/// <summary>
	/// Anchoring locations for the menu system's invocation/start location.
	/// </summary>
	private enum eMenuAnchor {
		_anchorLeft = 0,
		_anchorCenter,
		_anchorRight,
	}

	private const string kName = "GUIDebugMenu";
	private GUIDebugMenuDisplaySettings mDisplaySettings;
	private GUIDebugMenuEntrySubmenu mRoot;    // The root of this entire menu tree.
	private Stack<GUIDebugMenuEntrySubmenu> mActiveSubmenuStack;
	public bool InitiallyVisible;
	private int mShowMenuCount;			// Cumulative count of the number of showVisible calls.
	private bool mExpanded;				// Initial, collapsed display state.
	public List<GUIDebugMenuDisplaySettings> PlatformSettingsList;

	public GUIDebugMenuDisplaySettings DisplaySettings {
		get { return mDisplaySettings; }
	}

	public static string GameObjectName {
		get { return kName; }
	}

	public static GUIDebugMenu GetDebugMenu() {
		GameObject gameMenu = GameObject.Find(GUIDebugMenu.GameObjectName);
		GUIDebugMenu gameDebugMenu = null != gameMenu ? gameMenu.GetComponent<GUIDebugMenu>() : null;

		return gameDebugMenu;
	}

	// Unity Methods
	//---------------------------------------------------------------------------------
	// MonoBehaviour Awake is called when the script instance is loaded.
	private void Awake() {
		// This must run before anything reads mDisplaySettings. PlatformSettingsList must be
		// assigned, because its Count is read without a null check.
		LoadPlatformSpecificDisplaySettings();
		useGUILayout = false;

		mRoot = new GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition.CreateForSubmenu("Debug Menu", this, null));
		mActiveSubmenuStack = new Stack<GUIDebugMenuEntrySubmenu>();

		// Visibility is a count, not a flag, so each SetVisible(true) needs a matching
		// SetVisible(false). InitiallyVisible starts the count at one, so a single
		// SetVisible(false) hides the menu.
		mShowMenuCount = InitiallyVisible ? 1 : 0;
		mExpanded = false;

		// The object gets this fixed name so that GetDebugMenu can find it with GameObject.Find.
		name = GUIDebugMenu.kName;
	}

	private bool GetVisible() {
		// While the crash reporter is active the menu stays hidden, whatever the count is.
		return (0 < mShowMenuCount) && null != mRoot && !DebugManager.CrashReporterActive();
	}

	public void SetVisible(bool visible) {
		// The count can go negative. For example, two false calls from 0 give -2, and three true
		// calls are then needed before the menu shows.
		mShowMenuCount += visible ? 1 : -1;
	}

	public bool GetExpanded() {
		return mExpanded;
	}

	public void SetExpanded(bool expanded) {
		mExpanded = expanded;
	}

	// Draws the main anchor for the debug menu system.
	private void OnGUIToggleButton(float top, float left) {
		Rect toggleRect = new Rect(top, left, DisplaySettings.guiMenuToggleButtonWidth, GetDefaultElementHeight());
		bool expanded = GetExpanded();

		if (null != DisplaySettings.guiMenuToggleButtonTexture) {
			if (GUI.Button(toggleRect, DisplaySettings.guiMenuToggleButtonTexture)) {
				SetExpanded(!expanded);
			}
		} else {
			// With no texture and an empty label, no toggle button is drawn.
			if ((!string.IsNullOrEmpty(DisplaySettings.guiMenuToggleButtonLabel)) && (GUI.Button(toggleRect, DisplaySettings.guiMenuToggleButtonLabel))) {
				SetExpanded(!expanded);
			}
		}
	}

	// GUI system method for the debug menu.
	private void OnGUI() {
		if (!GetVisible()) {
			return;
		}
		// The toggle button sits top left, the root's toolbar to its right, and the open submenu
		// below the toolbar.
		OnGUIToggleButton(0.0f, 0.0f);
		if (GetExpanded() && !mRoot.OnGUI(0.0f, DisplaySettings.guiMenuToggleButtonWidth) && null != GetActiveSubmenu()) {
			GetActiveSubmenu().OnGUI(GetDefaultElementHeight() + DisplaySettings.guiScrollBarThicknessHint, 0.0f);
		}
	}

	//---------------------------------------------------------------------------------
	// Callbacks...
	//---------------------------------------------------------------------------------
	public GUIDebugMenuEntrySubmenu GetRootMenu() {
		return mRoot;
	}

	public GUIDebugMenuEntrySubmenu GetActiveSubmenu() {
		return ((null != mActiveSubmenuStack) && (0 < mActiveSubmenuStack.Count)) ? mActiveSubmenuStack.Peek() : null;
	}

	public void SetActiveSubmenu(GUIDebugMenuEntrySubmenu submenu) {
		Debug.Assert(null != mActiveSubmenuStack);

		mActiveSubmenuStack.Push(submenu);
	}

	public GUIDebugMenuEntrySubmenu PopActiveSubmenu() {
		// Callers must not pop more than they pushed, because Stack.Pop throws
		// InvalidOperationException on an empty stack.
		GUIDebugMenuEntrySubmenu submenu = mActiveSubmenuStack.Pop();
		Debug.Assert(null != submenu, "DebugMenu stack corrupted!");

		// An empty stack means the root is showing again, so the root's selection state is reset.
		if (0 == mActiveSubmenuStack.Count) {
			mRoot.ResetSelectionData();
		}
		return submenu;
	}

	// Accessors...
	public float GetMenuWidth() {
		return mDisplaySettings.guiDebugMenuWidth;
	}

	public float GetDefaultElementHeight() {
		return mDisplaySettings.guiElementHeight;
	}

	// Operates on the "root" menu, to build up the tree.
	public void AddMenu(GUIDebugMenuEntrySubmenu branchMenu, GUIDebugMenuEntrySubmenu childMenu) {
		Debug.Assert(null != branchMenu);
		Debug.Assert(null != childMenu);
		// Awake always sets mRoot, so branchMenu only becomes the root when this runs before
		// Awake.
		if (null == mRoot) {
			mRoot = branchMenu;
		}
		List<GUIDebugMenuEntry> branchItemsList = GUIDebugMenuEntrySubmenu.QueryCurrentValue(branchMenu);
		Debug.Assert(null != branchItemsList);
		branchItemsList.Add(childMenu);
	}

	private void LoadPlatformSpecificDisplaySettings() {
		// GetValues and GetNames both list members in the same order, so one index maps the
		// current platform to its name.
		RuntimePlatform[] platformValues = (RuntimePlatform[])Enum.GetValues(typeof(RuntimePlatform));
		string[] platformNames = Enum.GetNames(typeof(RuntimePlatform));

		string runtimePlatform = null;	// Error/platform not found.

		for (int index = 0; (index < platformValues.Length); ++index) {
			if (Application.platform == platformValues[index]) {
				runtimePlatform = platformNames[index];
				Debug.Log(string.Format("RuntimePlatform= '{0}'", runtimePlatform));
				break;
			}
		}

		// Find the platform specific settings for this platform...
		if (0 < PlatformSettingsList.Count) {
			foreach (GUIDebugMenuDisplaySettings settings in PlatformSettingsList) {
				if ((null != settings) &&
				    (!string.IsNullOrEmpty(settings.platformName)) &&
				    (settings.platformName == runtimePlatform)) {
					mDisplaySettings = settings;
					break;
				}
			}
		}

		// If none found, create a default one.
		if (null == mDisplaySettings) {
			// This fallback keeps mDisplaySettings non-null, so the width and height accessors
			// always have an object to read.
			mDisplaySettings = ScriptableObject.CreateInstance<GUIDebugMenuDisplaySettings>();	// Placeholder...
		}
	}
}
