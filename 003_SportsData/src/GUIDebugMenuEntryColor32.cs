/*
 * Edits a Unity Color32 with four IMGUI sliders for alpha, red, green and blue, each spanning 0 to
 * 255 and labelled with its raw value. On every OnGUI the bytes of the current value are copied
 * into the float array mSlider, and the sliders move those copies. If any row changed, the floats
 * are cast back to bytes and handed to OnChange as a new Color32. Create wraps the label, menu
 * links and delegates in an object-valued definition, because the constructor is private.
 */
using System;
using UnityEngine;

public class GUIDebugMenuEntryColor32 : GUIDebugMenuEntry
{
    /// <summary>
    /// Holds the components as floats on the byte scale so the sliders can move continuously. It is
    /// refilled from the current value at the start of each OnGUI.
    /// </summary>
    private float[] mSlider;

    private GUIDebugMenuEntryColor32(GUIDebugMenuItemDefinition definition)
        : base(definition)
    {
        mSlider = new float[4];
        for (int n = 0; n < 4; ++n)
        {
            mSlider[n] = 255.0f;
        }
    }

    public static GUIDebugMenuEntryColor32 Create(string label,
                                                GUIDebugMenu parentMenu,
                                                GUIDebugMenuEntrySubmenu parentItem,
                                                System.Action<object> update,
                                                System.Func<GUIDebugMenuEntry, object> queryCurrent)
    {
        Debug.Assert(null != update);
        Debug.Assert(null != queryCurrent);

        return new GUIDebugMenuEntryColor32(
                    GUIDebugMenuItemDefinition.CreateForObject(label, parentMenu, parentItem, update, queryCurrent)
                    );
    }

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
        Color32 currentColor = (Color32)GetCurrentValue();
        bool changed = false;
        Color tintColor = GUI.backgroundColor;
        // Color32 converts implicitly to Color here, so a byte of 255 becomes 1.0 in the
        // background preview.
        GUI.backgroundColor = currentColor;

        mSlider[(int)ColorComponent._red] = currentColor.r;
        mSlider[(int)ColorComponent._green] = currentColor.g;
        mSlider[(int)ColorComponent._blue] = currentColor.b;
        mSlider[(int)ColorComponent._alpha] = currentColor.a;

        foreach (ColorComponent compIndex in ColorComponent.GetValues(typeof(ColorComponent)))
        {
            var labelHeight = height * 0.5f;
            var labelTop = top + vPadding;
            var valueTop = labelTop + labelHeight;
            var valueHeight = labelHeight;
            string labelFormat = string.Empty;
            // The label tint starts black, and only this row's channel (or, for alpha, a white
            // base plus alpha) is set from the slider, using values on the 0 to 255 scale.
            Color tintColor2 = Color.black;
            
            switch (compIndex)
            {
                case ColorComponent._alpha:
                    // No format specifier is used, so the float slider value prints as it is, e.g.
                    // 127.5 while dragging rather than a whole number.
                    labelFormat = "{0}.A= {1}";
                    tintColor2.a = mSlider[(int)compIndex];
                    tintColor2.r = tintColor2.g = tintColor2.b = 255.0f;
                    break;

                case ColorComponent._red:
                    labelFormat = "{0}.R= {1}";
                    tintColor2.r = mSlider[(int)compIndex];
                    break;

                case ColorComponent._green:
                    labelFormat = "{0}.G= {1}";
                    tintColor2.g = mSlider[(int)compIndex];
                    break;

                case ColorComponent._blue:
                    labelFormat = "{0}.B= {1}";
                    tintColor2.b = mSlider[(int)compIndex];
                    break;                    
            }

            GUI.color = tintColor2;
            GUI.Label(new Rect(left + hPadding, top + vPadding, width, labelHeight), string.Format(labelFormat, GetLabel(), mSlider[(int)compIndex]));
            GUI.color = parentMenu.DisplaySettings.numericSliderColor;
            mSlider[(int)compIndex] = GUI.HorizontalSlider(new Rect(left + hPadding, labelTop + labelHeight, width, valueHeight), mSlider[(int)compIndex], 0.0f, 255.0f);
            // A move of any one slider sets the flag, and a single Color32 is built after the
            // loop.
            changed = changed || GUI.changed;

            top += parentMenu.DisplaySettings.guiElementHeight;
        }

        GUI.color = parentMenu.DisplaySettings.defaultColor;
        GUI.backgroundColor = tintColor;

        if (changed)
        {
            // Casting float to byte truncates toward zero, so a slider at 200.9 stores 200. The 0
            // to 255 slider range keeps every value inside byte range.
            var newValue = new Color32((byte)mSlider[(int)ColorComponent._red],
                                       (byte)mSlider[(int)ColorComponent._green],
                                       (byte)mSlider[(int)ColorComponent._blue],
                                       (byte)mSlider[(int)ColorComponent._alpha]);
            OnChange(newValue);
        }

        return changed;
    }

    public override float GetHeight()
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        // Zero height without a parent menu. Otherwise four element heights, one per component
        // row.
        return (null != parentMenu ? (4 * (parentMenu.DisplaySettings.guiElementHeight)) : 0.0f);
    }
}
