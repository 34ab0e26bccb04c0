/*
 * Registers a plug-in with the GUID example.sample and binds entries in five sections. Between
 * them they cover every kind of value: booleans, numbers limited by a list or a range, free
 * numbers and strings, an enum, a key, a key shortcut and a colour. Some entries carry tags,
 * including a ConfigurationManagerAttributes that gives fov a display name. Program.cs loads it
 * before Plugin, so these entries exist when the MODS tab is built.
 */
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;

namespace Example;

public enum Weather { Clear, Rain, Fog }

/// <summary>The kind of tag that ConfigurationManager reads: a public DispName member.</summary>
public sealed class ConfigurationManagerAttributes
{
    public string? DispName;
}

/// <summary>Another mod, with entries of every kind that the MODS tab builds a row for.</summary>
[BepInPlugin("example.sample", "Sample Plugin", "1.0.0")]
public sealed class SamplePlugin : BaseUnityPlugin
{
    private void Awake()
    {
        Config.Bind("General", "Enabled", true, "Turns the mod on or off.");
        // A stored value outside the list is replaced by the list's first item, so a saved 3
        // becomes 0.5.
        Config.Bind("General", "Zoom Level", 1f, new ConfigDescription("Camera zoom.", new AcceptableValueList<float>(0.5f, 1f, 1.5f, 2f)));
        Config.Bind("General", "Volume", 0.8f, new ConfigDescription("Effect volume.", new AcceptableValueRange<float>(0f, 1f)));
        Config.Bind("General", "Player  Name", "Pigeon");
        Config.Bind("General", "Secret", 42, new ConfigDescription("Not for the menu.", null, "Hidden"));
        Config.Bind("Gameplay", "Waves", 3, new ConfigDescription("", new AcceptableValueList<int>(1, 3, 5)));
        Config.Bind("Gameplay", "Max Enemies", 20);
        Config.Bind("Gameplay", "Mode", "Normal", new ConfigDescription("", new AcceptableValueList<string>("Easy", "Normal", "Hard")));
        Config.Bind("Gameplay", "Weather", Weather.Clear, "Weather at the start.");
        Config.Bind("Gameplay", "Gravity", 9.81);
        Config.Bind("Gameplay", "fov", 90, new ConfigDescription("", new AcceptableValueRange<int>(60, 120),
            new ConfigurationManagerAttributes { DispName = "Field of View" }));
        Config.Bind("Network", "Token", "hunter2", new ConfigDescription("Server token.", null, "Password"));
        Config.Bind("Controls", "Open Menu", KeyCode.F1);
        // The shortcut is saved as "S + LeftControl": main key first, then its modifiers.
        Config.Bind("Controls", "Quick Save", new KeyboardShortcut(KeyCode.S, KeyCode.LeftControl));
        // Colours are saved as RRGGBBAA, so this yellow is written as FFFF00FF.
        Config.Bind("Visuals", "Tint", new Color(1f, 1f, 0f, 1f), "Colour of the overlay.");
    }
}
