using System;
using UnityEngine;

namespace MycoModConfig;

// Menu-level guard: intercepts game code that would close the options window or
// exit the menu, and shows the "discard changes?" prompt instead. The prompt re-drives the
// original action after discarding. When the Mods view isn't blocking it's inert.
// Our own closes run via Run(), which bypasses the guard and performs the real close.
internal static class ModsLeaveGuard {
    /// <summary>
    /// Set only while Run executes, so the re-driven call passes through every hook instead of
    /// prompting again.
    /// </summary>
    private static bool _bypassed;

    // True when the pending close was intercepted (caller must skip the real one).
    public static bool TryBlock(Action action) {
        if (_bypassed) return false;
        var view = ModsView.BlockingView;
        if (view == null) return false; // nothing dirty / not on our tab
        if (ModsConfirmPopup.IsOpen) return true; // prompt up: swallow the extra close
        view.PromptLeave(action);
        return true;
    }

    // Perform a close we already decided on.
    public static void Run(Action action) {
        if (action == null) return;
        _bypassed = true;
        // The finally clears the flag even if the action throws; otherwise every later close would
        // skip the guard.
        try { action(); } finally {
            _bypassed = false;
        }
    }

    // Close a settings window, bypassing the guard. If that leaves no parent window behind,
    // close the menu as well.
    public static void CloseSettings(PlayerOptions options) {
        var system = options != null ? options.WindowSystem : null;
        if (system == null) return;
        int before = system.Count;
        bool closed = false;
        Run(() => closed = system.CloseTop());
        // A parent window remains: e.g. 2 windows before, 1 after, so keep the menu. With 1 before
        // and 0 after, the menu closes too.
        if (closed && before > 1 && system.Count > 0) return;
        if (Menu.Instance != null) Run(() => Menu.Instance.Close());
    }
}
