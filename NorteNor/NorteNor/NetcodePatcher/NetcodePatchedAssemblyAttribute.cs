/*
 * Defines a marker attribute, usable only on modules, that carries no data.
 */
using System;

namespace NorteNor.NetcodePatcher
{
    [AttributeUsage(AttributeTargets.Module)]
    internal class NetcodePatchedAssemblyAttribute : Attribute
    {
    }
}
