using BepInEx;
using BepInEx.Logging;
using MonoDetour;

namespace MycoModConfig;

[BepInPlugin("MycoModConfig", "MycoModConfig", "1.0.0")]
public sealed class Plugin : BaseUnityPlugin {
    // Static so ModSettings and ModsLeaveGuard can log without a plug-in instance at hand.
    internal new static ManualLogSource Logger = null!;

    private void Awake() {
        Logger = base.Logger;
        // Applies every [MonoDetourTargets] class here: MenuHooks, StartMenuHooks, WindowSystemHooks
        // and PlayerOptionsHooks.
        MonoDetourManager.InvokeHookInitializers(typeof(Plugin).Assembly);
    }
}
