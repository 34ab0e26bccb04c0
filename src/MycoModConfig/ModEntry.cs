using BepInEx.Configuration;

namespace MycoModConfig;

/// <summary>One mod's settings for the Mods tab: a display name plus its BepInEx config entries.</summary>
public sealed class ModEntry
{
    /// <summary>
    /// Both fields are left for the creator to fill; nothing here checks for null.
    /// </summary>
    public string Name = null!;
    public ConfigEntryBase[] Entries = null!;
}
