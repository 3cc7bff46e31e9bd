/*
 * Declares internal attribute types in the Microsoft.CodeAnalysis and
 * System.Runtime.CompilerServices namespaces. They hold nullability flags, a nullable context flag
 * and a ref safety rules version as plain readonly data, and they have no behaviour. Every warning
 * is disabled for the whole file.
 */
#pragma warning disable
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute { }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;
        /// <summary>
        /// The single-byte form wraps its flag in a one-element array, so NullableFlags is an array
        /// whichever constructor is used.
        /// </summary>
        public NullableAttribute(byte flag) => NullableFlags = new byte[] { flag };
        public NullableAttribute(byte[] flags) => NullableFlags = flags;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;
        public NullableContextAttribute(byte flag) => Flag = flag;
    }

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;
        /// <summary>
        /// The version is only stored; this type does not read or check it.
        /// </summary>
        public RefSafetyRulesAttribute(int version) => this.Version = version;
    }
}
