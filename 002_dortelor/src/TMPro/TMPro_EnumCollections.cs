/*
 * Groups small public enums for text options such as overflow handling, masking, texture mapping
 * and render flags; all except MaskingTypes take their values from declaration order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum Compute_DistanceTransform_EventTypes { Processing, Completed };

    public enum MaskingOffsetMode { Percentage, Pixel };

    /// <summary>
    /// Values are pinned to 0, 1 and 2, so stored numbers stay the same even if the members are
    /// reordered.
    /// </summary>
    public enum MaskingTypes { MaskOff = 0, MaskHard = 1, MaskSoft = 2 };
    
    public enum TMP_CharacterType {  Character, Sprite }

    public enum TagUnits { Pixels, FontUnits, Percentage }
    
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page}

    public enum TextRenderFlags { Render, DontRender, GetPreferredSizes }

    public enum TextureMappingOptions { Character, Line, Paragraph, MatchAspect }

}
