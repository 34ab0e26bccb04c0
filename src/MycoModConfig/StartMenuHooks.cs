using System;
using MonoDetour;
using MonoDetour.HookGen;
using UnityEngine;

namespace MycoModConfig;

[MonoDetourTargets(typeof(StartMenu), GenerateControlFlowVariants = true)]
internal static class StartMenuHooks {
    [MonoDetourHookInitialize]
    internal static void InitHooks() {
        // Neutralise the D-pad menu-move poll while the Mods tab is up.
        Md.StartMenu.Update.ControlFlowPrefix(UpdatePrefix);
    }

    private static DetourTypes.ReturnFlow UpdatePrefix(StartMenu self) {
        // Only a PlayerOptions window with a non-null sections array is handled; anything else
        // leaves Update untouched.
        if (self.settingsWindow is not PlayerOptions { sections: { } sections }) return DetourTypes.ReturnFlow.None;
        // The tab is found by GameObject name, so renaming the section turns this off.
        var mods = Array.Find(sections, s => s != null && s.name == "Mods");
        if (mods == null || !mods.gameObject.activeInHierarchy) return DetourTypes.ReturnFlow.None;
        // Tab is showing: sync the poll's stored sample with the current stick value (neutral
        // otherwise), so the next Update's sample-vs-now diff sees no change.
        self.lastYInput = PlayerInput.Device == PlayerInput.DeviceType.Controller
            ? PlayerInput.Controls.Menu.Move.ReadValue<Vector2>().y
            : 0f;
        // Always lets the original Update run; only its stored sample is rewritten.
        return DetourTypes.ReturnFlow.None;
    }
}
