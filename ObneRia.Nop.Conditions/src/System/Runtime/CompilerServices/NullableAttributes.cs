/*
 * Declares three internal sealed attributes that each keep their constructor argument in a public
 * readonly field; every one allows at most one use per target and is not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    #nullable enable

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;
        public NullableContextAttribute(byte c) => Flag = c;
    }

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;
        public RefSafetyRulesAttribute(int c)
        {
            this.Version = c;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;
        /// <summary>
        /// Wraps the single byte in a one-element array, so both constructors leave NullableFlags
        /// as an array; the byte[] overload keeps the given array reference.
        /// </summary>
        public NullableAttribute(byte c) => NullableFlags = new byte[] { c };
        public NullableAttribute(byte[] c) => NullableFlags = c;
    }
}
