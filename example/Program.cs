// The example host: it plays the part of BepInEx and of the game, through the stand-ins in stubs/,
// so that a player can drive the settings window and its MODS tab, one command a line.
using System.Globalization;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using Example;
using MycoMenuLib;
using MycoModConfig;
using Pigeon.UI;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

// The folder must be set before any plug-in loads, because each plug-in's constructor names its
// .cfg file from Paths.ConfigPath and its GUID. When a folder from an earlier run is given, the
// saved values are read back as entries are bound.
Paths.ConfigPath = args.Length > 0 ? args[0] : Directory.CreateTempSubdirectory("MycoModConfig-").FullName;
Console.WriteLine("Config folder: " + Paths.ConfigPath);
// Each Load registers the plug-in in Chainloader.PluginInfos, which Entry searches later, and runs
// its Awake. SamplePlugin's entries are therefore all bound before Plugin loads.
Chainloader.Load(typeof(SamplePlugin));
Chainloader.Load(typeof(Plugin));

// The game's menu: a window system holding the start menu and, over it, the settings window.
var menuObject = new GameObject("Menu", typeof(RectTransform));
var windows = menuObject.AddComponent<WindowSystem>();
var menu = menuObject.AddComponent<Menu>();
var startMenu = AddWindow<StartMenu>("StartMenu");
var options = AddWindow<PlayerOptions>("Settings");
var other = AddWindow<Window>("Other Window");
startMenu.settingsWindow = options;
// The settings window is opened last, so it ends the window system's list and is the first window
// that CloseTop closes.
menu.Open(true);
windows.OpenWindow(startMenu);
windows.OpenWindow(options);
Frames.Run();
Console.WriteLine("Section buttons: " + string.Join(", ", Buttons().Select(b => Caption(b))));

var state = State();
while (Console.ReadLine() is { } line)
{
    // This gives at most two parts: the command word and everything after it. For example, "set
    // Volume 0.5" gives "set" and "Volume 0.5".
    var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    var rest = words.Length > 1 ? words[1].Trim() : "";
    Console.WriteLine("> " + line.Trim());
    switch (words[0])
    {
        // show prints the whole state and uses continue to skip the comparison below, as an
        // unknown command also does.
        case "show":
            state.ForEach(l => Console.WriteLine("  " + l));
            continue;
        case "tab":
            // A section matches by object name or caption, ignoring case, so "tab audio" finds the
            // button named Audio with the caption AUDIO. For the four built-in sections, its click
            // calls SetSection with that button's index.
            if (Buttons().FirstOrDefault(b => Same(b.name, rest) || Same(Caption(b), rest)) is { } tab) tab.OnClickUp.Invoke();
            else Console.WriteLine("  no section " + rest);
            break;
        case "set":
            if (FindRow(rest, true) is var (row, value)) Set(row, value);
            break;
        case "revert" or "reset":
            // Both commands need the row's full label with nothing after it. revert clicks the
            // row's "Action 0" button and reset clicks its "Action 1" button.
            if (FindRow(rest, false) is var (target, _))
                target.transform.Find(words[0] == "revert" ? "Action 0" : "Action 1").GetComponent<DefaultButton>().OnClickUp.Invoke();
            break;
        case "click":
            var popup = Popup();
            if (popup != null && popup.gameObject.activeSelf && PopupButtons(popup).FirstOrDefault(b => Same(Caption(b), rest)) is { } choice)
                choice.OnClickUp.Invoke();
            else Console.WriteLine("  no prompt button " + rest);
            break;
        case "back":
            // PlayerOptions.Update polls Cancel, so the press only takes effect once a frame runs.
            PlayerInput.Controls.Menu.Cancel.Press();
            Frames.Run();
            break;
        case "close":
            Menu.Instance.Close();
            break;
        case "closetop":
            Console.WriteLine("  CloseTop returned " + windows.CloseTop());
            break;
        case "open":
            windows.OpenWindow(other);
            break;
        // Without a number, stick falls through to the unknown-command case. The device becomes
        // Controller because StartMenu reads the stick only then. From rest, "stick 1" moves the
        // stick by 1 > 0.5 and lowers the selection by one. Repeating "stick 1" changes nothing,
        // since the stick has not moved from its last sample.
        case "stick" when float.TryParse(rest, CultureInfo.InvariantCulture, out var y):
            PlayerInput.Device = PlayerInput.DeviceType.Controller;
            PlayerInput.Controls.Menu.Move.SetValue(new Vector2(0f, y));
            Frames.Run();
            break;
        case "frame":
            Frames.Run(int.TryParse(rest, out var n) ? n : 1);
            break;
        default:
            Console.WriteLine("  unknown command: " + line.Trim());
            continue;
    }
    // What the command changed: every line of the state that is new.
    var now = State();
    var changed = now.Where(l => !state.Contains(l)).ToList();
    changed.ForEach(l => Console.WriteLine("  " + l));
    if (changed.Count == 0) Console.WriteLine("  (nothing changed)");
    state = now;
}

// The component is added while the new object is still active, so Unity runs its Awake at once;
// PlayerOptions builds its sections and buttons at that point. The window is hidden only
// afterwards.
T AddWindow<T>(string name) where T : Window
{
    var go = new GameObject(name, typeof(RectTransform));
    go.transform.SetParent(menuObject.transform, false);
    var window = go.AddComponent<T>();
    go.SetActive(false);
    return window;
}

// Buttons come highest first. PlayerOptions places its buttons at y 0, -70, -140 and -210, so
// CONTROLS comes first and AUDIO last.
IEnumerable<DefaultButton> Buttons() => options.sectionButtons.OrderByDescending(b => ((RectTransform)b.transform).anchoredPosition.y);

static string Caption(DefaultButton b) => ((TextMeshProUGUI)b.SecondaryGraphic).text;

static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

RectTransform? ModsSection() => options.sections.FirstOrDefault(s => s != null && s.name == "Mods");

ModsConfirmPopup? Popup() => options.GetComponentInChildren<ModsConfirmPopup>(true);

IEnumerable<DefaultButton> PopupButtons(ModsConfirmPopup popup) =>
    popup.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<DefaultButton>()).Where(b => b != null);

// Rows of the MODS tab in order: headers, and the rows inside each section's content group.
IEnumerable<Transform> Rows()
{
    if (ModsSection()?.GetComponent<OptionsContainer>().container is not { } container) yield break;
    // A Content child holds one mod section's rows, yielded in order, and a Category child is a
    // header. Any other child is skipped.
    foreach (Transform child in container)
        if (child.name == "Content") foreach (Transform row in child) yield return row;
        else if (child.name == "Category") yield return child;
}

static string Label(Transform row) => row.Find("Label")?.GetComponent<TextMeshProUGUI>().text ?? "";

// The label is matched against the start of the text; with a value, what follows it is the value.
(Transform, string)? FindRow(string text, bool withValue)
{
    // Headers are left out, and longer labels are tried first. With labels Volume and Volume
    // Boost, "Volume Boost 2" picks Volume Boost rather than Volume with the value "Boost 2".
    foreach (var row in Rows().Where(r => r.name != "Category").OrderByDescending(r => Label(r).Length))
    {
        var label = Label(row);
        if (!withValue && Same(text, label)) return (row, "");
        // The label must be followed by a space. For example, "volume 0.5" matches Volume,
        // ignoring case, and gives the value "0.5".
        if (withValue && text.StartsWith(label + " ", StringComparison.OrdinalIgnoreCase)) return (row, text[(label.Length + 1)..].Trim());
    }
    Console.WriteLine("  no row " + text);
    return null;
}

void Set(Transform row, string value)
{
    // The row's kind is told by its component, and the general Option case comes last. A slider
    // reaches that case as an Option and is parsed as a number there.
    if (row.GetComponent<ModInputField>() is { } input)
    {
        if (!input.Edit(value)) Console.WriteLine("  read-only");
    }
    else if (row.GetComponent<ModKeybind>() is { } keybind)
    {
        // The last key is the main key and the keys before it are modifiers, so "LeftControl+S"
        // takes S with LeftControl. A blank or unknown name prints a message and nothing is taken.
        var keys = value.Split('+').Select(k => Enum.TryParse<KeyCode>(k.Trim(), true, out var key) ? key : (KeyCode?)null).ToArray();
        if (keys.Any(k => k is null)) Console.WriteLine("  no such key in " + value);
        else keybind.Take(keys[^1]!.Value, keys[..^1].Select(k => k!.Value).ToArray());
    }
    else if (row.GetComponent<ModDropdown>() is { } dropdown)
    {
        var index = Array.FindIndex(dropdown.items, item => Same(item, value));
        if (index < 0) Console.WriteLine("  no item " + value + " in " + string.Join(", ", dropdown.items));
        else dropdown.Change(index);
    }
    else if (row.GetComponent<Option>() is { } option)
    {
        // A toggle turns on only for "on" or "true"; any other word turns it off.
        if (option is not ModSlider) option.Change(value is "on" or "true" ? 1f : 0f);
        else if (float.TryParse(value, CultureInfo.InvariantCulture, out var number)) option.Change(number);
        else Console.WriteLine("  not a number: " + value);
    }
}

string Shown(Transform row) =>
    row.GetComponent<ModInputField>() is { } input ? input.shownText + (input.readOnly ? " (read-only)" : "")
    : row.GetComponent<ModKeybind>() is { } keybind ? keybind.shownText
    : row.GetComponent<ModDropdown>() is { } dropdown ? dropdown.items[(int)dropdown.value]
    : row.GetComponent<ModSlider>() is { } slider ? slider.value.ToString(CultureInfo.InvariantCulture) + FormattableString.Invariant($" ({slider.min}..{slider.max})")
    : row.GetComponent<Option>() is { } toggle ? (toggle.value >= 0.5f ? "on" : "off")
    : "";

// The slot reads on only when its outline is fully opaque. A row without that slot reads off.
static string Enabled(Transform row, string slot) =>
    row.Find(slot)?.GetComponentInChildren<BevelRectOutline>(true).color.a == 1f ? "on" : "off";

// The entries behind the rows, by the setting key that names each row.
ConfigEntryBase? Entry(Transform row) => Chainloader.PluginInfos.Values
    .SelectMany(p => p.Instance.Config.Select(e => (key: $"MycoMenu.{p.Metadata.Name}.{e.Key.Section}.{e.Key.Key}", entry: e.Value)))
    .FirstOrDefault(e => e.key == row.name).entry;

List<string> State()
{
    var lines = Buttons().Select(b => $"button {Caption(b)} at y {((RectTransform)b.transform).anchoredPosition.y}").ToList();
    lines.Add("showing: " + (options.sections.FirstOrDefault(s => s.gameObject.activeInHierarchy)?.name ?? "nothing"));
    var view = ModsSection()?.GetComponent<ModsView>();
    foreach (var row in Rows())
    {
        if (row.name == "Category") { lines.Add($"== {Label(row)} =="); continue; }
        var entry = Entry(row);
        var pending = entry != null && view?.GetBuffered(entry) != null ? " [pending]" : "";
        lines.Add($"{Label(row)}: {Shown(row)}{pending}  revert {Enabled(row, "Action 0")}, reset {Enabled(row, "Action 1")}");
    }
    var popup = Popup();
    lines.Add(popup != null && popup.gameObject.activeSelf
        ? $"prompt: {popup.GetComponentInChildren<TextMeshProUGUI>().text.Replace('\n', ' ')} " + string.Join(" ", PopupButtons(popup).Select(b => $"[{Caption(b)}]"))
        : "prompt: closed");
    lines.Add($"windows open: {windows.Count}");
    lines.Add($"start menu selection: {startMenu.selection}");
    return lines;
}
