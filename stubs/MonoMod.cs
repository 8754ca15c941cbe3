// Stand-in for MonoMod's HookEndpointManager (a detour library), which can't be had here. It hands each
// detour on to Lib.Harmony: a prefix patch runs the hooks instead of the method, and lets the method's own
// body through once when the innermost hook's orig re-enters it.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.HookGen");

        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();

        [ThreadStatic]
        private static MethodBase passThrough;

        /// <summary>
        /// From now on every call of the method runs the hook (orig, self); the method is patched at its first hook.
        /// </summary>
        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            if (!hooks.TryGetValue(method, out List<Delegate> methodHooks))
            {
                hooks[method] = methodHooks = new List<Delegate>();
                harmony.Patch(method, prefix: new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
            }
            methodHooks.Add(hookDelegate);
        }

        /// <summary>
        /// Takes off a hook equal to the delegate; the method is unpatched when its last hook is removed.
        /// </summary>
        public static void Remove(MethodBase method, Delegate hookDelegate)
        {
            if (hooks.TryGetValue(method, out List<Delegate> methodHooks) && methodHooks.Remove(hookDelegate) && methodHooks.Count == 0)
            {
                hooks.Remove(method);
                harmony.Unpatch(method, HarmonyPatchType.Prefix, harmony.Id);
            }
        }

        private static bool Prefix(object __instance, MethodBase __originalMethod)
        {
            if (__originalMethod.Equals(passThrough))
            {
                passThrough = null;
                return true;
            }
            Run(__originalMethod, __instance, hooks[__originalMethod].Count - 1);
            return false;
        }

        // The last hook added runs first; the orig that each hook is given runs the one added before it, and the
        // first hook's orig runs the method's own body.
        private static void Run(MethodBase method, object self, int index)
        {
            if (index < 0)
            {
                passThrough = method;
                method.Invoke(self, null);
                return;
            }
            object orig = typeof(HookEndpointManager).GetMethod(nameof(Orig), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(method.DeclaringType).Invoke(null, new object[] { method, index - 1 });
            hooks[method][index].DynamicInvoke(orig, self);
        }

        private static Action<T> Orig<T>(MethodBase method, int index)
        {
            return (T self) => Run(method, self, index);
        }
    }
}
