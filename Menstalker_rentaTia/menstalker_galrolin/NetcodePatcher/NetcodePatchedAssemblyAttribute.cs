/*
 * Empty attribute type that can only be applied to modules.
 */
using System;

namespace menstalker_galrolin.NetcodePatcher
{
    [AttributeUsage(AttributeTargets.Module)]
    class NetcodePatchedAssemblyAttribute : Attribute
    {
    }
}
