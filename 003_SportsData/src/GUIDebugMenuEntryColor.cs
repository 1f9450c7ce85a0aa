/*
 * Edits a Unity Color through four IMGUI sliders for alpha, red, green and blue, each spanning 0
 * to 1 and drawn under a tinted label that shows its value to two decimals. Each OnGUI call
 * reloads mSlider from GetCurrentValue and lets the sliders move those copies. If any slider
 * reported a change, it packs them into a new Color and passes it to OnChange. Create is the only
 * way to build one, because the constructor is private.
 */
using System;
using UnityEngine;

public class GUIDebugMenuEntryColor : GUIDebugMenuEntry
{
    /// <summary>
    /// Working copy of the four components, indexed by ColorComponent. Every OnGUI overwrites it
    /// from the current value before drawing, so the 1.0 start values are never shown.
    /// </summary>
    private float[] mSlider;

    private GUIDebugMenuEntryColor(GUIDebugMenuItemDefinition definition)
        : base(definition)
    {
        mSlider = new float[4];
        for (int n = 0; n < 4; ++n)
        {
            mSlider[n] = 1.0f;
        }
    }

    public static GUIDebugMenuEntryColor Create(string label,
                                                GUIDebugMenu parentMenu,
                                                GUIDebugMenuEntrySubmenu parentItem,
                                                System.Action<object> update,
                                                System.Func<GUIDebugMenuEntry, object> queryCurrent)
    {
        Debug.Assert(null != update);
        Debug.Assert(null != queryCurrent);

        return new GUIDebugMenuEntryColor(
                    GUIDebugMenuItemDefinition.CreateForObject(label, parentMenu, parentItem, update, queryCurrent)
                    );
    }

    /// <summary>
    /// The values double as mSlider indices. Enum.GetValues returns them sorted by value, so alpha
    /// (0) is drawn in the top row and blue in the bottom row.
    /// </summary>
    private enum ColorComponent
    {
        _alpha = 0,
        _red = 1,
        _green = 2,
        _blue = 3
    }

    public override bool OnGUI(float top, float left)
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        float hPadding = parentMenu.DisplaySettings.guiElementPadding;
        float vPadding = parentMenu.DisplaySettings.guiElementPadding;
        float width = parentMenu.GetMenuWidth() - 2 * hPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        float height = parentMenu.GetDefaultElementHeight() - 2 * vPadding;
        Color currentColor = (Color)GetCurrentValue();
        bool changed = false;
        Color tintColor = GUI.backgroundColor;
        GUI.backgroundColor = currentColor;

        mSlider[(int)ColorComponent._red] = currentColor.r;
        mSlider[(int)ColorComponent._green] = currentColor.g;
        mSlider[(int)ColorComponent._blue] = currentColor.b;
        mSlider[(int)ColorComponent._alpha] = currentColor.a;

        foreach (ColorComponent compIndex in ColorComponent.GetValues(typeof(ColorComponent)))
        {
            // Each row splits the default element height, minus padding, in half: label above,
            // slider below. With a height of 40 and padding of 4 that leaves 32, so 16 each.
            var labelHeight = height * 0.5f;
            var labelTop = top + vPadding;
            var valueTop = labelTop + labelHeight;
            var valueHeight = labelHeight;
            string labelFormat = string.Empty;
            // The label tint starts black and only this row's channel is raised, so red at 0.8
            // tints the label (0.8, 0, 0). The alpha row is white with its alpha set to the slider
            // value, so its text fades as alpha drops.
            Color tintColor2 = Color.black;

            switch (compIndex)
            {
                case ColorComponent._alpha:
                    labelFormat = "{0}.A= {1:F2}";
                    tintColor2.a = mSlider[(int)compIndex];
                    tintColor2.r = tintColor2.g = tintColor2.b = 1.0f;
                    break;

                case ColorComponent._red:
                    labelFormat = "{0}.R= {1:F2}";
                    tintColor2.r = mSlider[(int)compIndex];
                    break;

                case ColorComponent._green:
                    labelFormat = "{0}.G= {1:F2}";
                    tintColor2.g = mSlider[(int)compIndex];
                    break;

                case ColorComponent._blue:
                    labelFormat = "{0}.B= {1:F2}";
                    tintColor2.b = mSlider[(int)compIndex];
                    break;
            }

            GUI.color = tintColor2;
            GUI.Label(new Rect(left + hPadding, top + vPadding, width, labelHeight), string.Format(labelFormat, GetLabel(), mSlider[(int)compIndex]));
            GUI.color = parentMenu.DisplaySettings.numericSliderColor;
            mSlider[(int)compIndex] = GUI.HorizontalSlider(new Rect(left + hPadding, labelTop + labelHeight, width, valueHeight), mSlider[(int)compIndex], 0.0f, 1.0f);
            // The flag accumulates over the four sliders, so a move of any one of them leads to a
            // single OnChange after the loop.
            changed = changed || GUI.changed;

            top += parentMenu.DisplaySettings.guiElementHeight;
        }
        
        GUI.color = parentMenu.DisplaySettings.defaultColor;
        GUI.backgroundColor = tintColor;

        if (changed)
        {
            // The Color constructor takes r, g, b, a, unlike the alpha-first layout of mSlider.
            var newValue = new Color(mSlider[(int)ColorComponent._red],
                                       mSlider[(int)ColorComponent._green],
                                       mSlider[(int)ColorComponent._blue],
                                       mSlider[(int)ColorComponent._alpha]);
            OnChange(newValue);
        }
    
       return changed;
    }

    public override float GetHeight()
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        // Without a parent menu the entry takes no space. Otherwise it reserves one element height
        // per component, e.g. 4 × 30 = 120.
        return (null != parentMenu ? (4 * (parentMenu.DisplaySettings.guiElementHeight)) : 0.0f);
    }

}
