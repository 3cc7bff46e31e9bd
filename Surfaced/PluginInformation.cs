/*
 * Holds the plugin's identifier, name and version as constants. It also declares an assembly-level
 * attribute that takes an assembly name, which its constructor does not store.
 */
using System;

namespace Surfaced
{
    public static class PluginInfo
    {
        public const string PLUGIN_GUID = "Surfaced";
        public const string PLUGIN_NAME = "Surfaced";
        public const string PLUGIN_VERSION = "1.4.9";
    }
}
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName)
        {
        }
    }
}
