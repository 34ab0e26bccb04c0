using Pigeon.UI;
using UnityEngine;
using Rect = Pigeon.UI.Rect;

namespace MycoModConfig;

// Shared accent colours for options.
internal static class ModAccents
{
    internal static readonly Color Save = new Color(0.46f, 0.90f, 0.56f, 1f);
    internal static readonly Color Danger = new Color(1f, 0.37f, 0.44f, 1f);
    /// <summary>
    /// Matches WarningHex: 0xB3/255 = 0.70196 and 0x47/255 = 0.27843.
    /// </summary>
    internal static readonly Color Warning = new Color(1f, 0.7019608f, 0.2784314f, 1f);
    internal const string WarningHex = "FFB347";

    /// <summary>
    /// A dark tint of the accent: each channel is 0.10 + c*0.22, so 0.10 to 0.32. Save gives about
    /// (0.20, 0.30, 0.22).
    /// </summary>
    internal static Color Hover(Color accent) => new Color(
        0.10f + accent.r * 0.22f, 0.10f + accent.g * 0.22f, 0.10f + accent.b * 0.22f, 1f);

    /// <summary>
    /// Null targets are ignored. Disabled keeps the hue at alpha 0.25.
    /// </summary>
    internal static void Apply(GameObject? target, Color color, bool enabled = true)
    {
        if (target == null) return;
        var value = enabled ? color : new Color(color.r, color.g, color.b, 0.25f);

        // Dialog buttons use BevelRectOutline for the active border and a separate
        // background Rect for the fill. Styling the background Rect paints the entire
        // rounded button instead of drawing an outline around it.
        var outline = target.GetComponent<BevelRectOutline>();
        if (outline == null)
            outline = target.GetComponentInChildren<BevelRectOutline>(true);

        if (outline != null)
        {
            outline.color = value;
            return;
        }

        var panel = target.GetComponent<Rect>();
        if (panel == null) return;

        // Ordinary rounded buttons likewise use the root Rect as their background fill.
        // MODS option rows instead use their nested MainGraphic Rect as the outline, so
        // applying accents there should behave like the local outline path above.
        UnityEngine.UI.Graphic? background = null;
        DefaultButton? button = target.GetComponent<DefaultButton>();
        if (button is not null)
        {
            background = button.MainGraphic;
        }
        else
        {
            DoubleDefaultButton? doubleButton = target.GetComponent<DoubleDefaultButton>();
            background = doubleButton?.MainGraphic;
        }

        if (background != null && panel != background)
        {
            background.color = value;
            return;
        }

        // The root Rect is the button's MainGraphic, so it is left untouched rather than filled.
        if (background != null && panel == background)
            return;

        panel.color = value;
    }
}
