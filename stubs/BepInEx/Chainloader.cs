// Stand-in for the mod loader's chain loader: finds every plug-in DLL under <game>/BepInEx/plugins, loads it from its file,
// orders the plug-ins by their dependencies, skips those whose hard dependencies are missing, and creates each on a GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        private static readonly Dictionary<string, string> assemblyFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static bool resolverHooked;

        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
        public static List<BaseUnityPlugin> Plugins => PluginInfos.Values.Select(p => p.Instance).Where(p => p != null).ToList();
        public static GameObject ManagerObject { get; private set; }
        internal static ManualLogSource Log { get; } = Logger.CreateLogSource("BepInEx");

        /// <summary>Sets the game folder: configs go to &lt;game&gt;/BepInEx/config, plug-ins come from &lt;game&gt;/BepInEx/plugins.</summary>
        public static void Initialize(string gameRootPath)
        {
            Paths.GameRootPath = Path.GetFullPath(gameRootPath);
            Directory.CreateDirectory(Paths.ConfigPath);
            Directory.CreateDirectory(Paths.PluginPath);
        }

        /// <summary>Loads and starts every plug-in found under <paramref name="pluginPath"/> (default: the game's plugins folder).</summary>
        public static void Start(string pluginPath = null)
        {
            pluginPath ??= Paths.PluginPath;
            var dlls = Directory.Exists(pluginPath) ? Directory.GetFiles(pluginPath, "*.dll", SearchOption.AllDirectories) : new string[0];
            foreach (var dll in dlls) assemblyFiles[Path.GetFileNameWithoutExtension(dll)] = dll;
            if (!resolverHooked)
            {
                resolverHooked = true;
                AssemblyLoadContext.Default.Resolving += (context, name) =>
                    assemblyFiles.TryGetValue(name.Name, out var file) ? context.LoadFromAssemblyPath(file) : null;
            }

            var found = new List<(PluginInfo info, Type type)>();
            foreach (var dll in dlls.OrderBy(d => d, StringComparer.Ordinal))
            {
                Assembly asm;
                // The mod loader reads plug-in DLLs with Mono.Cecil and loads only those that hold
                // plug-in types, but this stub loads every DLL found under the folder into the
                // process.
                try { asm = Assembly.Load(AssemblyName.GetAssemblyName(dll)); }
                catch (Exception e) { Log.LogError($"Failed to load {dll}: {e.Message}"); continue; }
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types.Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    var meta = MetadataHelper.GetMetadata(type);
                    if (meta == null) continue;
                    found.Add((new PluginInfo
                    {
                        Metadata = meta,
                        TypeName = type.FullName,
                        Location = dll,
                        Dependencies = MetadataHelper.GetDependencies(type).ToList(),
                        Processes = MetadataHelper.GetAttributes<BepInProcess>(type),
                        Incompatibilities = MetadataHelper.GetAttributes<BepInIncompatibility>(type),
                    }, type));
                }
            }

            Log.LogMessage($"{found.Count} plugin{(found.Count == 1 ? "" : "s")} to load");
            var byGuid = found.GroupBy(f => f.info.Metadata.GUID).ToDictionary(g => g.Key, g => g.OrderByDescending(f => f.info.Metadata.Version).First());
            var order = new List<string>();
            var visiting = new HashSet<string>();
            void Visit(string guid)
            {
                if (order.Contains(guid) || !visiting.Add(guid)) return;
                foreach (var dep in byGuid[guid].info.Dependencies)
                    if (byGuid.ContainsKey(dep.DependencyGUID)) Visit(dep.DependencyGUID);
                order.Add(guid);
            }
            foreach (var guid in byGuid.Keys.OrderBy(k => k, StringComparer.Ordinal)) Visit(guid);

            if (ManagerObject == null)
            {
                ManagerObject = new GameObject("BepInEx_Manager");
                UnityEngine.Object.DontDestroyOnLoad(ManagerObject);
            }

            foreach (var guid in order)
            {
                var (info, type) = byGuid[guid];
                if (PluginInfos.ContainsKey(guid)) continue;
                // BepInProcess attributes are gathered into Processes but never checked here, so a
                // plug-in limited to other game processes still loads, whereas the mod loader
                // skips it.
                var missing = info.Dependencies
                    .Where(d => (d.Flags & BepInDependency.DependencyFlags.HardDependency) != 0)
                    .Where(d => !PluginInfos.TryGetValue(d.DependencyGUID, out var dep) || dep.Instance == null || dep.Metadata.Version < d.MinimumVersion)
                    .Select(d => d.MinimumVersion > new Version(0, 0) ? $"{d.DependencyGUID} v{d.MinimumVersion} or newer" : d.DependencyGUID)
                    .ToList();
                if (missing.Count > 0)
                {
                    Log.LogError($"Could not load [{info}] because it has missing dependencies: {string.Join(", ", missing)}");
                    continue;
                }
                var incompatible = info.Incompatibilities.Where(i => PluginInfos.ContainsKey(i.IncompatibilityGUID)).Select(i => i.IncompatibilityGUID).ToList();
                if (incompatible.Count > 0)
                {
                    Log.LogError($"Could not load [{info}] because it is incompatible with: {string.Join(", ", incompatible)}");
                    continue;
                }
                PluginInfos[guid] = info;
                Log.LogInfo($"Loading [{info}]");
                try { info.Instance = (BaseUnityPlugin)ManagerObject.AddComponent(type); }
                catch (Exception e)
                {
                    PluginInfos.Remove(guid);
                    Log.LogError($"Error loading [{info}]: {(e is TargetInvocationException t ? t.InnerException : e)}");
                }
            }
            Log.LogMessage("Chainloader startup complete");
        }
    }
}
