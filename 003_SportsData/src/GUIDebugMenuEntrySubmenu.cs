/*
 * Models a submenu node whose children live in mItemStorage, and draws it in one of three ways.
 * The node without a parent item is drawn as a horizontally scrolling toolbar of its child
 * submenus. The parent menu's active submenu is drawn as a vertically scrolling list that draws
 * each child. Any other submenu is drawn as a single button. Opening goes through the parent
 * menu's SetActiveSubmenu; closing pops the active submenu with PopActiveSubmenu and clears that
 * submenu's selection. mSelectedItemIndex records which toolbar button is open, and
 * mScrollPosition carries the scroll offset between frames.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIDebugMenuEntrySubmenu : GUIDebugMenuEntry
{
    private List<GUIDebugMenuEntry> mItemStorage;
    /// <summary>
    /// -1 means nothing is selected. OpenSubmenu sets the opener's index to the clicked button and
    /// the opened submenu's index to 0.
    /// </summary>
    private int mSelectedItemIndex;
    private Vector2 mScrollPosition;
    
    public GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition definition)
        : base (definition)
    {
        mItemStorage = new List<GUIDebugMenuEntry>();
        mSelectedItemIndex = -1;
        mScrollPosition = Vector2.zero;
    }

    public bool IsRootMenuItem()
    {
        return null == mDefinition.parentItem;
    }

    public int GetSelectedItemIndex()
    {
        return mSelectedItemIndex;
    }

    public Vector2 GetScrollPosition()
    {
        return mScrollPosition;
    }

    public void ResetSelectionData()
    {
        GUIDebugMenu parentMenu = GetParentMenu();

        mSelectedItemIndex = -1;
        // The root keeps its scroll offset, so the toolbar does not jump back to its start when a
        // submenu closes. Other submenus reopen scrolled to the top.
        if (parentMenu.GetRootMenu() != this)
        {
            mScrollPosition = Vector2.zero;
        }
    }

    public void AddEntry(GUIDebugMenuEntry entry)
    {
        Debug.Assert(null != entry);
        Debug.Assert(this == entry.GetParentMenuItem());

        // When QueryCurrentValue serves as the query delegate, this list is mItemStorage itself,
        // so the new entry is seen by every draw path.
        var items = GetCurrentValue() as List<GUIDebugMenuEntry>;
        Debug.Assert(null != items);

        items.Add(entry);
    }

    public void RemoveEntry(GUIDebugMenuEntry entry)
    {
        Debug.Assert(null != entry);
        
        var items = GetCurrentValue() as List<GUIDebugMenuEntry>;

        Debug.Assert(null != items);

        if (false == items.Remove(entry))
        {
            Debug.Log("GUIDebugMenuEntrySubmenu.Remove() failed to remove item entry!");
        }

        CloseSubmenu();
    }

    public override bool OnGUI(float top, float left)
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        bool changed;

        if (IsRootMenuItem())
        {
            changed = OnGUIAsToolbar(top, left);
        }
        else if (this == parentMenu.GetActiveSubmenu())
        {
            changed = OnGUIExpanded(top, left);           
        }
        else
        {
            changed = OnGUICollapsed(top, left);
        }

        return changed;
    }

    private bool OnGUIAsToolbar(float top, float left) 
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        bool changed = false;

        if (parentMenu.GetExpanded())
        {
            float buttonHeight = parentMenu.GetDefaultElementHeight();
            var items = GetCurrentValue() as List<GUIDebugMenuEntry>;
            // The content is one fixed-width button per child. With 6 children and a button width
            // of 100 it is 600 wide, and it scrolls when the bar (screen width minus the toggle
            // button width) is narrower.
            float scrollableWidth = items.Count * parentMenu.DisplaySettings.guiToolbarButtonWidth;
            float scrollableHeight = buttonHeight + parentMenu.DisplaySettings.guiScrollBarThicknessHint;
            Rect barRect = new Rect(left, top, Screen.width - parentMenu.DisplaySettings.guiMenuToggleButtonWidth, scrollableHeight);
            Rect contentRect = new Rect(0.0f, 0.0f, scrollableWidth, buttonHeight);
            int previousSelection = mSelectedItemIndex;
            mScrollPosition = GUI.BeginScrollView(barRect, mScrollPosition, contentRect);
            Rect toolbarRect = new Rect(0.0f, 0.0f, scrollableWidth, scrollableHeight);
            List<string> strings = new List<string>();
            
            int index = 0;
            foreach (var item in mItemStorage)
            {
                // Every child is cast to a submenu to get its label, so the toolbar can only hold
                // submenu entries. The selected one gets the expanded prefix, the rest the
                // collapsed one.
                string str = string.Format("{0}{1}", mSelectedItemIndex == index ? parentMenu.DisplaySettings.toolbarExpandedPrefix : parentMenu.DisplaySettings.toolbarCollapsedPrefix, (item as GUIDebugMenuEntrySubmenu).GetLabel());
                strings.Add(str);
                index++;
            }

            string[] buttonStrings = strings.ToArray();
            // Passing -1 draws no button as pressed, so the return value is -1 unless a button was
            // clicked this frame.
            int newSelection = GUI.Toolbar(toolbarRect, -1, buttonStrings);
            
            if (-1 != newSelection)
            {
                // close open toolbar submenu if any
                if (-1 != previousSelection)
                {
                    // Clicking the button that is already open runs only this close step, because
                    // the opening branch below needs a different index.
                    CloseSubmenu();
                    changed = true;
                }

                // open new submenu
                if (-1 != newSelection && newSelection != previousSelection)
                {
                    var activeSubmenu = parentMenu.GetActiveSubmenu();
                    
                    // Pops active submenus one at a time, resetting each, until the parent menu
                    // reports none. This keeps nested submenus from the previous branch from
                    // staying open.
                    while (null != activeSubmenu)
                    {
                        activeSubmenu.CloseSubmenu();
                        activeSubmenu = parentMenu.GetActiveSubmenu();
                    }

                    // Indexes GetCurrentValue's list with a toolbar index built from mItemStorage,
                    // so the two must hold the same children in the same order.
                    GUIDebugMenuEntrySubmenu submenu = items.ToArray()[newSelection] as GUIDebugMenuEntrySubmenu;
                    
                    OpenSubmenu(newSelection, submenu);
                    changed = true;
                }
            }

            GUI.EndScrollView();
        }

        return changed;
    }

    private bool OnGUIExpanded(float top, float left)
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        var items = GetCurrentValue() as List<GUIDebugMenuEntry>;
        // Here the active submenu is this entry, so the viewport is capped at screen height minus
        // its own height. With a screen of 800, a height of 40 and children totalling 1000, the
        // view is 760 tall and scrolls.
        float topMenuHeight = parentMenu.GetActiveSubmenu().GetHeight();
        float scrollableHeight = 0;
        bool changed = false;

        // compute height
        foreach (var item in items)
        {
            scrollableHeight += item.GetHeight();
        }

        float menuHeight = Mathf.Min(Screen.height - topMenuHeight, scrollableHeight);
        float menuWidth = parentMenu.GetMenuWidth();
        Rect barRect = new Rect(left, top, menuWidth, menuHeight);
        menuWidth -= parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        Rect contentRect = new Rect(0.0f, 0.0f, menuWidth, scrollableHeight);
        mScrollPosition = GUI.BeginScrollView(barRect, mScrollPosition, contentRect);
        float top2 = contentRect.y;
        float left2 = contentRect.x;

        foreach (var item in items)
        {
            float itemHeight = item.GetHeight();

            contentRect.y = top2;
            contentRect.height = itemHeight;
            GUI.Box(contentRect, string.Empty);

            if (item.OnGUI(top2, left2))
            {
                changed = true;
                // Drawing stops at the first child that reports a change, so later children are
                // skipped for this frame. EndScrollView below still runs.
                break;
            }

            top2 += itemHeight;
        }

        GUI.EndScrollView();

        return changed;
    }

    private bool OnGUICollapsed(float top, float left)
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        float hPadding = parentMenu.DisplaySettings.guiElementPadding;
        float vPadding = parentMenu.DisplaySettings.guiElementPadding;
        float width = parentMenu.GetMenuWidth() - 2 * hPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        // The button height comes from the active submenu's height, not this entry's, minus
        // padding top and bottom.
        float height = parentMenu.GetActiveSubmenu().GetHeight() - 2 * vPadding;
        Rect submenuButtonRect = new Rect(left + hPadding, top + vPadding, width, height);
        string label = string.Format("{0}{1}", GetLabel(), parentMenu.DisplaySettings.submenuPostfix);
        bool changed = false;

        GUI.color = parentMenu.DisplaySettings.submenuLabelColor;
        if (GUI.Button(submenuButtonRect, label))
        {
            parentMenu.SetActiveSubmenu(this);
            changed = true;
        }
        GUI.color = parentMenu.DisplaySettings.defaultColor;

        return changed;
    }

    public void CloseSubmenu()
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        GUIDebugMenuEntrySubmenu submenu = parentMenu.PopActiveSubmenu();
        
        submenu.ResetSelectionData();
    }

    private void OpenSubmenu(int index, GUIDebugMenuEntrySubmenu submenu)
    {
        GUIDebugMenu parentMenu = GetParentMenu();

        parentMenu.SetActiveSubmenu(submenu); 
        mSelectedItemIndex = index;
        submenu.mSelectedItemIndex = 0;
    }

    public static void OnSelectCallback(object sender)
    {
        var submenu = sender as GUIDebugMenuEntrySubmenu;
        Debug.Assert(null != submenu);

        Debug.Log(string.Format("Submenu {0} selected", submenu.GetLabel()));
    }

    public static List<GUIDebugMenuEntry> QueryCurrentValue(object boxedSubmenuEntry)
    {
        GUIDebugMenuEntrySubmenu submenuEntry = boxedSubmenuEntry as GUIDebugMenuEntrySubmenu;

        Debug.Assert(null != submenuEntry);
        Debug.Assert(null != submenuEntry.mItemStorage);

        return submenuEntry.mItemStorage;
    }
}
