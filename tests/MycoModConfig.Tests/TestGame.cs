/*
 * Builds the menu each test runs against. A static constructor loads three test plug-ins and the
 * mod's Plugin into BepInEx once per process. Each TestGame puts a WindowSystem with a start menu,
 * the settings window and one other window under a fresh root, then opens settings and runs a
 * frame. Helpers find the Mods tab, its rows, their action slots and the confirm popup's buttons
 * by name. Dispose destroys the root and resets the device and every Alpha entry, because Alpha is
 * static and shared by all tests.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using MycoModConfig;
using Pigeon.UI;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

// The hooks and several statics are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MycoModConfig.Tests;

/// <summary>A ConfigurationManager-style tag: read by its public members.</summary>
public sealed class Attrs
{
    /// <summary>
    /// A null field is left unset. The Extra Stuff section binds one of these tags with DispName,
    /// and two with Browsable true and false.
    /// </summary>
    public string? DispName;
    public bool? Browsable;
}

[BepInPlugin("tests.beta", "Beta Mod", "1.0.0")]
public sealed class BetaPlugin : BaseUnityPlugin
{
    private void Awake() => Config.Bind("General", "Only", true);
}

[BepInPlugin("tests.ghost", "Ghost Mod", "1.0.0")]
public sealed class GhostPlugin : BaseUnityPlugin
{
    /// <summary>
    /// Ghost's only entry carries the "Hidden" string tag.
    /// </summary>
    private void Awake() => Config.Bind("General", "Invisible", 1, new ConfigDescription("", null, "Hidden"));
}

[BepInPlugin("tests.alpha", "Alpha Mod", "1.0.0")]
public sealed class AlphaPlugin : BaseUnityPlugin
{
    public ConfigEntry<bool> Toggle = null!;
    public ConfigEntry<int> IntRange = null!;
    public ConfigEntry<string> Text = null!;

    private void Awake()
    {
        // Toggle, IntRange and Text are kept so tests can read or set those entries directly. The
        // other entries are reached through their rows by key.
        Toggle = Config.Bind("Rows", "Toggle", true, "A toggle.");
        Config.Bind("Rows", "FloatList", 1f, new ConfigDescription("", new AcceptableValueList<float>(0.5f, 1f, 2f)));
        Config.Bind("Rows", "FloatRange", 0.25f, new ConfigDescription("", new AcceptableValueRange<float>(0f, 1f)));
        Config.Bind("Rows", "FloatGuess", 2f);
        Config.Bind("Rows", "IntList", 3, new ConfigDescription("", new AcceptableValueList<int>(1, 3, 5)));
        IntRange = Config.Bind("Rows", "IntRange", 5, new ConfigDescription("", new AcceptableValueRange<int>(0, 10)));
        Config.Bind("Rows", "IntGuess", 500);
        Config.Bind("Rows", "StringList", "b", new ConfigDescription("", new AcceptableValueList<string>("a", "b", "c")));
        Text = Config.Bind("Rows", "Text", "hello");
        Config.Bind("Rows", "Password", "secret", new ConfigDescription("", null, "Password"));
        Config.Bind("Rows", "Key", KeyCode.F1);
        Config.Bind("Rows", "Shortcut", new KeyboardShortcut(KeyCode.S, KeyCode.LeftControl));
        Config.Bind("Rows", "Enum", DayOfWeek.Tuesday);
        Config.Bind("Rows", "Double", 0.125);
        Config.Bind("Rows", "Long", 20L);
        Config.Bind("Rows", "Color", new Color(1f, 0.5f, 0f, 1f), "Tint.");
        // These entries feed RuleTests. Only Given, Flat (5 to 5) and Fine bind a range, so the
        // rest get bounds guessed from their value and type.
        Config.Bind("Numbers", "Zero", 0L);
        Config.Bind("Numbers", "Tiny", 0.0005);
        Config.Bind("Numbers", "Small", 0.005);
        Config.Bind("Numbers", "Big", 500L);
        Config.Bind("Numbers", "Byte", (byte)200);
        Config.Bind("Numbers", "Given", 3L, new ConfigDescription("", new AcceptableValueRange<long>(1L, 9L)));
        Config.Bind("Numbers", "Flat", 5f, new ConfigDescription("", new AcceptableValueRange<float>(5f, 5f)));
        Config.Bind("Numbers", "Fine", 0.123456f, new ConfigDescription("", new AcceptableValueRange<float>(0f, 1f)));
        // These keys and section names carry runs of spaces and dots, a ConfigurationManager-style
        // tag or a "Hidden" string tag.
        Config.Bind("Extra   Stuff", "Move  U. S.  Speed", 1);
        Config.Bind("Extra   Stuff", "dn", 1, new ConfigDescription("", null, new Attrs { DispName = "Shown Name" }));
        Config.Bind("Extra   Stuff", "Browsed", 1, new ConfigDescription("", null, new Attrs { Browsable = true }));
        Config.Bind("Extra   Stuff", "Unbrowsed", 1, new ConfigDescription("", null, new Attrs { Browsable = false }));
        Config.Bind("Extra   Stuff", "Secret", 1, new ConfigDescription("", null, "Hidden"));
    }
}

/// <summary>The game's menu with the settings window open, as a player finds it after the first frame.</summary>
internal sealed class TestGame : IDisposable
{
    public static readonly AlphaPlugin Alpha;
    public readonly GameObject Root;
    public readonly WindowSystem Windows;
    public readonly StartMenu StartMenu;
    public readonly PlayerOptions Options;
    public readonly Window Other;

    // BepInEx loads each plug-in once a process, and so do the tests; Beta first, so load order isn't name order.
    static TestGame()
    {
        // Config files go to a fresh temporary folder, so each run starts from the bound defaults
        // rather than from files left by an earlier run.
        Paths.ConfigPath = Directory.CreateTempSubdirectory("MycoModConfig.Tests-").FullName;
        Chainloader.Load(typeof(BetaPlugin));
        Alpha = (AlphaPlugin)Chainloader.Load(typeof(AlphaPlugin)).Instance;
        Chainloader.Load(typeof(GhostPlugin));
        // Plugin loads last, after all three test plug-ins have bound their entries.
        Chainloader.Load(typeof(Plugin));
    }

    public TestGame(bool withStartMenu = true, Action<PlayerOptions>? beforeStart = null)
    {
        Root = new GameObject("Menu", typeof(RectTransform));
        Windows = Root.AddComponent<WindowSystem>();
        Root.AddComponent<Menu>();
        StartMenu = Add<StartMenu>("StartMenu");
        Options = Add<PlayerOptions>("Settings");
        Other = Add<Window>("Other");
        StartMenu.settingsWindow = Options;
        // With withStartMenu false, settings is the only window opened.
        if (withStartMenu) Windows.OpenWindow(StartMenu);
        // beforeStart gets the settings window while it is still inactive, before OpenWindow runs.
        beforeStart?.Invoke(Options);
        Windows.OpenWindow(Options);
        Frames.Run();
    }

    private T Add<T>(string name) where T : Window
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(Root.transform, false);
        var window = go.AddComponent<T>();
        // Each window starts inactive until the WindowSystem opens it.
        go.SetActive(false);
        return window;
    }

    public RectTransform Mods => Options.sections.Single(s => s.name == "Mods");
    public ModsView View => Mods.GetComponent<ModsView>();
    public ModsConfirmPopup Popup => Options.GetComponentInChildren<ModsConfirmPopup>(true);

    public void Tab(string name) => Options.sectionButtons.Single(b => b.name == name).OnClickUp.Invoke();

    /// <summary>
    /// A pre-order walk: the transform first, then each child's subtree, inactive children
    /// included.
    /// </summary>
    public static IEnumerable<Transform> Tree(Transform t) => t.Cast<Transform>().SelectMany(Tree).Prepend(t);

    /// <summary>A row of the Mods tab, by its key in Alpha Mod.</summary>
    public Transform Row(string section, string key) =>
        Tree(Mods).Single(t => t.name == $"MycoMenu.Alpha Mod.{section}.{key}");

    public T Row<T>(string key) => Row("Rows", key).GetComponent<T>();

    /// <summary>
    /// A slot counts as enabled only when its outline's alpha is exactly 1. A dimmed accent, such
    /// as ModAccents.Apply with false, gives 0.25.
    /// </summary>
    public static bool Enabled(Transform row, int slot) =>
        row.Find("Action " + slot).GetComponentInChildren<BevelRectOutline>(true).color.a == 1f;

    /// <summary>
    /// Only the popup's active direct children that carry a DefaultButton are returned, in child
    /// order.
    /// </summary>
    public IEnumerable<DefaultButton> PromptButtons =>
        Popup.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<DefaultButton>()).Where(b => b != null);

    /// <summary>
    /// The cast fails unless SecondaryGraphic is a TextMeshProUGUI.
    /// </summary>
    public static string Caption(DefaultButton b) => ((TextMeshProUGUI)b.SecondaryGraphic).text;

    /// <summary>
    /// Single throws when no shown button has the caption, or when more than one does, so a missing
    /// or duplicate prompt fails the test.
    /// </summary>
    public void Choose(string caption) => PromptButtons.Single(b => Caption(b) == caption).OnClickUp.Invoke();

    public void Dispose()
    {
        Object.Destroy(Root);
        PlayerInput.Device = PlayerInput.DeviceType.KeyboardMouse;
        // Tests that turn SaveOnConfigSet off get it back here. Setting every BoxedValue to its
        // DefaultValue then leaves Alpha as the next test expects.
        Alpha.Config.SaveOnConfigSet = true;
        foreach (var entry in Alpha.Config.Select(e => e.Value)) entry.BoxedValue = entry.DefaultValue;
    }
}
