/*
 * Builds a Mods tab in the game's options screen by cloning the Graphics section and its button,
 * shifting later buttons down and appending the new section to the PlayerOptions arrays. Plugins
 * loaded by BepInEx are collected with their visible config entries, grouped by config section and
 * turned into toggles, sliders, dropdowns, keybinds or text fields, chosen from the entry's
 * setting type and any acceptable-value list or range. Widgets start from the ModsView's pending
 * buffer when it holds a value, and report edits through an onChanged callback. Each row's revert
 * and reset buttons go back through the view. A per-row binder component listens to the config
 * file's SettingChanged event so each control's default follows the entry's current value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using MycoMenuLib;
using Pigeon.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static MycoMenuLib.ModUI;

namespace MycoModConfig;

/// <summary>
/// Finds BepInEx configuration entries and turns them into native Pigeon controls
/// inside a new tab cloned from Myco's Graphics settings section.
/// </summary>
public static class ModSettings
{
    /// <summary>
    /// Rich-text hover note for rows that cannot be edited here; its color comes from the warning
    /// accent hex.
    /// </summary>
    private const string ReadOnlyNote = "<color=#" + ModAccents.WarningHex + ">Read-only: edit this value in the mod's config file.</color>";
    /// <summary>
    /// Icons are looked up by sprite name and cached; a null result is looked up again on the next
    /// call, because ??= only assigns when the field is null.
    /// </summary>
    private static Sprite? _revertIcon;
    private static Sprite? _resetIcon;

    /// <summary>
    /// Runs the tab setup in order: guards, section clone, row cleanup, view setup, button clone
    /// and placement, then registration in the three parallel PlayerOptions arrays. Each failure
    /// before registration logs a warning and returns without touching the arrays.
    /// </summary>
    public static void CreateOptions(PlayerOptions options)
    {
        // A button already named Mods means the tab was built earlier for this options instance,
        // so a second call adds nothing.
        if (Array.Exists(options.sectionButtons, b => b != null && b.name == "Mods"))
            return;

        // Graphics is found by button name, and its position in sectionButtons is also taken as
        // its index in sections.
        var graphicsIndex = Array.FindIndex(options.sectionButtons, b => b != null && b.name == "Graphics");
        if (graphicsIndex < 0)
        {
            Plugin.Logger.LogWarning("No Graphics settings section found; cannot create Mods tab");
            return;
        }

        // The index comes from sectionButtons, so it is checked against both arrays before either
        // is indexed.
        if (graphicsIndex >= options.sections.Length || graphicsIndex >= options.sectionButtons.Length)
        {
            Plugin.Logger.LogWarning("Graphics section index is out of range; cannot create Mods tab");
            return;
        }

        var graphicsSection = options.sections[graphicsIndex];
        var graphicsButton = options.sectionButtons[graphicsIndex];
        if (graphicsSection == null || graphicsButton == null)
        {
            Plugin.Logger.LogWarning("Graphics settings row is missing; cannot create Mods tab");
            return;
        }

        // Kept for the spacing and placement math below, which reads the Graphics button's
        // anchored position and size.
        var graphicsButtonTransform = (RectTransform)graphicsButton.transform;

        // Clone the entire Graphics section so scrolling, title, and container setup already match Myco.
        var modsSection = Object.Instantiate(graphicsSection.gameObject, graphicsSection.parent, false)
            .GetComponent<RectTransform>();
        if (modsSection == null)
        {
            Plugin.Logger.LogWarning("Could not clone the Graphics settings section");
            return;
        }

        // The clone sits exactly over the Graphics section and starts hidden, leaving visibility
        // to the options screen's section switching.
        modsSection.name = "Mods";
        modsSection.anchoredPosition = graphicsSection.anchoredPosition;
        modsSection.gameObject.SetActive(false);

        // The rows live under OptionsContainer.container; without it there is nowhere to put mod
        // rows, so the half-built clone is destroyed.
        var container = modsSection.GetComponent<OptionsContainer>();
        if (container == null || container.container == null)
        {
            Plugin.Logger.LogWarning("Cloned Graphics section has no OptionsContainer");
            Object.Destroy(modsSection.gameObject);
            return;
        }

        // Delete the cloned Graphics rows, then put the settings view on the cloned section root.
        var containerTransform = container.container;
        // Walks the children from last to first and destroys each copied Graphics row; Unity
        // defers Object.Destroy until the end of the frame.
        for (var i = containerTransform.childCount - 1; i >= 0; i--)
            Object.Destroy(containerTransform.GetChild(i).gameObject);

        // ModsView receives the section root, the emptied row container and the mod list, which is
        // gathered once here when the tab is created.
        modsSection.gameObject.AddComponent<ModsView>()
            .Initialize(modsSection, containerTransform, GetMods());

        // The Graphics button is cloned under the same parent so it keeps its look, and
        // Instantiate also copies its serialized click listeners.
        var modsButtonObject = Object.Instantiate(graphicsButton.gameObject, graphicsButton.transform.parent, false);
        modsButtonObject.name = "Mods";
        var modsButton = modsButtonObject.GetComponent<DefaultButton>();
        // The new section will be appended, so its index equals the current length; with 5
        // sections the Mods tab becomes index 5.
        var sectionIndex = options.sections.Length;
        // Copying persistent listeners also copies the Graphics section's Int32 argument. Retarget the clone.
        if (!RetargetPersistentInt(modsButton.OnClickUp, nameof(PlayerOptions.SetSection), sectionIndex))
            modsButton.OnClickUp.AddListener(() => options.SetSection(sectionIndex));

        // Spacing defaults to 70 when Graphics is the last button; otherwise it is the vertical
        // gap between Graphics and the next button, e.g. y -140 and -210 give 70.
        var buttonSpacing = 70f;
        if (graphicsIndex + 1 < options.sectionButtons.Length)
        {
            var nextButton = (RectTransform)options.sectionButtons[graphicsIndex + 1].transform;
            buttonSpacing = Mathf.Abs(graphicsButtonTransform.anchoredPosition.y -
                                      nextButton.anchoredPosition.y);
        }

        // Every button after Graphics moves down one slot to open a gap directly below it.
        for (var i = graphicsIndex + 1; i < options.sectionButtons.Length; i++)
        {
            var button = options.sectionButtons[i];
            if (button != null)
                ((RectTransform)button.transform).anchoredPosition += new Vector2(0, -buttonSpacing);
        }

        // The Mods button takes the freed slot one spacing below Graphics and copies its size; the
        // sibling index also places it right after Graphics in the hierarchy.
        var modsButtonTransform = (RectTransform)modsButton.transform;
        modsButtonTransform.anchoredPosition = graphicsButtonTransform.anchoredPosition + new Vector2(0, -buttonSpacing);
        modsButtonTransform.sizeDelta = graphicsButtonTransform.sizeDelta;
        modsButton.transform.SetSiblingIndex(graphicsButton.transform.GetSiblingIndex() + 1);

        // The label is only replaced when the secondary graphic is a TextMeshPro text;
        // ForceMeshUpdate rebuilds the text mesh immediately.
        if (modsButton.SecondaryGraphic is TextMeshProUGUI modsText)
        {
            modsText.text = "MODS";
            modsText.ForceMeshUpdate();
        }

        // Register the tab after its button exists.
        Array.Resize(ref options.sections, sectionIndex + 1);
        // The three arrays grow to the same length so the section, its button and its position
        // share sectionIndex; the new sectionPositions slot keeps its default value.
        options.sections[sectionIndex] = modsSection;
        Array.Resize(ref options.sectionButtons, sectionIndex + 1);
        options.sectionButtons[sectionIndex] = modsButton;
        Array.Resize(ref options.sectionPositions, sectionIndex + 1);
    }

    /// <summary>
    /// Rewrites the int argument of every serialized listener on evt whose method name matches,
    /// reading UnityEventBase's private m_PersistentCalls and its m_Calls list through reflection.
    /// Returns true when at least one call matched the name. Returns false when none did or the
    /// private fields could not be read, so the caller can add a runtime listener instead.
    /// </summary>
    static bool RetargetPersistentInt(UnityEngine.Events.UnityEventBase evt, string methodName, int value)
    {
        var calls = typeof(UnityEngine.Events.UnityEventBase)
            .GetField("m_PersistentCalls", BindingFlags.Instance | BindingFlags.NonPublic)
            ?.GetValue(evt);
        // Each reflection step uses ?. so any absent private member makes the method return false
        // instead of throwing.
        if (!(calls?.GetType().GetField("m_Calls", BindingFlags.Instance | BindingFlags.NonPublic)
            ?.GetValue(calls) is IList list))
            return false;

        var changed = false;
        foreach (var call in list)
        {
            var callType = call.GetType();
            if (callType.GetProperty("methodName")?.GetValue(call) as string != methodName)
                continue;

            // The argument object is updated in place; if it or its intArgument property is absent
            // nothing is written, yet the call still counts as matched.
            var args = callType.GetProperty("arguments")?.GetValue(call);
            args?.GetType().GetProperty("intArgument")?.SetValue(args, value);
            changed = true;
        }

        return changed;
    }

    /// <summary>
    /// Collects one ModEntry per loaded plugin that has at least one visible config entry, sorted
    /// by plugin display name; plugins whose entries are all hidden are left out.
    /// </summary>
    internal static List<ModEntry> GetMods()
    {
        var mods = new List<ModEntry>();

        // BepInEx orders this dictionary internally; GUIDs are less friendly than display names.
        foreach (var plugin in Chainloader.PluginInfos.Values
                     .OrderBy(p => p.Metadata.Name)) {
            // Entries keep the order in which the plugin's ConfigFile enumerates them, and that
            // order later decides category order.
            var entries = new List<ConfigEntryBase>();

            // Other mods may have config but no BepInEx instance; there is no settings to show.
            var instance = plugin.Instance;
            // A plugin without a loaded instance or without a ConfigFile contributes nothing.
            if (instance?.Config is not null) {
                foreach (var entry in instance.Config.Select(configEntry => configEntry.Value))
                    if (!IsHidden(entry)) entries.Add(entry);

                if (entries.Count != 0) mods.Add(new ModEntry { Name = plugin.Metadata.Name, Entries = entries.ToArray() });
            }
        }

        return mods;
    }

    /// <summary>The category is BepInEx's config section; "General" is the fallback.</summary>
    static string GetCategory(ConfigEntryBase entry)
    {
        // Empty or whitespace-only sections fall back to General; others are normalized, e.g. '
        // Audio   Mix ' becomes 'Audio Mix'.
        var section = entry.Definition.Section;
        return !string.IsNullOrWhiteSpace(section)
            ? FixNaming(section)
            : "General";
    }

    /// <summary>ConfigurationManager populates DispName, but it is optional.</summary>
    static string GetDisplayName(ConfigEntryBase entry)
    {
        // A DispName tag that is a non-blank string is used exactly as given; otherwise the config
        // key is normalized the same way as section names.
        if (GetTagValue(entry, "DispName") is not string displayName || string.IsNullOrWhiteSpace(displayName))
            return FixNaming(entry.Definition.Key);
        else
            return displayName;
    }

    /// <summary>ConfigurationManager's Hidden attribute, exposed as either tag or Browsable=false.</summary>
    static bool IsHidden(ConfigEntryBase entry)
    {
        // Hidden when the tag array holds the string Hidden, or when the first tag exposing a
        // public Browsable member has it set to false; a non-bool Browsable does not hide.
        return HasTag(entry, "Hidden") ||
               GetTagValue(entry, "Browsable") is bool browsable && !browsable;
    }

    static bool HasTag(ConfigEntryBase entry, string tag)
    {
        // Compares whole tag objects by equality, so a string tag such as Hidden or Password
        // matches; attribute-style tag objects are read through GetTagValue instead.
        return entry.Description?.Tags is object[] tags && tags.Contains(tag);
    }

    /// <summary>
    /// ConfigurationManager tags are freeform attribute objects, so read them by public member.
    /// This avoids a compile-time dependency on ConfigurationManager.dll.
    /// </summary>
    static object? GetTagValue(ConfigEntryBase entry, string memberName)
    {
        // Returns the value from the first non-null tag that has a public instance property, or
        // failing that a public field, with the given name. Returns null when there are no tags or
        // none has the member, so callers cannot tell that case apart from a member whose value is
        // null.
        if (entry.Description?.Tags is not object[] tags)
            return null;

        foreach (var tag in tags)
        {
            if (tag is null)
                continue;

            var type = tag.GetType();
            var property = type.GetProperty(memberName, BindingFlags.Instance | BindingFlags.Public);
            if (property is not null)
                return property.GetValue(tag);

            var field = type.GetField(memberName, BindingFlags.Instance | BindingFlags.Public);
            if (field is not null)
                return field.GetValue(tag);
        }

        return null;
    }

    /// <summary>Collapse whitespace runs into single spaces and join spaced initials ('U. S.' -> 'U.S.')</summary>
    static string FixNaming(string input)
    {
        // Runs of spaces, tabs or newlines become one space before the initials pass, so 'U.   S.'
        // is first reduced to 'U. S.' and then joined to 'U.S.'.
        input = Regex.Replace(input, @"\s+", " ");
        input = Regex.Replace(input, @"([A-Z]\.)\s([A-Z]\.)", "$1$2");
        // Trim removes the single space that a leading or trailing whitespace run was reduced to.
        return input.Trim();
    }

    /// <summary>
    /// Keep the control's default aligned with the applied value and with the persisted BepInEx value
    /// whenever the entry changes.
    /// </summary>
    static void TrackDefault<T>(Option option, ConfigEntry<T> entry, Func<T, float> toWidget)
    {
        // Two sources keep defaultValue current: the control's own applyValue event, and a
        // SettingChanged subscription that converts the entry's new value with toWidget. toWidget
        // turns a config value into the control's float, e.g. true becomes 1 for a toggle, and a
        // list value becomes its index.
        if (option == null)
            return;

        // Preserve applied slider/dropdown values.
        option.applyValue.AddListener(value => option.defaultValue = value);

        // The option is checked again when the event fires, since Unity's == treats a destroyed
        // component as null.
        EventHandler handler = (_, _) =>
        {
            if (option != null)
                option.defaultValue = toWidget(entry.Value);
        };
        AttachBinder(option.gameObject, entry, handler);
    }

    /// <summary>
    /// Same tracking for entries whose type is only known at run time, such as enums and the wider
    /// numeric types. BuildHandler is closed over entry.SettingType by reflection so it can cast to
    /// ConfigEntry&lt;T&gt;, and toWidget receives the boxed value.
    /// </summary>
    static void TrackDefault(Option option, ConfigEntryBase entry, Func<object, float> toWidget)
    {
        if (option == null)
            return;

        option.applyValue.AddListener(value => option.defaultValue = value);

        // SettingType is the entry's own generic argument T, so the cast inside BuildHandler
        // matches the entry.
        var handler = (EventHandler)typeof(ModSettings)
            .GetMethod(nameof(BuildHandler), BindingFlags.NonPublic | BindingFlags.Static)
            ?.MakeGenericMethod(entry.SettingType)
            .Invoke(null, [option, entry, toWidget]);
        AttachBinder(option.gameObject, entry, handler!);
    }

    static EventHandler BuildHandler<T>(Option option, ConfigEntryBase entry, Func<object, float> toWidget)
    {
        // The cast happens once when the handler is built; each event then reads typed.Value, so
        // the default follows the value at the time of the change.
        var typed = (ConfigEntry<T>)entry;
        return (_, _) =>
        {
            if (option != null)
                option.defaultValue = toWidget(typed.Value);
        };
    }

    /// <summary>
    /// Subscribe handler to entry.ConfigFile.SettingChanged while row is enabled, unbind on disable/destroy.
    /// Listens to the whole config file so both UI edits and ConfigurationManager restores refresh.
    /// </summary>
    static void AttachBinder(GameObject row, ConfigEntryBase entry, EventHandler handler)
    {
        // The binder component owns the subscription, so disabling or destroying the row ends it
        // without this class keeping any reference.
        row.AddComponent<SettingChangedBinder>().Bind(entry, handler);
    }

    /// <summary>
    /// Appends the read-only note below an existing hover description, or sets it as the whole
    /// description when the field has no ConfigHoverInfo; a hover info with empty text gets only
    /// the note.
    /// </summary>
    static void AddReadOnlyNote(ModInputField input)
    {
        if (input == null)
            return;

        var hoverInfo = input.GetComponentInChildren<ConfigHoverInfo>(true);
        if (hoverInfo == null)
        {
            ModUI.SetDescription(input, ReadOnlyNote);
            return;
        }

        hoverInfo.description = string.IsNullOrEmpty(hoverInfo.description)
            ? ReadOnlyNote
            : hoverInfo.description + "\n" + ReadOnlyNote;
    }

    /// <summary>
    /// Only entries with a non-blank BepInEx description get hover text.
    /// </summary>
    static void AddDescription(Component? control, ConfigEntryBase entry)
    {
        var description = entry.Description?.Description;
        if (control == null || string.IsNullOrWhiteSpace(description))
            return;

        var hoverInfo = ModUI.SetDescription(control, description);
        if (hoverInfo == null)
            return;

        // Do not shrink/move the row's label for longer text.
        hoverInfo.customizeAnchor = false;
    }

    /// <summary>
    /// Shared last step for every row: hover description first, then the revert and reset buttons.
    /// </summary>
    static void FinishRow(Component? control, ConfigEntryBase entry, ModsView view)
    {
        AddDescription(control, entry);
        AddRowButtons(entry, control, view);
    }

    /// <summary>
    /// Adds two action buttons to the row at positions 0 and 1: revert calls view.DiscardEntry for
    /// this entry and reset calls ResetEntry. Each is tinted with its accent, given the matching
    /// hover color and registered with the view under the entry. A button that AddRowAction returns
    /// null for is skipped, and a skipped revert button does not stop the reset button.
    /// </summary>
    static void AddRowButtons(ConfigEntryBase entry, Component? control, ModsView view)
    {
        if (control == null || view == null)
            return;

        var revertButton = ModUI.AddRowAction(
            control,
            GetRevertIcon(),
            0,
            () => view.DiscardEntry(entry));
        if (revertButton != null)
        {
            ModAccents.Apply(revertButton, ModAccents.Warning);
            var revertControl = revertButton.GetComponent<DefaultButton>();
            if (revertControl != null)
                revertControl.SetHoverColor(ModAccents.Hover(ModAccents.Warning));
            view.RegisterRevertButton(entry, revertButton);
        }

        var resetButton = ModUI.AddRowAction(
            control,
            GetResetIcon(),
            1,
            () => ResetEntry(entry, view));
        if (resetButton == null)
            return;

        ModAccents.Apply(resetButton, ModAccents.Danger);
        var resetControl = resetButton.GetComponent<DefaultButton>();
        if (resetControl != null)
            resetControl.SetHoverColor(ModAccents.Hover(ModAccents.Danger));
        view.RegisterResetButton(entry, resetButton);
    }

    /// <summary>Seed widgets from the same pending-buffer source used by Save/Discard.</summary>
    static T Buffered<T>(ConfigEntry<T> entry, ModsView? view)
    {
        // The pending value is used only when it is already of type T; a null or differently typed
        // buffer value falls back to the entry's live value, e.g. an unsaved 0.5 for a float entry
        // is shown instead of the saved 1.
        if (view != null && view.GetBuffered(entry) is T typed)
            return typed;
        return entry.Value;
    }

    /// <summary>
    /// Writes the BepInEx default straight into the entry, outside the pending buffer, then drops
    /// any pending edit for it. Any exception is logged with the key and not rethrown; if the write
    /// throws, the pending value stays in place.
    /// </summary>
    static void ResetEntry(ConfigEntryBase entry, ModsView view)
    {
        try
        {
            var configFile = entry.ConfigFile;

            // Assigning BoxedValue raises the config file's SettingChanged event, which the row's
            // binder turns into an updated default for the control.
            entry.BoxedValue = entry.DefaultValue;

            // Keep the reset write-through when the mod opted out of automatic saving.
            if (configFile is not null && !configFile.SaveOnConfigSet)
                configFile.Save();

            // Also discards a pre-reset pending value for this entry in the Mods tab.
            view.DiscardEntry(entry);
        }
        catch (Exception ex)
        {
            Plugin.Logger.LogError($"Could not reset {entry.Definition.Key}: {ex}");
        }
    }

    /// <summary>
    /// Both icons are searched by sprite name among every loaded Sprite; the reset icon tries a
    /// second name when the first is not found, and either icon may end up null.
    /// </summary>
    static Sprite? GetRevertIcon() => _revertIcon ??= FindSprite("RefreshIcon");

    /// Myco's stock "wrench" glyph, falling back to the Options cog icon.
    static Sprite? GetResetIcon() =>
        _resetIcon ??= FindSprite("wrench") ?? FindSprite("settings gear");

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns assets and inactive objects, so a sprite not
    /// placed in any scene can still be found; the first name match wins.
    /// </summary>
    static Sprite? FindSprite(string name)
    {
        return Resources.FindObjectsOfTypeAll<Sprite>()
            .FirstOrDefault(sprite => sprite != null && sprite.name == name);
    }

    /// <summary>
    /// Lays out one mod's entries under items: entries are grouped by category, and each group gets
    /// an optional header, a fixed-width column of rows sized to its contents, and a divider before
    /// the next group. onChanged receives each widget edit as the entry plus its new value.
    /// </summary>
    internal static void BuildModConfig(RectTransform items, string modName, IEnumerable<ConfigEntryBase> entries,
        float width, Action<ConfigEntryBase, object> onChanged, ModsView view)
    {
        // ConfigEntry has no public entry index, so keep BepInEx's own category ordering.
        var categories = entries.GroupBy(GetCategory).ToList();

        // GroupBy keeps groups in the order their first entry appears, so categories follow the
        // config file's enumeration order.
        for (var categoryIndex = 0; categoryIndex < categories.Count; categoryIndex++)
        {
            // A header is shown unless there is exactly one category and it is named General in
            // any casing; General plus Audio shows both headers.
            var category = categories[categoryIndex];

            // Skip nested headers in the common single-General case.
            if (categories.Count > 1 || !string.Equals(category.Key, "General",
                    StringComparison.OrdinalIgnoreCase))
                AddCategory(items, category.Key);

            // Rows go into a fresh content group whose height is set only after all rows exist,
            // because FitContentHeight sums the row heights.
            var content = CreateContentGroup(items, width);
            CreateModEntries(content, modName, category, onChanged, view);
            FitContentHeight(content);

            if (categoryIndex < categories.Count - 1)
                ModUI.AddDivider(items);
        }
    }

    /// <summary>
    /// Adds one row per entry, choosing a widget by the entry's runtime type in switch order. Each
    /// AcceptableValueList case sits above the plain case of the same type, which would otherwise
    /// match it.
    /// </summary>
    static void CreateModEntries(RectTransform items, string modName, IEnumerable<ConfigEntryBase> entries,
        Action<ConfigEntryBase, object> onChanged, ModsView view)
    {
        // Capture closures satisfy Pigeon's UnityAction<float> and Unity event APIs.
        foreach (var entry in entries)
        {
            // The display label is normalized, but the raw key is what goes into the setting id.
            var id = entry.Definition.Key;
            var label = GetDisplayName(entry);
            // The setting id joins the mod name, the raw section and the key, e.g.
            // MycoMenu.MyMod.General.Volume; the section is not normalized here.
            var setting = $"MycoMenu.{modName}.{entry.Definition.Section}.{id}";

            switch (entry)
            {
                // Bool.
                case ConfigEntry<bool> toggleEntry:
                    // Widgets never write the entry themselves; each edit goes to onChanged with
                    // the entry and the typed value.
                    var toggle = ModUI.AddToggle(items, setting, label,
                        Buffered(toggleEntry, view),
                        value => onChanged(toggleEntry, value));
                    // Toggle defaults are tracked as 1 for true and 0 for false.
                    TrackDefault(toggle, toggleEntry, v => v ? 1f : 0f);
                    FinishRow(toggle, entry, view);
                    break;

                // Float with AcceptableValueList<float>.
                case ConfigEntry<float> floatEntry when floatEntry.Description.AcceptableValues is AcceptableValueList<float> floatList:
                    // A buffered value absent from the list gives index -1, and the dropdown then
                    // opens on the first item.
                    var floatValues = floatList.AcceptableValues;
                    var floatIndex = Array.IndexOf(floatValues, Buffered(floatEntry, view));
                    var floatDropdown = ModUI.AddDropdown(items, setting, label,
                        // Set locale to Invariant so it doesnt use fucked locale formatting
                        floatValues.Select(v => v.ToString(CultureInfo.InvariantCulture)).ToArray(),
                        floatIndex < 0 ? 0 : floatIndex,
                        i => onChanged(floatEntry, floatValues[i]));
                    // The default maps back to an index, with a value absent from the list clamped
                    // to 0; the change callback converts the picked index back to the list value,
                    // so onChanged gets a float, not an index.
                    TrackDefault(floatDropdown, floatEntry, v => Mathf.Max(0, Array.IndexOf(floatValues, v)));
                    FinishRow(floatDropdown, floatEntry, view);
                    break;

                // Float.
                case ConfigEntry<float> sliderFloatEntry:
                    (float min, float max) = GetFloatRange(sliderFloatEntry);
                    // Digits are computed from the range ends and entry.Value; e.g. min -60, max
                    // 60 and value 20.125 give 3 digits.
                    var floatDigits = GetDigits(min, max, sliderFloatEntry.Value);
                    var floatSlider = ModUI.AddFloatSlider(items, setting, label,
                        Buffered(sliderFloatEntry, view),
                        min, max,
                        floatDigits,
                        value => onChanged(sliderFloatEntry, value));
                    // Float sliders track the raw value as their default, with no conversion.
                    TrackDefault(floatSlider, sliderFloatEntry, v => v);
                    FinishRow(floatSlider, entry, view);
                    break;

                // Int with AcceptableValueList<int>.
                case ConfigEntry<int> intEntry when intEntry.Description.AcceptableValues is AcceptableValueList<int> intList:
                    // Int lists follow the float list path: invariant-culture labels, the first
                    // item when the buffered value is not listed, and the picked index mapped back
                    // to the int.
                    var intValues = intList.AcceptableValues;
                    var intIndex = Array.IndexOf(intValues, Buffered(intEntry, view));
                    var intDropdown = ModUI.AddDropdown(items, setting, label,
                        intValues.Select(v => v.ToString(CultureInfo.InvariantCulture)).ToArray(),
                        intIndex < 0 ? 0 : intIndex,
                        i => onChanged(intEntry, intValues[i]));
                    TrackDefault(intDropdown, intEntry, v => Mathf.Max(0, Array.IndexOf(intValues, v)));
                    FinishRow(intDropdown, intEntry, view);
                    break;

                // Int
                case ConfigEntry<int> sliderIntEntry:
                    (int minInt, int maxInt) = GetIntRange(sliderIntEntry);
                    // The range comes from AcceptableValueRange<int> when one is declared,
                    // otherwise from the magnitude guess in GetIntRange.
                    var intSlider = ModUI.AddIntSlider(items, setting, label,
                        Buffered(sliderIntEntry, view),
                        minInt, maxInt,
                        value => onChanged(sliderIntEntry, value));
                    TrackDefault(intSlider, sliderIntEntry, v => v);
                    FinishRow(intSlider, entry, view);
                    break;

                // String with AcceptableValueList<string>.
                case ConfigEntry<string> stringEntry when stringEntry.Description.AcceptableValues is AcceptableValueList<string> stringList:
                    // String lists use the values themselves as labels.
                    var stringValues = stringList.AcceptableValues;
                    var stringIndex = Array.IndexOf(stringValues, Buffered(stringEntry, view));
                    var stringDropdown = ModUI.AddDropdown(items, setting, label,
                        stringValues,
                        stringIndex < 0 ? 0 : stringIndex,
                        i => onChanged(stringEntry, stringValues[i]));
                    TrackDefault(stringDropdown, stringEntry, v => Mathf.Max(0, Array.IndexOf(stringValues, v)));
                    FinishRow(stringDropdown, stringEntry, view);
                    break;

                // String, masked when tagged "Password".
                case ConfigEntry<string> stringEntry:
                    // Password is a plain string tag matched by HasTag; such values get a masked
                    // input, others a plain text input, and neither input tracks a default.
                    if (HasTag(stringEntry, "Password"))
                    {
                        var passwordInput = ModUI.AddInput(items, setting, label,
                            Buffered(stringEntry, view),
                            new InputFieldOptions { Type = ModInputType.Password },
                            value => onChanged(stringEntry, value));
                        FinishRow(passwordInput, entry, view);
                    }
                    else
                    {
                        var textInput = ModUI.AddTextInput(items, setting, label,
                            Buffered(stringEntry, view),
                            value => onChanged(stringEntry, value));
                        FinishRow(textInput, entry, view);
                    }
                    break;

                // UnityEngine.KeyCode
                case ConfigEntry<KeyCode> keyCodeEntry:
                    // A KeyCode keybind keeps only the main key and discards modifiers; its label
                    // is the enum name.
                    var keyCodeKeybind = ModUI.AddKeybind(items, setting, label,
                        Buffered(keyCodeEntry, view),
                        (key, _) => key,
                        key => key.ToString(),
                        key => onChanged(keyCodeEntry, key));
                    FinishRow(keyCodeKeybind, entry, view);
                    break;

                // BepInEx.KeyboardShortcut
                case ConfigEntry<KeyboardShortcut> keyboardShortcutEntry:
                    // Shortcuts keep the pressed modifiers and are labelled by FormatShortcut,
                    // e.g. LCtrl+S.
                    var shortcutKeybind = ModUI.AddKeybind(items, setting, label,
                        Buffered(keyboardShortcutEntry, view),
                        (key, modifiers) => new KeyboardShortcut(key, modifiers),
                        FormatShortcut,
                        shortcut => onChanged(keyboardShortcutEntry, shortcut));
                    FinishRow(shortcutKeybind, entry, view);
                    break;

                default:
                    // Fallback: enums render as dropdowns of their names (the pending/save/restore
                    // buffer round-trips them as their concrete enum type); other numeric types
                    // become sliders; everything else remains a read-only text field.
                    if (entry.SettingType.IsEnum)
                    {
                        // Names and values come back in matching order, so one dropdown index
                        // selects the same member from both arrays.
                        var enumType = entry.SettingType;
                        var names = Enum.GetNames(enumType);
                        var values = Enum.GetValues(enumType);
                        // IndexOf compares the boxed value with each member using Equals, so the
                        // value is only found when it has the enum type itself; if it is not
                        // found, the first name is selected.
                        var enumIndex = Array.IndexOf(values, view.GetBuffered(entry) ?? entry.BoxedValue);
                        // Enum.ToObject gives onChanged a value of the concrete enum type rather
                        // than its underlying number.
                        var enumDropdown = ModUI.AddDropdown(items, setting, label, names,
                            enumIndex < 0 ? 0 : enumIndex,
                            i => onChanged(entry, Enum.ToObject(enumType, values.GetValue(i))));
                        // The enum default is tracked as the member's index, clamped to 0 when the
                        // value is not found.
                        TrackDefault(enumDropdown, entry, v => Mathf.Max(0, Array.IndexOf(values, v)));
                        FinishRow(enumDropdown, entry, view);
                        break;
                    }

                    // Reached for byte, sbyte, short, ushort, uint, long, ulong, double and
                    // decimal; int and float never get here because their typed cases come first.
                    if (IsNumeric(entry.SettingType))
                    {
                        var type = entry.SettingType;
                        // The buffered value wins over the entry's, and either is widened to
                        // double for the range and digit math.
                        var current = Convert.ToDouble(view.GetBuffered(entry) ?? entry.BoxedValue);
                        (double numericMin, double numericMax) = GetNumericRange(entry, current);
                        // double and decimal use a float slider, so their values pass through
                        // float precision; the other numeric types use an int slider.
                        if (type == typeof(double) || type == typeof(decimal))
                        {
                            var numericFloatSlider = ModUI.AddFloatSlider(items, setting, label,
                                (float)current, (float)numericMin, (float)numericMax,
                                GetDigits((float)numericMin, (float)numericMax, (float)current),
                                value => onChanged(entry, Convert.ChangeType(value, type)));
                            TrackDefault(numericFloatSlider, entry, v => (float)Convert.ToDouble(v));
                            FinishRow(numericFloatSlider, entry, view);
                            break;
                        }

                        // Range ends are clamped to int before the cast, so a long or ulong guess
                        // outside int still gives a valid int slider; the start value is rounded
                        // and clamped into that range. Convert.ChangeType turns each slider value
                        // back into the setting type, e.g. 42 into a ulong 42.
                        var intMin = (int)Math.Clamp(numericMin, int.MinValue, int.MaxValue);
                        var intMax = (int)Math.Clamp(numericMax, int.MinValue, int.MaxValue);
                        var numericIntSlider = ModUI.AddIntSlider(items, setting, label,
                            Mathf.Clamp((int)Math.Round(current), intMin, intMax),
                            intMin, intMax,
                            value => onChanged(entry, Convert.ChangeType(value, type)));
                        TrackDefault(numericIntSlider, entry, v => (float)Convert.ToDouble(v));
                        FinishRow(numericIntSlider, entry, view);
                        break;
                    }

                    // fallback string or whatever else
                    var readOnlyInput = ModUI.AddInput(items, setting, label,
                        FormatValue(entry.BoxedValue),
                        new InputFieldOptions { ReadOnly = true }, null);
                    // Other types get a read-only field showing FormatValue's text with no change
                    // callback; the row still gets revert and reset buttons, and the note is
                    // appended after the description so it reads below it.
                    FinishRow(readOnlyInput, entry, view);
                    AddReadOnlyNote(readOnlyInput);
                    break;
            }
        }
    }

    /// <summary>Every category group shares the given width.</summary>
    static RectTransform CreateContentGroup(RectTransform parent, float width)
    {
        // Creates a fixed-width column anchored and pivoted at its parent's top-right corner; its
        // height starts at 0 and is set later by FitContentHeight.
        var content = new GameObject("Content", typeof(RectTransform), typeof(VerticalLayoutGroup));
        var transform = (RectTransform)content.transform;
        transform.SetParent(parent, false);
        transform.anchorMin = new Vector2(1, 1);
        transform.anchorMax = new Vector2(1, 1);
        transform.pivot = new Vector2(1, 1);
        transform.sizeDelta = new Vector2(width, 0);
        transform.anchoredPosition = Vector2.zero;

        // Rows keep their own size and stack top-right with a spacing of 20.
        var group = content.GetComponent<VerticalLayoutGroup>();
        group.padding = new RectOffset(0, 0, 0, 0);
        group.spacing = 20f;
        group.childAlignment = TextAnchor.UpperRight;
        group.childControlWidth = false;
        group.childControlHeight = false;
        group.childForceExpandWidth = false;
        group.childForceExpandHeight = false;
        return transform;
    }

    /// <summary>Size the content holder to fit its active rows.</summary>
    static void FitContentHeight(RectTransform content)
    {
        // Computes the layout height by hand from the active rows: padding plus each row's height
        // plus spacing between rows. Three 60-high rows with spacing 20 give 60 + 20 + 60 + 20 +
        // 60 = 220.
        var group = content.GetComponent<VerticalLayoutGroup>();
        if (group == null)
            return;

        float height = group.padding.top + group.padding.bottom;
        var count = 0;
        foreach (RectTransform child in content)
        {
            // activeSelf skips rows hidden on their own, so hidden rows take no space and add no
            // spacing.
            if (!child.gameObject.activeSelf)
                continue;

            if (count > 0)
                height += group.spacing;
            height += child.sizeDelta.y;
            count++;
        }

        content.sizeDelta = new Vector2(content.sizeDelta.x, height);
    }

    /// <summary>
    /// Every type listed has public static MinValue and MaxValue fields, which GetNumericRange
    /// reads to bound its guess.
    /// </summary>
    static bool IsNumeric(Type type)
    {
        return type == typeof(byte)
            || type == typeof(sbyte)
            || type == typeof(short)
            || type == typeof(ushort)
            || type == typeof(uint)
            || type == typeof(long)
            || type == typeof(ulong)
            || type == typeof(double)
            || type == typeof(decimal);
    }

    /// <summary>
    /// Any AcceptableValueRange&lt;T&gt; is read through reflection. Otherwise a symmetric range is
    /// guessed from the larger magnitude of the current and default values: 0 gives ±100, 0.0005
    /// gives ±10, 0.005 gives ±50, 20 gives ±60, 500 gives ±1000, cut to the type's bounds.
    /// </summary>
    static (double min, double max) GetNumericRange(ConfigEntryBase entry, double current)
    {
        // A declared AcceptableValueRange of any T is used as given, converted to double; any
        // other acceptable-values type falls through to the guess.
        var acceptable = entry.Description?.AcceptableValues;
        if (acceptable is not null)
        {
            var type = acceptable.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(AcceptableValueRange<>))
            {
                var minValue = type.GetProperty(nameof(AcceptableValueRange<int>.MinValue))?.GetValue(acceptable);
                var maxValue = type.GetProperty(nameof(AcceptableValueRange<int>.MaxValue))?.GetValue(acceptable);
                if (minValue is not null && maxValue is not null)
                    return (Convert.ToDouble(minValue), Convert.ToDouble(maxValue));
            }
        }

        // The guess uses the larger of the current and default magnitudes, e.g. current 250 and
        // default 100 give magnitude 250 and a half-range of 500, which for a byte is then cut to
        // 0..255.
        var magnitude = Math.Max(
            Math.Abs(current),
            Math.Abs(Convert.ToDouble(entry.DefaultValue)));
        var halfRange = magnitude == 0
            ? 100
            : magnitude <= 0.001
                ? 10
                : magnitude <= 0.01
                    ? 50
                    : magnitude <= 100
                        ? magnitude * 3
                        : magnitude * 2;
        // The guess stays within the type's own bounds, so an unsigned or small type's slider
        // can't reach a value that Convert.ChangeType would overflow on.
        return (Math.Max(-halfRange, Convert.ToDouble(entry.SettingType.GetField("MinValue")!.GetValue(null))),
            Math.Min(halfRange, Convert.ToDouble(entry.SettingType.GetField("MaxValue")!.GetValue(null))));
    }

    /// <summary>Float slider range, including its degenerate-range fallback.</summary>
    static (float min, float max) GetFloatRange(ConfigEntry<float> entry)
    {
        // A declared range is used unless it is empty or inverted; min and max both 5 gives 5..6,
        // so the slider still has width.
        if (entry.Description.AcceptableValues is AcceptableValueRange<float> range)
        {
            var min = range.MinValue;
            var max = range.MaxValue;
            return max > min ? (min, max) : (min, min + 1);
        }

        // The guess widens to include entry.Value, so the current value always lies inside the
        // range; value 0.5 with default 1 gives magnitude 1 and the range -3..3.
        var magnitude = Mathf.Max(Mathf.Abs(entry.Value), Mathf.Abs((float)entry.DefaultValue));
        var halfRange = magnitude == 0
            ? 100
            : magnitude <= 0.001f
                ? 10
                : magnitude <= 0.01f
                    ? 50
                    : magnitude <= 100
                        ? magnitude * 3
                        : magnitude * 2;
        return (Mathf.Min(-halfRange, entry.Value), Mathf.Max(halfRange, entry.Value));
    }

    /// <summary>Int slider range, including its degenerate-range fallback.</summary>
    static (int min, int max) GetIntRange(ConfigEntry<int> entry)
    {
        // Same rules as GetFloatRange but with int math; a magnitude of 7 gives -21..21, 0 gives
        // -100..100 and 300 gives -600..600.
        if (entry.Description.AcceptableValues is AcceptableValueRange<int> range)
        {
            var min = range.MinValue;
            var max = range.MaxValue;
            return max > min ? (min, max) : (min, min + 1);
        }

        var magnitude = Math.Max(Math.Abs(entry.Value), Math.Abs((int)entry.DefaultValue));
        var halfRange = magnitude <= 100
            ? magnitude == 0 ? 100 : magnitude * 3
            : magnitude * 2;
        return (Math.Min(-halfRange, entry.Value), Math.Max(halfRange, entry.Value));
    }

    /// <summary>
    /// Decimal places shown on float sliders: the most decimal places among min, max and current,
    /// kept between 2 and 4; 0..1 with current 0.5 shows 2, and with 0.125 it shows 3.
    /// </summary>
    static int GetDigits(float min, float max, float current)
    {
        return Mathf.Clamp(Math.Max(Math.Max(GetDecimalPlaces(min), GetDecimalPlaces(max)),
            GetDecimalPlaces(current)), 2, 4);
    }

    /// <summary>
    /// Counts the decimals of the absolute value after rounding to at most four places, e.g. 0.125
    /// gives 3, 2 gives 0 and 0.123456 gives 4.
    /// </summary>
    static int GetDecimalPlaces(float value)
    {
        // Format with InvariantCulture so '.' is always the decimal separator.
        var text = Mathf.Abs(value).ToString("0.####", CultureInfo.InvariantCulture);
        var decimalIndex = text.IndexOf('.');
        return decimalIndex == -1 ? 0 : text.Length - decimalIndex - 1;
    }

    /// <summary>
    /// Text for the read-only field: null shows as empty, colors as #RRGGBBAA hex, vectors and
    /// quaternions as components with up to two decimals, and anything else as its ToString.
    /// </summary>
    static string FormatValue(object? value) =>
        value switch
        {
            null => string.Empty,
            Color color => "#" + ColorUtility.ToHtmlStringRGBA(color),
            Vector2 v2 => $"{v2.x:0.##}, {v2.y:0.##}",
            Vector3 v3 => $"{v3.x:0.##}, {v3.y:0.##}, {v3.z:0.##}",
            Vector4 v4 => $"{v4.x:0.##}, {v4.y:0.##}, {v4.z:0.##}, {v4.w:0.##}",
            Quaternion quaternion => $"{quaternion.x:0.##}, {quaternion.y:0.##}, {quaternion.z:0.##}, {quaternion.w:0.##}",
            _ => value.ToString() ?? string.Empty
        };

    /// <summary>
    /// An unbound main key shows as Unbound; otherwise modifiers come first and the main key last,
    /// joined with +, e.g. LeftControl and LeftShift with S give LCtrl+LShift+S.
    /// </summary>
    static string FormatShortcut(KeyboardShortcut shortcut) =>
        shortcut.MainKey == KeyCode.None
            ? "Unbound"
            : string.Join("+", shortcut.Modifiers.Select(ShortKey).Concat(new[] { ShortKey(shortcut.MainKey) }));

    /// <summary>
    /// Abbreviates the modifier keys and Escape; every other key uses its enum name.
    /// </summary>
    static string ShortKey(KeyCode key) =>
        key switch
        {
            KeyCode.LeftControl => "LCtrl",
            KeyCode.RightControl => "RCtrl",
            KeyCode.LeftShift => "LShift",
            KeyCode.RightShift => "RShift",
            KeyCode.LeftAlt => "LAlt",
            KeyCode.RightAlt => "RAlt",
            KeyCode.LeftWindows => "LWin",
            KeyCode.RightWindows => "RWin",
            KeyCode.LeftCommand => "LCmd",
            KeyCode.RightCommand => "RCmd",
            KeyCode.Escape => "Esc",
            _ => key.ToString()
        };

    /// <summary>
    /// Per-row config-event subscription.
    /// Lives on the row GameObject, so subscription handling follows reparenting and destruction.
    /// </summary>
    private sealed class SettingChangedBinder : MonoBehaviour
    {
        /// <summary>
        /// Set by Bind; Subscribe does nothing until both the entry and the handler are present.
        /// </summary>
        private ConfigEntryBase? _entry;
        private EventHandler? _handler;

        // Adapt to the cross-entry event so unrelated changes do not invoke this row's refresh.
        private EventHandler<SettingChangedEventArgs>? _adapter;

        /// <summary>
        /// Guards against a double subscription when both Bind and OnEnable call Subscribe.
        /// </summary>
        private bool _subscribed;

        /// <summary>
        /// AddComponent on an active row runs OnEnable before Bind can set the fields, so that
        /// first Subscribe does nothing; Bind therefore subscribes itself when the component is
        /// already active and enabled.
        /// </summary>
        public void Bind(ConfigEntryBase entry, EventHandler handler)
        {
            _entry = entry;
            _handler = handler;
            if (isActiveAndEnabled)
                Subscribe();
        }

        private void OnEnable() => Subscribe();

        /// <summary>
        /// Unity calls OnDisable before destroying an enabled component, so destroying the row also
        /// removes the subscription.
        /// </summary>
        private void OnDisable() => Unsubscribe();

        private void Subscribe()
        {
            if (_subscribed || _entry == null || _handler == null)
                return;

            // The adapter filters by reference equality on the changed entry and calls the handler
            // with a null sender and empty args.
            _adapter = (_, args) =>
            {
                if (args.ChangedSetting == _entry)
                    _handler.Invoke(null, EventArgs.Empty);
            };
            // The adapter instance is kept in a field because removing an event handler needs the
            // same delegate that was added.
            _entry.ConfigFile.SettingChanged += _adapter;
            _subscribed = true;
        }

        private void Unsubscribe()
        {
            if (!_subscribed)
                return;

            _entry!.ConfigFile.SettingChanged -= _adapter;
            _adapter = null;
            _subscribed = false;
        }
    }
}
