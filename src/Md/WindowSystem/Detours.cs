/*
 * Builds MonoDetour hooks on specific methods of the game types WindowSystem, StartMenu and
 * PlayerOptions. Each nested static class stands for one target method and offers four entry
 * points: Prefix, ControlFlowPrefix, Postfix and ILHook. Every entry point calls Target() to find
 * the method by reflection, then registers the hook with the given manager, or with
 * DefaultMonoDetourManager.Instance when none is passed. The delegate types in each class fix the
 * parameter list a hook must have. Callers depend on that list matching the target's real
 * parameters and their order.
 */
using MonoDetour.DetourTypes;
using MonoDetour.HookGen;

namespace Md.WindowSystem
{
    /// <summary>
    /// Hooks for WindowSystem's parameterless CloseTop. Unlike the other classes, its
    /// ControlFlowPrefix and Postfix delegates carry an extra ref bool named returnValue.
    /// </summary>
    internal static class CloseTop
    {
        /// <summary>
        /// Only hook.Method, the delegate's MethodInfo, is forwarded, so any target object the
        /// delegate captured is not passed on. A null manager falls back to the shared default
        /// instance, and a null config is passed through unchanged. With applyByDefault left true,
        /// the manager is asked to apply the hook as soon as it is created.
        /// </summary>
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        /// <summary>
        /// Registers through the same PrefixDetour kind as Prefix. Only the delegate shape differs:
        /// it returns ReturnFlow, which MonoDetour reads to decide how the original body proceeds
        /// after the prefix.
        /// </summary>
        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        /// <summary>
        /// Same path as Prefix, but it uses PostfixDetour so the hook runs after the target's body
        /// instead of before it.
        /// </summary>
        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        /// <summary>
        /// Instead of a detour, it passes a manipulator to the manager's ILHook. The manipulator
        /// edits the target's IL directly, so it is bound by no delegate shape.
        /// </summary>
        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// The cast of -1 sets every BindingFlags bit. That covers Public, NonPublic, Instance and
        /// Static, and also DeclaredOnly and IgnoreCase. As a result, only methods declared on
        /// WindowSystem itself are found, and the name comparison ignores case. The empty type
        /// array picks only a zero-parameter overload. When nothing matches, it throws
        /// MissingMethodException rather than returning null, so every hook factory fails at
        /// registration time. The lookup runs again on each call, since no result is cached.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::WindowSystem).GetMethod("CloseTop", (System.Reflection.BindingFlags)(-1), null!, System.Array.Empty<System.Type>(), null!) ?? throw new System.MissingMethodException("WindowSystem", "CloseTop");

        /// <summary>
        /// returnValue is declared by ref, so the hook can read it and assign to it.
        /// </summary>
        public delegate ReturnFlow ControlFlowPrefixSignature(global::WindowSystem self, ref bool returnValue);
        public delegate void PostfixSignature(global::WindowSystem self, ref bool returnValue);
        /// <summary>
        /// This plain prefix gets only the instance, with no returnValue.
        /// </summary>
        public delegate void PrefixSignature(global::WindowSystem self);
    }

    /// <summary>
    /// Hooks for WindowSystem.OpenWindow, which takes one Window argument.
    /// </summary>
    internal static class OpenWindow
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// [typeof(global::Window)] is a collection expression that builds the one-element
        /// parameter type array. An overload is matched only if its single parameter is exactly
        /// Window.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::WindowSystem).GetMethod("OpenWindow", (System.Reflection.BindingFlags)(-1), null!, [typeof(global::Window)], null!) ?? throw new System.MissingMethodException("WindowSystem", "OpenWindow");

        /// <summary>
        /// All three delegates take the window by ref after the instance. A hook can therefore
        /// assign a different Window to the parameter.
        /// </summary>
        public delegate ReturnFlow ControlFlowPrefixSignature(global::WindowSystem self, ref global::Window window);
        public delegate void PostfixSignature(global::WindowSystem self, ref global::Window window);
        public delegate void PrefixSignature(global::WindowSystem self, ref global::Window window);
    }

    /// <summary>
    /// Hooks for WindowSystem.OpenOverlayWindow, which has the same single-Window parameter list
    /// and delegate shapes as OpenWindow.
    /// </summary>
    internal static class OpenOverlayWindow
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// Resolved by name "OpenOverlayWindow" with the exact Window parameter list. Because
        /// IgnoreCase is among the flags, casing differences in the name would still match.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::WindowSystem).GetMethod("OpenOverlayWindow", (System.Reflection.BindingFlags)(-1), null!, [typeof(global::Window)], null!) ?? throw new System.MissingMethodException("WindowSystem", "OpenOverlayWindow");

        public delegate ReturnFlow ControlFlowPrefixSignature(global::WindowSystem self, ref global::Window window);
        public delegate void PostfixSignature(global::WindowSystem self, ref global::Window window);
        public delegate void PrefixSignature(global::WindowSystem self, ref global::Window window);
    }

    /// <summary>
    /// Hooks for WindowSystem.CloseWindow, taking one Window argument the same way as OpenWindow.
    /// </summary>
    internal static class CloseWindow
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// Throws MissingMethodException naming WindowSystem and CloseWindow if no declared
        /// overload with a single Window parameter exists.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::WindowSystem).GetMethod("CloseWindow", (System.Reflection.BindingFlags)(-1), null!, [typeof(global::Window)], null!) ?? throw new System.MissingMethodException("WindowSystem", "CloseWindow");

        public delegate ReturnFlow ControlFlowPrefixSignature(global::WindowSystem self, ref global::Window window);
        public delegate void PostfixSignature(global::WindowSystem self, ref global::Window window);
        public delegate void PrefixSignature(global::WindowSystem self, ref global::Window window);
    }

    /// <summary>
    /// Hooks for WindowSystem.CloseAll, which takes one bool parameter named forceClose in the
    /// delegates.
    /// </summary>
    internal static class CloseAll
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// The type array [typeof(bool)] selects only the overload with exactly one bool parameter.
        /// A parameterless CloseAll would not match.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::WindowSystem).GetMethod("CloseAll", (System.Reflection.BindingFlags)(-1), null!, [typeof(bool)], null!) ?? throw new System.MissingMethodException("WindowSystem", "CloseAll");

        /// <summary>
        /// forceClose is passed by ref, so a prefix can assign a different flag value to the
        /// parameter.
        /// </summary>
        public delegate ReturnFlow ControlFlowPrefixSignature(global::WindowSystem self, ref bool forceClose);
        public delegate void PostfixSignature(global::WindowSystem self, ref bool forceClose);
        public delegate void PrefixSignature(global::WindowSystem self, ref bool forceClose);
    }

    /// <summary>
    /// Hooks for WindowSystem.Start, with no parameters beyond the instance.
    /// </summary>
    internal static class Start
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// System.Array.Empty&lt;System.Type&gt;() restricts the lookup to a Start overload with
        /// zero parameters.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::WindowSystem).GetMethod("Start", (System.Reflection.BindingFlags)(-1), null!, System.Array.Empty<System.Type>(), null!) ?? throw new System.MissingMethodException("WindowSystem", "Start");

        /// <summary>
        /// Each of the three delegates takes only the WindowSystem instance, so the hook has
        /// nothing it can rewrite by ref.
        /// </summary>
        public delegate ReturnFlow ControlFlowPrefixSignature(global::WindowSystem self);
        public delegate void PostfixSignature(global::WindowSystem self);
        public delegate void PrefixSignature(global::WindowSystem self);
    }
}

namespace Md.StartMenu
{
    /// <summary>
    /// Hooks for StartMenu.Join. Unlike every other class here, its delegates carry no instance
    /// parameter, only the UInt64 id by ref.
    /// </summary>
    internal static class Join
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// Looks up Join with exactly one System.UInt64 parameter. Since Static is among the flags,
        /// a static Join declared on StartMenu is found as well.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::StartMenu).GetMethod("Join", (System.Reflection.BindingFlags)(-1), null!, [typeof(System.UInt64)], null!) ?? throw new System.MissingMethodException("StartMenu", "Join");

        /// <summary>
        /// The id is passed by ref, so a prefix can assign a different value to it.
        /// </summary>
        public delegate ReturnFlow ControlFlowPrefixSignature(ref System.UInt64 id);
        public delegate void PostfixSignature(ref System.UInt64 id);
        public delegate void PrefixSignature(ref System.UInt64 id);
    }

    /// <summary>
    /// Hooks for StartMenu.Update, with the instance as the only delegate parameter.
    /// </summary>
    internal static class Update
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// The empty type array matches only a zero-parameter Update declared directly on
        /// StartMenu.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::StartMenu).GetMethod("Update", (System.Reflection.BindingFlags)(-1), null!, System.Array.Empty<System.Type>(), null!) ?? throw new System.MissingMethodException("StartMenu", "Update");

        public delegate ReturnFlow ControlFlowPrefixSignature(global::StartMenu self);
        public delegate void PostfixSignature(global::StartMenu self);
        public delegate void PrefixSignature(global::StartMenu self);
    }

    /// <summary>
    /// Hooks for StartMenu.Start. It lives in the Md.StartMenu namespace, which keeps it apart from
    /// the Start classes under Md.WindowSystem and Md.PlayerOptions.
    /// </summary>
    internal static class Start
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// Throws MissingMethodException naming StartMenu and Start if no parameterless Start is
        /// declared on that type.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::StartMenu).GetMethod("Start", (System.Reflection.BindingFlags)(-1), null!, System.Array.Empty<System.Type>(), null!) ?? throw new System.MissingMethodException("StartMenu", "Start");

        public delegate ReturnFlow ControlFlowPrefixSignature(global::StartMenu self);
        public delegate void PostfixSignature(global::StartMenu self);
        public delegate void PrefixSignature(global::StartMenu self);
    }
}

namespace Md.PlayerOptions
{
    /// <summary>
    /// Hooks for PlayerOptions.SetSection, which takes one Int32 named index in the delegates.
    /// </summary>
    internal static class SetSection
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// [typeof(System.Int32)] requires exactly one int parameter. An overload taking another
        /// numeric type would not match.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::PlayerOptions).GetMethod("SetSection", (System.Reflection.BindingFlags)(-1), null!, [typeof(System.Int32)], null!) ?? throw new System.MissingMethodException("PlayerOptions", "SetSection");

        /// <summary>
        /// index is passed by ref after the instance, so a prefix can assign a different index to
        /// it.
        /// </summary>
        public delegate ReturnFlow ControlFlowPrefixSignature(global::PlayerOptions self, ref System.Int32 index);
        public delegate void PostfixSignature(global::PlayerOptions self, ref System.Int32 index);
        public delegate void PrefixSignature(global::PlayerOptions self, ref System.Int32 index);
    }

    /// <summary>
    /// Hooks for PlayerOptions.Update, with the instance as the only delegate parameter.
    /// </summary>
    internal static class Update
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// The empty type array matches only a parameterless Update declared on PlayerOptions.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::PlayerOptions).GetMethod("Update", (System.Reflection.BindingFlags)(-1), null!, System.Array.Empty<System.Type>(), null!) ?? throw new System.MissingMethodException("PlayerOptions", "Update");

        public delegate ReturnFlow ControlFlowPrefixSignature(global::PlayerOptions self);
        public delegate void PostfixSignature(global::PlayerOptions self);
        public delegate void PrefixSignature(global::PlayerOptions self);
    }

    /// <summary>
    /// Hooks for PlayerOptions.Start, following the same four entry points and default-manager
    /// fallback as the other classes.
    /// </summary>
    internal static class Start
    {
        public static MonoDetour.MonoDetourHook Prefix(PrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook Postfix(PostfixSignature hook, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);

        public static MonoDetour.MonoDetourHook ILHook(MonoDetour.Cil.ILManipulationInfo.Manipulator manipulator, MonoDetour.MonoDetourConfig config = null!, bool applyByDefault = true, MonoDetour.MonoDetourManager manager = null!)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);

        /// <summary>
        /// The lookup is confined to PlayerOptions and a zero-parameter Start. If none exists, it
        /// throws MissingMethodException naming PlayerOptions and Start.
        /// </summary>
        public static System.Reflection.MethodBase Target()
            => typeof(global::PlayerOptions).GetMethod("Start", (System.Reflection.BindingFlags)(-1), null!, System.Array.Empty<System.Type>(), null!) ?? throw new System.MissingMethodException("PlayerOptions", "Start");

        public delegate ReturnFlow ControlFlowPrefixSignature(global::PlayerOptions self);
        public delegate void PostfixSignature(global::PlayerOptions self);
        public delegate void PrefixSignature(global::PlayerOptions self);
    }
}
