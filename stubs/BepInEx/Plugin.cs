// Stand-in for the mod loader's plug-in model: BaseUnityPlugin, its attributes and PluginInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; protected set; }
        public string Name { get; protected set; }
        public Version Version { get; protected set; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = System.Version.TryParse(Version, out var v) ? v : null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; protected set; }
        public DependencyFlags Flags { get; protected set; }
        public Version MinimumVersion { get; protected set; }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
            MinimumVersion = new Version(0, 0);
        }

        public BepInDependency(string DependencyGUID, string MinimumDependencyVersion) : this(DependencyGUID)
        {
            MinimumVersion = new Version(MinimumDependencyVersion);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public string ProcessName { get; protected set; }
        public BepInProcess(string ProcessName) { this.ProcessName = ProcessName; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInIncompatibility : Attribute
    {
        public string IncompatibilityGUID { get; protected set; }
        public BepInIncompatibility(string IncompatibilityGUID) { this.IncompatibilityGUID = IncompatibilityGUID; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public IEnumerable<BepInDependency> Dependencies { get; internal set; } = new BepInDependency[0];
        public IEnumerable<BepInProcess> Processes { get; internal set; } = new BepInProcess[0];
        public IEnumerable<BepInIncompatibility> Incompatibilities { get; internal set; } = new BepInIncompatibility[0];
        public string Location { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
        public string TypeName { get; internal set; }
        public override string ToString() => $"{Metadata?.Name} {Metadata?.Version}";
    }

    public static class Paths
    {
        /// <summary>
        /// In this stub the game root is the process's working directory when Paths is first used.
        /// BepInEx sets it from the folder of the game executable, so config paths here follow
        /// wherever the process was started.
        /// </summary>
        public static string GameRootPath { get; internal set; } = Directory.GetCurrentDirectory();
        public static string BepInExRootPath => Path.Combine(GameRootPath, "BepInEx");
        public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
        public static string PluginPath => Path.Combine(BepInExRootPath, "plugins");
        public static string BepInExConfigPath => Path.Combine(BepInExRootPath, "config", "BepInEx.cfg");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var metadata = MetadataHelper.GetMetadata(this) ?? throw new InvalidOperationException("Can't create an instance of " + GetType().FullName + " because it doesn't have a BepInPlugin attribute");
            // When the loader has no matching PluginInfo, this stub builds one with Processes left
            // empty. BepInEx fills Processes from the class's BepInProcess attributes.
            if (Chainloader.PluginInfos.TryGetValue(metadata.GUID, out var info) && info.TypeName == GetType().FullName) Info = info;
            else Info = new PluginInfo { Metadata = metadata, TypeName = GetType().FullName, Location = GetType().Assembly.Location, Dependencies = MetadataHelper.GetDependencies(GetType()) };
            Info.Instance = this;
            Logger = BepInEx.Logging.Logger.CreateLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"), false, metadata);
        }
    }

    public static class MetadataHelper
    {
        public static BepInPlugin GetMetadata(object plugin) => GetMetadata(plugin.GetType());
        public static BepInPlugin GetMetadata(Type pluginType) => (BepInPlugin)pluginType.GetCustomAttributes(typeof(BepInPlugin), false).FirstOrDefault();
        public static IEnumerable<BepInDependency> GetDependencies(Type plugin) => plugin.GetCustomAttributes(typeof(BepInDependency), true).Cast<BepInDependency>();
        public static T[] GetAttributes<T>(Type pluginType) where T : Attribute => (T[])pluginType.GetCustomAttributes(typeof(T), true);
    }
}
