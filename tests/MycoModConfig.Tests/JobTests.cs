/*
 * Each test builds a fresh TestGame in a using block and acts as a player would: it switches tabs,
 * changes rows through their controls, closes windows and chooses prompt buttons. It then checks
 * the section arrays, the rows' components, the values buffered in game.View, and the live config
 * values with their file. An edit on the MODS tab stays in the view until SAVE, DISCARD or a row
 * action handles it. Frames.Run drives Update for the key and stick checks. Some tests set static
 * state, such as Alpha.Config.SaveOnConfigSet and PlayerInput.Device.
 */
using MycoMenuLib;
using Pigeon.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using static MycoModConfig.Tests.TestGame;

namespace MycoModConfig.Tests;

/// <summary>One test a job, driven as a player would: through the settings window and its MODS tab.</summary>
public class JobTests
{
    /// <summary>
    /// The menu's cancel action, which answers the prompt from the keyboard or pad instead of a
    /// button.
    /// </summary>
    private static readonly InputAction Cancel = PlayerInput.Controls.Menu.Cancel;

    [Fact]
    public void ModsTabStandsUnderGraphicsAndShowsAlone()
    {
        using var game = new TestGame();
        var options = game.Options;
        Assert.Equal(new[] { "Controls", "Gameplay", "Graphics", "Audio", "Mods" }, options.sectionButtons.Select(b => b.name));
        Assert.Equal(5, options.sections.Length);
        Assert.Equal(5, options.sectionPositions.Length);
        // On screen Mods sits between Graphics and Audio: it takes y -210 and Audio moves one step
        // of 70 down, to -280.
        float Y(string name) => ((RectTransform)options.sectionButtons.Single(b => b.name == name).transform).anchoredPosition.y;
        Assert.Equal(-210f, Y("Mods"));
        Assert.Equal(-280f, Y("Audio"));
        // Mods is appended at index 4 of the arrays, so the other sections keep their indexes, but
        // in the hierarchy it sits at sibling index 3.
        Assert.Equal(3, options.sectionButtons[4].transform.GetSiblingIndex());
        Assert.Equal("MODS", Caption(options.sectionButtons[4]));

        // The game's own tab switching handles Mods like any other section and leaves only the
        // chosen one active.
        game.Tab("Mods");
        Assert.Equal(new[] { "Mods" }, options.sections.Where(s => s.gameObject.activeSelf).Select(s => s.name));
        game.Tab("Graphics");
        Assert.Equal(new[] { "Graphics" }, options.sections.Where(s => s.gameObject.activeSelf).Select(s => s.name));

        // A second Start, called by reflection, must not add a second Mods button.
        typeof(PlayerOptions).GetMethod("Start", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(options, null);
        Assert.Single(options.sectionButtons, b => b.name == "Mods");

        // Console output is redirected so the warning can be read, and it is restored in finally
        // even if an assertion throws.
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            // With the button at index 2 renamed before Start, no Graphics section is found, so no
            // Mods tab is added and only the warning appears.
            using var noGraphics = new TestGame(beforeStart: o => o.sectionButtons[2].name = "Video");
            Assert.DoesNotContain(noGraphics.Options.sectionButtons, b => b.name == "Mods");
        }
        finally { Console.SetOut(console); }
        Assert.Contains("[Warning:MycoModConfig] No Graphics settings section found", log.ToString());
    }

    [Fact]
    public void ListShowsVisiblePluginsByDisplayName()
    {
        using var game = new TestGame();
        // Label reads each row's "Label" text, so these checks compare shown text in row order.
        var container = game.Mods.GetComponent<OptionsContainer>().container;
        string Label(Transform row) => row.Find("Label").GetComponent<TextMeshProUGUI>().text;
        // Beta Mod's only section is General, so it gets no section header; Ghost Mod has nothing visible.
        Assert.Equal(new[] { "Alpha Mod", "Rows", "Numbers", "Extra Stuff", "Beta Mod" },
            container.Cast<Transform>().Where(t => t.name == "Category").Select(Label));
        // Row names follow "MycoMenu.<mod>.<section>.<key>", and the section keeps its three
        // spaces here although its header reads "Extra Stuff".
        var extra = Tree(container).Where(t => t.name.StartsWith("MycoMenu.Alpha Mod.Extra   Stuff.")).Select(Label);
        Assert.Equal(new[] { "Move U.S. Speed", "Shown Name", "Browsed" }, extra);
        // Hidden entries get no row at all: nothing for Ghost Mod and no key ending in Secret.
        Assert.DoesNotContain(Tree(container), t => t.name.Contains("Ghost Mod") || t.name.EndsWith(".Secret"));
        Assert.Single(Tree(container), t => t.name == "MycoMenu.Beta Mod.General.Only");
    }

    [Fact]
    public void EachKindOfEntryGetsItsControl()
    {
        using var game = new TestGame();
        // A toggle stores true as 1 and false as 0.
        Assert.Equal(1f, game.Row<Option>("Toggle").value);
        Assert.Equal("A toggle.", game.Row<ConfigHoverInfo>("Toggle").description);
        void Dropdown(string key, string[] items, int index)
        {
            var dropdown = game.Row<ModDropdown>(key);
            Assert.Equal(items, dropdown.items);
            Assert.Equal(index, dropdown.value);
        }
        // A dropdown's value is the index of the item, so 1 means the second item.
        Dropdown("FloatList", new[] { "0.5", "1", "2" }, 1);
        Dropdown("IntList", new[] { "1", "3", "5" }, 1);
        Dropdown("StringList", new[] { "a", "b", "c" }, 1);
        // The names of DayOfWeek start Sunday, Monday, Tuesday, so index 2 is Tuesday.
        Dropdown("Enum", Enum.GetNames<DayOfWeek>(), 2);
        void Slider(string key, float value, float min, float max)
        {
            var slider = game.Row<ModSlider>(key);
            Assert.Equal((value, min, max), (slider.value, slider.min, slider.max));
        }
        Slider("FloatRange", 0.25f, 0f, 1f);
        Slider("FloatGuess", 2f, -6f, 6f);
        Slider("IntRange", 5, 0, 10);
        Slider("IntGuess", 500, -1000, 1000);
        Slider("Double", 0.125f, -0.375f, 0.375f);
        Slider("Long", 20, -60, 60);
        // With 0 digits, ModSlider.Change rounds to whole numbers: 20.4 becomes 20.
        Assert.Equal(0, game.Row<ModSlider>("Long").digits);
        Assert.Equal("hello", game.Row<ModInputField>("Text").shownText);
        // The shown text has one '*' per character: "secret" has 6, so it shows "******".
        Assert.Equal(("secret", "******"), (game.Row<ModInputField>("Password").text, game.Row<ModInputField>("Password").shownText));
        Assert.Equal("F1", game.Row<ModKeybind>("Key").shownText);
        Assert.Equal("LCtrl+S", game.Row<ModKeybind>("Shortcut").shownText);
        var color = game.Row<ModInputField>("Color");
        Assert.Equal("#FF8000FF", color.text);
        // The colour field is read-only, so Edit refuses the change and returns false.
        Assert.False(color.Edit("#000000FF"));
        Assert.StartsWith("Tint.\n<color=#FFB347>Read-only", game.Row<ConfigHoverInfo>("Color").description);
    }

    [Fact]
    public void SaveWritesThePendingEditAndTheCloseGoesAhead()
    {
        using var game = new TestGame();
        game.Tab("Mods");
        Alpha.Config.SaveOnConfigSet = false;
        var toggle = game.Row<Option>("Toggle");
        toggle.Change(0f);
        // The change is buffered in the view, not applied to the config.
        Assert.Equal(false, game.View.GetBuffered(Alpha.Toggle));
        toggle.Change(1f); // back to the live value: nothing pending
        Assert.Null(game.View.GetBuffered(Alpha.Toggle));
        toggle.Change(0f);
        // With saving on set turned off, both the live value and the file still say true while the
        // edit is pending.
        Assert.True(Alpha.Toggle.Value);
        Assert.Contains("Toggle = true", File.ReadAllText(Alpha.Config.ConfigFilePath));

        // While an edit is pending on the Mods tab, the close is refused and the three-button
        // prompt opens instead.
        Assert.False(game.Options.TryClose());
        Assert.True(ModsConfirmPopup.IsOpen);
        Assert.Equal(new[] { "SAVE", "DISCARD", "CANCEL" }, game.PromptButtons.Select(Caption));
        Menu.Instance.Close(); // swallowed while the prompt is up
        Assert.True(game.Root.activeSelf);
        Assert.Equal(2, game.Windows.Count);

        game.Choose("SAVE");
        Assert.False(Alpha.Toggle.Value);
        // The file now says false although SaveOnConfigSet is off, so SAVE writes the file itself.
        Assert.Contains("Toggle = false", File.ReadAllText(Alpha.Config.ConfigFilePath));
        // The start menu remains below, so only the settings window closes.
        Assert.Equal(1, game.Windows.Count);
        Assert.False(game.Options.gameObject.activeSelf);
        Assert.True(game.Root.activeSelf);
    }

    [Fact]
    public void DiscardRestoresTheLiveValueAndClosesTheMenuWithNoWindowLeft()
    {
        // With no start menu below, closing the settings leaves no window and turns the root off.
        using var game = new TestGame(withStartMenu: false);
        game.Tab("Mods");
        // 8 lies inside the 0 to 10 range, so the slider keeps it unchanged as a pending edit.
        game.Row<ModSlider>("IntRange").Change(8f);
        Assert.False(game.Options.TryClose());
        game.Choose("DISCARD");
        Assert.Equal(5, Alpha.IntRange.Value);
        Assert.Equal(5f, game.Row<ModSlider>("IntRange").value);
        Assert.Null(game.View.GetBuffered(Alpha.IntRange));
        Assert.Equal(0, game.Windows.Count);
        Assert.False(game.Root.activeSelf);
    }

    [Fact]
    public void CancelKeepsTheTabWithTheEdit()
    {
        using var game = new TestGame();
        game.Tab("Mods");
        game.Row<ModInputField>("Text").Edit("typed");
        // Closing from the menu with an edit pending also opens the prompt.
        Menu.Instance.Close();
        Assert.True(ModsConfirmPopup.IsOpen);
        game.Choose("CANCEL");
        Assert.False(ModsConfirmPopup.IsOpen);
        Assert.True(game.Root.activeSelf);
        // A later close is refused again, because the edit is still pending.
        Assert.False(game.Windows.CloseTop());
        game.Choose("CANCEL");
        Assert.Equal(2, game.Windows.Count);

        // Opening another window from the Mods tab is held back by the prompt too.
        game.Windows.OpenWindow(game.Other);
        Assert.True(ModsConfirmPopup.IsOpen);
        Cancel.Press(); // in the prompt's first 0.15 s: ignored
        Frames.Run();
        Assert.True(ModsConfirmPopup.IsOpen);
        // Each Frames.Run adds 0.1 s: the first press is read at 0 s, in the frame after the
        // prompt opened, and the second after 0.3 s, past the 0.15 s window.
        Frames.Run(2);
        Cancel.Press();
        Frames.Run();
        Assert.False(ModsConfirmPopup.IsOpen);
        // Cancel from the key acts like CANCEL: the other window stays closed, Mods stays shown,
        // and the edit stays pending.
        Assert.False(game.Other.gameObject.activeSelf);
        Assert.True(game.Mods.gameObject.activeInHierarchy);
        Assert.Equal("typed", game.View.GetBuffered(Alpha.Text));
        Assert.Equal("hello", Alpha.Text.Value);
    }

    [Fact]
    public void NothingIsBlockedWithoutAnEditOrOnAnotherTab()
    {
        using (var game = new TestGame())
        {
            game.Tab("Mods");
            // With no edit pending, the close goes through and only the start menu window remains.
            Assert.True(game.Options.TryClose());
            Assert.Equal(1, game.Windows.Count);
        }
        using (var game = new TestGame())
        {
            game.Tab("Mods");
            game.Row<ModInputField>("Text").Edit("typed");
            // Once another tab is showing, the pending edit no longer blocks the close.
            game.Tab("Audio");
            Assert.True(game.Windows.CloseTop());
            Assert.False(ModsConfirmPopup.IsOpen);
            Assert.Equal(1, game.Windows.Count);
        }
    }

    [Fact]
    public void RowButtonsRevertTheEditAndResetToTheDefault()
    {
        using var game = new TestGame();
        game.Tab("Mods");
        Alpha.Text.Value = "live"; // written to the file while SaveOnConfigSet is on
        Alpha.Config.SaveOnConfigSet = false;
        game.Row<ModInputField>("Text").Edit("typed");
        // Slot 0 is the revert button and slot 1 is the reset button; AddRowAction puts them at x
        // -50 and -100.
        var row = game.Row("Rows", "Text");
        Assert.True(Enabled(row, 0));

        // The row is fetched again after each click, so the checks read whatever row the tab now
        // shows.
        row.Find("Action 0").GetComponent<DefaultButton>().OnClickUp.Invoke();
        row = game.Row("Rows", "Text");
        Assert.Equal("live", row.GetComponent<ModInputField>().text);
        Assert.Null(game.View.GetBuffered(Alpha.Text));
        Assert.False(Enabled(row, 0));
        // Reset stays enabled, because the live "live" differs from the default "hello".
        Assert.True(Enabled(row, 1));

        row.GetComponent<ModInputField>().Edit("typed");
        // Reset writes the default to the config and its file despite SaveOnConfigSet being off,
        // and it drops the pending edit.
        row.Find("Action 1").GetComponent<DefaultButton>().OnClickUp.Invoke();
        row = game.Row("Rows", "Text");
        Assert.Equal("hello", Alpha.Text.Value);
        Assert.Contains("Text = hello", File.ReadAllText(Alpha.Config.ConfigFilePath));
        Assert.Equal("hello", row.GetComponent<ModInputField>().text);
        Assert.Null(game.View.GetBuffered(Alpha.Text));
        Assert.False(Enabled(row, 0));
        Assert.False(Enabled(row, 1));
    }

    [Fact]
    public void ValueChangedInTheConfigReachesItsRow()
    {
        using var game = new TestGame();
        game.Tab("Mods");
        var slider = game.Row<ModSlider>("IntRange");
        // The value is changed outside the UI; the row shows it after the Mods tab is opened
        // again.
        Alpha.IntRange.Value = 7;
        game.Tab("Audio");
        game.Tab("Mods");
        Assert.Equal(7f, slider.value);
    }

    [Fact]
    public void StickMovesTheStartMenuOnlyOffTheModsTab()
    {
        using var game = new TestGame();
        PlayerInput.Device = PlayerInput.DeviceType.Controller;
        game.Tab("Mods");
        // On a controller, stick input on the Mods tab leaves the start menu's selection alone; on
        // other tabs it moves the selection from 0 to 1.
        PlayerInput.Controls.Menu.Move.SetValue(new Vector2(0f, 1f));
        Frames.Run();
        Assert.Equal(0, game.StartMenu.selection);
        game.Tab("Audio");
        PlayerInput.Controls.Menu.Move.SetValue(new Vector2(0f, -1f));
        Frames.Run();
        Assert.Equal(1, game.StartMenu.selection);
    }

    [Fact]
    public void ShowConfirmationOffersOneConfirmButton()
    {
        using var game = new TestGame();
        var confirmed = false;
        // The prompt offers the given confirm caption plus CANCEL; choosing confirm runs the
        // callback and closes it.
        game.Popup.ShowConfirmation("Reset everything?", "RESET", () => confirmed = true);
        Assert.Equal(new[] { "RESET", "CANCEL" }, game.PromptButtons.Select(Caption));
        game.Choose("RESET");
        Assert.True(confirmed);
        Assert.False(ModsConfirmPopup.IsOpen);
    }
}
