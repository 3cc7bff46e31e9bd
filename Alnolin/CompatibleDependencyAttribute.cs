using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;

namespace Alnolin
{
    /// <summary>
    /// Soft dependency attribute that also names a handler type to run only when that dependency is
    /// loaded.
    /// </summary>
    internal class CompatibleDependencyAttribute : BepInDependency
    {
        public Type Handler;

        public CompatibleDependencyAttribute(string guid, Type handlerType) : base(guid,
            BepInDependency.DependencyFlags.SoftDependency)
        {
            Handler = handlerType;
        }

        public static void Init(BaseUnityPlugin source)
        {
            IEnumerable<CompatibleDependencyAttribute> myHandlerAttributes =
                source.GetType().GetCustomAttributes<CompatibleDependencyAttribute>();
            foreach (CompatibleDependencyAttribute attribute in myHandlerAttributes)
            {
                // Only plugins already known to the chainloader count, so this must run after they
                // are discovered.
                if (Chainloader.PluginInfos.ContainsKey(attribute.DependencyGUID))
                {
                    // The handler must have a non-public static parameterless Initialize; if none
                    // exists the call is skipped silently.
                    attribute.Handler
                        .GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Static)
                        ?.Invoke(null, null);
                    attribute
                        .Handler = null; // free it up for GC even if nothing is referencing it, it will only ever be called once anyway and we don't want any wasted memory.
                }
            }
        }
    }
}
