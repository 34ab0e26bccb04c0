/*
 * Exposes typed hook helpers for four game methods: PlayerOptions.TryClose and Menu.Close, Open
 * and Update, with one static class per method. Each class finds its target through Target() by
 * reflection. It hands that target to a MonoDetourManager, together with either the method of a
 * caller-supplied delegate or an IL manipulator. When no manager is given, every helper falls back
 * to the shared DefaultMonoDetourManager.Instance, so all hooks made without an explicit manager
 * live in one manager. Target() runs again for each hook created, so a missing game method fails
 * at hook time with MissingMethodException.
 */
#pragma warning disable

using MonoDetour;
using MonoDetour.Cil;
using MonoDetour.DetourTypes;
using MonoDetour.HookGen;
using System;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Md.PlayerOptions
{
    /// <summary>
    /// Helpers for PlayerOptions.TryClose; the delegate types at the end fix the parameter list a
    /// hook method must have, with self being the patched instance.
    /// </summary>
    internal static class TryClose
    {
        /// <summary>
        /// Registers a prefix that only observes the call; config and applyByDefault pass straight
        /// through to the manager, and a null manager selects the shared default.
        /// </summary>
        public static MonoDetourHook Prefix(PrefixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);
        /// <summary>
        /// Registers through the same PrefixDetour as Prefix; only the delegate type differs,
        /// returning a ReturnFlow and receiving the bool result by ref.
        /// </summary>
        public static MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);
        /// <summary>
        /// Registers a postfix, which receives the bool result by ref as returnValue.
        /// </summary>
        public static MonoDetourHook Postfix(PostfixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);
        /// <summary>
        /// Hands over an IL manipulator instead of a delegate's method, for edits made to the
        /// target's body.
        /// </summary>
        public static MonoDetourHook ILHook(ILManipulationInfo.Manipulator manipulator, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);
        public static MethodBase Target()
        {
            // Casting -1 sets every BindingFlags bit, so public, non-public, instance and static
            // members are all searched; the empty type array picks only the parameterless
            // overload.
            MethodInfo? method = typeof(global::PlayerOptions).GetMethod("TryClose", (BindingFlags)(-1), null, Array.Empty<Type>(), null);
            // A failed lookup is turned into MissingMethodException here rather than passing a
            // null target on to the manager.
            if (method is null)
            {
                throw new MissingMethodException("PlayerOptions", "TryClose");
            }

            return method;
        }

        /// <summary>
        /// ControlFlowPrefixSignature and PostfixSignature take the bool result by ref;
        /// PrefixSignature takes only the instance.
        /// </summary>
        public delegate ReturnFlow ControlFlowPrefixSignature(global::PlayerOptions self, ref bool returnValue);
        public delegate void PostfixSignature(global::PlayerOptions self, ref bool returnValue);
        public delegate void PrefixSignature(global::PlayerOptions self);
    }
}


namespace Md.Menu
{
    /// <summary>
    /// Menu.Close helpers, built like TryClose, but the target is the parameterless overload and
    /// none of its signatures carries a result.
    /// </summary>
    internal static class Close
    {
        public static MonoDetourHook Prefix(PrefixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook Postfix(PostfixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook ILHook(ILManipulationInfo.Manipulator manipulator, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);
        public static MethodBase Target()
        {
            MethodInfo? method = typeof(global::Menu).GetMethod("Close", (BindingFlags)(-1), null, Array.Empty<Type>(), null);
            if (method is null)
            {
                throw new MissingMethodException("Menu", "Close");
            }

            return method;
        }

        public delegate ReturnFlow ControlFlowPrefixSignature(global::Menu self);
        public delegate void PostfixSignature(global::Menu self);
        public delegate void PrefixSignature(global::Menu self);
    }


    internal static class Open
    {
        public static MonoDetourHook Prefix(PrefixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook Postfix(PostfixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook ILHook(ILManipulationInfo.Manipulator manipulator, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);
        public static MethodBase Target()
        {
            // The one-element type array selects the Open overload taking a single bool, matching
            // the instantOpen parameter in the signatures below.
            MethodInfo? method = typeof(global::Menu).GetMethod("Open", (BindingFlags)(-1), null, new Type[1] { typeof(bool) }, null);
            if (method is null)
            {
                throw new MissingMethodException("Menu", "Open");
            }

            return method;
        }

        /// <summary>
        /// All three signatures receive the instantOpen argument by ref.
        /// </summary>
        public delegate ReturnFlow ControlFlowPrefixSignature(global::Menu self, ref bool instantOpen);
        public delegate void PostfixSignature(global::Menu self, ref bool instantOpen);
        public delegate void PrefixSignature(global::Menu self, ref bool instantOpen);
    }


    /// <summary>
    /// Menu.Update helpers, resolved as the parameterless overload in the same way as Close.
    /// </summary>
    internal static class Update
    {
        public static MonoDetourHook Prefix(PrefixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook ControlFlowPrefix(ControlFlowPrefixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PrefixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook Postfix(PostfixSignature hook, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).Hook<PostfixDetour>(Target(), hook.Method, config, applyByDefault);
        public static MonoDetourHook ILHook(ILManipulationInfo.Manipulator manipulator, MonoDetourConfig? config = null, bool applyByDefault = true, MonoDetourManager? manager = null)
            => (manager ?? DefaultMonoDetourManager.Instance).ILHook(Target(), manipulator, config, applyByDefault);
        public static MethodBase Target()
        {
            MethodInfo? method = typeof(global::Menu).GetMethod("Update", (BindingFlags)(-1), null, Array.Empty<Type>(), null);
            if (method is null)
            {
                throw new MissingMethodException("Menu", "Update");
            }

            return method;
        }

        public delegate ReturnFlow ControlFlowPrefixSignature(global::Menu self);
        public delegate void PostfixSignature(global::Menu self);
        public delegate void PrefixSignature(global::Menu self);
    }
}


namespace MonoDetour.HookGen
{
    #nullable enable
    /// <summary>
    /// Holds the manager that every helper above uses when its manager argument is null.
    /// </summary>
    internal static class DefaultMonoDetourManager
    {
        /// <summary>
        /// Names the manager after this assembly's simple name.
        /// </summary>
        internal static MonoDetourManager New() => new(typeof(DefaultMonoDetourManager).Assembly.GetName().Name);
        /// <summary>
        /// Created once by the static initializer and then reused, so all default hooks share a
        /// single manager.
        /// </summary>
        internal static MonoDetourManager Instance { get; } = New();
    }
}
