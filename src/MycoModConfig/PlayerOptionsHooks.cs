using MonoDetour;
using MonoDetour.HookGen;

namespace MycoModConfig;

// Gives every settings window its Mods tab, and guards the window's own close like Menu.Close.
[MonoDetourTargets(typeof(PlayerOptions), GenerateControlFlowVariants = true)]
internal static class PlayerOptionsHooks {
    [MonoDetourHookInitialize]
    internal static void InitHooks() {
        Md.PlayerOptions.Start.Postfix(StartPostfix);
        Md.PlayerOptions.TryClose.ControlFlowPrefix(TryClosePrefix);
    }

    // After Start, so the game's own sections and buttons are set up before the tab is cloned from them.
    private static void StartPostfix(PlayerOptions self) => ModSettings.CreateOptions(self);

    private static DetourTypes.ReturnFlow TryClosePrefix(PlayerOptions self, ref bool returnValue) {
        // CloseSettings closes through Run, so the close that follows the prompt reaches the real one.
        if (!ModsLeaveGuard.TryBlock(() => ModsLeaveGuard.CloseSettings(self))) return DetourTypes.ReturnFlow.None;
        returnValue = false; // the window stays open behind the prompt
        return DetourTypes.ReturnFlow.SkipOriginal;
    }
}
