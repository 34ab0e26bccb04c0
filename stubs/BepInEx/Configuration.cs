// Stand-in for BepInEx's configuration (BepInEx.Configuration): config files of bound entries,
// kept valid by their acceptable values, written as a readable .cfg and read back at Bind.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration;

public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
{
    /// <summary>
    /// This stub does not check the section and key text. BepInEx's ConfigDefinition throws an
    /// ArgumentException for leading or trailing whitespace and for characters such as '=', '[' or
    /// ']'.
    /// </summary>
    public ConfigDefinition(string section, string key)
    {
        Section = section;
        Key = key;
    }

    public string Section { get; }
    public string Key { get; }

    public bool Equals(ConfigDefinition other) => other is not null && other.Section == Section && other.Key == Key;
    public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
    public override int GetHashCode() => (Section, Key).GetHashCode();
    public override string ToString() => Section + "." + Key;
}

public class ConfigDescription
{
    public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
    {
        Description = description ?? "";
        AcceptableValues = acceptableValues;
        Tags = tags ?? Array.Empty<object>();
    }

    public string Description { get; }
    public AcceptableValueBase AcceptableValues { get; }
    public object[] Tags { get; }
}

public abstract class AcceptableValueBase
{
    public abstract object Clamp(object value);
    public abstract string ToDescriptionString();
}

public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
{
    public AcceptableValueRange(T minValue, T maxValue)
    {
        if (maxValue.CompareTo(minValue) < 0) throw new ArgumentException("minValue must be lower than maxValue");
        MinValue = minValue;
        MaxValue = maxValue;
    }

    public T MinValue { get; }
    public T MaxValue { get; }

    public override object Clamp(object value) =>
        MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;

    public override string ToDescriptionString() => $"# Acceptable value range: From {MinValue} to {MaxValue}";
}

public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
{
    public AcceptableValueList(params T[] acceptableValues) => AcceptableValues = acceptableValues;

    public virtual T[] AcceptableValues { get; }

    public override object Clamp(object value) => value is T t && AcceptableValues.Contains(t) ? value : AcceptableValues[0];

    public override string ToDescriptionString() => "# Acceptable values: " + string.Join(", ", AcceptableValues);
}

public sealed class SettingChangedEventArgs : EventArgs
{
    public SettingChangedEventArgs(ConfigEntryBase changedSetting) => ChangedSetting = changedSetting;

    public ConfigEntryBase ChangedSetting { get; }
}

public abstract class ConfigEntryBase
{
    protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription description)
    {
        ConfigFile = configFile;
        Definition = definition;
        SettingType = settingType;
        DefaultValue = defaultValue;
        Description = description ?? new ConfigDescription("");
    }

    public ConfigFile ConfigFile { get; }
    public ConfigDefinition Definition { get; }
    public ConfigDescription Description { get; }
    public Type SettingType { get; }
    public object DefaultValue { get; }
    public abstract object BoxedValue { get; set; }

    internal string GetSerializedValue() => ConfigFile.Write(BoxedValue);

    protected object ClampValue(object value) => Description.AcceptableValues?.Clamp(value) ?? value;
}

public sealed class ConfigEntry<T> : ConfigEntryBase
{
    private T _value;

    /// <summary>Starts at the value stored in the file, if any reads as T, else at the default; no change is raised.</summary>
    internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description, string stored)
        : base(configFile, definition, typeof(T), defaultValue, description)
    {
        _value = (T)ClampValue(stored != null && ConfigFile.TryRead(stored, typeof(T), out var read) ? read : defaultValue);
    }

    public T Value
    {
        get => _value;
        set
        {
            value = (T)ClampValue(value);
            if (Equals(_value, value)) return;
            _value = value;
            ConfigFile.OnSettingChanged(this);
        }
    }

    public override object BoxedValue { get => Value; set => Value = (T)value; }
}

public readonly struct KeyboardShortcut : IEquatable<KeyboardShortcut>
{
    private readonly KeyCode[] _modifiers;

    public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
    {
        MainKey = mainKey;
        _modifiers = modifiers ?? Array.Empty<KeyCode>();
    }

    public KeyCode MainKey { get; }
    public IEnumerable<KeyCode> Modifiers => _modifiers ?? Array.Empty<KeyCode>();

    /// <summary>Written as the main key, then its modifiers: "S + LeftControl".</summary>
    public override string ToString() => MainKey == KeyCode.None ? "" : string.Join(" + ", Modifiers.Prepend(MainKey));

    public static KeyboardShortcut Deserialize(string text)
    {
        // In this stub, an unknown key name throws, and TryRead's catch then keeps the entry's
        // default. BepInEx's Deserialize catches the error itself, logs it and returns an empty
        // shortcut.
        var keys = text.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToArray();
        return keys.Length == 0 ? default : new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
    }

    public bool Equals(KeyboardShortcut other) => MainKey == other.MainKey && Modifiers.SequenceEqual(other.Modifiers);
    public override bool Equals(object obj) => obj is KeyboardShortcut other && Equals(other);
    public override int GetHashCode() => MainKey.GetHashCode();
}

public class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
{
    private readonly Dictionary<ConfigDefinition, ConfigEntryBase> _entries = new();
    private readonly List<ConfigDefinition> _order = new();
    private readonly Dictionary<ConfigDefinition, string> _fromFile = new();

    public ConfigFile(string configPath, bool saveOnInit)
    {
        ConfigFilePath = configPath;
        if (File.Exists(configPath)) Load();
        if (saveOnInit) Save();
    }

    public string ConfigFilePath { get; }
    public bool SaveOnConfigSet { get; set; } = true;
    public event EventHandler<SettingChangedEventArgs> SettingChanged;

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
        Bind(section, key, defaultValue, new ConfigDescription(description));

    /// <summary>
    /// This stub accepts any T. BepInEx's Bind throws an ArgumentException for a type its TOML
    /// converter cannot handle.
    /// </summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
    {
        var definition = new ConfigDefinition(section, key);
        if (_entries.TryGetValue(definition, out var bound)) return (ConfigEntry<T>)bound;
        _fromFile.TryGetValue(definition, out var stored);
        var entry = new ConfigEntry<T>(this, definition, defaultValue, configDescription, stored);
        _entries[definition] = entry;
        _order.Add(definition);
        if (SaveOnConfigSet) Save();
        return entry;
    }

    /// <summary>Reads "[Section]" headers and "Key = value" lines, kept for Bind; '#' starts a comment line.</summary>
    private void Load()
    {
        var section = "";
        foreach (var raw in File.ReadAllLines(ConfigFilePath))
        {
            var line = raw.Trim();
            if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
            else if (line.Length > 0 && !line.StartsWith("#") && line.IndexOf('=') is var eq and > 0)
            {
                _fromFile[new ConfigDefinition(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }
    }

    public void Save()
    {
        var directory = Path.GetDirectoryName(ConfigFilePath);
        if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        using var writer = new StreamWriter(ConfigFilePath);
        foreach (var group in _order.Select(d => _entries[d]).GroupBy(e => e.Definition.Section))
        {
            writer.WriteLine($"[{group.Key}]");
            foreach (var entry in group)
            {
                writer.WriteLine();
                if (entry.Description.Description.Length > 0) writer.WriteLine("## " + entry.Description.Description.Replace("\n", "\n## "));
                writer.WriteLine("# Setting type: " + entry.SettingType.Name);
                writer.WriteLine("# Default value: " + Write(entry.DefaultValue));
                if (entry.Description.AcceptableValues is { } acceptable) writer.WriteLine(acceptable.ToDescriptionString());
                writer.WriteLine($"{entry.Definition.Key} = {entry.GetSerializedValue()}");
            }
            writer.WriteLine();
        }
    }

    internal void OnSettingChanged(ConfigEntryBase entry)
    {
        SettingChanged?.Invoke(this, new SettingChangedEventArgs(entry));
        if (SaveOnConfigSet) Save();
    }

    /// <summary>Values as text: numbers in the invariant culture, colours as RRGGBBAA.</summary>
    internal static string Write(object value) => value switch
    {
        null => "",
        bool b => b ? "true" : "false",
        Color c => ColorUtility.ToHtmlStringRGBA(c),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString()
    };

    /// <summary>False when the text does not read as the type.</summary>
    internal static bool TryRead(string text, Type type, out object value)
    {
        try
        {
            value = type == typeof(string) ? text
                : type.IsEnum ? Enum.Parse(type, text, true)
                : type == typeof(KeyboardShortcut) ? KeyboardShortcut.Deserialize(text)
                : type == typeof(Color) ? ColorUtility.TryParseHtmlString(text, out var color) ? color : throw new FormatException(text)
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return true;
        }
        catch (Exception e) when (e is FormatException or ArgumentException or OverflowException or InvalidCastException)
        {
            value = null;
            return false;
        }
    }

    public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator() =>
        _order.Select(d => new KeyValuePair<ConfigDefinition, ConfigEntryBase>(d, _entries[d])).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
