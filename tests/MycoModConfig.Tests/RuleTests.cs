/*
 * Checks how rows built for Alpha Mod's entries get their slider ranges and digit counts, and how
 * ModAccents tints the parts of a button. The slider tests each open a TestGame and dispose it.
 * The accent test builds bare GameObjects and destroys them at the end.
 */
using MycoMenuLib;
using Pigeon.UI;
using UnityEngine;
using Rect = Pigeon.UI.Rect;

namespace MycoModConfig.Tests;

/// <summary>The rules the rows and their buttons rest on, each case a different path.</summary>
public class RuleTests
{
    [Fact]
    public void NumericRangesAreGivenOrGuessedFromTheValue()
    {
        using var game = new TestGame();
        (float, float) Range(string key)
        {
            var slider = game.Row("Numbers", key).GetComponent<ModSlider>();
            return (slider.min, slider.max);
        }
        // With no range given, the bounds follow the value: 0 gives ±100, 0.0005 gives ±10, 0.005
        // gives ±50 and 500 gives ±1000.
        Assert.Equal((-100f, 100f), Range("Zero"));
        Assert.Equal((-10f, 10f), Range("Tiny"));
        Assert.Equal((-50f, 50f), Range("Small"));
        Assert.Equal((-1000f, 1000f), Range("Big"));
        // A guess stays within the type: a byte can't go below 0 or past 255.
        Assert.Equal((0f, 255f), Range("Byte"));
        // Given is bound with AcceptableValueRange 1 to 9, and that range is kept as it is.
        Assert.Equal((1f, 9f), Range("Given"));
        // A range with no span gets one.
        Assert.Equal((5f, 6f), Range("Flat"));
    }

    [Fact]
    public void SliderDigitsFollowTheBoundsAndValueWithinTwoToFour()
    {
        using var game = new TestGame();
        // FloatRange (0 to 1, value 0.25) shows 2 digits, Double (0.125, guessed range) shows 3,
        // and Fine (0.123456) stops at 4.
        Assert.Equal(2, game.Row<ModSlider>("FloatRange").digits);
        Assert.Equal(3, game.Row<ModSlider>("Double").digits);
        Assert.Equal(4, game.Row("Numbers", "Fine").GetComponent<ModSlider>().digits);
    }

    [Fact]
    public void AccentsTintTheOutlineOrTheBackgroundButNotTheMainGraphic()
    {
        var outlined = new GameObject("Outlined", typeof(RectTransform));
        var outline = new GameObject("Outline", typeof(RectTransform)).AddComponent<BevelRectOutline>();
        outline.transform.SetParent(outlined.transform, false);
        // Passing false keeps the accent's hue but drops the outline to 0.25 alpha. The default
        // call then gives the full accent.
        ModAccents.Apply(outlined, ModAccents.Save, false);
        Assert.Equal(new Color(ModAccents.Save.r, ModAccents.Save.g, ModAccents.Save.b, 0.25f), outline.color);
        ModAccents.Apply(outlined, ModAccents.Save);
        Assert.Equal(ModAccents.Save, outline.color);

        var button = new GameObject("Button", typeof(RectTransform)).AddComponent<DefaultButton>();
        var main = button.gameObject.AddComponent<Rect>();
        button.MainGraphic = main;
        // When MainGraphic is the root's own Rect, it stays white.
        ModAccents.Apply(button.gameObject, ModAccents.Danger);
        Assert.Equal(Color.white, main.color);

        // A MODS row's nested MainGraphic is its outline: it takes the accent, the root Rect doesn't.
        var row = new GameObject("Row", typeof(RectTransform)).AddComponent<DefaultButton>();
        var fill = row.gameObject.AddComponent<Rect>();
        row.MainGraphic = new GameObject("Outline", typeof(RectTransform)).AddComponent<Rect>();
        row.MainGraphic.transform.SetParent(row.transform, false);
        ModAccents.Apply(row.gameObject, ModAccents.Warning);
        Assert.Equal(ModAccents.Warning, row.MainGraphic.color);
        Assert.Equal(Color.white, fill.color);

        // A plain Rect with no DefaultButton takes the accent itself.
        var panel = new GameObject("Panel", typeof(RectTransform)).AddComponent<Rect>();
        ModAccents.Apply(panel.gameObject, ModAccents.Danger);
        Assert.Equal(ModAccents.Danger, panel.color);

        // A null target must not throw.
        ModAccents.Apply(null, ModAccents.Danger);
        foreach (var go in new[] { outlined, button.gameObject, row.gameObject, panel.gameObject }) UnityEngine.Object.Destroy(go);
    }
}
