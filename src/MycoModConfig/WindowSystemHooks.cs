using MonoDetour;
using MonoDetour.HookGen;

namespace MycoModConfig;

// Guards the WindowSystem methods that open or close windows. Our refusal routes
// the call through our confirm prompt (see ModsLeaveGuard), which re-drives the original
// action after discarding. Inert unless ModsView.BlockingView is set.
[MonoDetourTargets(typeof(WindowSystem), GenerateControlFlowVariants = true)]
internal static class WindowSystemHooks {
    [MonoDetourHookInitialize]
    internal static void InitHooks() {
        Md.WindowSystem.OpenWindow.ControlFlowPrefix(OpenWindowPrefix);
        Md.WindowSystem.OpenOverlayWindow.ControlFlowPrefix(OpenOverlayWindowPrefix);
        Md.WindowSystem.CloseWindow.ControlFlowPrefix(CloseWindowPrefix);
        Md.WindowSystem.CloseTop.ControlFlowPrefix(CloseTopPrefix);
        Md.WindowSystem.CloseAll.ControlFlowPrefix(CloseAllPrefix);
    }

    /// <summary>
    /// A lambda cannot capture a ref parameter, so the value is copied into a local first.
    /// </summary>
    private static DetourTypes.ReturnFlow OpenWindowPrefix(WindowSystem self, ref Window window) {
        // Re-issue the same call, unguarded, once the prompt resolves; same for the rest.
        var w = window;
        // Wrapping in Run makes the re-issued call skip this prefix once the prompt resolves.
        if (!ModsLeaveGuard.TryBlock(() => ModsLeaveGuard.Run(() => self.OpenWindow(w)))) return DetourTypes.ReturnFlow.None;
        return DetourTypes.ReturnFlow.SkipOriginal;
    }

    private static DetourTypes.ReturnFlow OpenOverlayWindowPrefix(WindowSystem self, ref Window window) {
        var w = window;
        if (!ModsLeaveGuard.TryBlock(() => ModsLeaveGuard.Run(() => self.OpenOverlayWindow(w)))) return DetourTypes.ReturnFlow.None;
        return DetourTypes.ReturnFlow.SkipOriginal;
    }

    private static DetourTypes.ReturnFlow CloseWindowPrefix(WindowSystem self, ref Window window) {
        var w = window;
        if (!ModsLeaveGuard.TryBlock(() => ModsLeaveGuard.Run(() => self.CloseWindow(w)))) return DetourTypes.ReturnFlow.None;
        return DetourTypes.ReturnFlow.SkipOriginal;
    }

    /// <summary>
    /// returnValue is what the caller of CloseTop receives when the original is skipped.
    /// </summary>
    private static DetourTypes.ReturnFlow CloseTopPrefix(WindowSystem self, ref bool returnValue) {
        if (!ModsLeaveGuard.TryBlock(() => ModsLeaveGuard.Run(() => self.CloseTop()))) return DetourTypes.ReturnFlow.None;
        returnValue = false; // nothing was closed
        return DetourTypes.ReturnFlow.SkipOriginal;
    }

    private static DetourTypes.ReturnFlow CloseAllPrefix(WindowSystem self, ref bool forceClose) {
        // A copy is taken for the lambda for the same reason as in OpenWindowPrefix.
        bool force = forceClose;
        if (!ModsLeaveGuard.TryBlock(() => ModsLeaveGuard.Run(() => self.CloseAll(force)))) return DetourTypes.ReturnFlow.None;
        return DetourTypes.ReturnFlow.SkipOriginal;
    }
}
