/*
 * Generic menu entry that edits one value of type T and picks its widget from T at draw time.
 * Enums get a label and a button that steps through the values, strings a text field, booleans a
 * toggle, and the integer, floating, decimal and char types a label with a 0-to-1 slider. Numeric
 * values pass through mSliderValue. The constructor normalizes the current value between the
 * definition's minimum and maximum, the slider moves that fraction, and each move is mapped back
 * by DenormalizeNumericValue and reported through OnChange. Other types draw nothing.
 */
using UnityEngine;
using System;

// This is the generic version of GUIDebugMenuEntry.
// The T type must be a primitive type and NOT submenu type.
public class GUIDebugMenuEntryValueType<T> : GUIDebugMenuEntry where T : System.IComparable, System.IConvertible
{
    // For translating desired numerical values into slider values.
    protected double mSliderValue  = 0.0;

    public GUIDebugMenuEntryValueType(GUIDebugMenuItemDefinition definition)
        : base(definition)
    {
        Debug.Assert(null != definition.queryCurrentValue);

        // Every type except string and enum, booleans included, must supply a minimum and a
        // maximum. The current value must lie between them, checked with the boxed bounds'
        // CompareTo.
        if (false == IsStringType() && false == IsEnumType())
        {
            Debug.Assert(null != definition.minimumValue);
            Debug.Assert(null != definition.maximumValue);

            // current value must fall within acceptable range
            Debug.Assert(0 >= ((System.IComparable)definition.minimumValue).CompareTo(definition.queryCurrentValue(this)));
            Debug.Assert(0 <= ((System.IComparable)definition.maximumValue).CompareTo(definition.queryCurrentValue(this)));
        }

        // Only numeric types seed the slider. For 5 in a range of 0 to 20 it starts at 0.25.
        if (IsNumericType())
        {
            mSliderValue = NormalizeNumericValue((T)mDefinition.queryCurrentValue(this),
                                                 (T)mDefinition.minimumValue,
                                                 (T)mDefinition.maximumValue);            
        }
    }

    private bool IsStringType()
    {
        return System.TypeCode.String == System.Type.GetTypeCode(typeof(T));
    }

    private bool IsEnumType()
    {
        return typeof(T).IsEnum;
    }

    private string[] GetEnumStrings()
    {
        return typeof(T).IsEnum ? System.Enum.GetNames(typeof(T)) : null;
    }

    private int GetEnumCount()
    {
        return typeof(T).IsEnum ? System.Enum.GetValues(typeof(T)).Length : 0;
    }

    /// <summary>
    /// Char counts as numeric and gets a slider. Boolean, String and enums do not.
    /// </summary>
    private bool IsNumericType()
    {
        bool result = false;

        if (false == IsEnumType())
        {
            switch (System.Type.GetTypeCode(typeof(T)))
            {
                case System.TypeCode.Byte:
                case System.TypeCode.SByte:
                case System.TypeCode.UInt16:
                case System.TypeCode.UInt32:
                case System.TypeCode.UInt64:
                case System.TypeCode.Int16:
                case System.TypeCode.Int32:
                case System.TypeCode.Int64:
                case System.TypeCode.Decimal:
                case System.TypeCode.Double:
                case System.TypeCode.Single:
                case System.TypeCode.Char:
                    result = true;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Linear scan of the enum's values in Enum.GetValues order, comparing each with the current
    /// value. For members A, B, C with current B it returns 1 and sets count to 3. When nothing
    /// matches, index ends equal to the length and the result stays -1.
    /// </summary>
    private int GetEnumCurrentValueIndex(ref int count)
    {
        Debug.Assert(IsEnumType());

        var values = System.Enum.GetValues(typeof(T));
        int index = 0;
        int result = -1;
        T currentValue;

        // The query delegate is called again on every iteration, once per member up to the match.
        foreach (T val in values)
        {
            currentValue = val;

            if (0 == ((System.IComparable)currentValue).CompareTo(mDefinition.queryCurrentValue(this)))
            {
                break;
            }
            ++index;
        }

        // count is set even when no match is found, so callers can range-check the returned index
        // against it.
        count = (null != values ? values.Length : 0);
        result = (null != values && 0 <= index && index < values.Length ? index : result);

        return result;
    }

    /// <summary>
    /// A forward step wraps from the last value to the first, while a backward step from the first
    /// value stays at index 0. The new value comes from Enum.GetValues, so it is already boxed as
    /// T.
    /// </summary>
    private void CycleEnumValue(int direction)
    {
        Debug.Assert(IsEnumType());

        var values = System.Enum.GetValues(typeof(T));
        int count = 0;
        int index = GetEnumCurrentValueIndex(ref count);

        if (null != values && 0 <= index && index < values.Length)
        {
            // Any positive direction advances; zero or a negative direction retreats.
            if (0 < direction)
            {
                // advance to next enum value
                if (++index == values.Length)
                {
                    index = 0;
                }
            }
            else
            {
                // retreat to previous enum value
                if (--index < 0)
                {
                    index = 0;
                }
            }

            OnChange(values.GetValue(index));
        }
        else
        {
            // Reached only when the current value matches none of T's declared members.
            Debug.Assert(false, string.Format("GUIDebugMenuEntry.CycleEnumValue: invalid enum value '{0}'", mDefinition.queryCurrentValue(this)));
        }
    }

    public override bool OnGUI(float top, float left)
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        float hPadding = parentMenu.DisplaySettings.guiElementPadding;
        float vPadding = parentMenu.DisplaySettings.guiElementPadding;
        // The width leaves room for padding on both sides and for the scrollbar. With a menu width
        // of 300, padding of 5 and a scrollbar of 15, it is 275.
        float width = parentMenu.GetMenuWidth() - 2 * hPadding - parentMenu.DisplaySettings.guiScrollBarThicknessHint;
        float height = parentMenu.GetDefaultElementHeight() - 2 * vPadding;
        bool changed = false;

        // Padding is applied once here, so each helper receives the inner rectangle.
        top += vPadding;
        left += hPadding;

        if (IsEnumType())
        {
            changed = OnGUIEnum(top, left, width, height);
        }
        else
        {
            switch (System.Type.GetTypeCode(typeof(T)))
            {
                case System.TypeCode.String:
                    changed = OnGUIString(top, left, width, height);
                    break;

                case System.TypeCode.Boolean:
                    changed = OnGUIBoolean(top, left, width, height);
                    break;

                case System.TypeCode.Byte:
                case System.TypeCode.SByte:
                case System.TypeCode.UInt16:
                case System.TypeCode.UInt32:
                case System.TypeCode.UInt64:
                case System.TypeCode.Int16:
                case System.TypeCode.Int32:
                case System.TypeCode.Int64:
                case System.TypeCode.Decimal:
                case System.TypeCode.Double:
                case System.TypeCode.Single:
                case System.TypeCode.Char:
                    changed = OnGUINumeric(top, left, width, height, System.Type.GetTypeCode(typeof(T)));
                    break;

                // Other type codes, such as DateTime or Object, draw nothing and report no change.
                default: break;
            }
        }
        
        return changed;
    }

    private bool OnGUIString(float top, float left, float width, float height)
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        
        string currentValue = GetCurrentValue() as string;
        string newValue = null;

        bool result = false;
        float labelTop = top;
        // Label in the upper half, text field in the lower half.
        float labelHeight = height * 0.5f;
        float valueTop = labelTop + labelHeight;
        float valueHeight = labelHeight;

        GUI.color = parentMenu.DisplaySettings.textLabelColor;
        GUI.Label(new Rect(left, labelTop, width, labelHeight), GetLabel());
        GUI.color = parentMenu.DisplaySettings.textValueColor;
        // The field is seeded from the current value each frame, so what it shows follows that
        // value rather than any text kept here.
        newValue = GUI.TextField(new Rect(left, valueTop, width, valueHeight), currentValue);
        // GUI.changed alone is not enough: the text must also differ from the current value before
        // OnChange runs.
        if (GUI.changed && false == newValue.Equals(currentValue))
        {
            OnChange(newValue);
            result = true;
        }
        GUI.color = parentMenu.DisplaySettings.defaultColor;

        return result;
    }

    // Show the label and the currently selected enumeration value; clicking cycles to the next one.
    private bool OnGUIEnum(float top, float left, float width, float height)
    {
        // Enum.GetNames and Enum.GetValues list members in the same order, so the index from the
        // scan selects the matching name.
        string[] enumStrings = GetEnumStrings();
        var enumCount = 0;
        var currentValueIndex = GetEnumCurrentValueIndex(ref enumCount);
        var result = false;
        
        // A current value that matches no member draws nothing, not even the label.
        if (0 <= currentValueIndex && currentValueIndex < enumCount)
        {
            GUIDebugMenu parentMenu = GetParentMenu();
            float labelTop = top;
            float labelHeight = height / 2.0f;
            float valueTop = labelTop + labelHeight;
            float valueHeight = labelHeight;

            GUI.color = parentMenu.DisplaySettings.enumLabelColor;
            GUI.Label(new Rect(left, labelTop, width, labelHeight), GetLabel());
            GUI.color = parentMenu.DisplaySettings.enumValueColor;
            // The button shows the current member's name. A click moves to the next member,
            // wrapping after the last.
            if (GUI.Button(new Rect(left, valueTop, width, valueHeight), enumStrings[currentValueIndex]))
            {
                CycleEnumValue(1);
                result = true;
            }
            GUI.color = parentMenu.DisplaySettings.defaultColor;
        }

        return result;
    }

    private bool OnGUIBoolean(float top, float left, float width, float height)
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        bool currentValue = (mDefinition.queryCurrentValue(this) as IConvertible).ToBoolean(null);
        bool result = false;
        GUI.color = parentMenu.DisplaySettings.booleanToggleColor;
        bool newValue = GUI.Toggle(new Rect(left, top, width, height), currentValue, string.Format("{0}{1}{2}", GetLabel(), System.Environment.NewLine, currentValue ? "TRUE" : "FALSE"));
        GUI.color = parentMenu.DisplaySettings.defaultColor;

        // A click makes the toggle return the flipped state, so the value sent is just the
        // negation of the current one.
        if (newValue != currentValue)
        {
            OnChange(!currentValue);
            result = true;
        }

        return result;
    }

    private bool OnGUINumeric(float top, float left, float width, float height, System.TypeCode typeCode)
    {
        GUIDebugMenu parentMenu = GetParentMenu();
        string labelText = null;
        bool result = false;

        switch (typeCode)
        {
            case System.TypeCode.Char:
            case System.TypeCode.Byte:
            case System.TypeCode.SByte:
            case System.TypeCode.UInt16:
            case System.TypeCode.UInt32:
            case System.TypeCode.UInt64:
            case System.TypeCode.Int16:
            case System.TypeCode.Int32:
            case System.TypeCode.Int64:
                // Integral types and char print as they are. Single, Double and Decimal use two
                // decimals.
                labelText = "{0}";
                break;

            case System.TypeCode.Decimal:
            case System.TypeCode.Double:
            case System.TypeCode.Single:
                labelText = "{0:F2}";
                break;

            default:
                Debug.Assert(false, string.Format("GUIDebugMenuEntry.OnGUINumeric: unhandled TypeCode '{0}'", typeCode));
                break;

        }

        if (null != labelText)
        {
            float labelHeight = height * 0.5f;              // same height for label and slider value
            float labelTop = top;
            float valueTop = top + labelHeight;             // slider placed under numeric label
            float valueHeight = labelHeight;                // same height for label and slider value

            // The label is baked in first, leaving the number placeholder for the Format call
            // below.
            string labelFormat = string.Format("{0}= {1}",
                                               GetLabel(),
                                               labelText);      // passed as arg, ex {0}= {1:F2} for floating point

            GUI.color = parentMenu.DisplaySettings.numericLabelColor;
            GUI.Label(new Rect(left, labelTop, width, labelHeight),
                      string.Format(labelFormat, GetCurrentValue()));       // ex: 'JumpForce = 7.13'

            GUI.color = parentMenu.DisplaySettings.numericSliderColor;
            // The slider works on the normalized fraction, not on the value. mSliderValue is set
            // only here and in the constructor, so the slider position is this entry's own state
            // and is not re-read each frame.
            float sliderValue = GUI.HorizontalSlider(new Rect(left, valueTop, width, valueHeight), (float)mSliderValue, 0.0f, 1.0f);
            GUI.color = parentMenu.DisplaySettings.defaultColor;
            // Only a move beyond float tolerance counts as a change.
            if (false == Mathf.Approximately((float)mSliderValue, sliderValue))
            {
                mSliderValue = sliderValue;
                // For Int32 from 0 to 10 with the slider at 0.75, this sends 7, because 7.5 is
                // truncated.
                OnChange(DenormalizeNumericValue(mSliderValue, (T)mDefinition.minimumValue, (T)mDefinition.maximumValue));

                result = true;
            }
        }
         
        return result;
    }

    // 0 <= result <= 1
    public static double NormalizeNumericValue(T currentValue, T minimumValue, T maximumValue)
    {
        double result = 0.0;
        System.TypeCode numericType = System.Type.GetTypeCode(typeof(T));

        switch (numericType)
        {
            case System.TypeCode.Byte:
            case System.TypeCode.SByte:
            case System.TypeCode.UInt16:
            case System.TypeCode.UInt32:
            case System.TypeCode.UInt64:
            case System.TypeCode.Int16:
            case System.TypeCode.Int32:
            case System.TypeCode.Int64:
            case System.TypeCode.Double:
            case System.TypeCode.Single:
            case System.TypeCode.Char:
                {
                    var current = ((System.IConvertible)currentValue).ToDouble(null);
                    var minimum = ((System.IConvertible)minimumValue).ToDouble(null);
                    var maximum = ((System.IConvertible)maximumValue).ToDouble(null);

                    // The exact endpoints are matched first with CompareTo, giving 0 and 1 without
                    // rounding and skipping the division when the minimum equals the maximum and
                    // the value sits on them. Otherwise, 7.5 between 0 and 10 gives 0.75.
                    result = (0 == ((System.IComparable)currentValue).CompareTo(minimumValue)) ? 0.0 :
                             (0 == ((System.IComparable)currentValue).CompareTo(maximumValue)) ? 1.0 :
                             (current - minimum) / (maximum - minimum);

                    break;
                }

            case System.TypeCode.Decimal:
                {
                    // Decimal is divided in decimal arithmetic, and only the final fraction is
                    // converted to double.
                    var current = ((System.IConvertible)currentValue).ToDecimal(null);
                    var minimum = ((System.IConvertible)minimumValue).ToDecimal(null);
                    var maximum = ((System.IConvertible)maximumValue).ToDecimal(null);

                    result = (0 == ((System.IComparable)currentValue).CompareTo(minimumValue)) ? 0.0 :
                             (0 == ((System.IComparable)currentValue).CompareTo(maximumValue)) ? 1.0 :
                             (double)((current - minimum) / (maximum - minimum));

                    break;
                }

            default:
                // For any T outside these cases the result stays 0.0.
                Debug.Assert(false, string.Format("unhandled debug menu type '{0}' for NormalizeNumericValue()", numericType));
                break;
        }
    
        return result;
    }

    // 0 <= input <= 1.  May floor and ceiling integer types due to approximation error.
    public static object DenormalizeNumericValue(double input, T minimumValue, T maximumValue)
    {
        // The slider's 0 to 1 range keeps the input within these bounds.
        Debug.Assert(0.0 <= input && input <= 1.0);

        System.TypeCode numericType = System.Type.GetTypeCode(typeof(T));
        // Starts as default(T) boxed, which is returned unchanged for unhandled type codes.
        object result = default(T);
        // Inputs within 0.0001 of either end snap to the exact minimum or maximum. For Int32 from
        // 0 to 10, an input of 0.99995 gives 10 rather than a truncated 9.
        bool isMinimum = 0.0001 >= input;
        bool isMaximum = 0.9999 <= input;

        switch (numericType)
        {
            case System.TypeCode.SByte:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToSByte(null);
                    var maximum = ((System.IConvertible)maximumValue).ToSByte(null);

                    // Between the ends the value is computed in double and the cast truncates
                    // toward zero. For SByte from -10 to 10 at 0.25, this is -10 + 5 = -5.
                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (sbyte)(minimum + input * (maximum - minimum));
                    break;
                }

            case System.TypeCode.Byte:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToByte(null);
                    var maximum = ((System.IConvertible)maximumValue).ToByte(null);

                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (byte)(minimum + input * (maximum - minimum));
                    break;
                }

            case System.TypeCode.Char:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToChar(null);
                    var maximum = ((System.IConvertible)maximumValue).ToChar(null);

                    // Char goes through ushort, so it interpolates over character codes. From 'a'
                    // to 'z' at 0.5, 97 + 12.5 = 109.5 is truncated to 109, 'm'.
                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (char)(ushort)(minimum + input * (maximum - minimum));
                    break;
                }
                

            case System.TypeCode.Int16:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToInt16(null);
                    var maximum = ((System.IConvertible)maximumValue).ToInt16(null);

                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (short)(minimum + input * (maximum - minimum));
                    break;
                }

            case System.TypeCode.UInt16:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToUInt16(null);
                    var maximum = ((System.IConvertible)maximumValue).ToUInt16(null);

                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (ushort)(minimum + input * (maximum - minimum));
                    break;
                }

            case System.TypeCode.Int32:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToInt32(null);
                    var maximum = ((System.IConvertible)maximumValue).ToInt32(null);

                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (int)(minimum + input * (maximum - minimum));
                    break;
                }

            case System.TypeCode.UInt32:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToUInt32(null);
                    var maximum = ((System.IConvertible)maximumValue).ToUInt32(null);
                    
                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (uint)(minimum + input * (maximum - minimum));
                    break;
                }

            case System.TypeCode.Int64:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToInt64(null);
                    var maximum = ((System.IConvertible)maximumValue).ToInt64(null);

                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (long)(minimum + input * (maximum - minimum));
                    break;
                }

            case System.TypeCode.UInt64:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToUInt64(null);
                    var maximum = ((System.IConvertible)maximumValue).ToUInt64(null);

                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (ulong)(minimum + input * (maximum - minimum));
                    break;
                }

            // Single is interpolated in double and then narrowed to float.
            case System.TypeCode.Single:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToSingle(null);
                    var maximum = ((System.IConvertible)maximumValue).ToSingle(null);

                    result =
                             isMinimum ? minimum :
                             isMaximum ? maximum :
                             (float)(minimum + input * (maximum - minimum));
                    break;
                }

            case System.TypeCode.Double:
                {
                    var minimum = ((System.IConvertible)minimumValue).ToDouble(null);
                    var maximum = ((System.IConvertible)maximumValue).ToDouble(null);
                    // Double has no endpoint snapping, and the interpolated value is returned
                    // unrounded.
                    var o = minimum + input * (maximum - minimum);
                    result = o;
                    break;
                }

            case System.TypeCode.Decimal:
                {
                    // Decimal also skips the snapping. The double input is converted first, so the
                    // interpolation runs in decimal.
                    var input2 = (decimal)input;
                    var minimum = ((System.IConvertible)minimumValue).ToDecimal(null);
                    var maximum = ((System.IConvertible)maximumValue).ToDecimal(null);
                    var o = minimum + input2 * (maximum - minimum);
                    result = o;

                    break;
                }

            default:
                Debug.Assert(false, string.Format("unhandled debug menu type '{0}' for DenormalizeNumericValue()", numericType));
                break;
        }
        
        return result;
    }
}
