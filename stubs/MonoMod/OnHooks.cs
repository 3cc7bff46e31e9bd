// Stand-in for MonoMod's runtime detours behind the On. hooks: a hook wraps the running method through the real Lib.Harmony,
// the last hook added outermost, and its orig calls the next hook or the original method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    internal static class OnHooks
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.On");
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();
        [ThreadStatic] private static MethodBase runOriginal;

        internal static MethodInfo Method(Type type, string name) => AccessTools.Method(type, name) ?? throw new MissingMethodException(type.FullName, name);

        internal static void Add(MethodBase method, Delegate hook)
        {
            if (hook == null) return;
            lock (hooks)
            {
                if (!hooks.TryGetValue(method, out var list))
                {
                    hooks[method] = list = new List<Delegate>();
                    harmony.Patch(method, prefix: new HarmonyMethod(typeof(OnHooks), nameof(Prefix)));
                }
                list.Add(hook);
            }
        }

        internal static void Remove(MethodBase method, Delegate hook)
        {
            lock (hooks) if (hooks.TryGetValue(method, out var list)) list.Remove(hook);
        }

        /// <summary>Runs the hooks in place of the method, unless the innermost orig is calling the original.</summary>
        private static bool Prefix(MethodBase __originalMethod, object __instance, object[] __args)
        {
            if (runOriginal == __originalMethod) { runOriginal = null; return true; }
            Delegate[] chain;
            lock (hooks) chain = hooks.TryGetValue(__originalMethod, out var list) ? list.ToArray() : new Delegate[0];
            if (chain.Length == 0) return true;
            Invoke(__originalMethod, chain, chain.Length - 1, __instance, __args);
            return false;
        }

        private static object Invoke(MethodBase method, Delegate[] chain, int index, object self, object[] args)
        {
            if (index < 0)
            {
                runOriginal = method;
                try { return method.Invoke(self, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
                finally { runOriginal = null; }
            }
            var hook = chain[index];
            var origType = hook.Method.GetParameters()[0].ParameterType;
            var orig = Orig(origType, rest => Invoke(method, chain, index - 1, rest[0], rest.Skip(1).ToArray()));
            try { return hook.DynamicInvoke(new object[] { orig, self }.Concat(args).ToArray()); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>A delegate of the orig type whose call hands its arguments (self first) to the next step of the chain.</summary>
        private static Delegate Orig(Type origType, Func<object[], object> next)
        {
            var invoke = origType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var packed = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
            Expression call = Expression.Invoke(Expression.Constant(next), packed);
            if (invoke.ReturnType == typeof(void)) call = Expression.Block(typeof(void), call);
            else call = Expression.Convert(call, invoke.ReturnType);
            return Expression.Lambda(origType, call, parameters).Compile();
        }
    }
}
