// Stand-in for MonoDetour (MonoDetour, MonoDetour.DetourTypes, MonoDetour.Cil, MonoDetour.HookGen):
// prefix and postfix hooks, handed to Lib.Harmony, which detours the target methods at run time.
// Harmony is reached by reflection: the program that loads the stubs references Lib.Harmony 2.4.3.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MonoDetour.Cil;
using MonoDetour.DetourTypes;
using MonoDetour.HookGen;

namespace MonoDetour
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoDetourHookInitializeAttribute : Attribute { }

    public class MonoDetourConfig { }

    public sealed class MonoDetourHook
    {
        private readonly object _harmony;
        private readonly bool _prefix;

        internal MonoDetourHook(object harmony, MethodBase target, MethodInfo hook, bool prefix)
        {
            _harmony = harmony;
            Target = target;
            Hook = hook;
            _prefix = prefix;
        }

        public MethodBase Target { get; }
        public MethodInfo Hook { get; }
        private bool _applied;

        public void Apply()
        {
            if (_applied) return;
            _applied = true;
            HarmonyBridge.Add(_harmony, this, _prefix);
        }
    }

    public class MonoDetourManager
    {
        private readonly object _harmony;

        public MonoDetourManager(string id) => _harmony = HarmonyBridge.Create(id);

        /// <summary>T is PrefixDetour or PostfixDetour. The hook must be a static method.</summary>
        public MonoDetourHook Hook<T>(MethodBase target, MethodInfo manipulator, MonoDetourConfig config = null, bool applyByDefault = true)
        {
            // The config argument is ignored here, so all hooks on one target run in the order
            // they were applied. MonoDetour reads the config, including its priority, when
            // ordering hooks.
            var hook = new MonoDetourHook(_harmony, target, manipulator, typeof(T) == typeof(PrefixDetour));
            if (applyByDefault) hook.Apply();
            return hook;
        }

        /// <summary>
        /// This stub always throws. MonoDetour builds an IL hook that rewrites the target method's
        /// body and applies it unless applyByDefault is false.
        /// </summary>
        public MonoDetourHook ILHook(MethodBase target, ILManipulationInfo.Manipulator manipulator, MonoDetourConfig config = null, bool applyByDefault = true) =>
            throw new NotSupportedException("IL hooks are not part of this stand-in.");

        /// <summary>Runs every [MonoDetourHookInitialize] method of the assembly's [MonoDetourTargets] types.</summary>
        public static void InvokeHookInitializers(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.IsDefined(typeof(MonoDetourTargetsAttribute), false)))
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                             .Where(m => m.IsDefined(typeof(MonoDetourHookInitializeAttribute), false)))
                    method.Invoke(null, null);
        }
    }

    /// <summary>
    /// One Harmony prefix and postfix per target serve all of its hooks: each hook gets the instance,
    /// the arguments by ref and, when it has a parameter to spare, the return value by ref.
    /// </summary>
    internal static class HarmonyBridge
    {
        private static readonly Dictionary<(MethodBase, bool), List<MethodInfo>> Hooks = new();
        private static readonly Type HarmonyType = Type.GetType("HarmonyLib.Harmony, 0Harmony", true);
        private static readonly Type HarmonyMethodType = Type.GetType("HarmonyLib.HarmonyMethod, 0Harmony", true);

        internal static object Create(string id) => Activator.CreateInstance(HarmonyType, id);

        internal static void Add(object harmony, MonoDetourHook hook, bool prefix)
        {
            if (!Hooks.TryGetValue((hook.Target, prefix), out var list))
            {
                Hooks[(hook.Target, prefix)] = list = new List<MethodInfo>();
                var returns = hook.Target is MethodInfo m && m.ReturnType != typeof(void);
                var patch = Activator.CreateInstance(HarmonyMethodType, typeof(HarmonyBridge).GetMethod(
                    (prefix ? "Prefix" : "Postfix") + (returns ? "Value" : "Void"), BindingFlags.Static | BindingFlags.NonPublic));
                // Harmony.Patch(original, prefix, postfix, transpiler, finalizer)
                HarmonyType.GetMethod("Patch").Invoke(harmony, new[] { hook.Target, prefix ? patch : null, prefix ? null : patch, null, null });
            }
            list.Add(hook.Hook);
        }

        private static bool PrefixVoid(object __instance, object[] __args, MethodBase __originalMethod)
        {
            object result = null;
            return Run(__originalMethod, true, __instance, __args, ref result);
        }

        private static bool PrefixValue(object __instance, object[] __args, MethodBase __originalMethod, ref object __result) =>
            Run(__originalMethod, true, __instance, __args, ref __result);

        private static void PostfixVoid(object __instance, object[] __args, MethodBase __originalMethod)
        {
            object result = null;
            Run(__originalMethod, false, __instance, __args, ref result);
        }

        private static void PostfixValue(object __instance, object[] __args, MethodBase __originalMethod, ref object __result) =>
            Run(__originalMethod, false, __instance, __args, ref __result);

        /// <summary>Returns false when a control-flow prefix asked to skip the original.</summary>
        private static bool Run(MethodBase original, bool prefix, object instance, object[] args, ref object result)
        {
            var runOriginal = true;
            var first = original.IsStatic ? 0 : 1;
            foreach (var hook in Hooks[(original, prefix)])
            {
                var call = new object[hook.GetParameters().Length];
                if (first == 1) call[0] = instance;
                Array.Copy(args, 0, call, first, args.Length);
                var hasResult = call.Length > first + args.Length;
                if (hasResult) call[call.Length - 1] = result;
                object flow;
                try { flow = hook.Invoke(null, call); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                Array.Copy(call, first, args, 0, args.Length);
                if (hasResult) result = call[call.Length - 1];
                if (flow is ReturnFlow.SkipOriginal) runOriginal = false;
            }
            return runOriginal;
        }
    }
}

namespace MonoDetour.DetourTypes
{
    public enum ReturnFlow { None, SkipOriginal }

    public sealed class PrefixDetour { }

    public sealed class PostfixDetour { }
}

namespace MonoDetour.Cil
{
    public sealed class ILManipulationInfo
    {
        public delegate void Manipulator(ILManipulationInfo info);
    }
}

namespace MonoDetour.HookGen
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MonoDetourTargetsAttribute : Attribute
    {
        public MonoDetourTargetsAttribute(Type targetType) => TargetType = targetType;

        public Type TargetType { get; }
        public bool GenerateControlFlowVariants { get; set; }
    }
}
