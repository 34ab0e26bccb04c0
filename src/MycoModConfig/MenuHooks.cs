/*
 * Hooks Menu.Close so ModsLeaveGuard can hold it back for the discard prompt; the close it replays
 * later runs inside Run, so this prefix then lets it through.
 */
using MonoDetour;
using MonoDetour.HookGen;

namespace MycoModConfig;

// Menu exit is guarded the same way as the WindowSystem calls.
[MonoDetourTargets(typeof(Menu), GenerateControlFlowVariants = true)]
internal static class MenuHooks {
    [MonoDetourHookInitialize]
    internal static void InitHooks() {
        Md.Menu.Close.ControlFlowPrefix(ClosePrefix);
    }

    private static DetourTypes.ReturnFlow ClosePrefix(Menu self) {
        if (!ModsLeaveGuard.TryBlock(() => ModsLeaveGuard.Run(() => self.Close()))) return DetourTypes.ReturnFlow.None;
        // The menu stays open until the prompt resolves.
        return DetourTypes.ReturnFlow.SkipOriginal;
    }
}
