/*
 * Declares an empty marker attribute that can be applied only to modules.
 */
using System;

namespace FootballEntity.NetcodePatcher;

[AttributeUsage(AttributeTargets.Module)]
internal class NetcodePatchedAssemblyAttribute : Attribute
{

}
