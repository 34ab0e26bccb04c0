using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using MycoMenuLib;
using UnityEngine;

namespace MycoModConfig;

/// <summary>
/// The Mods tab's rows and their pending edits. Edits are kept here per entry and reach the config
/// only through the leave prompt's Save.
/// </summary>
public sealed class ModsView : MonoBehaviour
{
    private const string LeaveMessage = "You have unsaved mod settings.\nSave them before leaving?";
    private readonly Dictionary<ConfigEntryBase, object> _pending = new();
    private readonly Dictionary<ConfigEntryBase, GameObject> _revertButtons = new();
    private readonly Dictionary<ConfigEntryBase, GameObject> _resetButtons = new();
    private RectTransform _section = null!;
    private RectTransform _container = null!;
    private List<ModEntry> _mods = null!;
    private ModsConfirmPopup? _popup;

    /// <summary>
    /// The view whose section is showing and has pending edits. While it is null the leave guards let
    /// every close through.
    /// </summary>
    public static ModsView? BlockingView => Resources.FindObjectsOfTypeAll<ModsView>()
        .FirstOrDefault(view => view._pending.Count > 0 && view._section != null && view._section.gameObject.activeInHierarchy);

    public void Initialize(RectTransform section, RectTransform container, List<ModEntry> mods)
    {
        _section = section;
        _container = container;
        _mods = mods;
        // The section's parent is the settings screen, which also holds the ConfirmScreen to clone.
        _popup = ModsConfirmPopup.Create((RectTransform)section.parent);
        BuildRows();
    }

    private void BuildRows()
    {
        foreach (var mod in _mods)
        {
            ModUI.AddCategory(_container, mod.Name);
            ModSettings.BuildModConfig(_container, mod.Name, mod.Entries, _container.sizeDelta.x, OnChanged, this);
        }
    }

    private void OnChanged(ConfigEntryBase entry, object value)
    {
        // Changing a row back to the live value leaves nothing to save.
        if (Equals(value, entry.BoxedValue)) _pending.Remove(entry);
        else _pending[entry] = value;
        UpdateButtons(entry);
    }

    public object? GetBuffered(ConfigEntryBase entry) => _pending.TryGetValue(entry, out var value) ? value : null;

    public void DiscardEntry(ConfigEntryBase entry)
    {
        _pending.Remove(entry);
        // Rows are seeded from GetBuffered, so a rebuild shows the live value in every kind of row.
        Rebuild();
    }

    public void RegisterRevertButton(ConfigEntryBase entry, GameObject button)
    {
        _revertButtons[entry] = button;
        UpdateButtons(entry);
    }

    public void RegisterResetButton(ConfigEntryBase entry, GameObject button)
    {
        _resetButtons[entry] = button;
        UpdateButtons(entry);
    }

    // Revert has something to do while an edit is pending; reset while the shown value is not the default.
    private void UpdateButtons(ConfigEntryBase entry)
    {
        if (_revertButtons.TryGetValue(entry, out var revert))
            ModAccents.Apply(revert, ModAccents.Warning, _pending.ContainsKey(entry));
        if (_resetButtons.TryGetValue(entry, out var reset))
            ModAccents.Apply(reset, ModAccents.Danger, !Equals(GetBuffered(entry) ?? entry.BoxedValue, entry.DefaultValue));
    }

    public void PromptLeave(Action action)
    {
        _popup?.Show(LeaveMessage,
            () => { SavePending(); action(); },
            () => { DiscardPending(); action(); },
            () => { });
    }

    private void SavePending()
    {
        foreach (var pair in _pending)
            pair.Key.BoxedValue = pair.Value;
        // Files that save on every set have written themselves; the others are saved here, as ResetEntry does.
        foreach (var file in _pending.Keys.Select(entry => entry.ConfigFile).Distinct())
            if (!file.SaveOnConfigSet) file.Save();
        _pending.Clear();
        Rebuild();
    }

    private void DiscardPending()
    {
        _pending.Clear();
        Rebuild();
    }

    private void Rebuild()
    {
        for (var i = _container.childCount - 1; i >= 0; i--)
            Destroy(_container.GetChild(i).gameObject);
        _revertButtons.Clear();
        _resetButtons.Clear();
        BuildRows();
    }
}
