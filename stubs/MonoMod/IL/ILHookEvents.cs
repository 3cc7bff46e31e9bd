// Stand-in for MonoMod's hook-generator runtime: an IL hook event adds or removes an ILHook on the named game method.
using System;
using System.Collections.Generic;
using HarmonyLib;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;

namespace IL
{
    internal static class ILHookEvents
    {
        private static readonly Dictionary<(Type, string, ILContext.Manipulator), ILHook> hooks = new Dictionary<(Type, string, ILContext.Manipulator), ILHook>();

        internal static void Add(Type type, string method, ILContext.Manipulator manipulator)
        {
            var target = AccessTools.DeclaredMethod(type, method) ?? throw new MissingMethodException(type.FullName, method);
            hooks[(type, method, manipulator)] = new ILHook(target, manipulator);
        }

        internal static void Remove(Type type, string method, ILContext.Manipulator manipulator)
        {
            if (hooks.Remove((type, method, manipulator), out var hook)) hook.Dispose();
        }
    }
}
