/*
 * An empty marker attribute that can only be applied to a module.
 */
using System;

namespace Surfaced.NetcodePatcher
{
    [AttributeUsage(AttributeTargets.Module)]
    internal class NetcodePatchedAssemblyAttribute : Attribute
    {
    }
}
